// Stand-in for the Unity engine: Transform, the parent/child tree with local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
		/// where Unity throws a UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.m_children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		/// <summary>
		/// Nothing here stops p from being this transform or one of its descendants, so such a call
		/// links a cycle into the tree, whereas Unity refuses that reparent with an error.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent)
				return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = m_go.activeInHierarchy;
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null)
				p.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
			}
			Runtime.HierarchyChanged(m_go, was);
		}

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * localRotation : localRotation; }
			set { localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}
		public Vector3 lossyScale { get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, localScale) : localScale; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t != null; t = t.m_parent)
				p = t.localRotation * Vector3.Scale(t.localScale, p) + t.localPosition;
			return p;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null)
				p = m_parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		// Scale-aware vector transform used by the ray tests.
		internal Vector3 InverseTransformVector(Vector3 v)
		{
			if (m_parent != null)
				v = m_parent.InverseTransformVector(v);
			return Div(Quaternion.Inverse(localRotation) * v, localScale);
		}
		static Vector3 Div(Vector3 v, Vector3 s) { return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f); }
	}
}
