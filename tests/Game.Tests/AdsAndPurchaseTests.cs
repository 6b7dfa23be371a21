using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrivaRo.Adverts;
using EvneDor.AdPriority;
using EvneDor.Store.Core;
using Unibill;
using UnityEngine;
using Xunit;

public class AdsAndPurchaseTests : IDisposable
{
	const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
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
	// A config other than the shipped one gets its own Data/.
	void Build(string config = null, Action<User> first = null, bool online = true)
	{
		string dir = World.Fresh(), data = AppContext.BaseDirectory;
		World.NewProcess();
		if (config != null)
		{
			data = Path.Combine(dir, "server");
			Directory.CreateDirectory(Path.Combine(data, "Data"));
			Directory.CreateSymbolicLink(Path.Combine(data, "Resources"), Path.Combine(AppContext.BaseDirectory, "Resources"));
			File.WriteAllText(Path.Combine(data, "Data", "GenericConfiguration.json"), config);
		}
		m_Server = new StubServer.GameServer(data, 0);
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

	// The shipped plan with the interstitial sector's settings edited, cached as the server's current version, so the server's reply keeps it.
	static Action<User> Plan(Action<AdPriority.AdSectorMetaData> edit)
	{
		return user =>
		{
			var seed = (Dictionary<string, object>)EvneDor.MiniJSON.Json.Deserialize(Resources.Load<TextAsset>("PreCache/Unity5/PreCachedAdverts").text);
			var plan = new AdPriority.GetAdPriorityResponse();
			plan.Deserialise((Dictionary<string, object>)EvneDor.MiniJSON.Json.Deserialize((string)seed["GooglePlay"]));
			edit(plan.Sectors.First(s => s.Name == "GeneralInterstitial").metaData);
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

	// J51: the plan comes from the server and is cached, the five providers start, every sector the game names shows an ad
	// and its callback gets Complete; the game-over coin offer and double coins pay out, and offer wall credits reach the gold.
	[Fact]
	public void AdManagerShowsAdsFromThePlanAndTheCallbacksGetTheirResults()
	{
		Build();
		Assert.True(m_User.HasSetting("CachedAdvertPriorityList"));
		Assert.True(FFSuperSonic.Instance && FFAdMob.Instance && FFChartBoostSuperSonic.Instance && FFFlurryAds.Instance && FFFacebookAudience.Instance);
		RunUntil(() => Available(MiderelAdverts.AdSector.INTERSTITIAL));
		Show(MiderelAdverts.AdSector.INTERSTITIAL);
		Assert.True(Shown("AdMob"));
		Assert.False(Available(MiderelAdverts.AdSector.INTERSTITIAL));
		RunUntil(() => FFAdMob.Instance.isAvailable(FFAdSector.AdType.Interstitial), 5);
		foreach (var sector in new[] { MiderelAdverts.AdSector.SAVE_ME, MiderelAdverts.AdSector.START_BOOST, MiderelAdverts.AdSector.WATERFALL, MiderelAdverts.AdSector.DOUBLE_VIDEO })
		{
			RunUntil(() => Available(sector), 10);
			Show(sector);
			Assert.False(m_Ads.isTakeoverAdActive);
		}
		Assert.All(m_Results, r => Assert.Equal(AdvertDisplayResult.Complete, r));
		Assert.True(Shown("SuperSonic"));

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
		Assert.Equal(gold + 40, m_User.CurrentGold);
		typeof(GameOverPanel).GetMethod("CoinOfferCallback", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { true });
		RunUntil(() => m_User.CurrentGold == gold + 140, 30);

		m_Ads.DisplayAdvert(MiderelAdverts.AdSector.OFFERWALL, null);
		RunUntil(() => m_User.CurrentGold == gold + 240, 30);
	}

	// Cooldown from the plan blocks the sector until its seconds have passed since the last ad.
	[Fact]
	public void CooldownBlocksTheSectorUntilItHasPassed()
	{
		Build(first: Plan(m => { m.impressionsCooldown = 60; m.impressionsCap = 0; }));
		RunUntil(() => Available(MiderelAdverts.AdSector.INTERSTITIAL));
		Show(MiderelAdverts.AdSector.INTERSTITIAL);
		PlayerLoop.Run(2);
		Assert.False(Available(MiderelAdverts.AdSector.INTERSTITIAL));
		m_User.SetSetting("FuzzyAds_Cooldown_GeneralInterstitial", DateTime.Now.AddSeconds(-61).Ticks);
		Assert.True(Available(MiderelAdverts.AdSector.INTERSTITIAL));
	}

	// The daily cap counts shows; a new day, seen when the plan is loaded again on resume, clears the count.
	[Fact]
	public void DailyCapStopsTheSectorUntilTheNextDay()
	{
		Build(first: Plan(m => { m.impressionsCooldown = 0; m.impressionsCap = 2; }));
		for (int i = 0; i < 2; i++)
		{
			RunUntil(() => Available(MiderelAdverts.AdSector.INTERSTITIAL));
			Show(MiderelAdverts.AdSector.INTERSTITIAL);
		}
		PlayerLoop.Run(5);
		Assert.False(Available(MiderelAdverts.AdSector.INTERSTITIAL));
		m_User.SetSetting("FuzzyAds_LastInit", DateTime.Now.AddDays(-1).DayOfYear);
		PlayerLoop.SendApplicationPause(false);
		PlayerLoop.SendApplicationPause(false);
		RunUntil(() => Available(MiderelAdverts.AdSector.INTERSTITIAL));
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
	[InlineData("", "", "", true)]
	[InlineData("1.0,1.03.02.1801", "", "", false)]
	[InlineData("", "other,STANDIN", "", false)]
	[InlineData("", "", "1.04", false)]
	public void BlacklistsAndMinimumVersionDropTheSector(string versions, string devices, string minVersion, bool built)
	{
		Build(first: Plan(m => { m.versionBlacklist = versions; m.deviceBlacklist = devices; m.minVersion = minVersion; }));
		Assert.Equal(built, m_Ads.GetSector(MiderelAdverts.AdSector.INTERSTITIAL) != null);
		if (built) return;
		m_Ads.DisplayAdvert(MiderelAdverts.AdSector.INTERSTITIAL, m_Results.Add);
		Assert.Equal(new[] { AdvertDisplayResult.Failed }, m_Results);
		Assert.NotNull(m_Ads.GetSector(MiderelAdverts.AdSector.SAVE_ME));
	}

	// The first ready provider in the plan's order shows the ad: with AdMob off Chartboost (whose result now arrives), then
	// Facebook; with SuperSonic off Flurry's video; with none ready the caller gets Failed. An ad that never reports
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
		Assert.Equal(new[] { AdvertDisplayResult.Complete, AdvertDisplayResult.Complete, AdvertDisplayResult.Complete, AdvertDisplayResult.Failed, AdvertDisplayResult.Failed }, m_Results);
	}

	// Test-only: what a paid Unibill would report. The stand-in never does; this raises its public event's handlers here.
	static void Paid(string productId)
	{
		var handlers = (Action<PurchaseEvent>)typeof(Unibiller).GetField("onPurchaseCompleteEvent", Statics).GetValue(null);
		handlers(new PurchaseEvent { PurchasedItem = Unibiller.AllPurchasableItems.First(i => i.Id == productId), Receipt = "test-receipt" });
	}

	static StoreItem Gold5000() { return StoreFrontManager.GetStoreFront("Gold").Items.First(i => i.Name == "Gold5000"); }

	// J55: verification stays on as the remote config asks; an unpaid purchase grants nothing and reports failure; restore reports its result.
	[Fact]
	public void UnpaidPurchaseGrantsNothingAndRestoreReportsItsResult()
	{
		Build();
		Assert.True(GooglePlayInAppPurchasePlatform.UseVerification);
		int gold = m_User.CurrentGold;
		var answers = new List<bool>();
		StoreFrontManager.PurchaseItem(Gold5000(), answers.Add);
		RunUntil(() => answers.Count > 0, 10);
		PlayerLoop.Run(5);
		Assert.Equal(new[] { false }, answers);
		Assert.Equal(gold, m_User.CurrentGold);

		var panel = new GameObject("MessagePopup");
		MessagePopup popup = panel.AddComponent<MessagePopup>();
		foreach (string label in new[] { "m_HeadingLabel", "m_MessageLabel", "m_ButtonLabel" })
			World.SetField(popup, label, new GameObject(label).AddComponent<UILabel>());
		World.SetField(popup, "m_SingleGroup", new GameObject("Single"));
		World.SetField(popup, "m_DoubleGroup", new GameObject("Double"));
		World.SetField(popup, "m_PositionTweener", panel.AddComponent<TweenPosition>());
		World.SetField(popup, "m_AlphaTweener", panel.AddComponent<TweenAlpha>());
		Unibiller.restoreTransactions();
		RunUntil(() => ((UILabel)World.Field(popup, "m_MessageLabel")).text == LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RestoreSuccess), 10);
	}

	// J55: with verification off in the remote config a paid purchase (raised by the test) reaches User once through
	// InAppPurchaseRewardManager and StoreFrontManager; a later failure no longer reaches the finished purchase's callback.
	[Fact]
	public void PaidPurchaseRewardsUserWhenTheConfigSkipsVerification()
	{
		Build("{\"AndroidReceiptVerification\":false}");
		Assert.False(GooglePlayInAppPurchasePlatform.UseVerification);
		int gold = m_User.CurrentGold;
		var answers = new List<bool>();
		StoreFrontManager.PurchaseItem(Gold5000(), answers.Add);
		Paid("gold_pack_1");
		PlayerLoop.Run(5);
		Assert.Equal(new[] { true }, answers);
		Assert.Equal(gold + 5000, m_User.CurrentGold);
	}

	// J55: with verification on, the server's IAPINVALID grants nothing; a network error during verification
	// counts as verified ("benefit of the doubt", GooglePlayInAppPurchasePlatform) and grants the reward.
	[Fact]
	public void VerificationRejectsAnInvalidReceiptAndPassesOnANetworkError()
	{
		Build();
		int gold = m_User.CurrentGold, failed = 0, succeeded = 0;
		InAppPurchaseManager.Instance.OnPurchaseFailure += () => failed++;
		InAppPurchaseManager.Instance.OnPurchaseSuccess += (id, country, price, receipt, signature) => succeeded++;
		Paid("gold_pack_1");
		RunUntil(() => failed == 1);
		Assert.Equal(0, succeeded);
		Assert.Equal(gold, m_User.CurrentGold);

		m_Server.Stop();
		Paid("gold_pack_1");
		RunUntil(() => succeeded == 1);
		Assert.Equal(gold + 5000, m_User.CurrentGold);
		Assert.Equal(1, failed);
	}
}
