// A stand-in for the Unity engine, not Unity: keys, mouse and axes set by the host, and prefs kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	// The host sets what is held; "down" and "up" compare with the previous frame.
	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		static bool[] mouse = new bool[7], mouse_before = new bool[7];
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }

		public static void SetKey(KeyCode key, bool held_down) { if(held_down) held.Add(key); else held.Remove(key); }
		public static void SetMouseButton(int button, bool held_down) { mouse[button] = held_down; }
		public static void SetMousePosition(Vector3 p) { mousePosition = p; }
		public static void SetAxis(string name, float value) { axes[name] = value; }

		static bool is_held(KeyCode k, bool now)
		{
			if(k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) return (now ? mouse : mouse_before)[k - KeyCode.Mouse0];
			return (now ? held : before).Contains(k);
		}
		public static bool GetKey(KeyCode key) { return is_held(key, true); }
		public static bool GetKeyDown(KeyCode key) { return is_held(key, true) && !is_held(key, false); }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouse[button] && !mouse_before[button]; }
		/// <summary>
		/// A name that was never set gives 0 here; Unity throws an ArgumentException for an axis
		/// that is not set up in its input settings.
		/// </summary>
		public static float GetAxis(string axisName) { float v; axes.TryGetValue(axisName, out v); return v; }

		internal static void end_frame() { before = new HashSet<KeyCode>(held); Array.Copy(mouse, mouse_before, mouse.Length); }
		internal static void reset()
		{
			held.Clear(); before.Clear(); axes.Clear();
			Array.Clear(mouse); Array.Clear(mouse_before);
			mousePosition = Vector3.zero;
		}
	}

	// One "type<TAB>key<TAB>value" line a key; backslash, tab and line breaks escaped.
	public static class PlayerPrefs
	{
		public static string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "playerprefs.txt";
		static Dictionary<string, object> prefs;
		static string loaded_from;

		internal static void reload() { prefs = null; }

		static Dictionary<string, object> all()
		{
			if(prefs != null && loaded_from == path) return prefs;
			prefs = new Dictionary<string, object>();
			loaded_from = path;
			if(File.Exists(path))
				foreach(string line in File.ReadAllLines(path, Encoding.UTF8)) {
					string[] p = line.Split('\t');
					string v = unescape(p[2]);
					prefs[unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
			return prefs;
		}

		static string escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for(int i = 0; i < s.Length; i++) {
				char c = s[i];
				if(c == '\\') {
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach(KeyValuePair<string, object> kv in all())
				b.Append(kv.Value is int ? "i\t" : kv.Value is float ? "f\t" : "s\t").Append(escape(kv.Key)).Append('\t')
					.Append(escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
			File.WriteAllText(path, b.ToString(), new UTF8Encoding(false));
		}

		public static string GetString(string key, string defaultValue = "") { object v; return all().TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { all()[key] = value; }
	}
}
