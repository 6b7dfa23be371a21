// The run's objects for the scene "scene", built from the game's own classes with blank placeholder art and level data.
// RunScene.Build(hud, gameOver) needs the UI's GameHUD and GameOverPanel (PlayerController.m_HUD/m_GOPanel) and, alive as in
// the game, SelsaVan, User, AudioManager, UIController and GameController. It returns the (disabled) PlayerController under a
// new root "Run" that also holds the game camera (GameCam, EnvironmentController), GameInput, the Generator with its scenes,
// tracks and decks, FreeCam, DeathSceneController, FlyingCoinManager, HighScoreMarker and the wheel screen's FamilyCam. It also gives every Resources
// "GameCharacters/char_<CharacterEnum>" placeholder a CharacterController with one rig per CharAnim (idle..sduck).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class RunScene
{
	public const float Length = 60f;
	static readonly float[] Lanes = { -3f, 0f, 3f };

	// Generator and Track fields holding MiderelGameObjects: radius, height mask (ground 7, air 14, slam 3, magnet 16), gold, pickup, death, enemy event.
	static readonly (string f, float r, int mask, int gold, PickupsEnum p, DeathType d, EnemyEvent e)[] Objects =
	{
		("m_Coin", 0.8f, 31, 1, 0, 0, EnemyEvent.pickup), ("m_CoinX2", 0.8f, 31, 2, 0, 0, EnemyEvent.pickup),
		("m_Wall", 1.5f, 15, 0, 0, DeathType.wall, 0), ("m_StartBanner", 0f, 0, 0, 0, 0, 0), ("m_Icicle", 0f, 0, 0, 0, 0, 0),
		("m_Elcroco", 1f, 0, 0, 0, 0, 0), ("m_Doncroco", 1f, 0, 0, 0, 0, 0), ("m_Scylla", 1f, 0, 0, 0, 0, 0),
		("m_ElcrocoSurf", 1f, 0, 0, 0, 0, 0), ("m_DoncrocoSurf", 1f, 0, 0, 0, 0, 0), ("m_ScyllaSurf", 1f, 0, 0, 0, 0, 0),
		("m_PowerUpMysteryBox", 1f, 15, 0, PickupsEnum.MysteryBox, 0, EnemyEvent.pickup), ("m_PowerUpRocket", 1f, 15, 0, PickupsEnum.MiniRocket, 0, EnemyEvent.pickup),
		("m_PowerUpRitToken", 1f, 15, 0, PickupsEnum.DailyToken1, 0, EnemyEvent.pickup), ("m_PowerUpRutToken", 1f, 15, 0, PickupsEnum.DailyToken2, 0, EnemyEvent.pickup),
		("m_PowerUpRatToken", 1f, 15, 0, PickupsEnum.DailyToken3, 0, EnemyEvent.pickup), ("m_PowerUpCar1Token", 1f, 15, 0, PickupsEnum.DailyToken1, 0, EnemyEvent.pickup),
		("m_PowerUpCar2Token", 1f, 15, 0, PickupsEnum.DailyToken2, 0, EnemyEvent.pickup), ("m_PowerUpCar3Token", 1f, 15, 0, PickupsEnum.DailyToken3, 0, EnemyEvent.pickup),
		("m_PowerUpWitchToken", 1f, 15, 0, PickupsEnum.WitchToken, 0, EnemyEvent.pickup), ("m_PowerUpWheelToken", 1f, 15, 0, PickupsEnum.WheelToken, 0, EnemyEvent.pickup),
		("m_PowerUpTrollJuice", 1f, 15, 0, PickupsEnum.TrollJuice, 0, EnemyEvent.pickup), ("m_PowerUpHelmet", 1f, 15, 0, PickupsEnum.Helmet, 0, EnemyEvent.pickup),
		("m_PowerUpJumpWheels", 1f, 15, 0, PickupsEnum.JumpWheels, 0, EnemyEvent.pickup), ("m_PowerUpMagnet", 1f, 15, 0, PickupsEnum.Magnet, 0, EnemyEvent.pickup),
		("m_Tutorial", 1.5f, 15, 0, 0, 0, 0), ("m_TutorialHelmet", 1.5f, 15, 0, PickupsEnum.TutorialHelmet, 0, EnemyEvent.pickup),
		("m_trainType", 1f, 15, 0, 0, DeathType.train, EnemyEvent.destroy_enemy), ("m_barrierHigh", 1f, 4, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy),
		("m_barrierLow", 1f, 1, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy), ("m_sack", 1f, 31, 10, 0, 0, EnemyEvent.pickup),
		("m_barrier", 1f, 2, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy), ("m_blockade", 1f, 2, 0, 0, DeathType.obstacle, EnemyEvent.destroy_enemy),
		("m_puddle", 1f, 1, 0, 0, 0, 0), ("m_support", 0f, 0, 0, 0, 0, 0),
	};

	public static PlayerController Build(GameHUD hud, GameOverPanel gameOver)
	{
		GameObject run = new GameObject("Run");
		run.SetActive(false);
		Transform root = run.transform;

		GameObject cam = Go("GameCamera", root);
		GameCam gameCam = cam.AddComponent<GameCam>();
		EnvironmentController env = cam.AddComponent<EnvironmentController>();
		Go("Skybox", cam.transform);
		env.m_SkyboxSurf = Go("SkyboxSurf", cam.transform);
		env.m_TrolleyLight = Add<Light>("TrolleyLight", cam.transform);
		env.m_SunLight = Add<Light>("SunLight", cam.transform);
		Add<FreeCam>("FreeCam", root).gameObject.AddComponent<Camera>();

		GameObject player = Go("Player", root);
		PlayerController pc = player.AddComponent<PlayerController>();
		pc.enabled = false;
		Transform p = player.transform, tilter = Go("Tilter", p).transform, trolley = Go("TrolleyBase", tilter).transform;
		Go("LandingSparks", trolley).SetActive(false);
		ModelProxy proxy = Add<ModelProxy>("TrolleyProxy", trolley);
		TrolleyModel model = Prefab("Trolley", "body_default1", "wheel_default", "rear_default", "accessory_default").AddComponent<TrolleyModel>();
		Set(proxy, "m_ModelPrefab", model);
		Set(pc, "m_TiltTransform", tilter);
		Set(pc, "m_Trolley", trolley);
		Set(pc, "m_TrolleyProxy", proxy);
		Set(pc, "m_LeftTiltAnchor", Go("LeftTiltAnchor", trolley).transform);
		Set(pc, "m_RightTiltAnchor", Go("RightTiltAnchor", trolley).transform);
		Transform charParent = Go("CharParent", p).transform;
		Set(pc, "m_CharParent", charParent);
		Set(pc, "m_CharacterAnchor", Go("CharacterAnchor", charParent).transform);
		foreach (string f in "EffectPoint CoinPoint ExplosionPoint RocketAnim MiniRocketAnim SuperRocketAnim SweatAnim MagnetSparks HeadStars HelmAnim".Split(' '))
			Set(pc, "m_" + f, Go(f, p));
		foreach (string f in "DustParticles SnowParticles CarParticles1 CarParticles2 CopterParticles1 CopterParticles2".Split(' '))
			Set(pc, "m_" + f, Add<ParticleSystem>(f, p));
		Set(pc, "m_CoinEffect", Prefab("CoinEffect"));
		Set(pc, "m_Explosion", Prefab("Explosion"));
		foreach (string f in "_jumpCurve _duckCurve _ramCurve".Split(' '))
			Set(pc, f, Hump());
		foreach (string f in "_audioDuck _audioJump _audioLand _audioRam _audioRamDestroy".Split(' '))
			Set(pc, f, Cue(player));
		Set(pc, "m_EnviromentSettings", env);
		Set(pc, "m_CameraController", gameCam);
		Set(pc, "m_HUD", hud);
		Set(pc, "m_GOPanel", gameOver);

		Hud(hud);
		if (Get(gameOver, "m_DoubleCoinsButton") == null) Set(gameOver, "m_DoubleCoinsButton", Add<BoxCollider>("DoubleCoins", gameOver.transform).gameObject.AddComponent<UIWidget>());
		Add<GameInput>("GameInput", root);
		Generator gen = Add<Generator>("Generator", root);
		gen.ActiveCrocoContainer = Go("Crocos", root).transform;
		BuildLevels(gen);

		Add<DeathSceneController>("DeathScene", root);
		FlyingCoinManager coins = Add<FlyingCoinManager>("FlyingCoins", root);
		coins.m_coin = Prefab("FlyingCoin");
		coins.m_coinAudio = Cue(coins.gameObject);
		coins.m_curve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 0, 0));
		HighScoreMarker marker = Add<HighScoreMarker>("HighScoreMarker", root);
		Set(marker, "m_VisibleMarker", Go("Marker", marker.transform));
		Set(marker, "m_SpriteRenderer", Add<SpriteRenderer>("Sprite", marker.transform));

		FamilyCam family = Add<FamilyCam>("FamilyCam", root);
		family.gameObject.AddComponent<Camera>();
		Transform chars = Go("Characters", family.transform).transform;
		foreach (string f in "Container ButtonNormal ButtonPressed ContainerAll".Split(' '))
			Set(family, "m_" + f, Go(f, family.transform));
		Set(family, "m_FamilyAnim", Add<Animation>("FamilyAnim", family.transform));
		Set(family, "m_CharactersRoot", chars);
		Set(family, "m_HugolineAndKids", new AnimationClip { name = "HugolineAndKids" });
		Set(family, "m_MiderelAndKids", new AnimationClip { name = "MiderelAndKids" });
		Set(family, "m_FadeTween", Add<TweenAlpha>("Fade", family.transform));
		foreach (string c in Enum.GetNames(typeof(CharacterEnum)))
		{
			Go("char_" + c, chars);
			Character(Resources.Load<GameObject>("GameCharacters/char_" + c));
		}
		run.SetActive(true);
		return pc;
	}

	// Scenes under the names the Generator looks up, each a straight in-piece, body pieces with decks and a two-way fork.
	static void BuildLevels(Generator gen)
	{
		var pooled = new List<MiderelGameObject>();
		var shared = new Dictionary<string, MiderelGameObject>();
		foreach (var o in Objects)
		{
			MiderelGameObject g = ScriptableObject.CreateInstance<MiderelGameObject>();
			g.name = g.m_name = o.f.Substring(2);
			bool enemy = o.f.Contains("croco") || o.f.Contains("Scylla");
			g.m_Model = enemy ? Prefab(g.name, "EffectAnchor") : Prefab(g.name);
			g.m_EndEffect = enemy ? Prefab("Crash") : null;
			g.m_EndEffectScale = 1f;
			g.m_EndSound = Cue(gen.gameObject);
			g.m_BillboardSprites = new BillboardSprite[0];
			g.m_CollisionRadius = o.r;
			g.m_HeightMask = o.mask;
			g.m_deathType = o.d;
			g.m_Animation = g.m_Text = "";
			if (o.gold > 0 || o.p != 0 || o.e != 0)
			{
				TrackObject rules = g.m_ObjectRules = ScriptableObject.CreateInstance<TrackObject>();
				rules.name = rules.m_name = g.name;
				rules.m_Gold = o.gold;
				rules.m_IncreasePitch = o.gold > 0;
				rules.m_IsPowerUp = o.p != 0;
				rules.m_PowerupType = o.p;
				rules.m_EnemyEvent = o.e;
				rules.m_HurtsOnPickup = o.d != 0 && o.d != DeathType.wall;
				rules.m_RequiredUpgrade = "";
			}
			Set(g, "p_PoolSize", o.gold > 0 ? 64 : 8);
			pooled.Add(g);
			if (o.f.StartsWith("m_") && char.IsUpper(o.f[2])) Set(gen, o.f, g);
			else shared[o.f] = g;
		}
		gen.m_MiderelGameObjects = ScriptableObject.CreateInstance<GameObjectGroup>();
		gen.m_MiderelGameObjects.p_MiderelGameObjects = pooled.ToArray();

		Func<string, float, EnvironmentSetting> env = (name, fog) =>
		{
			EnvironmentSetting e = ScriptableObject.CreateInstance<EnvironmentSetting>();
			e.name = e.m_name = name;
			e.m_fogColour = e.m_ambientColour = new Vector3(fog, fog, fog);
			e.m_sunColour = e.m_trolleyLightColour = Vector3.one;
			e.m_fogStart = 0.1f;
			e.m_fogDistanceMult = 1f;
			e.m_dustSprite = "";
			return e;
		};
		Func<string, EnvironmentSetting, Vector3[], Track> track = (name, e, exits) =>
		{
			Track t = ScriptableObject.CreateInstance<Track>();
			t.name = t.m_name = name;
			t.m_modelString = t.m_inTag = t.m_outTag = "";
			GameObject m = exits.Length > 1 ? Prefab(name, "signpost0", "signpost1") : Prefab(name);
			for (int i = 0; i < m.transform.childCount; i++) m.transform.GetChild(i).gameObject.AddComponent<Renderer>();
			t.m_model = m;
			t.m_enviromnet = e;
			foreach (var kv in shared) Set(t, kv.Key, kv.Value);
			t.m_exits = Array.ConvertAll(exits, x => new Exit { m_position = x, m_rotation = Quaternion.identity });
			t.m_paths = Array.ConvertAll(Lanes, x => Path(new Vector3(x, 0f, 0f), exits.Length > 1 && x < 3f ? -3f : 0f));
			t.fixedCameraDirection = false;
			return t;
		};
		Vector3 ahead = new Vector3(0f, 0f, Length);
		Vector3[] one = { ahead }, fork = { ahead + Vector3.left * 3f, ahead + Vector3.right * 3f };

		EnvironmentSetting yard = env("Trainyard", 0.8f), mine = env("Mine", 0.3f), pit = env("Pitstop", 0.6f);
		Func<EnvironmentSetting, DeckObject[], Piece> straight = (e, deck) => Piece(track("Straight", e, one), deck);
		Piece left = Piece(track("Left", yard, one)), right = Piece(track("Right", yard, one));
		Piece[] body =
		{
			Piece(track("Body", yard, one), D(DeckObjectType.GoldMedium, 1, 0.1f), D(DeckObjectType.Puddle, 1, 0.7f), D(DeckObjectType.GoldSack, 2, 0.2f),
				D(DeckObjectType.Barrier, 2, 0.3f), D(DeckObjectType.BarrierHigh, 2, 0.45f), D(DeckObjectType.BarrierLow, 2, 0.6f),
				D(DeckObjectType.Trolley, 0, 0.8f), D(DeckObjectType.Train, 2, 0.9f), D(DeckObjectType.PowerUp, 2, 0.7f))
		};
		Scene[] scenes =
		{
			Scene("Trainyard", WorldsEnum.trainyard, 1, SceneType.jungle, straight(yard, new DeckObject[0]), Piece(track("Fork", yard, fork)), 2, body),
			Scene("Mine", WorldsEnum.mine, 1, SceneType.cave, straight(mine, new DeckObject[0]), Piece(track("Fork", mine, fork)), 2, Piece(track("Body", mine, one), body[0].m_tracks.m_deckObjects)),
			Scene("Pitstop", WorldsEnum.trainyard, 1, SceneType.jungle, straight(pit, new DeckObject[0]), Piece(track("Fork", pit, fork)), 1,
				straight(pit, All(DeckObjectType.Tutorial, 0.1f, "pitstop").Append(D(DeckObjectType.Tutorial, 2, 0.5f, "pitstopStopMarker")).ToArray())),
			Scene("Tutorial", WorldsEnum.trainyard, 0, SceneType.jungle, straight(yard, new DeckObject[0]), Piece(track("Fork", yard, fork)), 0,
				straight(yard, All(DeckObjectType.Tutorial, 0.2f, "right").Concat(All(DeckObjectType.Tutorial, 0.6f, "left")).ToArray()),
				straight(yard, All(DeckObjectType.Tutorial, 0.2f, "up").Concat(All(DeckObjectType.Tutorial, 0.6f, "down")).ToArray()),
				straight(yard, All(DeckObjectType.Tutorial, 0.2f, null, "tutorial_rotate1").Concat(All(DeckObjectType.Tutorial, 0.6f, "rotateleft")).ToArray()),
				straight(yard, All(DeckObjectType.TutorialHelmet, 0.5f))),
			Scene("Transition", WorldsEnum.transition, 0, SceneType.jungle, straight(yard, new DeckObject[0]), straight(yard, new DeckObject[0]), 0, left, right),
		};
		scenes[4].m_sections[1].m_piecesGroup[0].m_pieces = new[] { left, right, straight(yard, new DeckObject[0]) };
		gen.m_SceneDefinitions = ScriptableObject.CreateInstance<SceneGroup>();
		gen.m_SceneDefinitions.m_scenes = scenes;
		gen.m_SceneDefinitions.m_maxPieces = 32;
		gen.m_SceneDefinitions.m_maxSections = 8;
	}

	// A scene with one section per body piece (the tutorial plays them in order; other scenes draw sectionCount of them).
	static Scene Scene(string name, WorldsEnum world, int start, SceneType type, Piece entry, Piece exit, int sectionCount, params Piece[] body)
	{
		Func<float, Challenge> bound = v => { Challenge c = ScriptableObject.CreateInstance<Challenge>(); c.m_name = ""; c.m_challenge = v; return c; };
		return new Scene
		{
			m_name = name, m_defaultTag = "", m_startIndex = start, m_playerSpeedMultiplier = 1f, m_musicName = name, m_modelSet = "",
			m_num_sections = sectionCount, m_requiredUpgrade = "", m_requiredUpgradeMessage = "", m_signpostMaterial = new Material(),
			m_sceneType = type, m_WorldType = world, m_inTransition = new[] { entry }, m_outTransition = new[] { exit },
			m_sections = Array.ConvertAll(body, b => new Section { m_name = name, m_challengeMin = bound(-1f), m_challengeMax = bound(-1f),
				m_piecesGroup = new[] { new Pieces { m_order = Order.ordered, m_countMin = 1, m_countMax = 1, m_pieces = new[] { b } } } }),
		};
	}

	static Piece Piece(Track t, params DeckObject[] deck)
	{
		return new Piece { m_name = t, m_weight = 1f, m_tracks = new Deck { m_pickA = deck.Length, m_pickB = deck.Length, m_deckObjects = deck }, m_decks = new Deck[0] };
	}

	static DeckObject D(DeckObjectType type, int lane, float at, string animation = null, string text = null)
	{
		return new DeckObject(type, new[] { at }, lane, 1f, Side.middle, animation, text);
	}

	// A lane from a to Length ahead, drifting sideways by shift (on the fork the left and middle lanes lead to exit 0, the right one to exit 1).
	// The same deck object on each lane.
	static DeckObject[] All(DeckObjectType type, float at, string animation = null, string text = null)
	{
		return Array.ConvertAll(new[] { 0, 1, 2 }, lane => D(type, lane, at, animation, text));
	}

	static TrackPath Path(Vector3 a, float shift)
	{
		TrackPath p = ScriptableObject.CreateInstance<TrackPath>();
		Vector3 step = new Vector3(0f, 0f, Length / 3f), end = a + step * 3f + Vector3.right * shift;
		p.m_curves = new[] { new Bezier(a, a + step, end - step, end) };
		p.m_startPoint = a;
		p.m_endPoint = end;
		p.m_length = p.m_curves[0].length;
		return p;
	}

	// The placeholder character: a CharacterController whose rigs (one per CharAnim up to sduck) each have an Animation, a head slot and a helmet.
	static void Character(GameObject prefab)
	{
		if (prefab.GetComponent<CharacterController>() != null) return;
		Func<string, bool, CharacterAnimation> rig = (name, body) =>
		{
			GameObject r = Go(name, prefab.transform);
			r.AddComponent<Animation>().clip = new AnimationClip();
			var none = new List<GameObject>();
			return CharacterAnimation.Create(r, body ? new List<GameObject> { Go("HeadSlot", r.transform) } : none,
				body ? new List<GameObject> { Go("Helmet", r.transform) } : none, none, none, none);
		};
		var rigs = new List<CharacterAnimation>();
		for (CharAnim a = CharAnim.idle; a < CharAnim.none; a++) rigs.Add(rig(a.ToString(), true));
		prefab.AddComponent<CharacterController>().Init(rigs.ToArray(), rig("Head", false));
	}

	// What the scene wires on the run's panels when the UI left it unset: the HUD's knock intro (speaks a one-second cue on
	// enable, then starts the player), the popup, countdown and wheel-prize tweens whose end calls the panel back, and (in
	// Build) the game-over double-coins button with its collider.
	static void Hud(GameHUD hud)
	{
		foreach (var (f, end) in new[] { ("m_PopTextAnim", "OnTextFadeEnd"), ("m_WhitePopTextAnim", "OnWhiteTextFadeEnd"), ("m_ReadySteadyAnim", "OnReadySteadyFadeEnd") })
			if (Get(hud, f) == null) Set(hud, f, Tween(hud, f, end));
		foreach (WheelOfFortunePanel w in hud.transform.parent.GetComponentsInChildren<WheelOfFortunePanel>(true))
			if (Get(w, "m_LabelTween") == null) Set(w, "m_LabelTween", Tween(w, "LabelTween", "TweenComplete"));
		if (Get(hud, "m_Knocker") != null) return;
		GameObject k = Go("Knocker", hud.transform);
		k.AddComponent<Animation>().clip = new AnimationClip();
		KnockCallbacks knock = k.AddComponent<KnockCallbacks>();
		Animation mouth = Add<Animation>("Mouth", k.transform);
		mouth.clip = new AnimationClip();
		foreach (string f in "_knockSound _introSpeak _introSpeakHugoline".Split(' '))
			Set(knock, f, Cue(k));
		Set(knock, "_knockMaterial", new Material());
		Set(knock, "m_ExitTween", Add<TweenPosition>("Exit", k.transform));
		Set(knock, "_mouthAnimation", mouth);
		Set(hud, "m_Knocker", knock);
	}

	static TweenAlpha Tween(MonoBehaviour target, string name, string method)
	{
		TweenAlpha t = Add<TweenAlpha>(name, target.transform);
		t.duration = 0.5f;
		t.enabled = false;
		t.onFinished.Add(new EventDelegate((EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), target, method)));
		return t;
	}

	// A sound cue playing a one-second blank clip on its own source.
	public static AudioCue Cue(GameObject host)
	{
		AudioCue cue = ScriptableObject.CreateInstance<AudioCue>();
		cue.m_name = "";
		cue.m_AudioSourceGroup = ScriptableObject.CreateInstance<AudioSourceGroup>();
		cue.m_AudioSourceGroup.m_name = "";
		cue.m_AudioSourceGroup.m_Sources = new[] { host.AddComponent<AudioSource>() };
		cue.m_Samples = new[] { new Sample { m_File = new AudioClip { length = 1f }, m_FileName = "", m_FileLangNames = new string[0], m_Volume = 1f, m_MinPitch = 1f, m_MaxPitch = 1f } };
		return cue;
	}

	static AnimationCurve Hump()
	{
		return new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.5f, 1, 0, 0), new Keyframe(1, 0, 0, 0));
	}

	static GameObject Prefab(string name, params string[] children)
	{
		GameObject g = new GameObject(name);
		foreach (string c in children) Go(c, g.transform);
		return PlayerLoop.Prefab(g);
	}

	static GameObject Go(string name, Transform parent)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		return g;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Go(name, parent).AddComponent<T>();
	}

	// A serialized field as the editor sets it, private ones included.
	static FieldInfo Field(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static void Set(object target, string field, object value)
	{
		Field(target, field).SetValue(target, value);
	}

	static object Get(object target, string field)
	{
		object v = Field(target, field).GetValue(target);
		return v is UnityEngine.Object o && !o ? null : v;
	}
}
