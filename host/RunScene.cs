// The run's objects for the scene "scene", built from the game's own classes with blank placeholder art and level data.
// Build(hud, gameOver) takes the UI's GameHUD and GameOverPanel (PlayerController.m_HUD/m_GOPanel) and wires what they leave
// unset for the run; the scene also holds SelsaVan, User, AudioManager, UIController and GameController. It returns the
// (disabled) PlayerController under a new root "Run" that also holds the game camera (GameCam, EnvironmentController),
// FreeCam, GameInput, the Generator with its scenes, tracks and decks, DeathSceneController, FlyingCoinManager,
// HighScoreMarker, the wheel's FamilyCam and the menu previews. Every Resources "GameCharacters/char_<CharacterEnum>"
// placeholder gets a CharacterController with one rig per CharAnim (idle..sduck).
using System;
using System.Collections.Generic;
using System.Linq;
using EvneDor.MiderelTrollRace.StoreItems;
using EvneDor.MiniJSON;
using EvneDor.Store.Core;
using UnityEngine;

/// <summary>
/// Its helpers create objects with plain new GameObject, so nothing is recorded in Scenes' made
/// list here; Scenes.Run collects the whole Run tree afterwards so it gets filled.
/// </summary>
public static class RunScene
{
	/// <summary>
	/// Each piece spans 60 units along z: exits sit at z 60 and Path splits it into three 20-unit
	/// control steps.
	/// </summary>
	const float Length = 60f;
	/// <summary>
	/// The three lane x positions; the fork's exits reuse the outer two, -3 and 3.
	/// </summary>
	static readonly float[] Lanes = { -3f, 0f, 3f };

	// MiderelGameObject fields (Generator's capitalised, Track's not): radius, height mask (ground 7, air 14, slam 3, magnet 16),
	// gold, pickup, death, enemy event. The pick-ups (m_PowerUp*) and the rivals are listed below it.
	static readonly (string f, float r, int mask, int gold, PickupsEnum p, DeathType d, EnemyEvent e)[] Objects =
	{
		("m_Coin", 0.8f, 31, 1, 0, 0, EnemyEvent.pickup), ("m_CoinX2", 0.8f, 31, 2, 0, 0, EnemyEvent.pickup), ("m_sack", 1f, 31, 10, 0, 0, EnemyEvent.pickup),
		("m_Wall", 1.5f, 15, 0, 0, DeathType.wall, 0), ("m_trainType", 1f, 15, 0, 0, DeathType.train, EnemyEvent.destroy_enemy),
		("m_barrier", 1f, 2, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy), ("m_barrierHigh", 1f, 4, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy),
		("m_barrierLow", 1f, 1, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy), ("m_blockade", 1f, 2, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy),
		("m_puddle", 1f, 1, 0, 0, 0, 0), ("m_Tutorial", 1.5f, 15, 0, 0, 0, 0), ("m_TutorialHelmet", 1.5f, 15, 0, PickupsEnum.TutorialHelmet, 0, EnemyEvent.pickup),
		("m_StartBanner", 0f, 0, 0, 0, 0, 0), ("m_Icicle", 0f, 0, 0, 0, 0, 0), ("m_support", 0f, 0, 0, 0, 0, 0),
	};
	/// <summary>
	/// Each entry becomes a "m_PowerUp" + name object with radius 1, mask 15 and the pickup event;
	/// Car1Token maps to DailyToken1 just as RitToken does.
	/// </summary>
	static readonly (string f, PickupsEnum p)[] Pickups =
	{
		("MysteryBox", PickupsEnum.MysteryBox), ("Rocket", PickupsEnum.MiniRocket), ("RitToken", PickupsEnum.DailyToken1), ("RutToken", PickupsEnum.DailyToken2),
		("RatToken", PickupsEnum.DailyToken3), ("Car1Token", PickupsEnum.DailyToken1), ("Car2Token", PickupsEnum.DailyToken2), ("Car3Token", PickupsEnum.DailyToken3),
		("WitchToken", PickupsEnum.WitchToken), ("WheelToken", PickupsEnum.WheelToken), ("TrollJuice", PickupsEnum.TrollJuice), ("Helmet", PickupsEnum.Helmet),
		("JumpWheels", PickupsEnum.JumpWheels), ("Magnet", PickupsEnum.Magnet),
	};
	/// <summary>
	/// Rivals get mask 0 and no rules; their model carries an EffectAnchor child and their end
	/// effect is a Crash prefab.
	/// </summary>
	static readonly string[] Rivals = { "Elcroco", "Doncroco", "Scylla", "ElcrocoSurf", "DoncrocoSurf", "ScyllaSurf" };

