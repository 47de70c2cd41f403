// A stand-in for the Unity engine, not Unity: sound (silent), legacy animation, camera, rendering assets, random.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }

	// Plays nothing; the host can read the last one-shot clip.
	public class AudioSource : Behaviour
	{
		public AudioClip lastOneShot;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		/// <summary>
		/// The volumeScale argument is ignored here, while Unity scales the clip's loudness by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; }
	}

	public class AnimationClip : Object { }

	[Serializable]
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f, time;
		public bool enabled;
	}

	// Legacy animation: named clip states; the playing one's time runs with its speed.
	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public bool Play(string animation)
		{
			AnimationState p = this[animation];
			if(p == null) return false;
			foreach(AnimationState s in states) s.enabled = s == p;
			p.time = 0f;
			return true;
		}
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		internal static void update_all(float dt)
		{
			foreach(Animation a in FindObjectsOfType<Animation>())
				if(a.enabled)
					foreach(AnimationState s in a.states) if(s.enabled) s.time += dt * s.speed;
		}
	}

	// One plain perspective projection onto Screen.width x Screen.height.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f;

		float focal { get { return Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float f = focal / v.z;
			return new Vector3(Screen.width * 0.5f + v.x * f, Screen.height * 0.5f + v.y * f, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float f = p.z / focal;
			return transform.position + transform.rotation * new Vector3((p.x - Screen.width * 0.5f) * f, (p.y - Screen.height * 0.5f) * f, p.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(o, o - transform.position);
		}
	}

	public class Canvas : Behaviour { }
	public class Sprite : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Gives a new shader for any name and never null, unlike Unity, which returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; colors = new Dictionary<string, Color>(source.colors); }
		public void SetColor(string name, Color value) { colors[name] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material instance;

		// The renderer's own copy, made on first use.
		public Material material {
			get {
				if(sharedMaterial != null && !ReferenceEquals(instance, sharedMaterial)) instance = sharedMaterial = new Material(sharedMaterial);
				return sharedMaterial;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public static class Random
	{
		/// <summary>
		/// Seeded with zero, so each run and each reset gives the same sequence, unlike Unity,
		/// which seeds at startup.
		/// </summary>
		static System.Random rng = new System.Random(0);
		public static float value { get { return (float)rng.NextDouble(); } }
		internal static void reset() { rng = new System.Random(0); }
	}
}
