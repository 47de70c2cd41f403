// A stand-in for the Unity engine, not Unity: the host's frame loop, time, the screen and the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static TextWriter output = Console.Out;

		static List<MonoBehaviour> scripts()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach(GameObject g in GameObject.all)
				foreach(Component c in g.components)
					if(c is MonoBehaviour b) l.Add(b);
			return l;
		}

		static void run(string method)
		{
			foreach(MonoBehaviour b in scripts())
				if(b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
					b.call(method, null);
		}

		// Start, Update, trigger messages, animators, LateUpdate, destroys, time, then the changed texts.
		public static void RunFrame(float deltaTime = 1f / 30f)
		{
			Time.deltaTime = deltaTime;
			for(bool more = true; more;) {
				more = false;
				foreach(MonoBehaviour b in scripts())
					if(!b.destroyed && b.gameObject.activeInHierarchy) {
						b.awake();
						if(!b.started && b.enabled) {
							b.started = more = true;
							b.call("Start", null);
						}
					}
			}
			run("Update");
			Physics.step_messages();
			Animator.update_all(deltaTime);
			Animation.update_all(deltaTime);
			run("LateUpdate");
			Object.flush_destroys();
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.frameCount++;
			foreach(GameObject g in GameObject.all)
				if(g.transform.m_parent is null) print_texts(g, "");
			Input.end_frame();
		}

		// Prints "path: text" for each shown Text whose text changed since it was last printed.
		static void print_texts(GameObject g, string path)
		{
			if(!g.activeSelf) return;
			path += g.name;
			foreach(Component c in g.components)
				if(c is UI.Text t && t.enabled && t.text != t.printed) {
					t.printed = t.text;
					output.WriteLine(path + ": " + t.text);
				}
			foreach(Transform ch in g.transform.children) print_texts(ch.gameObject, path + "/");
		}

		// Forgets every object, time, input and pending destroy; prefs are read again from their file.
		public static void Reset()
		{
			foreach(GameObject g in GameObject.all) {
				g.destroyed = true;
				foreach(Component c in g.components) c.destroyed = true;
			}
			GameObject.all.Clear();
			Object.pending.Clear();
			Time.deltaTime = Time.time = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Input.reset();
			PlayerPrefs.reload();
			Random.reset();
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static float dpi = 0f;
	}

	public static class Debug
	{
		public static void Log(object message) { PlayerLoop.output.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Log(message); }
	}
}
