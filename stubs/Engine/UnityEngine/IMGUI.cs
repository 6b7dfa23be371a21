// Stand-in for UnityEngine's immediate-mode GUI (Unity engine, not available outside Unity); it draws nothing; a control whose label the host names in `pressed` is clicked once, else each hands back the value it is given.
namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static bool changed { get; set; }
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
		public static GUISkin skin { get; set; }
		public static string pressed;

		internal static bool Press(string text)
		{
			if (pressed == null || pressed != text) return false;
			pressed = null;
			changed = true;
			return true;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static bool Button(Rect position, string text) { return Press(text); }
		/// <summary>
		/// DragWindow does nothing here, so the rect Window hands back never moves, unlike Unity,
		/// where dragging updates it.
		/// </summary>
		public static void DragWindow() { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Press(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Press(text) ? !value : value; }
		/// <summary>
		/// Hands back value even when it lies outside leftValue to rightValue, where Unity's slider
		/// clamps it into that range.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { int i = System.Array.IndexOf(texts, GUI.pressed); return i >= 0 && GUI.Press(texts[i]) ? i : selected; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
	}

	public sealed class GUILayoutOption { }

	public class GUILayoutUtility
	{
		/// <summary>
		/// Always an empty Rect here, whereas Unity gives the rect of the last laid-out control.
		/// </summary>
		public static Rect GetLastRect() { return new Rect(); }
	}

	public sealed class GUISkin : ScriptableObject { }

	public sealed class GUIStyle
	{
		public static implicit operator GUIStyle(string name) { return new GUIStyle(); }
	}

	public sealed class Event
	{
		public static Event current { get; } = new Event();
		public EventType type { get; set; }
	}
}
