/*
 * Builds a fixed table of text settings once, in the static constructor, before the class is first
 * used, and answers lookups by key from it. Values come back only as strings, so callers parse
 * numbers themselves.
 */
using System;
using System.Collections.Generic;

public static class BuildConfig
{
	static BuildConfig()
	{
		// Add throws on a repeated key, so a duplicate here would fail the type initializer and
		// make every later use of the class throw.
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("FacebookInterstitial", "YOUR_FACEBOOK_PLACEMENT_ID");
		dictionary.Add("Version", "1");
		dictionary.Add("Major", "3");
		dictionary.Add("Minor", "2");
		dictionary.Add("AdColonyKey", "YOUR_ADCOLONY_APP_ID");
		dictionary.Add("ChartboostID", "YOUR_CHARTBOOST_APP_ID");
		dictionary.Add("ChartboostSignature", "YOUR_CHARTBOOST_APP_SIGNATURE");
		dictionary.Add("FlurryKey", "YOUR_FLURRY_API_KEY");
		dictionary.Add("UnityAdsID", "YOUR_UNITY_ADS_GAME_ID");
		dictionary.Add("FlurryInterstitialSpace", "GeneralInterstitial");
		dictionary.Add("FlurryVideoSpace", "GeneralVideo");
		dictionary.Add("AdColonyZone", "YOUR_ADCOLONY_ZONE_ID");
		dictionary.Add("AdMobID", "YOUR_ADMOB_AD_UNIT_ID");
		dictionary.Add("SuperSonicAppID", "YOUR_SUPERSONIC_APP_KEY");
		dictionary.Add("GoogleAnalyticsID", "YOUR_GOOGLE_ANALYTICS_TRACKING_ID");
		dictionary.Add("GoogleAnalyticsName", "Miderel Troll Race");
		dictionary.Add("BuildNumber", "1801");
		BuildConfig._data = dictionary;
	}

	/// <summary>
	/// Checking first turns an unknown key into an empty string instead of an exception; matching
	/// is case-sensitive, so "version" misses.
	/// </summary>
	public static string GetData(string key)
	{
		if (BuildConfig._data.ContainsKey(key))
		{
			return BuildConfig._data[key];
		}
		return string.Empty;
	}

	/// <summary>
	/// Matches the Version, Major, Minor and BuildNumber entries with two-digit middle parts: 1, 3,
	/// 2, 1801 give 1.03.02.1801.
	/// </summary>
	public const string Version = "1.03.02.1801";

	public const string ConfigName = "Android";

	private static Dictionary<string, string> _data;
}
