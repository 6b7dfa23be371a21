using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BrivaRo.Adverts;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine: no objects, a new save folder, no singletons left from another test.
static class World
{
	public static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Restart(dir);
		return dir;
	}

	// A restart of the game: everything unloaded, singletons and run-time state gone, unsaved prefs lost.
	public static void Restart(string dir)
	{
		Scenes.Forget();
		Application.persistentDataPath = dir;
		// No test reaches the seed server: without a stand-in server the game is pointed at a closed loopback port.
		if (Environment.GetEnvironmentVariable("GAME_SERVER") == null) Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:1");
	}

	// Frames at 1/60 s, with real time between them for replies over HTTP, until done (at most `frames`); says whether it got there.
	public static bool RunUntil(Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++) { PlayerLoop.Step(1 / 60f); System.Threading.Thread.Sleep(5); }
		return done();
	}

	public static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
	}

	public static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}

	// A new process: the statics of the ad stack, the store, the identifier and the SDK stand-ins start empty.
	public static void NewProcess()
	{
		const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (Type t in new[] { typeof(SelnoRelAdManager), typeof(FFFlurry), typeof(FFAdMob), typeof(FFSuperSonic), typeof(FFFlurryAds), typeof(FFChartBoostSuperSonic), typeof(FFFacebookAudience), typeof(StoreFrontManager), typeof(InAppPurchaseManager), typeof(ConnectivityMonitor), typeof(Unibiller), typeof(SupersonicEvents), typeof(FlurryAndroidManager), typeof(Prime31.AdMob), typeof(FB), typeof(AnonymousIdentifierManager) })
			foreach (FieldInfo f in t.GetFields(statics))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		object agent = Supersonic.Agent;
		foreach (FieldInfo f in agent.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) f.SetValue(agent, false);
		((HashSet<string>)typeof(FFChartboostPlugin).GetField("s_Cached", statics).GetValue(null)).Clear();
		FlurryAndroid.Events.Clear();
		GoogleAnalyticsV3.Hits.Clear();
		Social.Progress.Clear();
	}
}
