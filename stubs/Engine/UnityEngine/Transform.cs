// Stand-in for UnityEngine's Transform and Space (Unity engine, not available outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_Pos, m_Scale = Vector3.one;
		internal Quaternion m_Rot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return m_Pos; } set { m_Pos = value; } }
		public Quaternion localRotation { get { return m_Rot; } set { m_Rot = value; } }
		public Vector3 localScale { get { return m_Scale; } set { m_Scale = value; } }
		public Vector3 localEulerAngles { get { return m_Rot.eulerAngles; } set { m_Rot = Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public int childCount { get { return m_Children.Count; } }

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_Pos : m_Parent.TransformPoint(m_Pos); }
			set { m_Pos = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_Rot : m_Parent.rotation * m_Rot; }
			set { m_Rot = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 pos = position, scale = Lossy();
				Quaternion rot = rotation;
				bool was = m_GO.activeInHierarchy;
				if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if ((object)value != null) value.m_Children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = (object)value == null ? Vector3.one : value.Lossy();
				m_Scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				if (was != m_GO.activeInHierarchy) PlayerLoop.RefreshTree(m_GO);
			}
		}

		public Transform GetChild(int index) { return m_Children[index]; }
		public Transform FindChild(string name) { return Find(name); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform hit = null;
				foreach (Transform c in t.m_Children) if (c.m_GO.m_Name == part) { hit = c; break; }
				if ((object)(t = hit) == null) return null;
			}
			return t;
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			p = m_Pos + m_Rot * new Vector3(p.x * m_Scale.x, p.y * m_Scale.y, p.z * m_Scale.z);
			return (object)m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_Rot) * (p - m_Pos);
			return new Vector3(Div(p.x, m_Scale.x), Div(p.y, m_Scale.y), Div(p.z, m_Scale.z));
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			Vector3 v = new Vector3(x, y, z);
			position = position + (relativeTo == Space.World ? v : rotation * v);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self) { Turn(Euler(eulerAngles), relativeTo); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) { Turn(Quaternion.AngleAxis(angle, axis), relativeTo); }

		void Turn(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self) m_Rot = m_Rot * q;
			else rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			Vector3 d = target.position - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}

		/// <summary>
		/// Multiplies local scales component-wise and ignores parent rotation, so under rotated
		/// parents the scale kept by the parent setter can differ from Unity's lossyScale.
		/// </summary>
		Vector3 Lossy()
		{
			Vector3 s = m_Scale;
			for (Transform t = m_Parent; (object)t != null; t = t.m_Parent) s = new Vector3(s.x * t.m_Scale.x, s.y * t.m_Scale.y, s.z * t.m_Scale.z);
			return s;
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		static Quaternion Euler(Vector3 e)
		{
			return Quaternion.AngleAxis(e.y, Vector3.up) * Quaternion.AngleAxis(e.x, Vector3.right) * Quaternion.AngleAxis(e.z, Vector3.forward);
		}
	}
}