	/// <summary>
	/// The root stays inactive while everything is added and wired, so the new components' Awake
	/// and OnEnable run only at the final SetActive(true), with their fields already set.
	/// </summary>
	public static PlayerController Build(GameHUD hud, GameOverPanel gameOver)
	{
		GameObject run = new GameObject("Run");
		run.SetActive(false);
		Transform root = run.transform;

		GameObject cam = Go("GameCamera", root);
		EnvironmentController env = cam.AddComponent<EnvironmentController>();
		Go("Skybox", cam.transform);
		// The Skybox child is created but not wired to any field.
		Scenes.Set(env, "m_SkyboxSurf", Go("SkyboxSurf", cam.transform), "m_TrolleyLight", Add<Light>("TrolleyLight", cam.transform), "m_SunLight", Add<Light>("SunLight", cam.transform));
		Add<FreeCam>("FreeCam", root).gameObject.AddComponent<Camera>();

		PlayerController pc = Add<PlayerController>("Player", root);
		// The player stays disabled after the root activates.
		pc.enabled = false;
		Transform p = pc.transform, tilter = Go("Tilter", p).transform, trolley = Go("TrolleyBase", tilter).transform, chars = Go("CharParent", p).transform;
		Go("LandingSparks", trolley).SetActive(false);
		ModelProxy proxy = Add<ModelProxy>("TrolleyProxy", trolley);
		// The same part names become the children of the Trolley prefab and of the menu preview's
		// model.
		string[] parts = Parts();
		Scenes.Set(proxy, "m_ModelPrefab", Prefab("Trolley", parts).AddComponent<TrolleyModel>());
		Scenes.Set(pc, "m_TiltTransform", tilter, "m_Trolley", trolley, "m_TrolleyProxy", proxy, "m_LeftTiltAnchor", Go("LeftTiltAnchor", trolley).transform,
			"m_RightTiltAnchor", Go("RightTiltAnchor", trolley).transform, "m_CharParent", chars, "m_CharacterAnchor", Go("CharacterAnchor", chars).transform,
			"m_CoinEffect", Prefab("CoinEffect"), "m_Explosion", Prefab("Explosion"), "m_EnviromentSettings", env, "m_CameraController", cam.AddComponent<GameCam>(),
			"m_HUD", hud, "m_GOPanel", gameOver);
		foreach (string f in "EffectPoint CoinPoint ExplosionPoint RocketAnim MiniRocketAnim SuperRocketAnim SweatAnim MagnetSparks HeadStars".Split(' '))
			Scenes.Set(pc, "m_" + f, Go(f, p));
		// The helmet-loss effect, hidden until a helmet is lost; its clip's end hides it again.
		GameObject helm = Go("HelmAnim", p);
		helm.SetActive(false);
		// One event, OnFinish, fires at the clip's end (t = 1 s).
		Scenes.Anim(helm, 1f, "OnFinish");
		Scenes.Set(pc, "m_HelmAnim", helm.AddComponent<HelmetScript>().gameObject);
		foreach (string f in "DustParticles SnowParticles CarParticles1 CarParticles2 CopterParticles1 CopterParticles2".Split(' '))
			Scenes.Set(pc, "m_" + f, Add<ParticleSystem>(f, p));
		// Each curve is a hump with flat tangents: 0 at 0, 1 at 0.5, back to 0 at 1.
		foreach (string f in "_jumpCurve _duckCurve _ramCurve".Split(' '))
			Scenes.Set(pc, f, new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.5f, 1, 0, 0), new Keyframe(1, 0, 0, 0)));
		foreach (string f in "_audioDuck _audioJump _audioLand _audioRam _audioRamDestroy".Split(' '))
			Scenes.Set(pc, f, Cue(pc.gameObject));
		// This runs inside Scenes.Game, before Scenes.Build fills unset fields with blanks, so
		// Panels' null checks see only what Scenes.Run wired.
		Panels(hud, gameOver);

		Add<GameInput>("GameInput", root);
		Generator gen = Add<Generator>("Generator", root);
		gen.ActiveCrocoContainer = Go("Crocos", root).transform;
		Levels(gen);
		Add<DeathSceneController>("DeathScene", root);
		FlyingCoinManager coins = Add<FlyingCoinManager>("FlyingCoins", root);
		coins.m_coin = Prefab("FlyingCoin");
		coins.m_coinAudio = Cue(coins.gameObject);
		// A straight ramp from 0 at 0 to 1 at 1.
		coins.m_curve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 0, 0));
		HighScoreMarker marker = Add<HighScoreMarker>("HighScoreMarker", root);
		Scenes.Set(marker, "m_VisibleMarker", Go("Marker", marker.transform), "m_SpriteRenderer", Add<SpriteRenderer>("Sprite", marker.transform));

		FamilyCam family = Add<FamilyCam>("FamilyCam", root);
		family.gameObject.AddComponent<Camera>();
		foreach (string f in "Container ButtonNormal ButtonPressed ContainerAll".Split(' '))
			Scenes.Set(family, "m_" + f, Go(f, family.transform));
		// The Fade tween is a 0.5 s TweenAlpha child whose end calls FadeComplete on the
		// FamilyCam.
		Scenes.Set(family, "m_FamilyAnim", Add<Animation>("FamilyAnim", family.transform), "m_CharactersRoot", Anchors(family.transform), "m_FadeTween", Tween(family, "Fade", "FadeComplete"),
			"m_HugolineAndKids", new AnimationClip { name = "HugolineAndKids" }, "m_MiderelAndKids", new AnimationClip { name = "MiderelAndKids" });
		CharacterOverlayController overlay = Add<CharacterOverlayController>("CharacterOverlay", root);
		Scenes.Set(overlay, "m_CharacterAnchors", Anchors(overlay.transform), "m_ForegroundMaterial", new Material(), "m_BackgroundMaterial", new Material(),
			"m_Spinner", Add<TweenRotation>("Spinner", overlay.transform), "m_CharBackground", Go("Background", overlay.transform));
		MainMenuUnderlay underlay = Add<MainMenuUnderlay>("MainMenuUnderlay", root);
		Scenes.Set(underlay, "m_CharacterAnchors", Anchors(underlay.transform));
		OverlayTrolley shown = Add<OverlayTrolley>("OverlayTrolley", Add<TrolleyOverlayController>("TrolleyOverlay", root).transform);
		TrolleyModel model = Add<TrolleyModel>("Trolley", shown.transform);
		foreach (string part in parts) Go(part, model.transform);
		// The preview's auto-rotation: a full turn, over and over; a drag turns it within the same range.
		TweenRotation turn = shown.gameObject.AddComponent<TweenRotation>();
		// Turns y from its starting value to 360 over 10 s, looping.
		turn.to = new Vector3(0f, 360f, 0f);
		turn.style = UITweener.Style.Loop;
		turn.duration = 10f;
		Scenes.Set(shown, "m_RotationTweener", turn, "m_TrolleyModel", model);

		// Every CharacterEnum name is loaded; Character skips prefabs already set up, so a second
		// Build after a restart adds no second set of rigs.
		foreach (string c in Enum.GetNames(typeof(CharacterEnum)))
			Character(Resources.Load<GameObject>("GameCharacters/char_" + c));
		run.SetActive(true);
		return pc;
	}

	// What the scene wires on the run's panels if the UI left it unset: the HUD's knock intro (speaks a one-second cue on enable,
	// then starts the player), the popup, countdown and wheel-prize tweens whose end calls the panel back, and the game-over
	// double-coins button with its collider.
	static void Panels(GameHUD hud, GameOverPanel gameOver)
	{
		// Each unset tween becomes a 0.5 s TweenAlpha child named after the field, whose end calls
		// the listed method.
		foreach (var (f, end) in new[] { ("m_PopTextAnim", "OnTextFadeEnd"), ("m_WhitePopTextAnim", "OnWhiteTextFadeEnd"), ("m_ReadySteadyAnim", "OnReadySteadyFadeEnd") })
			if (Get(hud, f) == null) Scenes.Set(hud, f, Tween(hud, f, end));
		// Searched from the HUD's parent with inactive objects included, because Panel builds
		// every panel inactive.
		foreach (WheelOfFortunePanel w in hud.transform.parent.GetComponentsInChildren<WheelOfFortunePanel>(true))
			if (Get(w, "m_LabelTween") == null) Scenes.Set(w, "m_LabelTween", Tween(w, "LabelTween", "TweenComplete"));
		// The button is an object with a BoxCollider and a UIWidget, added only when the field is
		// still unset.
		if (Get(gameOver, "m_DoubleCoinsButton") == null) Scenes.Set(gameOver, "m_DoubleCoinsButton", Add<BoxCollider>("DoubleCoins", gameOver.transform).gameObject.AddComponent<UIWidget>());
		// A knocker already wired is kept as it is.
		if (Get(hud, "m_Knocker") != null) return;
		GameObject k = Go("Knocker", hud.transform);
		KnockCallbacks knock = Scenes.Knocker(k);
		Animation mouth = Scenes.Anim(Go("Mouth", k.transform));
		Scenes.Set(knock, "_knockSound", Cue(k), "_introSpeak", Cue(k), "_introSpeakHugoline", Cue(k), "_knockMaterial", new Material(),
			"m_ExitTween", Add<TweenPosition>("Exit", k.transform), "_mouthAnimation", mouth);
		Scenes.Set(hud, "m_Knocker", knock);
	}

	/// <summary>
	/// Returns a disabled 0.5 s TweenAlpha on a new child of target named name, whose end calls
	/// target.method.
	/// </summary>
	static TweenAlpha Tween(MonoBehaviour target, string name, string method)
	{
		return Scenes.Tween<TweenAlpha>(Go(name, target.transform), 0.5f, target, method);
	}

	// Scenes under the names the Generator looks up, each a straight in-piece, body pieces with decks and a two-way fork.
	static void Levels(Generator gen)
	{
		// All three tables in one sequence: pick-ups get radius 1, mask 15 and the pickup event;
		// rivals get zeros.
		IEnumerable<(string f, float r, int mask, int gold, PickupsEnum p, DeathType d, EnemyEvent e)> all = Objects.Concat(Pickups.Select(u => ("m_PowerUp" + u.f, 1f, 15, 0, u.p, (DeathType)0, EnemyEvent.pickup)))
			.Concat(Rivals.Select(r => ("m_" + r, 1f, 0, 0, (PickupsEnum)0, (DeathType)0, (EnemyEvent)0)));
		var pooled = new List<MiderelGameObject>();
		var shared = new Dictionary<string, MiderelGameObject>();
		// The pick-ups are drawn as a billboarded sprite.
		GameObject billboard = Prefab("Sprite");
		billboard.AddComponent<SpriteRenderer>();
		billboard.AddComponent<Billboard>();
		BillboardSprite[] sprite = { new BillboardSprite { m_name = "Sprite", m_AnimPrefab = billboard, m_Scale = 1f } };
		foreach (var o in all)
		{
			MiderelGameObject g = ScriptableObject.CreateInstance<MiderelGameObject>();
			// Drops the "m_": "m_CoinX2" gives CoinX2, "m_PowerUpMagnet" gives PowerUpMagnet.
			g.name = g.m_name = o.f.Substring(2);
			bool rival = Rivals.Contains(g.name);
			Scenes.Set(g, "m_Model", rival ? Prefab(g.name, "EffectAnchor") : Prefab(g.name), "m_EndEffect", rival ? Prefab("Crash") : null, "m_EndEffectScale", 1f,
				"m_EndSound", Cue(gen.gameObject), "m_BillboardSprites", o.e == EnemyEvent.pickup ? sprite : new BillboardSprite[0], "m_CollisionRadius", o.r, "m_HeightMask", o.mask,
				"m_deathType", o.d, "m_Animation", "", "m_Text", "", "p_PoolSize", o.gold > 0 ? 64 : 8);
			// Only objects with gold, a pick-up type or an enemy event get rules, so Wall and
			// puddle get none; m_HurtsOnPickup holds for train and barrier deaths.
			if (o.gold > 0 || o.p != 0 || o.e != 0)
			{
				TrackObject rules = g.m_ObjectRules = ScriptableObject.CreateInstance<TrackObject>();
				Scenes.Set(rules, "m_name", g.name, "m_Gold", o.gold, "m_IncreasePitch", o.gold > 0, "m_IsPowerUp", o.p != 0, "m_PowerupType", o.p,
					"m_EnemyEvent", o.e, "m_HurtsOnPickup", o.d != 0 && o.d != DeathType.wall, "m_RequiredUpgrade", "");
			}
			pooled.Add(g);
			// The letter after "m_" chooses the owner: "m_Coin" has 'C' and goes on the Generator,
			// "m_sack" goes into shared for every Track.
			if (char.IsUpper(o.f[2])) Scenes.Set(gen, o.f, g);
			else shared[o.f] = g;
		}
		gen.m_MiderelGameObjects = ScriptableObject.CreateInstance<GameObjectGroup>();
		gen.m_MiderelGameObjects.p_MiderelGameObjects = pooled.ToArray();

		// Fog and ambient are the same grey level: Mine at 0.3 is darker than Trainyard at 0.8.
		Func<string, float, EnvironmentSetting> env = (name, fog) =>
		{
			EnvironmentSetting e = ScriptableObject.CreateInstance<EnvironmentSetting>();
			Scenes.Set(e, "m_name", name, "m_fogColour", new Vector3(fog, fog, fog), "m_ambientColour", new Vector3(fog, fog, fog), "m_sunColour", Vector3.one,
				"m_trolleyLightColour", Vector3.one, "m_fogStart", 0.1f, "m_fogDistanceMult", 1f, "m_dustSprite", "");
			return e;
		};
		Vector3 ahead = new Vector3(0f, 0f, Length);
		// Every call builds a new Track and model prefab; each model child gets a Renderer.
		Func<string, EnvironmentSetting, DeckObject[], Piece> piece = (name, e, deck) =>
		{
			Track t = ScriptableObject.CreateInstance<Track>();
			bool fork = name == "Fork";
			GameObject m = fork ? Prefab(name, "signpost0", "signpost1") : Prefab(name);
			for (int i = 0; i < m.transform.childCount; i++) m.transform.GetChild(i).gameObject.AddComponent<Renderer>();
			Scenes.Set(t, "m_name", name, "m_modelString", "", "m_inTag", "", "m_outTag", "", "m_model", m, "m_enviromnet", e, "fixedCameraDirection", false,
				"m_exits", Array.ConvertAll(fork ? new[] { ahead + Vector3.left * 3f, ahead + Vector3.right * 3f } : new[] { ahead }, x => new Exit { m_position = x, m_rotation = Quaternion.identity }),
				"m_paths", Array.ConvertAll(Lanes, x => Path(new Vector3(x, 0f, 0f), fork && x < 3f ? -3f : 0f)));
			// All shared objects exist by now, since pieces are built only after the loop above.
			foreach (var kv in shared) Scenes.Set(t, kv.Key, kv.Value);
			// Both pick counts equal the deck size, with no extra decks.
			return new Piece { m_name = t, m_weight = 1f, m_tracks = new Deck { m_pickA = deck.Length, m_pickB = deck.Length, m_deckObjects = deck }, m_decks = new Deck[0] };
		};
		EnvironmentSetting yard = env("Trainyard", 0.8f), mine = env("Mine", 0.3f), pit = env("Pitstop", 0.6f);
		DeckObject[] none = new DeckObject[0], body = { D(DeckObjectType.GoldMedium, 1, 0.1f), D(DeckObjectType.Puddle, 1, 0.7f), D(DeckObjectType.GoldSack, 2, 0.2f),
			D(DeckObjectType.Barrier, 2, 0.3f), D(DeckObjectType.BarrierHigh, 2, 0.45f), D(DeckObjectType.BarrierLow, 2, 0.6f), D(DeckObjectType.PowerUp, 2, 0.7f),
			D(DeckObjectType.Train, 2, 0.9f), D(DeckObjectType.Trolley, 0, 0.8f) };
		// The same object on lanes 0, 1 and 2 at one position; prompts puts a first row at 0.2 and
		// a second at 0.6.
		Func<DeckObjectType, float, string, string, DeckObject[]> lanes = (type, at, animation, text) => Array.ConvertAll(new[] { 0, 1, 2 }, l => D(type, l, at, animation, text));
		Func<string, string, DeckObject[]> prompts = (first, second) => lanes(DeckObjectType.Tutorial, 0.2f, first, null).Concat(lanes(DeckObjectType.Tutorial, 0.6f, second, null)).ToArray();
		Piece left = piece("Left", yard, none), right = piece("Right", yard, none);
		// Two sections, Left and Right; the next line widens the second to three pieces: Left,
		// Right, Straight.
		Scene transition = Scene("Transition", WorldsEnum.transition, 0, SceneType.jungle, piece("Straight", yard, none), piece("Straight", yard, none), 0, left, right);
		transition.m_sections[1].m_piecesGroup[0].m_pieces = new[] { left, right, piece("Straight", yard, none) };
		gen.m_SceneDefinitions = ScriptableObject.CreateInstance<SceneGroup>();
		// Caps of 32 pieces and 8 sections for the generator.
		Scenes.Set(gen.m_SceneDefinitions, "m_maxPieces", 32, "m_maxSections", 8, "m_scenes", new[]
		{
			Scene("Trainyard", WorldsEnum.trainyard, 1, SceneType.jungle, piece("Straight", yard, none), piece("Fork", yard, none), 2, piece("Body", yard, body)),
			Scene("Mine", WorldsEnum.mine, 1, SceneType.cave, piece("Straight", mine, none), piece("Fork", mine, none), 2, piece("Body", mine, body)),
			Scene("Pitstop", WorldsEnum.trainyard, 1, SceneType.jungle, piece("Straight", pit, none), piece("Fork", pit, none), 1,
				piece("Pit", pit, lanes(DeckObjectType.Tutorial, 0.1f, "pitstop", null).Append(D(DeckObjectType.Tutorial, 2, 0.5f, "pitstopStopMarker")).ToArray())),
			Scene("Tutorial", WorldsEnum.trainyard, 0, SceneType.jungle, piece("Straight", yard, none), piece("Fork", yard, none), 0,
				piece("Swipe", yard, prompts("right", "left")), piece("Jump", yard, prompts("up", "down")), piece("Tilt", yard, lanes(DeckObjectType.Tutorial, 0.2f, null, "tutorial_rotate1")
				.Concat(lanes(DeckObjectType.Tutorial, 0.6f, "rotateleft", null)).ToArray()), piece("Helmet", yard, lanes(DeckObjectType.TutorialHelmet, 0.5f, null, null))),
			transition,
		});
	}

	// A scene with one section per body piece (the tutorial plays them in order; other scenes draw sectionCount of them).
	static Scene Scene(string name, WorldsEnum world, int start, SceneType type, Piece entry, Piece exit, int sectionCount, params Piece[] body)
	{
		// A new Challenge per call, with an empty name and -1, used as both bounds of every
		// section.
		Func<Challenge> any = () => { Challenge c = ScriptableObject.CreateInstance<Challenge>(); c.m_name = ""; c.m_challenge = -1f; return c; };
		// Music is looked up by the scene's own name.
		return new Scene
		{
			m_name = name, m_defaultTag = "", m_startIndex = start, m_playerSpeedMultiplier = 1f, m_musicName = name, m_modelSet = "",
			m_num_sections = sectionCount, m_requiredUpgrade = "", m_requiredUpgradeMessage = "", m_signpostMaterial = new Material(),
			m_sceneType = type, m_WorldType = world, m_inTransition = new[] { entry }, m_outTransition = new[] { exit },
			m_sections = Array.ConvertAll(body, b => new Section { m_name = name, m_challengeMin = any(), m_challengeMax = any(),
				m_piecesGroup = new[] { new Pieces { m_order = Order.ordered, m_countMin = 1, m_countMax = 1, m_pieces = new[] { b } } } }),
		};
	}

	static DeckObject D(DeckObjectType type, int lane, float at, string animation = null, string text = null)
	{
		// A single-entry position array, with 1f and Side.middle for every deck object.
		return new DeckObject(type, new[] { at }, lane, 1f, Side.middle, animation, text);
	}

	// A lane from a to Length ahead, drifting sideways by shift (on the fork the left and middle lanes lead to exit 0, the right one to exit 1).
	static TrackPath Path(Vector3 a, float shift)
	{
		TrackPath p = ScriptableObject.CreateInstance<TrackPath>();
		// Control points a, a+20z, end-20z and end; with shift 0 this is a straight 60-unit lane.
		Vector3 step = new Vector3(0f, 0f, Length / 3f), end = a + step * 3f + Vector3.right * shift;
		p.m_curves = new[] { new Bezier(a, a + step, end - step, end) };
		p.m_startPoint = a;
		p.m_endPoint = end;
		// The length comes from the Bezier itself, not from Length.
		p.m_length = p.m_curves[0].length;
		return p;
	}

	// The placeholder character: a CharacterController whose rigs (one per CharAnim up to sduck) each have an Animation, a head slot and a helmet.
	static void Character(GameObject prefab)
	{
		// Resources keeps the loaded prefab across restarts, so one already set up is left alone.
		if (prefab.GetComponent<CharacterController>() != null) return;
		var none = new List<GameObject>();
		// Each rig gets a 1.5 s clip; body rigs also get a HeadSlot and a Helmet, while the Head
		// rig has only empty lists.
		Func<string, bool, CharacterAnimation> rig = (name, body) =>
		{
			GameObject r = Go(name, prefab.transform);
			Scenes.Anim(r, 1.5f);
			return CharacterAnimation.Create(r, body ? new List<GameObject> { Go("HeadSlot", r.transform) } : none,
				body ? new List<GameObject> { Go("Helmet", r.transform) } : none, none, none, none);
		};
		var rigs = new List<CharacterAnimation>();
		// One rig per CharAnim value from idle up to, but not including, none; only the first,
		// idle, stays active.
		for (CharAnim a = CharAnim.idle; a < CharAnim.none; a++) rigs.Add(rig(a.ToString(), true));
		foreach (CharacterAnimation r in rigs.Skip(1)) r.SetActive(false);
		prefab.AddComponent<CharacterController>().Init(rigs.ToArray(), rig("Head", false));
	}

	// One blank part per part ID the store's trolley fronts sell, named as TrolleyConfiguration.Apply looks them up.
	static string[] Parts()
	{
		GetStoreFrontsResponse fronts = new GetStoreFrontsResponse();
		// Reads the cached store-fronts JSON through CacheManager and parses it with MiniJSON.
		fronts.Deserialise(Json.Deserialize(CacheManager.Instance.LoadCachedFile("PreCached_StoreFronts").text) as Dictionary<string, object>);
		return fronts.StoreFronts.SelectMany(f => f.Items).SelectMany(i => i.Rewards).OfType<TrolleyPart>()
			.Select(t => (t is TrolleyBody ? "body_" : t is TrolleyWheels ? "wheel_" : t is TrolleyRear ? "rear_" : "accessory_") + t.ID.ToLower()).ToArray();
	}

	static Transform Anchors(Transform parent)
	{
		// One child per CharacterEnum name, "char_" + name, the same names as the Resources
		// prefabs.
		Transform anchors = Go("Characters", parent).transform;
		foreach (string c in Enum.GetNames(typeof(CharacterEnum))) Go("char_" + c, anchors);
		return anchors;
	}

	// A sound cue playing a one-second blank clip on its own source.
	static AudioCue Cue(GameObject host)
	{
		AudioCue cue = ScriptableObject.CreateInstance<AudioCue>();
		cue.m_name = "";
		cue.m_AudioSourceGroup = ScriptableObject.CreateInstance<AudioSourceGroup>();
		cue.m_AudioSourceGroup.m_name = "";
		cue.m_AudioSourceGroup.m_Sources = new[] { host.AddComponent<AudioSource>() };
		// The sample's clip is a blank one-second AudioClip.
		cue.m_Samples = new[] { new Sample { m_File = new AudioClip { length = 1f }, m_FileName = "", m_FileLangNames = new string[0], m_Volume = 1f, m_MinPitch = 1f, m_MaxPitch = 1f } };
		return cue;
	}

	static GameObject Prefab(string name, params string[] children)
	{
		GameObject g = new GameObject(name);
		foreach (string c in children) Go(c, g.transform);
		// The children are built first; the object PlayerLoop.Prefab returns is what callers wire.
		return PlayerLoop.Prefab(g);
	}

	static GameObject Go(string name, Transform parent)
	{
		GameObject g = new GameObject(name);
		// Unlike Scenes.Go, the object is not recorded; it is collected later with the whole Run
		// tree.
		g.transform.parent = parent;
		return g;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Go(name, parent).AddComponent<T>();
	}

	static object Get(object target, string field)
	{
		// Scenes.Field walks base types and throws MissingFieldException for an unknown name.
		object v = Scenes.Field(target, field).GetValue(target);
		// A Unity object that tests false is reported as null, as if unset.
		return v is UnityEngine.Object o && !o ? null : v;
	}
}
