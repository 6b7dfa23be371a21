// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode (Unity engine, not available outside Unity): answers from state the host and tests set.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { A, D, S, W, UpArrow, DownArrow, LeftArrow, RightArrow, Escape, RightAlt }
	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static HashSet<string> s_Held = new HashSet<string>(), s_Down = new HashSet<string>();
		static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static bool s_Mouse;

		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key.ToString()); }
		/// <summary>
		/// Matches stored names exactly, such as "Escape" for keys set by KeyCode; Unity expects
		/// its own key names, like "escape".
		/// </summary>
		public static bool GetKeyDown(string name) { return s_Down.Contains(name); }
		public static bool GetMouseButton(int button) { return button == 0 && s_Mouse; }
		/// <summary>
		/// An axis never set gives 0 here, while Unity throws for an axis not set up.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }

		public static void SetKey(KeyCode key, bool down) { SetKey(key.ToString(), down); }
		public static void SetKey(string name, bool down)
		{
			if (!down) s_Held.Remove(name);
			else if (s_Held.Add(name)) s_Down.Add(name);
		}
		public static void SetTouches(params Touch[] list) { touches = list ?? new Touch[0]; }
		public static void SetMouse(Vector3 position, bool down) { mousePosition = position; s_Mouse = down; }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
		public static void NextFrame() { s_Down.Clear(); touches = new Touch[0]; }
	}
}
