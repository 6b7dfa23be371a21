// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and RequireComponent (Unity engine, not available outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type;
		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}

	public class Component : Object
	{
		internal GameObject m_GO;

		public GameObject gameObject { get { return m_GO; } }
		public Transform transform { get { return m_GO.transform; } }
		public T GetComponent<T>() { return m_GO.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GO.GetComponentsInChildren<T>(includeInactive); }
		/// <summary>
		/// A tag that was never defined just gives false here, whereas Unity reports an error for
		/// it.
		/// </summary>
		public bool CompareTag(string tag) { return m_GO.tag == tag; }

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; (object)t != null; t = t.m_Parent)
			{
				T c = t.m_GO.activeInHierarchy ? t.m_GO.GetComponent<T>() : default(T);
				if (c != null) return c;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in m_GO.m_Comps) if (!c.m_Doomed && c is T r) l.Add(r);
			return l.ToArray();
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true, m_Awake, m_On, m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				PlayerLoop.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> m_Routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null) { return Begin(PlayerLoop.Send(this, methodName, value) as IEnumerator, methodName); }

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Routines.ToArray()) if (c.m_Name == methodName) PlayerLoop.End(c);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Routines.ToArray()) PlayerLoop.End(c);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.s_Invokes.Add(new PlayerLoop.Invocation { m_Target = this, m_Name = methodName, m_At = Time.s_Time + time, m_Rate = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.s_Invokes.RemoveAll(i => (object)i.m_Target == this && i.m_Name == methodName);
		}

		internal Coroutine Begin(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!m_GO.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + m_GO.m_Name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Routine = routine, m_Owner = this, m_Name = name };
			m_Routines.Add(c);
			PlayerLoop.s_Routines.Add(c);
			PlayerLoop.Resume(c);
			return c;
		}
	}
}
