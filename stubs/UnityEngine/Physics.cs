// A stand-in for the Unity engine, not Unity: queries on the scene's colliders and the trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		static List<(CharacterController c, Collider t)> touching = new List<(CharacterController, Collider)>();

		// Enabled colliders on active objects, in the order they were made.
		internal static List<Collider> live()
		{
			Collider.all.RemoveAll(c => !c);
			return Collider.all.FindAll(c => c.live);
		}

		internal static bool own(Collider c, Transform root)
		{
			for(Transform t = c.transform; t != null; t = t.parent)
				if(t == root)
					return true;
			return false;
		}

		internal static Vector3 on_seg(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float l2 = ab.sqrMagnitude;
			return l2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
		}

		// Entry distance of a ray starting outside the sphere.
		internal static bool ray_sphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), D = b * b - oc.sqrMagnitude + r * r;
			t = -b - MathF.Sqrt(MathF.Max(D, 0f));
			return D >= 0f && t >= 0f;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return live().FindAll(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(Collider c in live()) {
				float t; Vector3 n;
				if(c.cast(ray.origin, ray.direction, radius, out t, out n) && t <= maxDistance)
					hits.Add(new RaycastHit { point = t > 0f ? ray.GetPoint(t) - n * radius : c.ClosestPoint(ray.origin), normal = n, distance = t, collider = c });
			}
			return hits.ToArray();
		}

		// Closest pair between the controller's segment and the trigger by alternating projections (both convex).
		static bool overlaps(CharacterController cc, Collider t)
		{
			Vector3 a, b, q; float r;
			cc.seg(out a, out b, out r);
			Vector3 x = (a + b) * 0.5f;
			for(int i = 0; ; i++) {
				q = t.ClosestPoint(x);
				if(i == 8) break;
				x = on_seg(q, a, b);
			}
			return (q - x).sqrMagnitude <= r * r + 1e-6f;
		}

		static void send(GameObject g, string msg, Collider other)
		{
			if(g && g.activeInHierarchy)
				g.SendMessage(msg, other);
		}

		static void send_both((CharacterController c, Collider t) p, string msg)
		{
			if(p.c) send(p.c.gameObject, msg, p.t);
			if(p.t) send(p.t.gameObject, msg, p.c);
		}

		// Called by the frame loop after Update: enter/stay/exit between controllers and trigger colliders.
		internal static void step_messages()
		{
			List<Collider> cs = live();
			List<(CharacterController c, Collider t)> now = new List<(CharacterController, Collider)>();
			foreach(Collider c in cs) {
				CharacterController cc = c as CharacterController;
				if(cc != null)
					foreach(Collider t in cs)
						if(t.isTrigger && !own(t, cc.transform) && overlaps(cc, t))
							now.Add((cc, t));
			}
			List<(CharacterController c, Collider t)> before = touching;
			touching = now;
			foreach(var p in before)
				if(!now.Contains(p))
					send_both(p, "OnTriggerExit");
			foreach(var p in now) {
				if(!before.Contains(p))
					send_both(p, "OnTriggerEnter");
				send_both(p, "OnTriggerStay");
			}
		}
	}
}
