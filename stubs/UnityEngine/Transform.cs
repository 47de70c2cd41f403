// A stand-in for the Unity engine, not Unity: the transform hierarchy and screen-space UI rects.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[SerializeField] Vector3 m_pos;
		[SerializeField] Quaternion m_rot = Quaternion.identity;
		[SerializeField] Vector3 m_scale = Vector3.one;
		internal Transform m_parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
		public Quaternion localRotation { get { return m_rot; } set { m_rot = value; } }
		public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }
		public Vector3 localEulerAngles { get { return m_rot.eulerAngles; } set { m_rot = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return m_parent is null ? m_pos : m_parent.TransformPoint(m_pos); }
			set { m_pos = m_parent is null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_parent is null ? m_rot : m_parent.rotation * m_rot; }
			set { m_rot = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 lossyScale { get { return m_parent is null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			p = m_pos + m_rot * Vector3.Scale(m_scale, p);
			return m_parent is null ? p : m_parent.TransformPoint(p);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if(!(m_parent is null)) p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_rot) * (p - m_pos);
			return new Vector3(p.x / m_scale.x, p.y / m_scale.y, p.z / m_scale.z);
		}
		public Matrix4x4 localToWorldMatrix {
			get { Matrix4x4 m = Matrix4x4.TRS(m_pos, m_rot, m_scale); return m_parent is null ? m : m_parent.localToWorldMatrix * m; }
		}

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, s = lossyScale;
			Quaternion r = rotation;
			if(!(m_parent is null)) m_parent.children.Remove(this);
			m_parent = p ? p : null;
			if(!(m_parent is null)) m_parent.children.Add(this);
			if(worldPositionStays) {
				position = pos;
				rotation = r;
				Vector3 ps = m_parent is null ? Vector3.one : m_parent.lossyScale;
				m_scale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}

		// A child by name or by path ("a/b"), inactive ones too.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach(string part in n.Split('/')) {
				Transform f = t.children.Find(c => c.name == part);
				if(f is null) return null;
				t = f;
			}
			return t;
		}

		internal void take_over(Transform old)
		{
			m_pos = old.m_pos; m_rot = old.m_rot; m_scale = old.m_scale;
			m_parent = old.m_parent;
			children = old.children;
			foreach(Transform c in children) c.m_parent = this;
			if(!(m_parent is null)) m_parent.children[m_parent.children.IndexOf(old)] = this;
		}
	}

	// Its local position is the anchored position; its world position is in screen pixels.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Unity measures anchoredPosition from the anchors and pivot, so it equals the local
		/// position only in special layouts, not always as here.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// The cam argument and the rect's rotation are ignored, while Unity projects through the
		/// camera when one is given and applies rotation.
		/// </summary>
		public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 screenPoint, Camera cam)
		{
			Vector3 c = rt.position, s = Vector3.Scale(rt.sizeDelta, rt.lossyScale);
			float x = c.x - rt.pivot.x * s.x, y = c.y - rt.pivot.y * s.y;
			return screenPoint.x >= x && screenPoint.x <= x + s.x && screenPoint.y >= y && screenPoint.y <= y + s.y;
		}
	}
}
