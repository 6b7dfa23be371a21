using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrivaRo.Adverts;
using EvneDor.AdPriority;
using UnityEngine;
using Xunit;

public class AdsAndPurchaseTests : IDisposable
{
	StubServer.GameServer m_Server;
	User m_User;
	MiderelAdverts m_Ads;
	readonly List<AdvertDisplayResult> m_Results = new List<AdvertDisplayResult>();

	public void Dispose()
	{
		m_Server?.Stop();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		Application.RegisterLogCallback(null);
	}


	static void RunUntil(Func<bool> done, int frames = 600)
	{
		Assert.True(World.RunUntil(done, frames));
	}

	// The scene's objects for these jobs on the stand-in server: the debug console (its list empty, as Unity loads it), User,
	// texts, metrics, connectivity, the purchase managers, the generic config, GameController under a parent, and the adverts.
	void Build(Action<User> first = null, bool online = true)
	{
		World.Fresh();
		World.NewProcess();
		m_Server = new StubServer.GameServer(AppContext.BaseDirectory, 0);
		m_Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER", m_Server.Address);
		if (!online) Application.internetReachability = NetworkReachability.NotReachable;
		World.Make<SelsaVan>("SelsaVan").m_PageList = new List<string>();
		m_User = World.Make<User>("User");
		first?.Invoke(m_User);
		World.Make<LocalisationManager>("LocalisationManager");
		World.Make<MetricsManager>("MetricsManager");
		World.Make<ConnectivityMonitor>("ConnectivityMonitor");
		World.Make<InAppPurchaseManager>("InAppPurchaseManager").gameObject.AddComponent<InAppPurchaseRewardManager>();
		World.Make<TR1GenericConfig>("TR1GenericConfig");
		var gc = new GameObject("GameController");
		gc.transform.parent = new GameObject("Game").transform;
		gc.AddComponent<GameController>();
		m_Ads = World.Make<MiderelAdverts>("MiderelAdverts");
		RunUntil(() => StoreFrontManager.StoreFrontsReady && Unibiller.Initialised && m_User.HasSetting("CachedGenericConfiguration")
			&& m_Ads.GetSector(MiderelAdverts.AdSector.SAVE_ME) != null && (!online || Available(MiderelAdverts.AdSector.SAVE_ME)));
	}

	// The shipped plan with one sector's settings (the interstitial's by default) edited, cached as the server's current version, so the server's reply keeps it.
	static Action<User> Plan(Action<AdPriority.AdSectorMetaData> edit, string sector = "GeneralInterstitial")
	{
		return user =>
		{
			var seed = (Dictionary<string, object>)EvneDor.MiniJSON.Json.Deserialize(Resources.Load<TextAsset>("PreCache/Unity5/PreCachedAdverts").text);
			var plan = new AdPriority.GetAdPriorityResponse();
			plan.Deserialise((Dictionary<string, object>)EvneDor.MiniJSON.Json.Deserialize((string)seed["GooglePlay"]));
			edit(plan.Sectors.First(s => s.Name == sector).metaData);
			user.SetSetting("CachedAdvertPriorityList", plan.Serialise());
			user.SetSetting("CachedAdvertPriorityListVersion", plan.DataVersion);
		};
	}

	void Show(MiderelAdverts.AdSector sector)
	{
		int before = m_Results.Count;
		m_Ads.DisplayAdvert(sector, m_Results.Add);
		RunUntil(() => m_Results.Count > before, 30);
	}

	bool Available(MiderelAdverts.AdSector sector) { return m_Ads.IsAdSectorAvailable(sector); }

	static bool Shown(string network) { return FlurryAndroid.Events.Any(e => e.StartsWith("AdvertShown") && e.Contains("[Network, " + network + "]")); }

	// The five providers start; the game-over double coins and coin offer show the plan's video (SuperSonic first)
	// and pay out.
	[Fact]
	public void AdManagerShowsAdsFromThePlanAndTheCallbacksGetTheirResults()
	{
		Build();
		Assert.True(FFSuperSonic.Instance && FFAdMob.Instance && FFChartBoostSuperSonic.Instance && FFFlurryAds.Instance && FFFacebookAudience.Instance);
		var over = new GameObject("GameOverPanel");
		over.SetActive(false);
		GameOverPanel panel = over.AddComponent<GameOverPanel>();
		var coins = new GameObject("Coins").AddComponent<UILabel>();
		coins.text = "40";
		var button = new GameObject("DoubleCoins").AddComponent<UIWidget>();
		button.gameObject.AddComponent<BoxCollider>();
		World.SetField(panel, "m_Coins", coins);
		World.SetField(panel, "m_DoubleCoinsButton", button);
		int gold = m_User.CurrentGold;
		panel.DoubleCoins();
		RunUntil(() => coins.text == "80", 30);
		Assert.True(Shown("SuperSonic"));
		Assert.Equal(gold + 40, m_User.CurrentGold);
		typeof(GameOverPanel).GetMethod("CoinOfferCallback", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { true });
		RunUntil(() => m_User.CurrentGold == gold + 140, 30);
	}

	// The daily cap counts shows; a new day, seen when the plan is loaded again on resume, clears the count, also for
	// a sector after the first in the plan (SaveMe).
	[Fact]
	public void DailyCapStopsTheSectorUntilTheNextDay()
	{
		Build(first: Plan(m => m.impressionsCap = 2, "SaveMe"));
		for (int i = 0; i < 2; i++)
		{
			RunUntil(() => Available(MiderelAdverts.AdSector.SAVE_ME));
			Show(MiderelAdverts.AdSector.SAVE_ME);
		}
		PlayerLoop.Run(5);
		Assert.False(Available(MiderelAdverts.AdSector.SAVE_ME));
		m_User.SetSetting("FuzzyAds_LastInit", DateTime.Now.AddDays(-1).DayOfYear);
		PlayerLoop.SendApplicationPause(false);
		PlayerLoop.SendApplicationPause(false);
		RunUntil(() => Available(MiderelAdverts.AdSector.SAVE_ME));
	}

