using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BrivaRo.Adverts;
using EvneDor.Leaderboards.Standard;
using EvneDor.MiderelTrollRace.StoreItems;
using StubServer;
using UnityEngine;
using Xunit;

// The game's backend jobs against the stand-in server, started in-process and reached through GAME_SERVER.
public class BackendJobsTests
{
	// The server's data: the shipped seeds, with a newer store revision and changed gold and waterfall amounts,
	// so what came from the server can be told from what shipped.
	static readonly Lazy<string> s_Data = new Lazy<string>(() =>
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", "server-" + Guid.NewGuid().ToString("N"));
		foreach (string f in new[] { "Resources", "Data" }.SelectMany(d => Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, d), "*.json", SearchOption.AllDirectories)))
		{
			string to = Path.Combine(dir, Path.GetRelativePath(AppContext.BaseDirectory, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.WriteAllText(to, File.ReadAllText(f).Replace("\"RevisionNumber\":1", "\"RevisionNumber\":2").Replace("\"GoldAmount\":5000,", "\"GoldAmount\":6000,").Replace("\"ItemAmount\":[250,", "\"ItemAmount\":[300,"));
		}
		return dir;
	});

	// The stand-in server on a free loopback port, with GAME_SERVER pointing at it until disposed.
	sealed class Backend : IDisposable
	{
		public readonly GameServer Server = new GameServer(s_Data.Value, 0);
		readonly string m_Old = Environment.GetEnvironmentVariable("GAME_SERVER");

		public Backend()
		{
			Server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER", Server.Address);
		}

		public void Dispose()
		{
			Server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER", m_Old);
			ConnectivityMonitor.Primary = null;
		}
	}

	// A launch (a new save folder, or dir again) with the backend singletons a scene would hold; the poll interval is 1 s.
	static GameController Boot(string dir = null)
	{
		if (dir == null) World.Fresh(); else World.Restart(dir);
		SetStatic(typeof(AnonymousIdentifierManager), "_anonymousIdentifier", null);
		SetStatic(typeof(SelnoRelTime), "_needsCacheRetrieval", true);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		World.Make<SelsaVan>("SelsaVan").m_PageList = new System.Collections.Generic.List<string>();
		World.Make<User>("User");
		World.Make<ConnectivityMonitor>("ConnectivityMonitor").PollingIntervalInSeconds = 1;
		World.Make<InAppPurchaseManager>("InAppPurchaseManager");
		World.Make<InAppPurchaseRewardManager>("InAppPurchaseRewardManager");
		var holder = new GameObject("GameController");
		holder.transform.parent = new GameObject("Game").transform;
		return holder.AddComponent<GameController>();
	}

	// Game statics a new process would start without.
	static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	static int FirstGoldPack()
	{
		return ((GoldRewardPackage)StoreFrontManager.GetStoreFront("Gold").Items[0].Rewards[0]).GoldAmount;
	}

	// The poll keeps the endpoints and the server clock, and the link's state reaches GameController:
	// a stopped server is seen at the next resume check, a restarted one at the next poll.
	[Fact]
	public void ConnectivityFollowsTheServer()
	{
		using (var backend = new Backend())
		{
			GameController game = Boot();
			SelnoRelTime.ServerDeltaMillis = 3600000;
			Assert.True(World.RunUntil(() => game.HasInternet));
			Assert.Equal(new[] { backend.Server.Address }, game.SelnoRelter.endPointUrls);
			Assert.InRange(SelnoRelTime.ServerDeltaMillis, -5000, 5000);

			backend.Server.Stop();
			PlayerLoop.SendApplicationPause(false);
			Assert.True(World.RunUntil(() => !game.HasInternet));
			backend.Server.Start();
			Assert.True(World.RunUntil(() => game.HasInternet));
		}
	}

	// The first poll meets SessionAuthenticationError, the game signs in with its provisional identifier, confirms it
	// and resends the held poll; a provisional identifier the server already knows is replaced by a new one.
	[Fact]
	public void SessionErrorSignsInAnonymously()
	{
		using (new Backend())
		{
			GameController game = Boot();
			string id = AnonymousIdentifierManager.AnonymousIdentifier;
			Assert.True(AnonymousIdentifierManager.AnonymousIdentifierIsProvisional);
			Assert.True(World.RunUntil(() => game.HasInternet));
			Assert.NotNull(game.SelnoRelter.Session);
			Assert.False(AnonymousIdentifierManager.AnonymousIdentifierIsProvisional);
			Assert.Equal(id, AnonymousIdentifierManager.AnonymousIdentifier);

			// An unconfirmed identifier that is already taken, and a session the server does not know.
			PlayerPrefs.SetString("AnonymousIdentifierIsProvisional", "true");
			game.SelnoRelter.Session.SessionId = "expired";
			PlayerLoop.SendApplicationPause(false);
			Assert.True(World.RunUntil(() => !AnonymousIdentifierManager.AnonymousIdentifierIsProvisional));
			Assert.NotEqual(id, AnonymousIdentifierManager.AnonymousIdentifier);
			Assert.True(World.RunUntil(() => game.SelnoRelter.Session.SessionId != "expired" && game.HasInternet));
		}
	}

	// A newer store revision is fetched and cached in PlayerPrefs by version; the next launch, offline, serves it from there.
	[Fact]
	public void StoreFrontsAreCachedByVersionAndServedOffline()
	{
		using (var backend = new Backend())
		{
			string dir = World.Fresh();
			Boot(dir);
			Assert.True(World.RunUntil(() => StoreFrontManager.StoreFrontsReady));
			Assert.Equal(6000, FirstGoldPack());
			Assert.Equal(2, PlayerPrefs.GetInt("CachedStoreData_Version"));

			backend.Server.Stop();
			GameController game = Boot(dir);
			Assert.True(World.RunUntil(() => StoreFrontManager.StoreFrontsReady));
			Assert.False(game.HasInternet);
			Assert.Equal(6000, FirstGoldPack());
		}
	}

	// The remote configuration switches receipt verification on and is cached for an offline launch.
	[Fact]
	public void RemoteConfigurationSetsReceiptVerification()
	{
		using (var backend = new Backend())
		{
			string dir = World.Fresh();
			for (int launch = 0; launch < 2; launch++)
			{
				Boot(dir);
				World.Make<TR1GenericConfig>("TR1GenericConfig");
				GooglePlayInAppPurchasePlatform.UseVerification = IOSInAppPurchasePlatform.UseVerification = false;
				Assert.True(World.RunUntil(() => GooglePlayInAppPurchasePlatform.UseVerification && IOSInAppPurchasePlatform.UseVerification));
				Assert.True(User.Instance.HasSetting("CachedGenericConfiguration"));
				backend.Server.Stop();
			}
		}
	}

	// The shipped waterfall at boot, the server's once online (cached), and that cache at the next boot, kept when a
	// fetch fails.
	[Fact]
	public void WaterfallIsFetchedCachedAndLoadedAtBoot()
	{
		using (var backend = new Backend())
		{
			string dir = World.Fresh();
			Boot(dir);
			PlayerLoop.Run(1);
			Assert.Equal(250, WaterfallManager.GetWaterfallPrizeAmount(0));
			Assert.True(World.RunUntil(() => WaterfallManager.GetWaterfallPrizeAmount(0) == 300));
			Assert.Equal(8, WaterfallManager.GetWaterfallCount());
			PlayerLoop.Run(1);

			backend.Server.Stop();
			Boot(dir);
			PlayerLoop.Run(1);
			Assert.Equal(300, WaterfallManager.GetWaterfallPrizeAmount(0));
			Assert.Equal(WaterfallManager.WaterfallPrize.Battery, WaterfallManager.GetWaterfallPrizeType(1));
			WaterfallManager.GetWaterfallRewards();
			Assert.True(World.RunUntil(() => WaterfallManager.GetWaterfallPrizeAmount(0) == 300));
		}
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static T Part<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	// The game-over panel, inactive, with the parts its OnEnable uses: audio, the player's run distance, the coin tween and button.
	static GameObject MakeGameOverPanel(float distance)
	{
		var scene = new GameObject("Scene");
		scene.SetActive(false);
		var groups = ScriptableObject.CreateInstance<AudioSourceGroups>();
		groups.m_AudioSourceGroups = new AudioSourceGroup[0];
		World.SetField(Part<AudioManager>(scene, "AudioManager"), "allGroups", groups);
		var player = Part<PlayerController>(scene, "Player");
		player.enabled = false;
		World.SetField(player, "m_CharParent", player.transform);
		var panel = Child(scene, "GameOverPanel");
		panel.SetActive(false);
		var over = panel.AddComponent<GameOverPanel>();
		World.SetField(over, "m_CoinScale", Part<TweenScale>(panel, "Coins"));
		var button = Part<UIWidget>(panel, "DoubleCoins");
		button.gameObject.AddComponent<BoxCollider>();
		World.SetField(over, "m_DoubleCoinsButton", button);
		World.SetField(over, "m_HighscoreParticles", Child(panel, "Particles"));
		scene.SetActive(true);
		PlayerLoop.Run(1);
		player.distance = distance;
		return panel;
	}

	// The Leaderboards menu, inactive, with its list, a row template (highlights off) and its state displays.
	static GameObject MakeLeaderboardsMenu(out UITable table)
	{
		var menu = new GameObject("Leaderboards");
		menu.SetActive(false);
		var board = menu.AddComponent<Leaderboards>();
		var list = Part<ScrollingSelectionList>(menu, "List");
		World.SetField(list, "m_ContentsTable", table = Part<UITable>(menu, "Table"));
		var item = Part<LeaderboardItem>(menu, "Item");
		foreach (string f in new[] { "m_NameLabel", "m_ScoreLabel" }) World.SetField(item, f, Part<UILabel>(item.gameObject, f));
		foreach (string f in new[] { "m_PlayerHighlight", "m_HeadingHighlight" })
		{
			World.SetField(item, f, Child(item.gameObject, f));
			((GameObject)World.Field(item, f)).SetActive(false);
		}
		World.SetField(item, "m_ProfilePicture", Part<UITexture>(item.gameObject, "Picture"));
		foreach (string f in new[] { "m_LoadingIndicator", "m_LoginDisplay", "m_ErrorDisplay" }) World.SetField(board, f, Child(menu, f));
		World.SetField(board, "m_ErrorLabel", Part<UILabel>(menu, "Error"));
		World.SetField(board, "m_Spacer", Part<SelectableListItem>(menu, "Spacer"));
		World.SetField(board, "m_ListDisplay", list);
		World.SetField(board, "m_ItemTemplate", item);
		return menu;
	}

	// GameOverPanel submits the floored "Distance", and the Leaderboards menu (after a Facebook login) shows
	// the ranked board with the player's row marked. Two saves, each logged in to Facebook as its own user, are two rows.
	[Fact]
	public void ScoreIsSubmittedAndShownRanked()
	{
		using (new Backend())
		{
			foreach (float distance in new[] { 99.5f, 1234.6f })
			{
				GameController game = Boot();
				World.Make<LocalisationManager>("LocalisationManager");
				Assert.True(World.RunUntil(() => game.HasInternet));
				bool submitted = false, signedIn = false;
				game.SelnoRelter.OnResponseReceivedForRequests += (requests, next) => submitted |= requests.Any(r => r is SubmitScore && r.selnorelResponse != null);
				World.Make<FacebookLoginManager>("FacebookLoginManager").Login((ok, error) => signedIn = ok);
				Assert.True(World.RunUntil(() => signedIn));
				MakeGameOverPanel(distance).SetActive(true);
				Assert.True(World.RunUntil(() => submitted));
			}

			UITable table;
			MakeLeaderboardsMenu(out table).SetActive(true);
			Func<LeaderboardItem[]> rows = () => table.GetComponentsInChildren<LeaderboardItem>();
			Func<LeaderboardItem, string> score = r => ((UILabel)World.Field(r, "m_ScoreLabel")).text;
			Assert.True(World.RunUntil(() => rows().Length > 2));
			LeaderboardItem me = rows().Single(r => ((GameObject)World.Field(r, "m_PlayerHighlight")).activeSelf);
			Assert.Equal("1234", score(me));
			Assert.Contains(rows(), r => score(r) == "99");
		}
	}

	// The ad plan is fetched, kept with its DataVersion, and turned into sectors.
	[Fact]
	public void AdPlanIsFetchedCachedAndBuiltIntoSectors()
	{
		using (new Backend())
		{
			Boot();
			World.Make<MiderelAdverts>("MiderelAdverts");
			Assert.True(World.RunUntil(() => User.Instance.HasSetting("CachedAdvertPriorityList")));
			int version;
			Assert.True(User.Instance.GetSetting("CachedAdvertPriorityListVersion", out version));
			Assert.Equal(1, version);
			Assert.NotNull(SelnoRelAdManager.Instance.FindSector("GeneralInterstitial"));
		}
	}
}
