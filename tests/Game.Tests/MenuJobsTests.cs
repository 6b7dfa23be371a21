using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// Each test boots the host's scenes ("preload", then "scene") and drives the menus with the host's typed input.
public class MenuJobsTests : IDisposable
{
	HostInput m_Host;
	readonly StringBuilder m_Log = new StringBuilder();

	// A launch on a new save folder, offline (a closed loopback port).
	void Start()
	{
		string dir = World.Fresh();
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:1");
		m_Host = new HostInput(dir);
		Run("boot");
	}

	// Up to the main menu, with the store's data ready.
	void Boot()
	{
		Start();
		Until("[MainMenu]");
		WaitFor(() => StoreFrontManager.StoreFrontsReady, 900);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
	}

	string Run(string line)
	{
		string o = m_Host.Run(line);
		m_Log.Append("> " + line + "\n" + o);
		return o;
	}

	// Bounded waits (a few ms of real time a frame, for replies and connection errors); a timeout fails with the end of the log.
	void Until(string text, int frames = 300)
	{
		if (!Run("until \"" + text + "\" " + frames).Contains("[host] found")) Assert.Fail("not found: " + text + "\n" + Tail());
	}

	void WaitFor(Func<bool> done, int frames = 300)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			Run("wait 1");
			System.Threading.Thread.Sleep(5);
		}
		if (!done()) Assert.Fail("timed out\n" + Tail());
	}

	string Tail()
	{
		string log = m_Log.ToString();
		return log.Substring(Math.Max(0, log.Length - 3000)) + HostInput.Screen();
	}

	// A tap that changes menus: wait for the panel, then for the fade out.
	void Open(string tap, string panel)
	{
		Run("tap " + tap);
		Until("[" + panel + "]", 60);
		Run("wait 12");
	}

	void Shop(string tab, string row)
	{
		if (!IsOpen("Shop")) Open("MainMenu ShopsButtonPressed", "Shop");
		Run("tap Shop " + tab);
		Until(row, 60);
		Run("wait 12");
	}

	void GiveGold()
	{
		Run("touch 10 640 710 640 360 10");
		Run("gui User");
		Run("gui \"Give Gold (10k)\"");
	}

	static bool IsOpen(string panel) { return UIController.Instance.PanelIsOpen(panel); }
	static int Gold { get { return User.Instance.CurrentGold; } }
	static string Text(LocalisationEnum key) { return LocalisationManager.Instance.GetLocalisation(key); }
	static string Text(string key) { return LocalisationManager.Instance.GetLocalisation(key); }
	static string Row(string text) { return HostInput.Screen().Split('\n').First(l => l.Contains(text)); }
	// The sources playing clip, or that played it once (a cue's blank clip ends at once).
	static AudioSource[] Sources(string clip) { return AudioManager.Instance.GetComponents<AudioSource>().Where(s => (s.isPlaying || !s.loop) && s.clip != null && s.clip.name == clip).ToArray(); }

	// "preload" shows the localised Loading text, marks HasLoadedBefore and loads "scene", whose UIController registers
	// every panel hidden and shows the main menu; offline the store data come from the cache.
	[Fact]
	public void BootLoadsTheGameSceneAndShowsTheMainMenu()
	{
		Start();
		Run("wait 1");
		Assert.Equal("preload", Application.loadedLevelName);
		Assert.Contains("LoadingLabel=" + Text(LocalisationEnum.Loading), HostInput.Screen());
		Until("[MainMenu]");
		Assert.Equal("scene", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("HasLoadedBefore", -1));
		foreach (string panel in new[] { "Shop", "Settings", "Waterfall", "DailyChallenge", "Leaderboards", "GameHUD", "MessagePopup" })
		{
			Assert.NotNull(UIController.Instance.GetPanel(panel));
			Assert.False(IsOpen(panel));
		}
		Assert.Null(UIController.Instance.GetPanel("NoSuchPanel"));
		WaitFor(() => StoreFrontManager.StoreFrontsReady, 900);
		Assert.False(GameController.Instance.HasInternet);
	}

	// The console keeps the log, opens on the three-corner touch and runs what User and AudioManager registered.
	[Fact]
	public void ConsoleRunsRegisteredFunctionsAndMenuMusicPlays()
	{
		Boot();
		AudioSource music = Sources("Menu").Single();
		var console = (System.Collections.Generic.List<SelsaVan.ConsoleLog>)World.Field(UnityEngine.Object.FindObjectOfType<SelsaVan>(), "m_ConsoleLog");
		Assert.Contains(console, l => l.m_Text == "[RAPGLI] FAchievementManager Init");
		GiveGold();
		Assert.Equal(10000, Gold);
		Run("gui \"Pause Music\"");
		Assert.Empty(Sources("Menu"));
		Run("gui \"Resume Music\"");
		Assert.Same(music, Sources("Menu").Single());
		// A second pause before the resume keeps the music paused by the first.
		Run("gui \"Pause Music\"");
		Run("gui \"Pause Music\"");
		Run("gui \"Resume Music\"");
		Assert.Same(music, Sources("Menu").Single());
	}

	// An upgrade's next level, a utility and the Mystery Box are bought with gold, a short balance buys nothing;
	// The music slider sets the playing music's volume at once and the toggle turns the tutorial off;
	// Gold, levels, counts, one-off purchases and settings are there again after a restart.
	[Fact]
	public void UpgradesAreBoughtWithGoldAndSurviveARestart()
	{
		Boot();
		Shop("SetStoreUpgrades", "Battery");
		Run("tap UpgradeRow@Battery PurchasePressed");
		Assert.Equal(0, Gold);
		Assert.True(IsOpen("MessagePopup"));
		Run("tap MessagePopup CancelCallback");
		Assert.Contains("m_Count=0", Row("=Battery"));

		GiveGold();
		Run("tap UpgradeRow@Battery PurchasePressed");
		Run("tap UpgradeRow@Jump PurchasePressed");
		Run("tap UpgradeRow@Mystery PurchasePressed");
		Assert.Equal(10000 - 500 - 500 - 5000, Gold);
		Assert.Contains("m_Count=1", Row("=Battery"));
		Assert.Contains("m_SoftPriceLabel=1500", Row("=Jump Wheels"));
		Assert.DoesNotContain("m_SoftPriceLabel", Row("=Mystery Box"));
		Run("tap UpgradeRow@Mystery PurchasePressed");
		Assert.Equal(4000, Gold);
		Open("Shop BackPressed", "MainMenu");
		Open("MainMenu SettingsButtonPressed", "Settings");
		Run("slide MusicSlider 0.25");
		Assert.Equal(0.25f, Sources("Menu").Single().volume);
		Run("slide TutorialToggle/Slider 0");
		WaitFor(() => !SettingsMenu.ShowTutorial, 60);

		Run("restart");
		Until("[MainMenu]");
		Assert.Equal(4000, Gold);
		Assert.Equal(1, User.Instance.GetUtilityCount(typeof(EvneDor.MiderelTrollRace.StoreItems.Battery)));
		Assert.Equal(1, User.Instance.GetCurrentUpgrade<EvneDor.MiderelTrollRace.StoreItems.JumpWheelsUpgrade>().Level);
		Assert.Equal(0.25f, SettingsMenu.MusicVolume);
		Assert.False(SettingsMenu.ShowTutorial);
		Shop("SetStoreUpgrades", "Battery");
		Assert.Contains("m_Count=1", Row("=Battery"));
		Assert.DoesNotContain("m_SoftPriceLabel", Row("=Mystery Box"));
	}

	// Each menu opens over the main menu and Back or Escape returns to it (Escape in the shop reaches both the shop
	// and its tab, and still lands on the main menu); Escape on the main menu quits.
	[Fact]
	public void MenusOpenAndReturnAndEscapeOnTheMainMenuQuits()
	{
		Boot();
		Open("MainMenu SettingsButtonPressed", "Settings");
		Assert.False(IsOpen("MainMenu"));
		Open("Settings BackPressed", "MainMenu");
		foreach (string[] m in new[] { new[] { "WaterfallPressed", "Waterfall" }, new[] { "DailyPressed", "DailyChallenge" }, new[] { "LeaderboardsPressed", "Leaderboards" }, new[] { "ShopsButtonPressed", "Shop" } })
		{
			Open("MainMenu " + m[0], m[1]);
			Assert.False(IsOpen("MainMenu"));
			Run("key Escape");
			WaitFor(() => IsOpen("MainMenu") && !IsOpen(m[1]), 60);
			Run("wait 12");
			Assert.False(m_Host.Quit);
		}
		Run("key Escape");
		WaitFor(() => m_Host.Quit, 60);
	}

	// Each tab shows its own store and hides the others. Every text comes from the localisation file, unknown keys
	// read "MISSING TEXT" (none on screen) and format strings are filled in.
	[Fact]
	public void ShopTabsSwitchAndShowLocalisedTexts()
	{
		Boot();
		Assert.Equal("MISSING TEXT", LocalisationManager.Instance.GetLocalisation("no_such_key"));
		string[][] tabs = { new[] { "SetStoreGold", "GoldShop", "GoldRow", "5000 Gold" }, new[] { "SetStoreWorlds", "WorldsMenu", "WorldRow", Text("upgrade_name_enable_scene_summer") },
			new[] { "SetStoreCharacter", "CharacterSelect", "CharacterRow", Text(LocalisationEnum.upgrade_name_character_miderel) },
			new[] { "SetStoreTrolley", "TrolleyShop", "PartRow", Text(LocalisationEnum.upgrade_category_visual_body) },
			new[] { "SetStoreUpgrades", "UpgradesMenu", "UpgradeRow", Text(LocalisationEnum.upgrade_category_utilities) } };
		foreach (string[] tab in tabs)
		{
			Shop(tab[0], tab[2]);
			Component shop = UIController.Instance.GetPanel("Shop");
			foreach (string[] other in tabs) Assert.Equal(other == tab, shop.transform.Find(other[1]).gameObject.activeSelf);
			Assert.Contains("=" + tab[3], Row(tab[2] + ":"));
			Assert.DoesNotContain("MISSING TEXT", HostInput.Screen());
		}
	}

	// A part is previewed with its price, bought with gold and equipped when the shop closes; a locked part is only
	// previewed; a drag turns the preview by hand.
	[Fact]
	public void TrolleyPartIsBoughtAndEquipped()
	{
		Boot();
		GiveGold();
		Shop("SetStoreTrolley", "PartRow");
		Run("tap PartRow@Metal Select");
		Assert.Contains("m_NameLabel=Metal", Row("TrolleyShop:"));
		Assert.Contains("m_PriceLabel=2000", Row("TrolleyShop:"));
		Run("tap TrolleyShop PurchasePartPressed");
		Assert.Equal(8000, Gold);
		Assert.True(TrolleyConfiguration.IsBodyUnlocked("metal"));
		Assert.DoesNotContain("m_PriceLabel", Row("TrolleyShop:"));

		TweenRotation turn = (TweenRotation)World.Field(OverlayTrolley.Instance, "m_RotationTweener");
		float y = OverlayTrolley.Instance.transform.localEulerAngles.y;
		Run("drag m_TrolleyDrager -50 0");
		Assert.False(turn.enabled);
		Assert.Equal(y + 20f, OverlayTrolley.Instance.transform.localEulerAngles.y, 1);
		Run("wait 140");
		Assert.False(turn.enabled);
		Run("wait 20");
		Assert.True(turn.enabled);

		Run("tap PartRow@Flames Select");
		Assert.True(((GameObject)World.Field(TrolleyShop.Instance, "m_PreviewLabel")).activeSelf);
		Open("Shop BackPressed", "MainMenu");
		Assert.Equal("metal", User.Instance.LoadTrolleyConfig().Body);
	}

	// A locked character shows its price and is not played; bought with gold it becomes the active character.
	[Fact]
	public void CharacterIsBoughtAndActivated()
	{
		Boot();
		Shop("SetStoreCharacter", "CharacterRow");
		Run("tap CharacterRow@Capitan Select");
		Assert.Contains("m_PriceLabel=5000", Row("CharacterSelect:"));
		Run("tap CharacterSelect PurchaseCharacterPressed");
		Assert.True(IsOpen("MessagePopup"));
		Run("tap MessagePopup CancelCallback");
		Assert.Equal("miderel", User.Instance.LoadCurrentCharacter().Character);

		GiveGold();
		Run("tap CharacterSelect PurchaseCharacterPressed");
		Assert.Equal(5000, Gold);
		Assert.True(User.Instance.IsCharacterUnlocked("pirate"));
		Open("Shop BackPressed", "MainMenu");
		Assert.Equal("pirate", User.Instance.LoadCurrentCharacter().Character);
	}

	// A world is bought with exactly the gold it costs and shows as bought. A world the gold does not cover
	// spends nothing and asks Yes/No; No just closes the popup, Yes opens the gold tab.
	[Fact]
	public void WorldIsBoughtAndTooLittleGoldOffersTheGoldTab()
	{
		Boot();
		GiveGold();
		Shop("SetStoreWorlds", "WorldRow");
		Assert.Contains("m_SoftPriceLabel=10000", Row("=Summer"));
		Run("tap WorldRow@Summer PurchasePressed");
		Assert.Equal(0, Gold);
		Assert.True(User.Instance.IsWorldUnlocked(WorldsEnum.summer));
		Assert.DoesNotContain("m_SoftPriceLabel", Row("=Summer"));

		Run("tap WorldRow@Paris PurchasePressed");
		Assert.Contains("m_HeadingLabel=" + Text(LocalisationEnum.menu_store_cannot_afford_title), HostInput.Screen());
		Assert.Contains("m_ConfirmLabel=" + Text(LocalisationEnum.menu_store_buy_button_yes), HostInput.Screen());
		Run("tap MessagePopup CancelCallback");
		Assert.True(IsOpen("MessagePopup"));
		WaitFor(() => !IsOpen("MessagePopup"), 60);
		Assert.True(WorldsMenu.Instance.gameObject.activeSelf);
		Assert.False(User.Instance.IsWorldUnlocked(WorldsEnum.paris));

		Run("tap WorldRow@Paris PurchasePressed");
		Run("tap MessagePopup ConfirmCallback");
		Until("GoldRow", 60);
		Assert.True(GoldShop.Instance.gameObject.activeSelf);
		Assert.False(WorldsMenu.Instance.gameObject.activeSelf);
		Assert.Equal(0, Gold);
	}

	// Offline a gold pack cannot be bought (the store's error message, OK answers it).
	[Fact]
	public void GoldPackOfflineShowsTheError()
	{
		Boot();
		Shop("SetStoreGold", "GoldRow");
		Run("tap GoldRow@5000 BuyPressed");
		Assert.Contains("m_MessageLabel=" + Text(LocalisationEnum.menu_store_product_unavailable), HostInput.Screen());
		Run("tap MessagePopup ConfirmCallback");
		WaitFor(() => !IsOpen("MessagePopup"), 60);
		Assert.Equal(0, Gold);
	}

	// The settings show the version, the sfx slider sets the cue volume; Stats lists the player's stats, Credits scroll
	// (faster while pressed) and return by themselves. The menu music plays looped at the music volume.
	[Fact]
	public void SettingsSetVolumesAndOpenStatsAndCredits()
	{
		Boot();
		Open("MainMenu SettingsButtonPressed", "Settings");
		Assert.Contains("m_BambooLabel=Ver: 1.03.02.1801, Config: Android", Row("Settings:"));
		AudioSource music = Sources("Menu").Single();
		Assert.True(music.loop);
		WaitFor(() => music.volume == 0.5f, 60);
		Run("slide SFXSlider 0.3");

		Open("Settings StatsPressed", "PlayerStats");
		Assert.Equal(0.3f, Sources("menu_select").Last().volume);
		Assert.Contains("m_PrimaryLabel=" + Text("trolleys_owned") + ", m_SecondaryLabel=1", HostInput.Screen());
		Run("key Escape");
		WaitFor(() => IsOpen("Settings") && !IsOpen("PlayerStats"), 60);
		Run("wait 12");

		Open("Settings CreditsPressed", "Credits");
		Transform roll = ((UITable)World.Field(Credits.Instance, "m_MainTable")).transform;
		float y = roll.localPosition.y;
		Run("wait 3");
		float slow = roll.localPosition.y - y;
		Run("press m_PressButton");
		Run("wait 3");
		Assert.True(slow > 0 && roll.localPosition.y - y > 4 * slow);
		WaitFor(() => IsOpen("Settings") && !IsOpen("Credits"), 300);
	}

	// The daily screen shows the five days with their prizes, no tokens yet and the time to the next daily reset. The three
	// tokens (picked up in a run) complete the day and pay its prize; the next day starts with no tokens and the next prize.
	// The countdown runs to the next midnight on a first boot, a same-day boot, a day rollover and a streak reset.
	[Fact]
	public void DailyChallengePaysTheDaysPrizeForAllThreeTokens()
	{
		Action countsToMidnight = () =>
		{
			Open("MainMenu DailyPressed", "DailyChallenge");
			TimeSpan left = TimeSpan.Parse(Row("m_TimeLabel=").Split('=')[1]);
			Assert.InRange((DateTime.Today.AddDays(1) - DateTime.Now - left).TotalSeconds, -2, 2);
		};
		Action<int> bootDaysAfterStart = days =>
		{
			User.Instance.SetSetting(User.CURRENT_DAILY, DateTime.Now.AddDays(-days).ToString(User.DAILY_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture));
			Run("wait 1");
			Run("restart");
			Until("[MainMenu]");
		};
		Boot();
		countsToMidnight();
		DailyChallenge daily = DailyChallenge.Instance;
		var tiles = (DailyChallengeDisplay[])World.Field(daily, "m_DailyChallengeTiles");
		for (int i = 0; i < 5; i++) Assert.Contains("m_RewardLabel=" + Text("daily_challenge_prize" + (i + 1)), Row("Day" + (i + 1) + ":"));
		Func<object, string, bool> shown = (o, f) => ((GameObject)World.Field(o, f)).activeSelf;
		Assert.False(shown(World.Field(daily, "m_RitToken"), "m_RitCar"));

		User.Instance.CollectDailyToken(DailyChallenge.TokenType.Rit);
		User.Instance.CollectDailyToken(DailyChallenge.TokenType.Rat);
		Assert.Equal(0, Gold);
		User.Instance.CollectDailyToken(DailyChallenge.TokenType.Rut);
		Assert.Equal(500, Gold);
		daily.RefreshDisplay();
		Assert.True(shown(tiles[0], "m_CollectedSprite") && !shown(tiles[1], "m_CollectedSprite"));
		Assert.True(shown(World.Field(daily, "m_RutToken"), "m_RutCar"));

		bootDaysAfterStart(0);
		countsToMidnight();
		bootDaysAfterStart(1);
		Assert.Equal(1, User.Instance.CurrentDailyIndex());
		Assert.True(User.Instance.DidCompleteDaily(0));
		Assert.False(User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rit));
		foreach (DailyChallenge.TokenType t in Enum.GetValues(typeof(DailyChallenge.TokenType))) User.Instance.CollectDailyToken(t);
		Assert.Equal(500 + 750, Gold);
		countsToMidnight();
		bootDaysAfterStart(3);
		Assert.Equal(0, User.Instance.CurrentDailyIndex());
		countsToMidnight();
	}
}
