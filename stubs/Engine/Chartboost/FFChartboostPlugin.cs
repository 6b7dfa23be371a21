// Stand-in for the game's Android plugin com.brivaro.ffchartboostinterstitials.FFChartboost (Java, reached through AndroidJavaClass): a location caches on a later frame and is used up when shown, full-screen (SdkLater.Show).
using System.Collections.Generic;

internal static class FFChartboostPlugin
{
	internal const string Name = "com.brivaro.ffchartboostinterstitials.FFChartboost";
	static readonly HashSet<string> s_Cached = new HashSet<string>();

	internal static object Call(string method, object[] args)
	{
		string location = args != null && args.Length > 0 ? args[0] as string : null;
		switch (method)
		{
			case "cacheInterstitial": SdkLater.Run(() => s_Cached.Add(location)); break;
			case "hasCachedInterstitial": return s_Cached.Contains(location);
			case "showInterstitial": s_Cached.Remove(location); SdkLater.Show(null, null); break;
		}
		return null;
	}
}
