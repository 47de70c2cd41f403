// A stand-in for the Unity engine, not Unity: objects, game objects, components, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string m_name = "";
		internal bool destroyed;
		internal static List<(Object obj, float due)> pending = new List<(Object, float)>();

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !dead(o); }
		public static bool operator ==(Object a, Object b) { return dead(a) ? dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		// Takes effect at the end of the frame (after t seconds).
		public static void Destroy(Object obj, float t = 0f) { if(!dead(obj)) pending.Add((obj, Time.time + t)); }
		internal virtual void destroy_now() { destroyed = true; }

		internal static void flush_destroys()
		{
			for(int i = 0; i < pending.Count; i++)
				if(pending[i].due <= Time.time) {
					Object o = pending[i].obj;
					pending.RemoveAt(i--);
					if(!dead(o)) o.destroy_now();
				}
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> l = new List<T>();
			foreach(GameObject g in GameObject.all)
				if(g.activeInHierarchy) {
					if(g is T x) l.Add(x);
					foreach(Component c in g.components) if(c is T y) l.Add(y);
				}
			return l.ToArray();
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)clone(original, parent, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)clone(original, null, true, position, rotation); }

		static Object clone(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if(src is null) {
				Object o = (Object)Activator.CreateInstance(original.GetType(), true);
				copy_fields(original, o, null, typeof(Object));
				// Keeps the original's name, while Unity appends "(Clone)" to every instantiated
				// object's name.
				o.name = original.name;
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> comps = new List<Component>();
			GameObject g = clone_go(src, map, comps);
			foreach(Component c in comps) copy_fields(c, map[c], map, typeof(Component));
			g.name = src.name + "(Clone)";
			if(!place && parent is null) { place = true; pos = src.transform.position; rot = src.transform.rotation; }
			if(!(parent is null)) g.transform.SetParent(parent, false);
			if(place) {
				g.transform.position = pos;
				g.transform.rotation = rot.x == 0 && rot.y == 0 && rot.z == 0 && rot.w == 0 ? Quaternion.identity : rot;
			}
			foreach(Component c in comps)
				if(map[c] is MonoBehaviour b && b.gameObject.activeInHierarchy) b.awake();
			return map[original];
		}

		static GameObject clone_go(GameObject s, Dictionary<Object, Object> map, List<Component> comps)
		{
			GameObject g = new GameObject(s.name);
			g.m_active = s.m_active;
			map[s] = g;
			foreach(Component c in s.components) {
				map[c] = c is Transform ? (c is RectTransform ? g.add(typeof(RectTransform)) : g.transform) : g.add(c.GetType());
				comps.Add(c);
			}
			foreach(Transform ch in s.transform.children)
				clone_go(ch.gameObject, map, comps).transform.SetParent(g.transform, false);
			return g;
		}

		static Dictionary<Type, FieldInfo[]> field_cache = new Dictionary<Type, FieldInfo[]>();

		// Public and [SerializeField] fields of t itself, as the inspector would keep them.
		static FieldInfo[] fields(Type t)
		{
			FieldInfo[] r;
			if(!field_cache.TryGetValue(t, out r))
				field_cache[t] = r = Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
					f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType));
			return r;
		}

		static void copy_fields(object s, object d, Dictionary<Object, Object> map, Type stop)
		{
			for(Type t = s.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach(FieldInfo f in fields(t))
					f.SetValue(d, copy_value(f.GetValue(s), map));
		}

		static object copy_value(object v, Dictionary<Object, Object> map)
		{
			if(v is null || v is string) return v;
			if(v is Object o) return map != null && map.TryGetValue(o, out Object c) ? c : o;
			Type t = v.GetType();
			if(v is Array a && a.Rank == 1) {
				Array r = (Array)a.Clone();
				for(int i = 0; i < r.Length; i++) r.SetValue(copy_value(a.GetValue(i), map), i);
				return r;
			}
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList r = (IList)Activator.CreateInstance(t);
				foreach(object e in (IList)v) r.Add(copy_value(e, map));
				return r;
			}
			if(t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && (t.Namespace == null || !t.Namespace.StartsWith("System"))) {
				object r = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				copy_fields(v, r, map, null);
				return r;
			}
			return v;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool m_active = true;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; all.Add(this); add(typeof(Transform)); }

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return m_active && (m_transform.m_parent is null || m_transform.m_parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only sets the flag and calls no Awake, OnEnable or OnDisable, unlike Unity; a script
		/// that has not yet awoken gets Awake from the next RunFrame.
		/// </summary>
		public void SetActive(bool value) { m_active = value; }

		// Over active objects: a name, or a path ("a/b", "/root/b").
		public static GameObject Find(string name)
		{
			bool root = name.StartsWith("/");
			string[] p = name.TrimStart('/').Split('/', 2);
			foreach(GameObject g in all)
				if(g.name == p[0] && g.activeInHierarchy && (!root || g.m_transform.m_parent is null)) {
					Transform t = p.Length > 1 ? g.m_transform.Find(p[1]) : g.m_transform;
					if(!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			return null;
		}

		public T GetComponent<T>() { foreach(Component c in components) if(c is T t) return t; return default(T); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { T[] a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> l = new List<T>();
			if(includeInactive || activeInHierarchy) collect(l, includeInactive);
			return l.ToArray();
		}
		void collect<T>(List<T> l, bool inactive)
		{
			foreach(Component c in components) if(c is T t) l.Add(t);
			foreach(Transform ch in m_transform.children) if(inactive || ch.gameObject.m_active) ch.gameObject.collect(l, inactive);
		}
		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for(Transform t = m_transform; !(t is null); t = t.m_parent)
				if(includeInactive || t.gameObject.activeInHierarchy)
					foreach(Component c in t.gameObject.components) if(c is T r) return r;
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = add(type);
			// Only Awake is called, while Unity also calls OnEnable on an enabled script added to
			// an active object.
			if(c is MonoBehaviour b && activeInHierarchy) b.awake();
			return c;
		}

		// A RectTransform takes the Transform's place, pose, parent and children.
		internal Component add(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			if(c is Transform t) {
				if(!(m_transform is null)) { t.take_over(m_transform); m_transform.destroyed = true; components[0] = t; }
				else components.Add(t);
				m_transform = t;
			}
			else components.Add(c);
			return c;
		}

		// To every script of the object (disabled ones too), private methods included.
		public void SendMessage(string methodName, object value = null)
		{
			// A message that no script handles is dropped silently, while Unity's default options
			// require a receiver and log an error.
			if(activeInHierarchy) send(methodName, value);
		}
		void send(string methodName, object value)
		{
			foreach(Component c in components.ToArray()) if(c is MonoBehaviour b) b.call(methodName, value);
		}
		public void BroadcastMessage(string methodName, object value = null)
		{
			if(activeInHierarchy) broadcast(methodName, value);
		}
		void broadcast(string methodName, object value)
		{
			send(methodName, value);
			foreach(Transform ch in m_transform.children.ToArray()) if(ch.gameObject.m_active) ch.gameObject.broadcast(methodName, value);
		}

		/// <summary>
		/// No OnDisable or OnDestroy is called on the scripts being destroyed, unlike Unity, which
		/// calls both.
		/// </summary>
		internal override void destroy_now()
		{
			foreach(Transform ch in m_transform.children.ToArray()) ch.gameObject.destroy_now();
			foreach(Component c in components) c.destroyed = true;
			if(!(m_transform.m_parent is null)) m_transform.m_parent.children.Remove(m_transform);
			all.Remove(this);
			destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject m_go;
		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }

		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>(bool includeInactive = false) { return m_go.GetComponentInParent<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { m_go.SendMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value = null) { m_go.BroadcastMessage(methodName, value); }

		internal override void destroy_now() { destroyed = true; m_go.components.Remove(this); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_enabled = true;
		/// <summary>
		/// Setting this calls no OnEnable or OnDisable, unlike Unity.
		/// </summary>
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		internal void awake() { if(!awoken) { awoken = true; call("Awake", null); } }

		// The script's method of that name (private or inherited), taking the argument when it has one.
		internal bool call(string name, object arg)
		{
			MethodInfo m;
			var key = (GetType(), name, arg != null);
			if(!methods.TryGetValue(key, out m)) {
				for(Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach(MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if(mi.Name != name || mi.IsGenericMethodDefinition || mi.GetParameters().Length > 1) continue;
						int n = mi.GetParameters().Length, want = arg != null ? 1 : 0;
						if(m == null || n == want && m.GetParameters().Length != want) m = mi;
					}
				methods[key] = m;
			}
			if(m == null) return false;
			m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
			return true;
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Calls no Awake or OnEnable on the new object, unlike Unity.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
