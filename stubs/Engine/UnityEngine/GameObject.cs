// Stand-in for UnityEngine's GameObject (Unity engine, not available outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Comps = new List<Component>();
		internal bool m_Active = true, m_Keep, m_Asset;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			PlayerLoop.s_Objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, while Unity reports an error when a tag that is not defined
		/// is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get { return m_Active && !m_Dead && !m_Asset && ((object)m_Transform.m_Parent == null || m_Transform.m_Parent.m_GO.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			PlayerLoop.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

		internal Component Add(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (!r.m_Type.IsAbstract && (object)Get(r.m_Type) == null) Add(r.m_Type);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			FillSerialized(c);
			Attach(c);
			if (c is Behaviour b) PlayerLoop.Refresh(b);
			return c;
		}

		internal void Attach(Component c)
		{
			c.m_GO = this;
			m_Comps.Add(c);
			if (c is MonoBehaviour mb) PlayerLoop.s_Scripts.Add(mb);
		}

		internal Component Get(Type type)
		{
			foreach (Component c in m_Comps) if (!c.m_Doomed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Comps) if (!c.m_Doomed && c is T r) return r;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> l = new List<T>();
			Collect(l, includeInactive);
			return l.ToArray();
		}

		void Collect<T>(List<T> l, bool all)
		{
			if (m_Doomed || !all && !activeInHierarchy) return;
			foreach (Component c in m_Comps) if (!c.m_Doomed && c is T r) l.Add(r);
			foreach (Transform t in m_Transform.m_Children) t.m_GO.Collect(l, all);
		}

		/// <summary>
		/// Matches the whole name only, so a name containing '/' is not read as a hierarchy path as
		/// Unity does.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in PlayerLoop.s_Objects) if (!g.m_Doomed && g.m_Name == name && g.activeInHierarchy) return g;
			return null;
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in m_Comps.ToArray()) if (c is MonoBehaviour mb && !mb.m_Dead) PlayerLoop.Send(mb, methodName, value);
		}
	}
}
