// Stand-in for UnityEngine's Time (Unity engine, not available outside Unity): a simulated clock advanced by PlayerLoop.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}
}
