// Stand-in for Prime31's Flurry Android plugin (FlurryAndroid, FlurryAndroidManager, FlurryAdSize): keeps logged events; a fetched ad arrives on a later frame and, when shown full-screen (SdkLater.Show), completes and closes on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FlurryAdSize { FULLSCREEN }

public static class FlurryAndroid
{
	internal static readonly List<string> Events = new List<string>();

	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds) { }
	public static void onEndSession() { }
	public static void setAge(int age) { }
	public static void logEvent(string eventName, bool isTimed) { Events.Add(eventName); }
	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) { Events.Add(eventName + " " + string.Join(",", parameters)); }
	public static void endTimedEvent(string eventName) { Events.Add("end " + eventName); }
	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters) { Events.Add("end " + eventName + " " + string.Join(",", parameters)); }
	/// <summary>
	/// Every fetch succeeds here: spaceDidReceiveAdEvent fires on a later frame and the fail and
	/// not-available events never fire, whereas real Flurry fetches over the network and can report
	/// that no ad came.
	/// </summary>
	public static void fetchAdsForSpace(string adSpace, FlurryAdSize adSize) { SdkLater.Run(() => FlurryAndroidManager.Received(adSpace)); }
	public static void displayAd(string adSpace, FlurryAdSize adSize, long timeout) { SdkLater.Show(null, () => FlurryAndroidManager.Shown(adSpace)); }
}

public class FlurryAndroidManager : MonoBehaviour
{
	public static event Action<string> adAvailableForSpaceEvent;
	public static event Action<string> adNotAvailableForSpaceEvent;
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> onApplicationExitEvent;
	public static event Action<string> onRenderFailedEvent;
	public static event Action<string> onVideoCompletedEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	public static event Action<string> spaceDidReceiveAdEvent;

	internal static void Received(string adSpace) { spaceDidReceiveAdEvent?.Invoke(adSpace); }

	internal static void Shown(string adSpace)
	{
		onVideoCompletedEvent?.Invoke(adSpace);
		onAdClosedEvent?.Invoke(adSpace);
	}
}
