// A stand-in for the Unity engine, not Unity: colliders and the character controller, in world space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial(string name) { this.name = name ?? ""; }
	}

	/// <summary>
	/// Unity also has Above, 2, for a hit overhead; this stub has no such flag, so Move never
	/// reports one.
	/// </summary>
	public enum CollisionFlags { None = 0, Sides = 1, Below = 4 }

	// Shapes other than the box are a segment a-b swept by a radius r (a sphere when a == b).
	public abstract class Collider : Component
	{
		internal static List<Collider> all = new List<Collider>();
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;

		public Collider() { all.Add(this); }

		/// <summary>
		/// On the first read of material, Unity gives this collider its own copy of the shared
		/// material. Here the shared material itself comes back, and a new one is made only when
		/// none is set, so a change reaches every collider that shares it.
		/// </summary>
		public PhysicMaterial material {
			get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial("")); }
		}

		internal bool live { get { return this && enabled && gameObject.activeInHierarchy; } }

		internal abstract void seg(out Vector3 a, out Vector3 b, out float r);

		public virtual Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 a, b; float r;
			seg(out a, out b, out r);
			Vector3 c = Physics.on_seg(p, a, b), d = p - c;
			float m = d.magnitude;
			return m <= r ? p : c + d * (r / m);
		}

		public virtual Bounds bounds {
			get {
				Vector3 a, b; float r;
				seg(out a, out b, out r);
				Bounds o = new Bounds(a, Vector3.one * (2f * r));
				o.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
				return o;
			}
		}

		// Sweeps a sphere of radius rad (0: a ray) from o along the unit vector d; t is the distance to the contact.
		// Starting inside counts as a hit at 0 for a sphere, never for a ray.
		internal virtual bool cast(Vector3 o, Vector3 d, float rad, out float t, out Vector3 n)
		{
			Vector3 a, b; float r;
			seg(out a, out b, out r);
			r += rad;
			t = 0f; n = -d;
			if((Physics.on_seg(o, a, b) - o).sqrMagnitude <= r * r)
				return rad > 0f;
			float s;
			t = float.MaxValue;
			if(Physics.ray_sphere(o, d, a, r, out s)) t = s;
			if(Physics.ray_sphere(o, d, b, r, out s) && s < t) t = s;
			Vector3 ab = b - a, ao = o - a;
			float l2 = ab.sqrMagnitude;
			if(l2 > 1e-8f) {
				Vector3 dp = d - ab * (Vector3.Dot(d, ab) / l2), op = ao - ab * (Vector3.Dot(ao, ab) / l2);
				float A = dp.sqrMagnitude, B = 2f * Vector3.Dot(dp, op), C = op.sqrMagnitude - r * r, D = B * B - 4f * A * C;
				if(A > 1e-8f && D >= 0f) {
					s = (-B - MathF.Sqrt(D)) / (2f * A);
					float k = Vector3.Dot(ao + d * s, ab) / l2;
					if(s >= 0f && k >= 0f && k <= 1f && s < t) t = s;
				}
			}
			if(t == float.MaxValue)
				return false;
			Vector3 p = o + d * t;
			n = (p - Physics.on_seg(p, a, b)).normalized;
			return true;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float t; Vector3 n;
			if(!live || !cast(ray.origin, ray.direction, 0f, out t, out n) || t > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = this };
			return true;
		}

		internal static float max_abs(float a, float b) { return MathF.Max(MathF.Abs(a), MathF.Abs(b)); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void seg(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			a = b = transform.TransformPoint(center);
			r = radius * max_abs(max_abs(s.x, s.y), s.z);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void seg(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.TransformPoint(center); r = 0f;
		}

		public override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p) - center, h = size * 0.5f;
			for(int i = 0; i < 3; i++)
				l[i] = Mathf.Clamp(l[i], -MathF.Abs(h[i]), MathF.Abs(h[i]));
			return transform.TransformPoint(l + center);
		}

		public override Bounds bounds {
			get {
				Bounds o = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for(int i = 0; i < 8; i++)
					o.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return o;
			}
		}

		// Slab test in the box's local space, each face pushed out by rad world units.
		internal override bool cast(Vector3 o, Vector3 d, float rad, out float t, out Vector3 n)
		{
			Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo, s = transform.lossyScale;
			lo -= center;
			float t1 = float.MaxValue;
			int ax = -1;
			float sg = 0f;
			t = 0f; n = -d;
			for(int i = 0; i < 3; i++) {
				float h = MathF.Abs(size[i]) * 0.5f + rad / MathF.Max(MathF.Abs(s[i]), 1e-6f);
				if(MathF.Abs(ld[i]) < 1e-9f) {
					if(lo[i] < -h || lo[i] > h) return false;
					continue;
				}
				float e = (-h - lo[i]) / ld[i], x = (h - lo[i]) / ld[i], face = -1f;
				if(e > x) { float k = e; e = x; x = k; face = 1f; }
				if(e > t) { t = e; ax = i; sg = face; }
				t1 = MathF.Min(t1, x);
				if(t > t1) return false;
			}
			if(ax < 0)
				return rad > 0f;
			Vector3 ln = Vector3.zero;
			ln[ax] = sg;
			n = (transform.rotation * ln).normalized;
			return true;
		}
	}

	public class ControllerColliderHit
	{
		public CharacterController controller;
		public Collider collider;
		public Vector3 point, normal, moveDirection;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	// An upright capsule; walls block it, it steps onto tops up to stepOffset above its feet and stands on them.
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f, stepOffset = 0.3f, skinWidth = 0.08f;
		public bool isGrounded { get; private set; }

		void shape(out Vector3 c, out float r, out float h)
		{
			Vector3 s = transform.lossyScale;
			c = transform.TransformPoint(center);
			r = radius * max_abs(s.x, s.z);
			h = MathF.Max(height * MathF.Abs(s.y) * 0.5f, r);
		}

		internal override void seg(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 c; float h;
			shape(out c, out r, out h);
			a = c - Vector3.up * (h - r); b = c + Vector3.up * (h - r);
		}

		ControllerColliderHit hit(Collider col, Vector3 p, Vector3 n, Vector3 motion)
		{
			return new ControllerColliderHit { controller = this, collider = col, point = p, normal = n, moveDirection = motion.normalized };
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if(!enabled)
				return CollisionFlags.None;
			Vector3 start = transform.position, c, flat = new Vector3(motion.x, 0f, motion.z);
			float r, h;
			shape(out c, out r, out h);
			float reach = c.y - h + MathF.Max(stepOffset, skinWidth);
			CollisionFlags f = CollisionFlags.None;
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			List<Collider> solid = Physics.live().FindAll(x => !x.isTrigger && !Physics.own(x, transform));
			// The whole motion is applied at once and overlaps are pushed out afterwards, with no
			// sweep along the path as Unity's controller makes, so a collider lying wholly between
			// the start and the end of one move is not met.
			transform.position = start + motion;
			foreach(Collider col in solid) {
				shape(out c, out r, out h);
				Bounds b = col.bounds;
				if(b.max.y <= reach || b.min.y >= c.y + h)
					continue;
				Vector3 q = new Vector3(c.x, Mathf.Clamp(c.y, MathF.Max(b.min.y, c.y - h), MathF.Min(b.max.y, c.y + h)), c.z);
				Vector3 p = col.ClosestPoint(q), d = q - p;
				d.y = 0f;
				float m = d.magnitude;
				if(m >= r)
					continue;
				Vector3 n = m > 1e-5f ? d / m : -flat.normalized;
				Vector3 now = transform.position;
				transform.position += m > 1e-5f ? n * (r - m) : new Vector3(start.x - now.x, 0f, start.z - now.z);
				f |= CollisionFlags.Sides;
				hits.Add(hit(col, p, n, motion));
			}
			shape(out c, out r, out h);
			float feet = c.y - h, top = float.NegativeInfinity;
			Collider ground = null;
			Vector3 gp = Vector3.zero;
			foreach(Collider col in solid) {
				Vector3 p = col.ClosestPoint(new Vector3(c.x, col.bounds.max.y + 1f, c.z)), d = p - c;
				d.y = 0f;
				if(d.magnitude < r && p.y <= reach && feet <= p.y + 1e-3f && p.y > top) {
					top = p.y; ground = col; gp = p;
				}
			}
			isGrounded = ground != null;
			if(isGrounded) {
				transform.position += Vector3.up * (top - feet);
				f |= CollisionFlags.Below;
				hits.Add(hit(ground, gp, Vector3.up, motion));
			}
			foreach(ControllerColliderHit x in hits)
				if(this)
					gameObject.SendMessage("OnControllerColliderHit", x);
			return f;
		}
	}
}
