using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using BrivaRo.Adverts;
using StubServer;
using Unibill;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The services' jobs from the host's start, against the stand-in server and the SDK stand-ins.
public class ServicesJobsTests : IDisposable
{
	const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	readonly StringBuilder m_Log = new StringBuilder();
	GameServer m_Server;
	HostInput m_Host;

	public void Dispose()
	{
		m_Server?.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}


	// The stand-in server on its own copy of the data (edited), then the host from "preload" to the main menu with the store ready.
	void Boot(Func<string, string> edit = null)
	{
		m_Server?.Stop();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		string data = Path.Combine(dir, "server");
		foreach (string f in new[] { "Resources", "Data" }.SelectMany(d => Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, d), "*", SearchOption.AllDirectories)))
		{
			string to = Path.Combine(data, Path.GetRelativePath(AppContext.BaseDirectory, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.WriteAllText(to, (edit ?? (s => s))(File.ReadAllText(f)));
		}
		Directory.CreateDirectory(Path.Combine(dir, "save"));
		World.NewProcess();
		m_Server = new GameServer(data, 0);
		m_Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER", m_Server.Address);
		m_Host = new HostInput(Path.Combine(dir, "save"));
		m_Log.Clear();
		Run("boot");
		Until(() => Shows("[MainMenu]") && Logged("Unibill succesfully started") && User.Instance.HasSetting("CachedGenericConfiguration")
			&& MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.WATERFALL), 3000);
	}

	string Run(string line)
	{
		string o = m_Host.Run(line);
		m_Log.Append(o);
		return o;
	}

	void Until(Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			Run("wait 1");
			Thread.Sleep(3);
		}
		Assert.True(done(), m_Log.ToString().Substring(Math.Max(0, m_Log.Length - 3000)));
	}

	bool Logged(string text) { return m_Log.ToString().Contains(text); }
	string[] Lines(string what) { return m_Log.ToString().Split('\n').Where(l => l.Contains(what)).ToArray(); }
	static bool Shows(string text) { return HostInput.Screen().Contains(text); }
	static int Gold { get { return User.Instance.CurrentGold; } }
	static bool Setting(string key) { bool b; User.Instance.GetSetting(key, out b); return b; }

	// A menu and back to the main menu, which runs MainMenu.PostFadeInterstitial after the fade.
	void Visit(string open, string panel)
	{
		Run("tap MainMenu " + open);
		Until(() => Shows("[" + panel + "]"));
		Run("wait 12");
		Run("tap " + panel + " BackPressed");
		Until(() => Shows("[MainMenu]") && !Shows("[" + panel + "]"));
		Run("wait 20");
	}

	// Each return to the main menu counts a visit; the first shows an interstitial (the plan's 180 s
	// cooldown blocks the next until it has passed, then AdMob, loaded again on the resume, shows the next); the cross-promo
	// document and bundle come from the stand-in server and the popup shows on every third visit, resetting the count; its
	// Install button opens the link.
	[Fact]
	public void ReturnToMenuShowsAnInterstitialThenTheCrossPromoFromTheBundle()
	{
		Boot();
		Assert.True(FFBundleManager.Initialized);
		Assert.False(Logged("Failed downloading bundle"));
		Assert.Equal(24f, DalraLor.CrossPromoPopup.Instance.PromoConfig.MinFrequencyHours);
		string id = AnonymousIdentifierManager.AnonymousIdentifier;
		Visit("SettingsButtonPressed", "Settings");
		Assert.Contains("[Advert]Shwoing advert with provider: AdMob", m_Log.ToString());
		Assert.Contains(FlurryAndroid.Events, e => e.StartsWith("AdvertShown") && e.Contains("[Network, AdMob]"));
		Until(() => DalraLor.CrossPromoPopup.Instance.ReadyToShow);
		Visit("WaterfallPressed", "Waterfall");
		Assert.False(Shows("PromoPopup"));
		int count;
		User.Instance.GetSetting("CrossPromoIntervalCount", out count);
		Assert.Equal(2, count);
		Visit("SettingsButtonPressed", "Settings");
		Assert.True(Shows("[PromoPopup(Clone)]"));
		User.Instance.GetSetting("CrossPromoIntervalCount", out count);
		Assert.Equal(0, count);
		Assert.Single(Lines("Shwoing advert with provider"));
		Assert.Equal(id, AnonymousIdentifierManager.AnonymousIdentifier);
		Run("tap Install");
		Assert.Contains("Application.OpenURL: https://www.example.com/", m_Log.ToString());
		Until(() => !Shows("PromoPopup"), 5);
		User.Instance.SetSetting("FuzzyAds_Cooldown_GeneralInterstitial", DateTime.Now.AddSeconds(-181).Ticks);
		Visit("SettingsButtonPressed", "Settings");
		Assert.Equal(2, Lines("Shwoing advert with provider: AdMob").Length);
	}

	// The video ladder lists the waterfall's prizes with only the first step open; a watched video pays that
	// step's prize and opens the next; the offer wall's credits reach the gold; the offer wall button (DisableWithoutSector)
	// and the flashing ladder button (FlashIfVideoAvailable) follow availability.
	[Fact]
	public void VideoLadderAndOfferWallPayAndIndicatorsFollowAvailability()
	{
		Boot();
		GameObject button = ((GameObject[])World.Field(Object.FindObjectOfType<DisableWithoutSector>(), "m_TargetObjects"))[0];
		TweenAlpha flash = (TweenAlpha)World.Field(Object.FindObjectOfType<FlashIfVideoAvailable>(), "m_Tween");
		Until(() => button.activeSelf && flash.enabled, 90);
		Application.internetReachability = NetworkReachability.NotReachable;
		Until(() => !button.activeSelf && !flash.enabled, 90);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Until(() => button.activeSelf && flash.enabled, 90);

		int gold = Gold;
		Run("tap MainMenu WaterfallPressed");
		Until(() => Shows("WaterfallRow"));
		Assert.True(Shows("m_IndexLabel=1, m_RewardLabel=250"));
		var steps = (List<WaterfallListItem>)World.Field(WaterfallMenu.Instance, "m_WaterfallItems");
		Func<int, string, bool> shown = (i, f) => ((GameObject)World.Field(steps[i], f)).activeSelf;
		Assert.True(shown(0, "m_ButtonEnabled") && !shown(1, "m_ButtonEnabled") && shown(1, "m_LockSprite"));
		Run("tap WaterfallRow PlayPressed");
		Until(() => Gold == gold + 250, 30);
		Assert.True(!shown(0, "m_ButtonEnabled") && !shown(1, "m_LockSprite") && shown(2, "m_LockSprite"));
		Assert.Contains("m_UserGoldLabel=" + (gold + 250), HostInput.Screen());
		Until(() => shown(1, "m_ButtonEnabled"), 120);
		Run("tap WaterfallRow:1 PlayPressed");
		Until(() => User.Instance.GetUtilityCount(typeof(EvneDor.MiderelTrollRace.StoreItems.Battery)) == 1, 120);
		int step;
		User.Instance.GetSetting("WaterfallIndex", out step);
		Assert.Equal(2, step);
		Run("tap Waterfall FreeGoldPressed");
		Until(() => Gold == gold + 350, 30);
		Assert.Contains("Free Gold Pressed [MenuName, Waterfall]", FlurryAndroid.Events);
		Assert.Contains("event category=Free Gold;action=Pressed;label=Pressed;value=1;", GoogleAnalyticsV3.Hits);
	}

	// Google Play sign-in at start, the achievements and leaderboard UIs; a run sets the crash check flag
	// (the plan's CRASH_TEST_INDEX_1) and clears it 5 s later; quitting the run reports each achievement's progress
	// and sends the run's events to Flurry and Google Analytics. The trolley shop then grants the part the run's achievement pays for.
	[Fact]
	public void RunReportsAchievementsAndMetricsAndTheCrashCheckClears()
	{
		Boot(s => s.Replace("AdFlags\\\":\\\"\\\"", "AdFlags\\\":\\\"CRASH_TEST_INDEX_1\\\""));
		Assert.True(FAchievementManager.Instance.LoggedIn);
		Run("tap MainMenu AcheivementsPressed");
		Assert.Contains("[Social] achievements UI", m_Log.ToString());
		Run("tap MainMenu _LeaderboardRequest true");
		Assert.Contains("[Social] leaderboard UI", m_Log.ToString());
		Assert.False(Setting("CrashCheckActive"));
		User.Instance.SetSetting("ShowTutorial", false);

		Run("tap MainMenu PlayButtonPressed");
		Until(() => Shows("[GameHUD]") && Setting("CrashCheckActive"), 60);
		int armed;
		User.Instance.GetSetting("LocalTriggerIndex", out armed);
		Assert.Equal(1, armed);
		Until(() => !Setting("CrashCheckActive"), 200);
		Run("tap GameHUD PausePressed");
		Run("tap GameHUD QuitPressed");
		Until(() => Shows("[MainMenu]") && !Shows("[GameHUD]"));

		int total;
		User.Instance.GetSetting("distance_total", out total);
		Assert.InRange(total, 11, 100000);
		Assert.Equal(100, Social.Progress["achievement_distance_1"]);
		Assert.Equal(total / 100.0, Social.Progress["achievement_distance_total"], 3);
		Assert.Contains("achievement_coins_collected", Social.Progress.Keys);
		Assert.DoesNotContain("achievement_jackpot", Social.Progress.Keys);
		Assert.Contains("event category=Run_Complete;action=Complete;label=Complete;value=1;", GoogleAnalyticsV3.Hits);
		Assert.Contains(FlurryAndroid.Events, e => e.StartsWith("Runs ") && e.Contains("[EndReason,"));

		Assert.False(TrolleyConfiguration.IsBodyUnlocked("rock"));
		Run("tap MainMenu ShopsButtonPressed");
		Until(() => Shows("[Shop]"));
		Run("wait 12");
		Run("tap Shop SetStoreTrolley");
		Until(() => TrolleyConfiguration.IsBodyUnlocked("rock"));
	}

	// The Facebook button logs in as the stand-in user, whose id becomes the identifier the server signs in,
	// and pays 3000 once; the next press opens the page; the settings toggle logs out (a new anonymous identifier) and in
	// again (no second reward).
	[Fact]
	public void FacebookLoginPaysOnceAndTheToggleLogsOutAndIn()
	{
		Boot();
		var sessions = (Dictionary<string, string>)typeof(GameServer).GetField("m_Sessions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Server);
		Assert.True(FacebookInit.isInit);
		int gold = Gold;
		Run("tap MainMenu FacebookPressed");
		Until(() => Gold == gold + 3000);
		string me = FB.UserId;
		Assert.Equal(me, AnonymousIdentifierManager.AnonymousIdentifier);
		Assert.Contains(me, sessions.Values);
		Assert.True(FB.IsLoggedIn && FacebookLoginManager.Instance.HasEverConnected);
		Assert.Contains("Application.OpenURL", Run("tap MainMenu FacebookPressed"));

		Run("tap MainMenu SettingsButtonPressed");
		Until(() => Shows("[Settings]"));
		Run("wait 12");
		Run("slide FacebookToggle/Slider 0");
		Until(() => !FB.IsLoggedIn && AnonymousIdentifierManager.AnonymousIdentifier != me);
		Until(() => sessions.ContainsValue(AnonymousIdentifierManager.AnonymousIdentifier) && !AnonymousIdentifierManager.AnonymousIdentifierIsProvisional);
		Run("slide FacebookToggle/Slider 1");
		Until(() => FB.IsLoggedIn && AnonymousIdentifierManager.AnonymousIdentifier == me);
		Run("tap Settings BackPressed");
		Until(() => Shows("[MainMenu]") && !Shows("[Settings]"));
		Run("wait 5");
		Assert.Equal(gold + 3000, Gold);
	}

	// Test-only: what a paid Unibill would report, on the frame the biller answers (the stand-in itself answers unpaid).
	static void PaidOnNextAnswer(string productId)
	{
		SdkLater.Run(() => ((Action<PurchaseEvent>)typeof(Unibiller).GetField("onPurchaseCompleteEvent", Statics).GetValue(null))(
			new PurchaseEvent { PurchasedItem = Unibiller.AllPurchasableItems.First(i => i.Id == productId), Receipt = "test-receipt" }));
	}

	// Online the store data, Unibill and the purchase managers are ready; a gold pack tap is answered unpaid and
	// grants nothing (no message); a paid one goes to the server's verification, which rejects it; a network error during
	// verification counts as verified and grants it; with verification off in the remote configuration the pack reaches User
	// and the shop's gold once; restore reports its result.
	[Fact]
	public void GoldPackIsUnpaidOrVerifiedAndRestoreReportsItsResult()
	{
		Boot();
		Assert.True(GooglePlayInAppPurchasePlatform.UseVerification);
		Assert.True(GameController.Instance.HasInternet && (bool)World.Field(InAppPurchaseManager.Instance, "preparationIsComplete"));
		int gold = Gold, failures = 0;
		InAppPurchaseManager.Instance.OnPurchaseFailure += () => failures++;
		Run("tap MainMenu ShopsButtonPressed");
		Until(() => Shows("[Shop]"));
		Run("tap Shop SetStoreGold");
		Until(() => Shows("GoldRow"));
		Run("tap GoldRow@5000 BuyPressed");
		Until(() => failures == 1, 10);
		Run("wait 10");
		Assert.False(Shows("[MessagePopup]"));
		PaidOnNextAnswer("gold_pack_1");
		Run("tap GoldRow@5000 BuyPressed");
		Until(() => Logged("receipt verification check is not properly signed"));
		Assert.Equal(gold, Gold);
		m_Server.Stop();
		failures = 0;
		PaidOnNextAnswer("gold_pack_1");
		Until(() => Gold == gold + 5000);
		Assert.Equal(0, failures);

		Boot(s => s.Replace("\"AndroidReceiptVerification\":true", "\"AndroidReceiptVerification\":false"));
		Assert.False(GooglePlayInAppPurchasePlatform.UseVerification);
		gold = Gold;
		Run("tap MainMenu ShopsButtonPressed");
		Until(() => Shows("[Shop]"));
		Run("tap Shop SetStoreGold");
		Until(() => Shows("GoldRow"));
		PaidOnNextAnswer("gold_pack_1");
		Run("tap GoldRow@5000 BuyPressed");
		Until(() => Gold == gold + 5000, 10);
		Assert.Contains("m_UserGoldLabel=" + (gold + 5000), HostInput.Screen());
		Run("wait 10");
		Assert.Equal(gold + 5000, Gold);

		Run("tap Shop BackPressed");
		Until(() => Shows("[MainMenu]") && !Shows("[Shop]"));
		Run("tap MainMenu SettingsButtonPressed");
		Until(() => Shows("[Settings]"));
		Run("tap Settings RestorePurchasesPressed");
		Until(() => Shows("Your purchases have been restored."), 10);
	}
}
