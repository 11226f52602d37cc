// Stand-in for the Unity engine (UnityEngine.Transform): plain, no rendering.
// Local position/rotation/scale with a parent chain; world values are computed from the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		/// <summary>
		/// Each axis is the product of the parents' scales on that axis, and rotation is not taken
		/// into account; Unity's lossyScale also folds in a rotated parent's scale, so the two
		/// differ once a scaled parent is rotated.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				if (m_Parent == null) return m_LocalScale;
				Vector3 p = m_Parent.lossyScale;
				return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			}
		}

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		// ---- hierarchy ----
		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent)) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: cannot make a transform a child of itself"); return; }
			Vector3 wp = Vector3.zero; Quaternion wr = Quaternion.identity; Vector3 ws = Vector3.one;
			if (worldPositionStays) { wp = position; wr = rotation; ws = lossyScale; }
			EngineHost.ChangeActivation(m_GameObject, () =>
			{
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = p;
				if (p != null) p.m_Children.Add(this);
			});
			if (p != null && p.m_GameObject.m_InScene && !m_GameObject.m_InScene)
				EngineHost.EnterScene(m_GameObject);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				if (p == null) m_LocalScale = ws;
				else
				{
					Vector3 ps = p.lossyScale;
					m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
				}
			}
		}

		/// <summary>
		/// A transform without a parent always reports 0 in this stub; Unity returns its position
		/// among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// For a transform without a parent the call does nothing; Unity moves a root object
			// within the scene's list of roots.
			if (m_Parent == null) return;
			List<Transform> l = m_Parent.m_Children;
			l.Remove(this);
			if (index < 0) index = 0;
			if (index > l.Count) index = l.Count;
			l.Insert(index, this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true);
		}

		// Find("a/b"): a path of child names below this transform (inactive children included).
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in cur.m_Children)
					if (!c.m_Destroyed && c.m_GameObject.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		// ---- space conversion ----
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 r = Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition);
			return new Vector3(Div(r.x, m_LocalScale.x), Div(r.y, m_LocalScale.y), Div(r.z, m_LocalScale.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// ---- movement ----
		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null) position += relativeTo.TransformDirection(translation);
			else position += translation;
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}
}
