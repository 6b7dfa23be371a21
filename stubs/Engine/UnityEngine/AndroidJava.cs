// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (Unity engine, not available outside Unity): logs each call and answers as a plain device with nothing to download.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal static readonly Dictionary<string, Func<string, object[], object>> s_Plugins = new Dictionary<string, Func<string, object[], object>> { { FFChartboostPlugin.Name, FFChartboostPlugin.Call } };
		readonly string m_Name;

		public AndroidJavaObject(string className, params object[] args) { m_Name = className; }

		public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { Answer<object>(fieldName + " = " + val); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }
		public void Call(string methodName, params object[] args) { Answer<object>(methodName); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Answer<object>(methodName, args); }
		public void Dispose() { }

		/// <summary>
		/// No Java runs here: each member is logged and gets the answer of the handler registered
		/// for the class, else a new object named after the member, else default; android.os.Build
		/// strings get a fixed text.
		/// </summary>
		T Answer<T>(string member, object[] args = null)
		{
			Debug.Log("[AndroidJava] " + m_Name + "." + member);
			Func<string, object[], object> plugin;
			if (s_Plugins.TryGetValue(m_Name, out plugin)) { object r = plugin(member, args); return r is T ? (T)r : default(T); }
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_Name + "." + member);
			if (typeof(T) == typeof(string) && m_Name == "android.os.Build") return (T)(object)"standin";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