	// The grace period keeps a sector closed for its hours after the first start.
	[Fact]
	public void GracePeriodKeepsTheSectorClosedAfterFirstStart()
	{
		Build(first: Plan(m => m.gracePeriod = 1));
		PlayerLoop.Run(10);
		Assert.False(Available(MiderelAdverts.AdSector.INTERSTITIAL));
		m_User.SetSetting("FuzzAds_FirstInit", DateTime.Now.AddHours(-2).Ticks);
		Assert.True(Available(MiderelAdverts.AdSector.INTERSTITIAL));
	}

	// Offline with nothing cached the sectors come from the shipped seed, and none is offered while unreachable.
	[Fact]
	public void OfflineStartBuildsTheSectorsFromTheShippedSeed()
	{
		Build(online: false);
		Assert.NotNull(m_Ads.GetSector(MiderelAdverts.AdSector.OFFERWALL));
		Assert.False(m_User.HasSetting("CachedAdvertPriorityList"));
		Assert.False(Available(MiderelAdverts.AdSector.SAVE_ME));
	}

	// A sector whose version or device (Build.BOARD) is blacklisted, or whose minimum version is above the app's, is not built.
	[Theory]
	[InlineData("1.0,1.03.02.1801", "", "")]
	[InlineData("", "other,STANDIN", "")]
	[InlineData("", "", "1.04")]
	public void BlacklistsAndMinimumVersionDropTheSector(string versions, string devices, string minVersion)
	{
		Build(first: Plan(m => { m.versionBlacklist = versions; m.deviceBlacklist = devices; m.minVersion = minVersion; }));
		Assert.Null(m_Ads.GetSector(MiderelAdverts.AdSector.INTERSTITIAL));
		m_Ads.DisplayAdvert(MiderelAdverts.AdSector.INTERSTITIAL, m_Results.Add);
		Assert.Equal(new[] { AdvertDisplayResult.Failed }, m_Results);
		Assert.NotNull(m_Ads.GetSector(MiderelAdverts.AdSector.SAVE_ME));
	}

	// The first ready provider in the plan's order shows the ad: with AdMob off Chartboost (whose result now arrives), then
	// Facebook; with SuperSonic off Flurry's video, whose failed render gives Failed without stopping a later Flurry
	// interstitial from completing; with none ready the caller gets Failed. An ad that never reports
	// (the offer wall) fails three frames after the resume as it closes (once the earlier ads' resumes have settled).
	[Fact]
	public void FirstReadyProviderShowsAndResumeFallsBackToFailed()
	{
		Build(first: Plan(m => { m.impressionsCooldown = 0; m.impressionsCap = 0; }));
		FFAdMob.Instance.setEnabled(false);
		RunUntil(() => Available(MiderelAdverts.AdSector.INTERSTITIAL));
		Show(MiderelAdverts.AdSector.INTERSTITIAL);
		Assert.True(Shown("Chartboost"));
		Assert.False(Shown("AdMob"));
		RunUntil(() => FFChartBoostSuperSonic.Instance.isAvailable(FFAdSector.AdType.Interstitial), 5);
		FFChartBoostSuperSonic.Instance.setEnabled(false);
		Show(MiderelAdverts.AdSector.INTERSTITIAL);
		Assert.True(Shown("FacebookAudience"));
		FFSuperSonic.Instance.setEnabled(false);
		Show(MiderelAdverts.AdSector.SAVE_ME);
		Assert.True(Shown("Flurry"));
		RunUntil(() => Available(MiderelAdverts.AdSector.SAVE_ME));
		m_Ads.DisplayAdvert(MiderelAdverts.AdSector.SAVE_ME, m_Results.Add);
		FFFlurry.onRenderFailed("GeneralVideo");
		Assert.Equal(AdvertDisplayResult.Failed, m_Results.Last());
		PlayerLoop.Run(10);
		FFFlurryAds.Instance.showAd(FFAdSector.AdType.Interstitial, m_Results.Add);
		RunUntil(() => m_Results.Count == 5, 30);
		Assert.Equal(AdvertDisplayResult.Complete, m_Results.Last());

		FFFlurryAds.Instance.setEnabled(false);
		m_Ads.DisplayAdvert(MiderelAdverts.AdSector.SAVE_ME, m_Results.Add);
		Assert.Equal(AdvertDisplayResult.Failed, m_Results.Last());

		FFSuperSonic.Instance.setEnabled(true);
		PlayerLoop.Run(5);
		m_Ads.DisplayAdvert(MiderelAdverts.AdSector.OFFERWALL, m_Results.Add);
		PlayerLoop.Run(3);
		Assert.True(m_Ads.isTakeoverAdActive);
		PlayerLoop.Run(1);
		Assert.False(m_Ads.isTakeoverAdActive);
		Assert.Equal(new[] { AdvertDisplayResult.Complete, AdvertDisplayResult.Complete, AdvertDisplayResult.Complete, AdvertDisplayResult.Failed,
			AdvertDisplayResult.Complete, AdvertDisplayResult.Failed, AdvertDisplayResult.Failed }, m_Results);
	}
}
