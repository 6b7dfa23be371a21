// Stand-in for UnityEngine's Screen, Resolution, ScreenOrientation and SleepTimeout (Unity engine, not available outside Unity).
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class SleepTimeout
	{
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Settable here, with a fixed 720 by 1280 default; Unity's values are read-only.
		/// </summary>
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static float dpi { get; set; } = 320f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool lockCursor { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}
}
