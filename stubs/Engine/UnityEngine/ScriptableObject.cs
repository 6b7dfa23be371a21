// Stand-in for UnityEngine's ScriptableObject (Unity engine, not available outside Unity).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T o = (T)Activator.CreateInstance(typeof(T), true);
			PlayerLoop.Send(o, "Awake");
			PlayerLoop.Send(o, "OnEnable");
			return o;
		}
	}
}
