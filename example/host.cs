/*
 * Drives the hero's scene from text commands. start builds the scene and runs one frame; run
 * splits a line on spaces and maps its first word to frames, key holds, clicks, drags, or a switch
 * between the explorer and the shop. scene and shop_root are shared between calls; the shop is
 * built on first use and reused. Mistyped arguments surface as parse or argument exceptions, which
 * Main reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part: starts the hero's scene, turns command lines into frames, keys and mouse input, and switches screens.
/// </summary>
public static class host {
	public static hero_scene scene;
	public static Transform shop_root;

	public static void start() {
		scene = hero_scene.build();
		shop_root = null;
		PlayerLoop.RunFrame();
	}

	public static void frames(int n) {
		for(int i = 0; i < n; i++)
			PlayerLoop.RunFrame();
	}

	// The centre of the active UI object whose path ends with name ("name#2" for the second such object).
	public static Vector3 centre_of(string name) {
		// "name#2" picks the second match in FindObjectsOfType order; a leading '#' stays part of
		// the name. The full path, or its end after a '/', must match, so "btn" doesn't match
		// "dbg_btn". The pivot shift gives the centre: a 60 by 30 rect with pivot (0, 0) gets (30,
		// 15) added.
		int nth = 1;
		int hash = name.IndexOf('#');
		if(hash > 0) {
			nth = int.Parse(name.Substring(hash + 1));
			name = name.Substring(0, hash);
		}
		foreach(RectTransform rt in UnityEngine.Object.FindObjectsOfType<RectTransform>()) {
			string path = rt.name;
			for(Transform t = rt.parent; t != null; t = t.parent)
				path = t.name + "/" + path;
			if((path == name || path.EndsWith("/" + name)) && --nth == 0)
				return rt.position + new Vector3((0.5f - rt.pivot.x) * rt.sizeDelta.x, (0.5f - rt.pivot.y) * rt.sizeDelta.y, 0);
		}
		throw new ArgumentException("no active UI object " + name);
	}

	/// <summary>
	/// Press in one frame and release in the next, so both edges are seen.
	/// </summary>
	public static void click(Vector3 at) {
		Input.SetMousePosition(at);
		Input.SetMouseButton(0, true);
		PlayerLoop.RunFrame();
		Input.SetMouseButton(0, false);
		PlayerLoop.RunFrame();
	}

	public static void run(string line) {
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(w.Length == 0)
			return;
		switch(w[0]) {
		case "frames":
			frames(int.Parse(w[1]));
			break;
		case "hold":
			// Keys joined by '+' are held together.
			// A mistyped key or count is reported before any key goes down.
			KeyCode[] keys = Array.ConvertAll(w[1].Split('+'), k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true));
			// Keys stay down for count frames, then one more frame sees them released.
			int count = w.Length > 2 ? int.Parse(w[2]) : 1;
			foreach(KeyCode k in keys)
				Input.SetKey(k, true);
			frames(count);
			foreach(KeyCode k in keys)
				Input.SetKey(k, false);
			PlayerLoop.RunFrame();
			break;
		case "click":
			click(centre_of(w[1]));
			break;
		case "drag":
			float[] v = new float[4];
			for(int i = 0; i < 4; i++)
				v[i] = float.Parse(w[i + 1], CultureInfo.InvariantCulture);
			// n is at least 1, so the steps never divide by zero; drag 0 0 100 0 4 holds the
			// button over x 0, 25, 50, 75 and 100.
			int n = Math.Max(1, int.Parse(w[5]));
			Input.SetMouseButton(0, true);
			for(int i = 0; i <= n; i++) {
				Input.SetMousePosition(new Vector3(v[0] + (v[2] - v[0]) * i / n, v[1] + (v[3] - v[1]) * i / n, 0));
				PlayerLoop.RunFrame();
			}
			Input.SetMouseButton(0, false);
			PlayerLoop.RunFrame();
			break;
		case "shop":
			scene.explorer.gameObject.SetActive(false);
			// The shop is built once and kept; "game" only closes and hides it.
			if(shop_root == null)
				shop_root = shop_scene.build();
			shop_root.gameObject.SetActive(true);
			shop_root.GetComponent<shop>().enter();
			PlayerLoop.RunFrame();
			break;
		case "game":
			if(shop_root != null) {
				shop_root.GetComponent<shop>().close();
				shop_root.gameObject.SetActive(false);
			}
			scene.explorer.gameObject.SetActive(true);
			PlayerLoop.RunFrame();
			break;
		default:
			Debug.Log("unknown command: " + line);
			break;
		}
	}
}
