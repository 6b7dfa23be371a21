// The Unity engine stand-in's own frame driver (stands in for Unity's native player loop and scene loading); called by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal class Invocation
		{
			public MonoBehaviour m_Target;
			public string m_Name;
			public float m_At, m_Rate;
		}

		public static Action<string> SceneBuilder;
		public static string LoadedLevelName;
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Scripts = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> s_Starts = new List<MonoBehaviour>();
		internal static List<Coroutine> s_Routines = new List<Coroutine>();
		internal static List<Invocation> s_Invokes = new List<Invocation>();
		internal static List<Object> s_Doomed = new List<Object>();
		internal static List<Animation> s_Animations = new List<Animation>();
		static Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool s_InStep, s_Loading;
		static string s_NextScene;

		public static void Run(int frames, float seconds = 1f / 60f)
		{
			for (int i = 0; i < frames; i++) Step(seconds);
		}

		/// <summary>
		/// Sends Update, LateUpdate and OnGUI but never FixedUpdate. OnGUI goes out once per frame,
		/// whereas Unity calls FixedUpdate on its fixed timestep and calls OnGUI once per GUI
		/// event, often several times a frame.
		/// </summary>
		public static void Step(float seconds)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.realtimeSinceStartup += seconds;
			Time.s_Time += Time.deltaTime;
			Time.fixedTime = (float)Math.Floor(Time.s_Time / 0.02f) * 0.02f;
			s_InStep = true;
			try
			{
				Flush();
				RunStarts();
				Call("Update");
				foreach (Invocation i in s_Invokes.ToArray())
				{
					if (Time.s_Time < i.m_At) continue;
					i.m_At += i.m_Rate;
					Send(i.m_Target, i.m_Name);
				}
				RunRoutines(false);
				foreach (Animation a in s_Animations.ToArray()) if (!a.Tick()) s_Animations.Remove(a);
				Call("LateUpdate");
				Call("OnPreRender", b => (object)b.GetComponent<Camera>() != null);
				GUI.changed = false;
				Call("OnGUI");
				Flush();
				RunRoutines(true);
				Flush();
			}
			finally
			{
				s_InStep = false;
				Input.NextFrame();
			}
			if (s_NextScene != null)
			{
				string name = s_NextScene;
				s_NextScene = null;
				Load(name);
			}
			s_Objects.RemoveAll(g => g.m_Dead);
			s_Scripts.RemoveAll(b => b.m_Dead);
			s_Routines.RemoveAll(c => c.m_Done);
		}

		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in s_Scripts.ToArray())
			{
				if (b.m_Awake && !b.m_Dead && b.m_GO.activeInHierarchy) Send(b, "OnApplicationPause", paused);
			}
		}

		public static void LoadScene(string name)
		{
			if (s_InStep) s_NextScene = name;
			else Load(name);
		}

		public static GameObject Prefab(GameObject asset)
		{
			asset.m_Asset = true;
			RefreshTree(asset);
			return asset;
		}

		public static void Reset()
		{
			foreach (GameObject g in s_Objects.ToArray()) if ((object)g.transform.m_Parent == null && !g.m_Asset) Kill(g);
			s_Objects.Clear();
			s_Scripts.Clear();
			s_Starts.Clear();
			s_Routines.Clear();
			s_Invokes.Clear();
			s_Doomed.Clear();
			s_Animations.Clear();
			s_NextScene = LoadedLevelName = null;
			s_InStep = s_Loading = false;
			Time.frameCount = 0;
			Time.s_Time = Time.deltaTime = Time.unscaledDeltaTime = Time.fixedTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			PlayerPrefs.s_Data = null;
			Application.s_LogCallback = null;
		}

		static void Load(string name)
		{
			foreach (GameObject g in s_Objects.ToArray()) if ((object)g.transform.m_Parent == null && !g.m_Keep && !g.m_Asset) Kill(g);
			Flush();
			LoadedLevelName = name;
			s_Loading = true;
			try
			{
				if (SceneBuilder != null) SceneBuilder(name);
			}
			finally
			{
				s_Loading = false;
			}
			foreach (GameObject g in s_Objects.ToArray()) if ((object)g.transform.m_Parent == null) RefreshTree(g);
		}

		static void Flush()
		{
			while (s_Doomed.Count > 0)
			{
				Object[] l = s_Doomed.ToArray();
				s_Doomed.Clear();
				foreach (Object o in l) Kill(o);
			}
		}

		static void RunStarts()
		{
			while (s_Starts.Count > 0)
			{
				MonoBehaviour[] l = s_Starts.ToArray();
				s_Starts.Clear();
				foreach (MonoBehaviour b in l)
				{
					if (!b.m_On || b.m_Started || b.m_Dead) continue;
					b.m_Started = true;
					if (Send(b, "Start") is IEnumerator e) b.StartCoroutine(e);
				}
			}
		}

		static void Call(string message, Func<MonoBehaviour, bool> only = null)
		{
			foreach (MonoBehaviour b in s_Scripts.ToArray()) if (b.m_On && b.m_Started && !b.m_Doomed && (only == null || only(b))) Send(b, message);
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Routines.ToArray()) if (!c.m_Done && Ready(c, endOfFrame)) Resume(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.m_Frame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.s_Time >= c.m_Until;
			if (w is Coroutine k) return k.m_Done;
			if (w == null) return true;
			PropertyInfo p = w.GetType().GetProperty("isDone");
			if (p != null && p.GetValue(w) is bool done) return done;
			p = w.GetType().GetProperty("keepWaiting");
			return !(p != null && p.GetValue(w) is bool wait && wait);
		}

		internal static void Resume(Coroutine c)
		{
			c.m_Frame = Time.frameCount;
			c.m_Wait = null;
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_Done) return;
			if (!more)
			{
				End(c);
				return;
			}
			object y = c.m_Routine.Current;
			if (y is WaitForSeconds w) c.m_Until = Time.s_Time + w.m_Seconds;
			else if (y is IEnumerator e) y = c.m_Owner.Begin(e, null);
			c.m_Wait = y;
		}

		internal static void End(Coroutine c)
		{
			c.m_Done = true;
			c.m_Owner.m_Routines.Remove(c);
		}

		internal static void RefreshTree(GameObject g)
		{
			foreach (Component c in g.m_Comps.ToArray()) if (c is Behaviour b) Refresh(b);
			foreach (Transform t in g.transform.m_Children.ToArray()) RefreshTree(t.m_GO);
		}

		internal static void Refresh(Behaviour b)
		{
			if (s_Loading || b.m_Dead) return;
			MonoBehaviour mb = b as MonoBehaviour;
			if (!b.m_Awake && b.m_GO.activeInHierarchy && !b.m_Doomed)
			{
				b.m_Awake = true;
				if (mb != null) Send(mb, "Awake");
			}
			bool active = b.m_GO.activeInHierarchy && !b.m_Doomed;
			if (!active && mb != null) mb.StopAllCoroutines();
			bool on = active && b.m_Enabled;
			if (on == b.m_On) return;
			b.m_On = on;
			if (b is Animation a) a.Enabled(on);
			if (mb == null) return;
			if (on && !b.m_Started) s_Starts.Add(mb);
			Send(mb, on ? "OnEnable" : "OnDisable");
		}

		internal static void Kill(Object o)
		{
			if (o.m_Dead) return;
			o.m_Doomed = true;
			if (o is GameObject g)
			{
				foreach (Component c in g.m_Comps.ToArray()) Kill(c);
				foreach (Transform t in g.transform.m_Children.ToArray()) Kill(t.m_GO);
				Transform p = g.transform.m_Parent;
				if ((object)p != null) p.m_Children.Remove(g.transform);
				g.transform.m_Parent = null;
			}
			else if (o is MonoBehaviour mb)
			{
				if (mb.m_On)
				{
					mb.m_On = false;
					Send(mb, "OnDisable");
				}
				mb.StopAllCoroutines();
				if (mb.m_Awake) Send(mb, "OnDestroy");
				s_Invokes.RemoveAll(i => (object)i.m_Target == mb);
			}
			if (o is Component k && !(o is Transform)) k.m_GO.m_Comps.Remove(k);
			o.m_Dead = true;
		}

		internal static object Send(Object target, string name, params object[] args)
		{
			Type type = target.GetType();
			MethodInfo m;
			if (!s_Methods.TryGetValue((type, name, args.Length), out m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != null; t = t.BaseType)
				{
					foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (c.Name == name && !c.ContainsGenericParameters && c.GetParameters().Length <= args.Length) { m = c; break; }
					}
				}
				s_Methods[(type, name, args.Length)] = m;
			}
			if (m == null) return null;
			int n = m.GetParameters().Length;
			try
			{
				return m.Invoke(target, n == args.Length ? args : args[..n]);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}
}
