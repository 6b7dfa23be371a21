// The game's two scenes, "preload" and "scene", built from the game's own classes as a Unity scene load would hold them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using DalraLor;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes
{
	const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Assembly s_Game = typeof(User).Assembly;
	static readonly List<GameObject> s_Made = new List<GameObject>();
	static GameObject s_UI;
	// A slider's onChange entries as the scene wires them (the slider stand-in keeps no list); the host's "slide" runs them.
	public static readonly Dictionary<UIProgressBar, EventDelegate> OnChange = new Dictionary<UIProgressBar, EventDelegate>();
	// Run-time state the game keeps in static fields besides its objects and callbacks, cleared by a restart.
	static readonly string[] s_State = { "Primary", "m_StoreFrontsReady", "m_StoreFronts", "m_WaterfallData", "<Initialized>k__BackingField", "m_SelnoRel",
		"m_BodyUnlocks", "m_WheelUnlocks", "m_RearUnlocks", "m_AccessoryUnlocks", "_initialised", "m_IgnoreNextResume", "_isInit" };

	public static void Register()
	{
		PlayerLoop.SceneBuilder = Build;
	}

	// A fresh start of the game: everything a new process starts without dropped, then "preload" loaded.
	public static void Boot(string dataPath)
	{
		Forget();
		Application.persistentDataPath = dataPath;
		Application.quitRequested = false;
		Register();
		PlayerLoop.LoadScene("preload");
	}

	// As a new process: engine emptied, the game's objects, callbacks and run-time state dropped, the SDK stand-ins' events unsubscribed.
	public static void Forget()
	{
		PlayerLoop.Reset();
		EnemyTrolleyHelper.Reset();
		HashSet<Type> types = new HashSet<Type>();
		foreach (Type t in s_Game.GetTypes())
			for (Type b = t; b != null && b.Assembly == s_Game; b = b.BaseType) if (!b.ContainsGenericParameters) types.Add(b);
		foreach (Type t in types)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly && (typeof(Object).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType) || Array.IndexOf(s_State, f.Name) >= 0))
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		foreach (Type t in typeof(PlayerLoop).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!t.ContainsGenericParameters && !f.IsInitOnly && typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		// A new process starts with receipt verification on, no asset bundles loaded and no Facebook login.
		GooglePlayInAppPurchasePlatform.UseVerification = IOSInAppPurchasePlatform.UseVerification = true;
		AssetBundles.AssetBundleManager.ClearAll();
		FB.Logout();
	}

	static void Build(string name)
	{
		s_Made.Clear();
		OnChange.Clear();
		if (name == "preload") Preload();
		else if (name == "scene") Game();
		foreach (GameObject g in s_Made.ToArray())
			foreach (MonoBehaviour b in g.transform.GetComponents<MonoBehaviour>())
				if (b.GetType().Assembly == s_Game) Fill(b, g, 0);
	}

	static void Preload()
	{
		SelsaVan console = Go("Services", null, typeof(SelsaVan), typeof(LocalisationManager)).GetComponent<SelsaVan>();
		GameObject ctrl = Go("Controllers", null, typeof(User), typeof(AudioManager), typeof(FFBundleManager));
		// The bundle host (a serialized URL in the real scene): the stand-in server, which serves its Data/Android/ files.
		Set(ctrl.GetComponent<FFBundleManager>(), "m_LiveUrl", "http://" + Network.NetworkInitialiser.SeedAddresses[0] + "/");
		ctrl.SetActive(false);
		Cues(ctrl.GetComponent<AudioManager>());
		PreloadSceneController p = Make<PreloadSceneController>("Preloader", null);
		SplashScreens splash = Make<SplashScreens>("SplashScreens", p);
		splash.gameObject.SetActive(false);
		Add(splash.gameObject, typeof(UISprite));
		GameObject bundle = Go("BundleDisplay", p);
		bundle.SetActive(false);
		MessagePopup pop = Popup(p);
		pop.gameObject.SetActive(false);
		Set(p, "m_SplashScreens", splash.gameObject, "m_Controllers", ctrl, "m_BundleDisplay", bundle, "m_MessagePopup", pop,
			"m_ProgressBar", Make<ClippedProgressBar>("ProgressBar", bundle), "m_LoadingLabel", Make<UILabel>("LoadingLabel", p),
			"m_SelsaVan", console, "m_SplashTween", Tween<TweenColor>(splash, 1.5f, splash, "SplashScreensComplete"));
	}

	static void Game()
	{
		GameObject m = Go("Managers", null, typeof(ConnectivityMonitor), typeof(InAppPurchaseManager), typeof(InAppPurchaseRewardManager),
			typeof(MiderelAdverts), typeof(MetricsManager), typeof(CrossPromoPopup), typeof(WebViewCrashDetector), typeof(TR1GenericConfig),
			typeof(FAchievementManager), typeof(FacebookLoginManager), typeof(FacebookInit), typeof(UIConnectivityBridge));
		Go("GameController", m, typeof(GameController));
		// The achievements the scene lists (name, counter, target; the ids are made up) and the cross-promo bundle's prefab.
		Set(m.GetComponent<FAchievementManager>(), "m_Achievements", new[] { Achievement("distance_1", "distance", 10, false),
			Achievement("distance_total", "distance_total", 10000, true), Achievement("coins_collected", "coins_collected_total", 1000, true), Achievement("jackpot", "won_jackpot", 1, false) });
		PromoPopup();

		FullScreenFade fade = Make<FullScreenFade>("Fader", null);
		TweenAlpha fa = Tween<TweenAlpha>(Go("FadeSprite", fade, typeof(UISprite)), 0.3f, fade, "FadeComplete");
		fa.from = 0f;
		fa.to = 1f;
		Set(fade, "m_AlphaTweener", fa, "m_TargetSprite", fa.GetComponent<UISprite>());

		// The UI root's camera (Camera with UICamera) holds the panels, so turning it off (the console's "Toggle UI") hides them.
		s_UI = Go("Camera", Go("UI Root", null), typeof(Camera), typeof(UICamera));
		Go("UIController", s_UI, typeof(UIController));
		MainMenu menu = Panel<MainMenu>("MainMenu");
		// The offer wall button shows only while its sector is available; the waterfall button flashes while a video is.
		Set(Make<DisableWithoutSector>("FreeGold", menu), "m_Sector", MiderelAdverts.AdSector.OFFERWALL, "m_TargetObjects", new[] { Go("FreeGoldButton", menu, typeof(UISprite)) });
		FlashIfVideoAvailable flash = Make<FlashIfVideoAvailable>("WaterfallButton", menu);
		TweenAlpha ta = (TweenAlpha)Add(flash.gameObject, typeof(TweenAlpha));
		ta.enabled = false;
		ta.style = UITweener.Style.PingPong;
		ta.to = 0.2f;
		Set(flash, "m_Tween", ta, "m_SpriteTarget", Add(flash.gameObject, typeof(UISprite)), "_videoSector", MiderelAdverts.AdSector.WATERFALL);
		Panel<UIPanel>("Loading");
		CombinedShop shop = Panel<CombinedShop>("Shop");
		UpgradesMenu upgrades = Store<UpgradesMenu, WideItemDisplay>("UpgradesMenu", shop, "UpgradeRow");
		WorldsMenu worlds = Store<WorldsMenu, WorldItem>("WorldsMenu", shop, "WorldRow");
		GoldShop gold = Store<GoldShop, GoldListItem>("GoldShop", shop, "GoldRow");
		Set(shop, "m_WorldMenu", worlds, "m_TrolleyMenu", Store<TrolleyShop, AlertableListItem>("TrolleyShop", shop, "PartRow"),
			"m_CharacterMenu", Store<CharacterSelect, AlertableListItem>("CharacterSelect", shop, "CharacterRow"), "m_UpgradesMenu", upgrades,
			"m_GoldShop", gold, "m_DefaultStore", upgrades.gameObject);
		// A world row's "purchased" tick, hidden until SetPurchased shows it; the gold list's free-gold row, whose button opens the offer wall.
		WorldItem world = (WorldItem)Field(worlds, "m_ItemTemplate").GetValue(worlds);
		GameObject tick = Go("PurchasedTick", world, typeof(UISprite));
		tick.SetActive(false);
		Set(world, "m_PurchasedTick", tick);
		UIButton free = Make<UIButton>("FreeGoldRow", gold);
		free.onClick.Add(Call(gold, "FreeGoldPressed"));
		Set(gold, "m_FreeGoldObject", free.gameObject);
		SettingsMenu settings = Panel<SettingsMenu>("Settings");
		Set(settings, "m_MusicVolumeSlider", Slider("MusicSlider", settings, "OnMusicVolumeChanged"), "m_SFXVolumeSlider", Slider("SFXSlider", settings, "OnSFXVolumeChanged"),
			"m_TutorialToggle", Toggle("TutorialToggle", settings, "OnTutorialToggleChanged"), "m_FacebookToggle", Toggle("FacebookToggle", settings, "OnFacebookToggleChanged"));
		Lists(Panel<WaterfallMenu>("Waterfall"), Template<WaterfallListItem>("WaterfallRow"));
		DailyChallenge daily = Panel<DailyChallenge>("DailyChallenge");
		DailyChallengeDisplay[] tiles = new DailyChallengeDisplay[5];
		for (int i = 0; i < tiles.Length; i++) tiles[i] = Make<DailyChallengeDisplay>("Day" + (i + 1), daily);
		Set(daily, "m_DailyChallengeTiles", tiles, "m_RitToken", Make<DailyTokenDisplay>("RitToken", daily), "m_RatToken", Make<DailyTokenDisplay>("RatToken", daily),
			"m_RutToken", Make<DailyTokenDisplay>("RutToken", daily));
		Leaderboards boards = Panel<Leaderboards>("Leaderboards");
		Lists(boards, Template<LeaderboardItem>("ScoreRow"));
		Set(boards, "m_Spacer", Template<SelectableListItem>("Spacer"));
		Credits credits = Panel<Credits>("Credits");
		Set(credits, "m_CreditsFile", Resources.Load<TextAsset>("Credits"), "m_NormalSpeed", 100f, "m_PressedSpeed", 400f,
			"m_Fonts", new[] { Make<UIFont>("Header", credits), Make<UIFont>("Header2", credits), Make<UIFont>("Body", credits) });
		PlayerStats stats = Panel<PlayerStats>("PlayerStats");
		Set(stats, "m_StatsLabelPrefab", Template<LabelPair>("StatRow"), "m_LabelGrid", Make<UIGrid>("Grid", Go("ScrollView", stats, typeof(UIScrollView))));
		Popup(Panel<UIPanel>("MessagePopup"));
		Run();
	}

	// The in-run panels; RunScene builds the run's objects (player, track generator, input, cameras).
	static void Run()
	{
		GameHUD hud = Panel<GameHUD>("GameHUD");
		GameObject tutorial = Go("TutorialPanel", hud, typeof(UIPanel), typeof(TutorialPanel));
		tutorial.SetActive(false);
		Set(hud, "m_CarIcons", Array.ConvertAll(Blanks<UISprite>(hud, "CarIcon", 5), c => c.gameObject), "m_BatterySegments", Blanks<UISprite>(hud, "Battery", 10),
			"m_BatteryCols", new[] { Color.green, Color.red }, "m_TutorialPanel", tutorial.GetComponent<TutorialPanel>());
		Panel<UIPanel>("PausePanel");
		Panel<UIPanel>("OutOfEnergyPanel");
		Panel<PitstopPanel>("PitStopPanel");
		Panel<UIPanel>("LifeRestoredPanel");
		DeathPanel death = Panel<DeathPanel>("DeathAnimPanel");
		Set(death, "Backgrounds", Blanks<GameObject>(death, "Background", 6), "KnockerBackgrounds", Blanks<GameObject>(death, "KnockerBackground", 6));
		// The death art, hidden until the panel shows one: its clip plays on enable, speaks, and at its end hands over to the
		// knocker (the cart art of a wall death to the wall art).
		foreach (var (art, cue) in new[] { ("TrainDeath", "PlayExplosion"), ("FlyDeath", "PlayWooah"), ("CartDeath", "PlayCrash"), ("WallDeath", "PlayExplosion"),
			("ThirstDeath", "PlayBreathe"), ("DizzyDeath", "PlayDizzy"), ("MammutDeath", "PlayMammoth") })
		{
			GameObject g = Go(art, death);
			g.SetActive(false);
			Anim(g, 3f, cue, art == "CartDeath" ? "ShowWallHit" : "ShowKnock");
			Set(death, art, Add(g, typeof(DeathAnim)).gameObject);
		}
		KnockCallbacks knock = Knocker(Panel<UIPanel>("DeathKnocker").gameObject);
		Set(knock, "_deathKnocker", true);
		Set(death, "m_Knocker", knock);
		Panel<DeathAnimClicker>("DeathAnimClicker");
		WheelOfFortunePanel wheel = Panel<WheelOfFortunePanel>("WheelOfFortune");
		Wheel w = Make<Wheel>("Wheel", wheel);
		UIEventListener stop = Make<UIEventListener>("StopButton", wheel);
		Set(wheel, "m_Wheel", w, "m_Button", stop.gameObject, "m_ButtonListener", stop);
		Set(w, "m_WheelPanel", wheel);
		GameOverPanel over = Panel<GameOverPanel>("GameOverPanel");
		// The screen effects the run shows by panel name: a fade whose end hides the panel.
		foreach (MonoBehaviour fx in new MonoBehaviour[] { Panel<CrackEffect>("CrackEffect"), Panel<InGameSplashEffect>("SplashEffect") })
			Tween<TweenAlpha>(fx, 1f, fx, "Hide").to = 0f;

		Transform run = RunScene.Build(hud, over).transform;
		while ((object)run.parent != null) run = run.parent;
		foreach (Transform t in run.GetComponentsInChildren<Transform>(true)) s_Made.Add(t.gameObject);
	}

	static FAchievementManager.FAchievement Achievement(string name, string counter, int target, bool progressive)
	{
		FAchievementManager.FAchievement a = new FAchievementManager.FAchievement();
		Set(a, "m_Name", name, "m_AndroidID", "achievement_" + name, "m_CounterName", counter, "m_CounterTarget", target, "m_ProgressiveDisplay", progressive);
		return a;
	}

	// The bundle stand-in hands out the Resources placeholder named "PromoPopup"; it gets the prefab's parts, art blank
	// and no outro (the popup closes at once), once per process as Resources keeps it.
	static void PromoPopup()
	{
		GameObject promo = Resources.Load<GameObject>("PromoPopup");
		if (promo.GetComponent<PopupInstance>() != null) return;
		Set(promo.AddComponent<PopupInstance>(), "m_OutroTweens", null);
		promo.AddComponent<UIPanel>();
		foreach (string b in new[] { "Install", "Close" }) new GameObject(b).AddComponent<UIButton>().transform.parent = promo.transform;
	}

	// An Animation with its (blank) clip, as the scene's animated objects have; the clip's events (methods of the object's
	// scripts) come evenly spaced over its length, the last at its end.
	internal static Animation Anim(GameObject g, float length = 0f, params string[] events)
	{
		Animation a = (Animation)Add(g, typeof(Animation));
		a.clip = new AnimationClip { name = g.name, length = length };
		for (int i = 0; i < events.Length; i++) a.clip.AddEvent(new AnimationEvent { time = length * (i + 1) / events.Length, functionName = events[i] });
		return a;
	}

	// A knock animation object: the script plays the Animation on its own object.
	internal static KnockCallbacks Knocker(GameObject g)
	{
		Anim(g);
		return (KnockCallbacks)Add(g, typeof(KnockCallbacks));
	}

	static T Panel<T>(string name) where T : Component
	{
		GameObject g = Go(name, s_UI, typeof(UIPanel));
		g.SetActive(false);
		return typeof(T) == typeof(UIPanel) ? g.GetComponent<T>() : (T)Add(g, typeof(T));
	}

	// The popup's button groups hold their own button labels, so the hidden group's labels are not on screen.
	static MessagePopup Popup(object parent)
	{
		MessagePopup m = parent is UIPanel p ? (MessagePopup)Add(p.gameObject, typeof(MessagePopup)) : Make<MessagePopup>("MessagePopup", parent);
		GameObject one = Go("Single", m), two = Go("Double", m);
		Set(m, "m_SingleGroup", one, "m_DoubleGroup", two, "m_ButtonLabel", Make<UILabel>("m_ButtonLabel", one),
			"m_ConfirmLabel", Make<UILabel>("m_ConfirmLabel", two), "m_CancelLabel", Make<UILabel>("m_CancelLabel", two));
		return m;
	}

	static S Store<S, R>(string name, Component shop, string row) where S : Component where R : SelectableListItem
	{
		S s = Make<S>(name, shop);
		s.gameObject.SetActive(false);
		Lists(s, Template<R>(row));
		return s;
	}

	static void Lists(Component menu, SelectableListItem template)
	{
		Set(menu, "m_ListDisplay", Make<ScrollingSelectionList>("List", menu), "m_ItemTemplate", template);
	}

	static T Template<T>(string name) where T : Component
	{
		T t = Make<T>(name, null);
		PlayerLoop.Prefab(t.gameObject);
		return t;
	}

	static UISlider Slider(string name, Component parent, string handler)
	{
		UISlider s = Make<UISlider>(name, parent);
		Add(s.gameObject, typeof(UIEventListener));
		if (handler != null) OnChange[s] = Call(parent, handler);
		return s;
	}

	static MiderelUIToggle Toggle(string name, Component menu, string handler)
	{
		MiderelUIToggle t = Make<MiderelUIToggle>(name, menu);
		Set(t, "m_Slider", Slider("Slider", t, null), "m_OnChanged", Call(menu, handler));
		return t;
	}

	static void Cues(AudioManager audio)
	{
		AudioSourceGroup group = ScriptableObject.CreateInstance<AudioSourceGroup>();
		group.m_name = "sfx";
		group.m_MaxSimultaneousSounds = 8;
		group.m_SoundsAreInterruptible = true;
		AudioSourceGroups groups = ScriptableObject.CreateInstance<AudioSourceGroups>();
		groups.m_AudioSourceGroups = new[] { group };
		string[] names = Enum.GetNames(typeof(AudioCueName));
		AudioCue[] cues = new AudioCue[58];
		for (int i = 0; i < cues.Length; i++)
		{
			cues[i] = ScriptableObject.CreateInstance<AudioCue>();
			cues[i].name = cues[i].m_name = i < names.Length ? names[i] : "cue" + i;
			cues[i].m_AudioSourceGroup = group;
			cues[i].m_Samples = new[] { new Sample { m_FileName = cues[i].m_name, m_FileLangNames = new string[0], m_Volume = 1f, m_MinPitch = 1f, m_MaxPitch = 1f } };
		}
		Set(audio, "allGroups", groups, "allCues", cues);
	}

	static GameObject Go(string name, object parent, params Type[] types)
	{
		GameObject g = new GameObject(name);
		s_Made.Add(g);
		if (parent != null) g.transform.parent = (parent as GameObject ?? ((Component)parent).gameObject).transform;
		foreach (Type t in types) Add(g, t);
		return g;
	}

	static T Make<T>(string name, object parent) where T : Component
	{
		return Go(name, parent, typeof(T)).GetComponent<T>();
	}

	static Component Add(GameObject g, Type t)
	{
		return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(g, null);
	}

	static T[] Blanks<T>(Component parent, string name, int count) where T : Object
	{
		T[] a = new T[count];
		for (int i = 0; i < count; i++) a[i] = (T)Blank(typeof(T), name + i, parent.gameObject, 0);
		return a;
	}

	// A tween on `on` whose finish calls `target.method`, as the scene's onFinished entry would.
	internal static T Tween<T>(object on, float duration, object target, string method) where T : UITweener
	{
		T t = (T)Add(on as GameObject ?? ((Component)on).gameObject, typeof(T));
		t.duration = duration;
		t.enabled = false;
		t.onFinished.Add(Call(target, method));
		return t;
	}

	static EventDelegate Call(object target, string method)
	{
		MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		return new EventDelegate((EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), target, m));
	}

	// Serialized fields as the editor sets them, private ones included: name, value, name, value...
	internal static void Set(object target, params object[] values)
	{
		for (int i = 0; i < values.Length; i += 2) Field(target, (string)values[i]).SetValue(target, values[i + 1]);
	}

	internal static FieldInfo Field(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, F);
			if (f != null) return f;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	// Unity's loading defaults for what the scene leaves unset: empty arrays, lists and strings, new serializable objects,
	// and (standing in for missing references and art) a blank object of the field's type.
	static void Fill(object o, GameObject owner, int depth)
	{
		for (Type t = o.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(F))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				object v = f.GetValue(o);
				if (v == null) f.SetValue(o, Blank(f.FieldType, f.Name, owner, depth));
				else if (depth < 3 && !(v is Object) && f.FieldType.IsClass && f.FieldType.Assembly == s_Game) Fill(v, owner, depth + 1);
			}
	}

	static bool Singleton(Type t)
	{
		for (; t != null; t = t.BaseType) if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>)) return true;
		return false;
	}

	static object Blank(Type t, string name, GameObject owner, int depth)
	{
		if (t == typeof(string)) return "";
		if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
		if (t.IsAbstract || depth > 3 || Singleton(t)) return null;
		object o;
		if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
		{
			GameObject g = new GameObject(name);
			g.transform.parent = owner.transform;
			if (t == typeof(UIPanel)) g.tag = "IgnorePanel";
			if (t == typeof(GameObject) || t == typeof(Transform)) return t == typeof(GameObject) ? g : g.transform;
			o = t == typeof(Animation) ? Anim(g) : Add(g, t);
			owner = g;
		}
		else if (typeof(Object).IsAssignableFrom(t))
		{
			o = t.GetConstructor(F, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			((Object)o).name = name;
		}
		else if (t.IsClass && t.Assembly == s_Game && t.IsDefined(typeof(SerializableAttribute)) && t.GetConstructor(Type.EmptyTypes) != null) o = Activator.CreateInstance(t);
		else return null;
		if (t.Assembly == s_Game) Fill(o, owner, depth + 1);
		return o;
	}
}
