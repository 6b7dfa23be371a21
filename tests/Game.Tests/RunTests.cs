using System;
using System.Collections.Generic;
using System.Linq;
using EvneDor.MiderelTrollRace.StoreItems;
using UnityEngine;
using Xunit;

// The run through the host's scenes, driven by typed input as the host reads it: the run's jobs, then
// the rules the run rests on. Long rides step the player loop directly at the host's step.
public class RunTests : IDisposable
{
	static readonly List<string> s_Errors = new List<string>();
	HostInput m_Host;

	public RunTests()
	{
		s_Errors.Clear();
	}

	// Every test ends without an exception logged by the game.
	public void Dispose()
	{
		Assert.True(s_Errors.Count == 0, string.Join("\n", s_Errors.Distinct().Take(5)));
	}

	static PlayerController Player { get { return PlayerController.Instance; } }

	// A new game (a new process: the rivals' static lists empty) booted to the main menu, the tutorial off unless asked.
	void Boot(bool tutorial = false)
	{
		m_Host = new HostInput(World.Fresh());
		Do("boot");
		Do("until MainMenu 300");
		SettingsMenu.ShowTutorial = tutorial;
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) s_Errors.Add(text + stack); });
	}

	// Boot, `before` sets up the save, then Play and the knock intro start the run.
	PlayerController Play(bool tutorial = false, Action before = null)
	{
		Boot(tutorial);
		before?.Invoke();
		Do("tap MainMenu PlayButtonPressed");
		Until(() => !(Player.currentState is DoNothingState), 120);
		return Player;
	}

	// A typed command; a swipe or key is read by GameInput in its last frame and acted on by the player in the next.
	string Do(string command)
	{
		string shown = m_Host.Run(command);
		if (command.StartsWith("swipe") || command.StartsWith("key")) PlayerLoop.Step(HostInput.Step);
		return shown;
	}

	static void Ride(float seconds)
	{
		PlayerLoop.Run(Mathf.CeilToInt(seconds / HostInput.Step), HostInput.Step);
	}

	static bool Until(Func<bool> done, int frames = 900)
	{
		for (int i = 0; i < frames && !done(); i++) PlayerLoop.Step(HostInput.Step);
		return done();
	}

	static T Field<T>(object target, string name)
	{
		return (T)World.Field(target, name);
	}

	static bool Open(string panel)
	{
		return UIController.Instance.PanelIsOpen(panel);
	}

	static int Lane()
	{
		return Player.m_playerTraveler.GetTrackIndex();
	}

	// Play fades to the run (the HUD shows 0 coins and 0 meters, the main menu is gone, player and generator run)
	// and runs the knock intro, then the player starts in TrolleySpeedUp at 25 on the first piece's middle lane;
	// riding on counts distance on the HUD, drains energy and collects the coins ahead, halved, the odd unit carried.
	[Fact]
	public void RunStartsAfterTheKnockIntroAndRidesForward()
	{
		Boot();
		Do("tap MainMenu PlayButtonPressed");
		Assert.True(Until(() => Open("GameHUD"), 60));
		Do("wait 5");
		Assert.Contains("m_Meters=0, m_Coins=0", Do("screen"));
		Assert.False(Open("MainMenu") || Open("Loading"));
		Assert.True(Player.enabled && Generator.Instance.enabled);
		Assert.IsType<DoNothingState>(Player.currentState);
		Assert.True(Field<bool>(Field<KnockCallbacks>(GameHUD.Instance, "m_Knocker"), "m_AnimActive"));
		Assert.True(Until(() => Player.currentState is TrolleySpeedUp, 120));
		Assert.InRange(TrolleyState.Speed, 24.9f, 25f);
		Assert.True(Lane() == 1 && Player.level == 2);
		PlayerController pc = Player;
		Ride(4f);
		Assert.InRange(pc.distance, 80f, 100f);
		Assert.Equal(pc.distanceAsDisplayString, Field<UILabel>(GameHUD.Instance, "m_Meters").text);
		Assert.True(pc.gold == 4 && Field<UILabel>(GameHUD.Instance, "m_Coins").text == "4");
		Assert.InRange(pc.CurrentEnergy, 146.9f, 147.1f);
		foreach (var (add, total) in new[] { (5, 6), (5, 9), (1, 9), (1, 10), (3, 11), (1, 12) })
		{
			pc.AddGold(add);
			Assert.Equal(total, pc.gold);
		}
	}

	// Swipes change lane, jump and slam; the keyboard steers too; a tilt past the dead zone leans the cart.
	[Fact]
	public void SwipesKeysAndTiltSteerTheCart()
	{
		PlayerController pc = Play();
		Ride(0.5f);
		Do("swipe right");
		Assert.Equal(PlayerController.JumpState.JumpRight, pc.CurrentJumpState);
		Ride(0.6f);
		Assert.Equal(2, Lane());
		Do("key LeftArrow");
		Ride(0.6f);
		Assert.Equal(1, Lane());
		Do("swipe up");
		Assert.Equal(PlayerController.JumpState.JumpUp, pc.CurrentJumpState);
		Ride(0.3f);
		Do("swipe down");
		Assert.Equal(PlayerController.JumpState.Slam, pc.CurrentJumpState);
		Ride(1f);
		Assert.Equal(PlayerController.JumpState.None, pc.CurrentJumpState);
		Do("tilt 0.5");
		Ride(0.5f);
		Assert.Equal(Side.right, pc.CurrentTiltSetting);
		Do("tilt 0");
		Ride(1f);
		Assert.Equal(Side.middle, pc.CurrentTiltSetting);
	}

	// The next scene is generated when the player passes the fork, on the branch taken (a swipe right takes exit 1);
	// the pieces behind are recycled.
	[Fact]
	public void TrackIsGeneratedAheadAndTheForkChoosesTheWorld()
	{
		PlayerController pc = Play();
		Generator gen = Generator.Instance;
		MapPiece first = Field<MapPiece>(gen, "p_SceneFirst"), fork = Field<MapPiece>(gen, "p_SceneTransitionFork");
		Scene right = Field<Scene>(gen, "p_NextScene1");
		Assert.NotNull(right);
		Assert.True(Until(() => pc.m_playerTraveler.current == fork));
		Do("swipe right");
		Assert.True(Until(() => pc.level == 3));
		Assert.True(gen.CurrentScene == right && gen.CurrentWorld == right.m_WorldType && Field<MapPiece>(gen, "p_SceneFirst") != first);
	}

	// A sack in the right lane pays 10 (halved), the barrier after it stuns; pickups reach their handlers, troll juice
	// refilling its upgrade value as a percent of the 150 maximum, capped there.
	[Fact]
	public void PickupsPayAndHazardsHurt()
	{
		PlayerController pc = Play();
		Assert.True(Until(() => pc.distance > 50f));
		Do("swipe right");
		Assert.True(Until(() => pc.distance > 76f));
		Assert.True(pc.gold == 5 && Field<GameObject>(pc, "m_HeadStars").activeSelf);
		Do("swipe left");
		int tokens = User.Instance.NumWheelOfFortuneTokens;
		pc.ObjectCollide(PickupsEnum.WheelToken);
		pc.ObjectCollide(PickupsEnum.DailyToken1);
		pc.ObjectCollide(PickupsEnum.JumpWheels);
		Assert.True(User.Instance.NumWheelOfFortuneTokens == tokens + 1 && User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rit) && pc.hasJumpWheels);
		User.Instance.SetUpgrade(new TrollJuiceUpgrade { Value = 40 });
		pc.ObjectCollide(PickupsEnum.TrollJuice);
		Assert.Equal(150f, pc.CurrentEnergy);
	}

	// Owned power-ups show on the HUD; the rocket (5x, invulnerable) ends after 7 s; the magnet pulls; the McTroll car drives
	// (start, 24 s, end); the copter takes off (its one-shot launch ends) and flies at the run's speed, stepped once a frame.
	[Fact]
	public void HudPowerupsRunTheirStates()
	{
		PlayerController pc = Play(before: () =>
		{
			User.Instance.UtilityPurchased(new StartRocket { Value = 1 });
			User.Instance.UtilityPurchased(new TrollCopter { Value = 1 });
			User.Instance.UtilityPurchased(new McTrollT1 { Value = 1 });
		});
		Assert.True(Field<GameObject>(GameHUD.Instance, "m_RocketIcon").activeSelf);
		Do("tap GameHUD PressedRocket");
		Assert.IsType<TrolleyRocket>(pc.currentState);
		Assert.True(User.Instance.GetUtilityCount<StartRocket>() == 0 && Field<GameObject>(GameHUD.Instance, "m_HeliIcon").activeSelf);
		Ride(7.5f);
		Assert.IsType<TrolleyIdle>(pc.currentState);
		pc.ObjectCollide(PickupsEnum.Magnet);
		Assert.True(pc.hasMagnet);
		Ride(1.5f);
		Assert.False(pc.hasMagnet);
		Do("tap GameHUD PressedCar");
		Assert.True(pc.currentState is DrivingStart && User.Instance.GetUtilityCount<McTrollT1>() == 0);
		Assert.True(Until(() => pc.currentState is DrivingIdle, 60) && Until(() => pc.currentState is TrolleyIdle));
		Do("tap GameHUD PressedHeli");
		Assert.True(pc.currentState is FlyingStart && User.Instance.GetUtilityCount<TrollCopter>() == 0);
		Assert.True(Until(() => pc.currentState is FlyingIdle, 120));
		pc.distance = 20000f;
		float before = TrolleyState.Speed;
		Ride(1f);
		Assert.InRange(TrolleyState.Speed - before, 5f - 0.06f * before, 5f - 0.04f * before);
	}

	// A rival trolley rides alongside; swiping into it rams it until it breaks and pays flying coins.
	[Fact]
	public void RivalsAreRammedForFlyingCoins()
	{
		PlayerController pc = Play();
		Func<int> rammed = () => { User.Instance.GetSetting("enemies_rammed", out int n); return n; };
		int before = rammed();
		for (int i = 0; i < 6 && rammed() == before; i++)
		{
			Assert.True(Until(() => pc.m_jumpLeftPoint.IsValid && EnemyTrolleyHelper.CollidingWithEnemy(new Sphere(pc.m_jumpLeftPoint.position, 1.7f)) != null, 600));
			Do("swipe left");
			Assert.Equal(PlayerController.JumpState.RammingLeft, pc.CurrentJumpState);
			Ride(0.5f);
		}
		Assert.Equal(before + 1, rammed());
		Assert.True(Until(() => Field<int>(FlyingCoinManager.Instance, "_current") == 0, 60));
	}

	// Staying in the right lane, the first barrier stuns and the next one inside the stun window ends the run
	// (death by obstacle logged); the death art gives way to game over on a tap, and Replay starts a new run.
	[Fact]
	public void HitsEndTheRunIntoTheDeathSequenceAndGameOver()
	{
		PlayerController pc = Play();
		int deaths = User.Instance.GetDeathsOfType(DeathType.obstacle);
		Do("swipe right");
		Assert.True(Until(() => Field<float>(pc, "_vunerableOnHitTime") > 0f));
		Assert.Equal(0, pc.CurrentHealth);
		Assert.True(Until(() => !pc.enabled));
		Assert.True(pc.ReasonForRunEnd == "obstacle" && User.Instance.GetDeathsOfType(DeathType.obstacle) == deaths + 1);
		Assert.True(Until(() => Open("DeathAnimPanel") && Open("DeathAnimClicker") && !Open("GameHUD"), 60));
		Do("tap DeathAnimClicker ClickedOn");
		Assert.True(Open("GameOverPanel"));
		GameOverPanel over = UIController.Instance.GetPanel("GameOverPanel").GetComponent<GameOverPanel>();
		Assert.Equal(pc.distanceAsDisplayString, Field<UILabel>(over, "m_Meters").text);
		Assert.Equal(pc.gold.ToString(), Field<UILabel>(over, "m_Coins").text);
		Do("tap GameOverPanel PressedReplay");
		Assert.True(Until(() => pc.enabled && pc.distance == 0f && Open("GameHUD"), 90));
		Assert.True(Until(() => pc.currentState is TrolleySpeedUp, 120));
	}

	// A hit stuns (2 s immune, 10 s window); a second hit in the window costs a helmet; with none left the run ends.
	[Fact]
	public void SecondHitWithinTheStunWindowCostsAHelmet()
	{
		PlayerController pc = Play(before: () => User.Instance.UtilityPurchased(new Helmet { Value = 1 }));
		Assert.Equal(1, pc.CurrentHealth);
		GameObject stars = Field<GameObject>(pc, "m_HeadStars"), helm = Field<GameObject>(pc, "m_HelmAnim");
		Assert.False(helm.activeSelf);
		pc.TakeHit(DeathType.obstacle);
		Assert.True(pc.CurrentHealth == 1 && stars.activeSelf && Open("CrackEffect"));
		pc.TakeHit(DeathType.obstacle);
		Assert.Equal(1, pc.CurrentHealth);
		Ride(2.5f);
		pc.TakeHit(DeathType.obstacle);
		Assert.True(pc.CurrentHealth == 0 && User.Instance.GetUtilityCount<Helmet>() == 0 && helm.activeSelf);
		Ride(11f);
		Assert.False(stars.activeSelf || helm.activeSelf);
		pc.TakeHit(DeathType.obstacle);
		Assert.True(pc.CurrentHealth == 0 && pc.enabled);
		Ride(2.5f);
		pc.TakeHit(DeathType.dynomite);
		Assert.True(!pc.enabled && pc.ReasonForRunEnd == "dynomite");
	}

	// Below 50 energy the fork offers the pit stop, where the right lane stops the cart for a full refill (200 gold);
	// energy drains 0.75/s; at empty a spare battery refills it; without one the cart slows to a stop over about 2 s and the
	// refill costs 200 gold.
	[Fact]
	public void EnergyRefillsByPitStopBatteryAndGold()
	{
		PlayerController pc = Play(before: () => User.Instance.UtilityPurchased(new Battery { Value = 1 }));
		World.SetField(pc, "_currentEnergy", 40f);
		Generator.Instance.ChoseNextScenes();
		Assert.Equal("Pitstop", Field<Scene>(Generator.Instance, "p_NextScene0").m_name);
		Assert.True(Until(() => Array.Exists(pc.m_playerTraveler.current.piece.m_tracks.m_deckObjects, d => d.Animation == "pitstopStopMarker")));
		pc.AddGoldRaw(250 - pc.gold);
		Do("swipe right");
		Assert.True(Until(() => Open("PitStopPanel"), 300));
		Assert.IsType<TrolleyStopped>(pc.currentState);
		Do("tap GameHUD PitStopRefill");
		Assert.True(pc.CurrentEnergy > 149.9f && pc.gold == 50 && pc.currentState is TrolleySpeedUp);

		Ride(10f);
		Assert.InRange(pc.CurrentEnergy, 142.4f, 142.6f);
		World.SetField(pc, "_currentEnergy", 0.01f);
		Ride(0.1f);
		Assert.True(pc.CurrentEnergy > 149.9f && User.Instance.GetUtilityCount<Battery>() == 0);
		int empties = User.Instance.TotalTimeRunOutOfEnergry;
		World.SetField(pc, "_currentEnergy", 0.01f);
		Assert.True(Until(() => pc.currentState is TrolleySlowDown, 5));
		Ride(0.1f);
		Assert.True(pc.currentState is TrolleySlowDown && TrolleyState.Speed > 10f);
		Assert.True(Until(() => Open("OutOfEnergyPanel"), 150));
		Assert.True(pc.currentState is TrolleyStopped && TrolleyState.Speed == 0f && User.Instance.TotalTimeRunOutOfEnergry == empties + 1);
		User.Instance.AddGold(100);
		int bank = User.Instance.CurrentGold;
		pc.AddGoldRaw(150 - pc.gold);
		float energy = pc.CurrentEnergy;
		Do("tap GameHUD OutOfEnergyRefill");
		Assert.True(pc.gold == 0 && User.Instance.CurrentGold == bank - 50 && !Open("OutOfEnergyPanel") && pc.currentState is TrolleySpeedUp);
		Assert.InRange(pc.CurrentEnergy, energy + 37f, energy + 38f);
	}

	// Pause freezes the run, continue counts down and resumes; from pause, restart banks the run and starts anew, and
	// quit banks it and returns to the menu.
	[Fact]
	public void PauseContinueRestartAndQuit()
	{
		PlayerController pc = Play();
		Ride(4f);
		Do("tap GameHUD PausePressed");
		float distance = pc.distance;
		Ride(1f);
		Assert.True(Open("PausePanel") && distance == pc.distance);
		Do("tap GameHUD ContinuePressed");
		Assert.True(!Open("PausePanel") && Until(() => pc.enabled, 120));
		Ride(0.5f);
		Assert.True(pc.distance > distance);
		Do("tap GameHUD PausePressed");
		int gold = User.Instance.CurrentGold, run = pc.gold;
		Do("tap GameHUD RestartPressed");
		Assert.True(Until(() => pc.distance == 0f, 60));
		Assert.Equal(gold + run, User.Instance.CurrentGold);
		Assert.True(Until(() => pc.currentState is TrolleySpeedUp, 120));
		Ride(4f);
		Do("tap GameHUD PausePressed");
		gold = User.Instance.CurrentGold;
		run = pc.gold;
		Do("tap GameHUD QuitPressed");
		Assert.True(Until(() => Open("MainMenu") && !Open("GameHUD"), 60));
		Assert.False(Open("TutorialPanel"));
		Assert.Equal(gold + run, User.Instance.CurrentGold);
		User.Instance.GetSetting(User.CURRENT_RUN_DISTANCE, out int banked);
		Assert.Equal(Mathf.FloorToInt(pc.distance), banked);
	}

	// The tutorial shows its prompts, counts no distance or energy, gives the tutorial helmet and ends at the fork.
	[Fact]
	public void TutorialPromptsAndEndsAtTheFork()
	{
		PlayerController pc = Play(tutorial: true);
		Assert.True(Generator.Instance.onTutorial);
		UILabel prompt = Field<UILabel>(GameHUD.Instance, "m_WhitePopupText");
		Assert.True(Until(() => prompt.text == LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_swipe1)));
		Assert.True(Until(() => User.Instance.TutorialHelmetCollected));
		Assert.True(pc.CurrentHealth == 1 && pc.distance == 0f && pc.CurrentEnergy == 150f);
		Assert.True(Until(() => !Generator.Instance.onTutorial));
		Assert.False(SettingsMenu.ShowTutorial);
		Ride(1f);
		Assert.True(pc.distance > 0f);
	}

	// The camera follows behind the cart and blends to the run offset; the first piece's fog is applied; the pick-ups'
	// billboards are sorted; the character shows its idle rig only; the trolley shows its configured parts, a bought body
	// included; the high-score marker stands at the record ahead; the debug console's free camera takes over and gives back.
	[Fact]
	public void CameraEnvironmentCharacterTrolleyAndMarker()
	{
		PlayerController pc = Play(before: () =>
		{
			User.Instance.SetRunDistance(300, 0f);
			TrolleyConfiguration.UnlockBody("metal");
			TrolleyConfiguration trolley = User.Instance.LoadTrolleyConfig();
			trolley.Body = "metal";
			User.Instance.SaveTrolleyConfig(trolley);
		});
		Ride(3f);
		Transform cam = GameCam.Instance.transform;
		Assert.InRange(cam.position.z, pc.transform.position.z - 9f, pc.transform.position.z - 6f);
		Assert.Equal(new Vector3(0f, 4.5f, -7.75f), GameCam.Instance._currentOffset);
		Assert.Equal(cam.position, Billboard.s_CameraPosition);
		Assert.Equal(0.8f, RenderSettings.fogColor.r, 3);
		Assert.NotEqual(0, ((Billboard)UnityEngine.Object.FindObjectOfType(typeof(Billboard))).GetComponent<SpriteRenderer>().sortingOrder);
		Transform character = pc.GetComponentsInChildren<CharacterController>()[0].transform;
		Assert.True(character.Find("idle").gameObject.activeSelf && Enumerable.Range(0, character.childCount).Count(i => character.GetChild(i).gameObject.activeSelf) == 1);
		Assert.True(pc.GetComponentsInChildren<TrolleyModel>()[0].transform.Find("body_metal").gameObject.activeSelf);
		GameObject marker = Field<GameObject>(HighScoreMarker.Instance, "m_VisibleMarker");
		Assert.True(marker.activeInHierarchy && Mathf.Abs(marker.transform.position.z - 300f) < 10f);
		Input.SetTouches(new Touch { position = new Vector2(10, 640) }, new Touch { position = new Vector2(710, 640) }, new Touch { position = new Vector2(360, 10) });
		PlayerLoop.Step(HostInput.Step);
		Do("gui User");
		Do("gui Toggle Freecam");
		Assert.True(FreeCam.Instance.gameObject.activeSelf && Time.timeScale == 0f);
		Do("gui Toggle Freecam");
		Assert.True(!FreeCam.Instance.gameObject.activeSelf && Time.timeScale == 1f);
	}

	// With a wheel token a wall death plays its art (the cart, then the wall) and the knocker by itself, then the wheel;
	// a press (and its release) spends one spin and stops it, the prize is granted and, with no spins left, game over follows;
	// the record distance is kept and shown as a new high score.
	[Fact]
	public void WheelOfFortuneThenGameOverKeepsTheHighScore()
	{
		PlayerController pc = Play(before: () => User.Instance.CollectWheelOfFortuneToken());
		Ride(3f);
		pc.Die(DeathType.wall);
		Assert.True(Until(() => Open("DeathAnimPanel"), 60));
		DeathPanel death = DeathPanel.Instance;
		Assert.True(death.CartDeath.activeSelf && !death.WallDeath.activeSelf && !death.FlyDeath.activeSelf);
		Assert.True(Until(() => death.WallDeath.activeSelf && !death.CartDeath.activeSelf) && Until(() => Open("DeathKnocker")));
		Assert.True(Until(() => Open("WheelOfFortune")));
		WheelOfFortunePanel wheel = UIController.Instance.GetPanel("WheelOfFortune").GetComponent<WheelOfFortunePanel>();
		Ride(1f);
		Assert.True(FamilyCam.Instance.gameObject.activeSelf);
		string button = Field<UIEventListener>(wheel, "m_ButtonListener").name;
		Do("press " + button);
		Do("press " + button + " up");
		Assert.True(User.Instance.NumWheelOfFortuneTokens == 0 && Field<UILabel>(wheel, "m_SpinsLabel").text == "0");
		UILabel prize = Field<UILabel>(wheel, "m_WotUGotLabel");
		Assert.True(Until(() => prize.text != ""));
		Assert.True(Until(() => Open("GameOverPanel") && !Open("WheelOfFortune"), 120));
		GameOverPanel over = UIController.Instance.GetPanel("GameOverPanel").GetComponent<GameOverPanel>();
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.newhiscore_text), Field<UILabel>(over, "m_CongratsText").text);
		Do("tap GameOverPanel PressedBack");
		Assert.True(Until(() => Open("MainMenu"), 60));
		Assert.Equal(Mathf.FloorToInt(pc.distance), User.Instance.FurthestDistance);
	}

	// The wheel pays by the angle it stops at: 12 segments of 30 degrees.
	[Fact]
	public void WheelPaysThePrizeOfTheSegmentItStopsAt()
	{
		Play();
		User user = User.Instance;
		UIController.Instance.DisplayPanel("WheelOfFortune");
		Wheel wheel = UIController.Instance.GetPanel("WheelOfFortune").GetComponentsInChildren<Wheel>()[0];
		Ride(0.1f);
		Func<int[]> state = () => new[] { user.CurrentGold, user.GetUtilityCount<StartRocket>(), user.GetUtilityCount<SuperStartRocket>(),
			user.GetUtilityCount<Battery>(), user.GetUtilityCount<Helmet>(), user.NumWheelOfFortuneTokens };
		foreach (var (angle, won) in new (float, int[])[] {
			(0, new[] { 200, 0, 0, 0, 0, 0 }), (30, new[] { 0, 1, 0, 0, 0, 0 }), (60, new[] { 0, 0, 0, 1, 0, 0 }), (90, new[] { 0, 0, 1, 0, 0, 0 }),
			(120, new int[6]), (150, new[] { 200, 0, 0, 0, 0, 0 }), (175, new[] { 0, 1, 0, 0, 0, 0 }), (-175, new[] { 0, 1, 0, 0, 0, 0 }),
			(-150, new[] { 0, 0, 0, 0, 1, 0 }), (-120, new[] { 200, 0, 0, 0, 0, 0 }), (-90, new[] { 750, 0, 0, 0, 0, 0 }), (-60, new int[6]),
			(-30, new[] { 0, 0, 0, 0, 0, 1 }) })
		{
			int[] before = state();
			wheel.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			World.SetField(wheel, "_spinRate", 0f);
			World.SetField(wheel, "_stopped", false);
			PlayerLoop.Step(HostInput.Step);
			Assert.Equal(won, state().Zip(before, (a, b) => a - b).ToArray());
		}
	}

	// Speed = min(2 + 40·log10(0.003·d + 3), 55) × the scene's multiplier, approached at 5/s less a 5%/s drag.
	[Fact]
	public void SpeedFollowsTheLogCurveUpToTheCap()
	{
		PlayerController pc = Play();
		Ride(6f);
		float curve = Mathf.Min(2f + 40f * (float)Math.Log10(0.003 * pc.distance + 3), 55f);
		Assert.InRange(TrolleyState.Speed, curve - 0.2f, curve + 0.05f);
		pc.distance = 20000f;
		float max = 0f, before = TrolleyState.Speed;
		for (int i = 0; i < 360; i++)
		{
			PlayerLoop.Step(HostInput.Step);
			max = Mathf.Max(max, TrolleyState.Speed);
			if (i == 29) Assert.InRange(TrolleyState.Speed - before, 5f - 0.06f * before, 5f - 0.04f * before);
		}
		Assert.InRange(max, 54.99f, 55f);
		Assert.IsType<TrolleyIdle>(pc.currentState);
		foreach (Scene scene in Generator.Instance.m_SceneDefinitions.m_scenes) scene.m_playerSpeedMultiplier = 1.2f;
		Ride(7f);
		Assert.InRange(TrolleyState.Speed, 65.9f, 66.01f);
	}

	// Online (the stand-in server and ad SDKs): the free start rocket for a video pauses, counts down and fires the
	// rocket (a wall hit meanwhile is ignored); a later death offers Save me, whose video revives the run after the countdown.
	[Fact]
	public void VideosGiveAFreeRocketAndSaveTheRun()
	{
		var server = new StubServer.GameServer(AppContext.BaseDirectory, 0);
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
		try
		{
			Func<MiderelAdverts.AdSector, bool> ready = sector => MiderelAdverts.Instance.IsAdSectorAvailable(sector);
			PlayerController pc = Play(before: () => Assert.True(Until(() =>
			{
				System.Threading.Thread.Sleep(5);
				return GameController.Instance.HasInternet && ready(MiderelAdverts.AdSector.SAVE_ME) && ready(MiderelAdverts.AdSector.START_BOOST);
			}, 600)));
			Assert.True(Field<GameObject>(GameHUD.Instance, "m_StartRocketIcons").activeSelf);
			Do("tap GameHUD WatchVideoRocketPress");
			Assert.False(pc.enabled);
			Assert.True(Until(() => pc.currentState is TrolleyRocket, 150));
			Assert.True(pc.enabled);
			pc.TakeHitWall();
			Assert.True(pc.enabled);
			Ride(10.5f);
			pc.TakeHitWall();
			Assert.False(pc.enabled);
			Assert.True(Open("LifeRestoredPanel"));
			Do("tap GameHUD DeathCamPressed");
			Assert.True(Until(() => pc.enabled, 150));
			Assert.True(pc.usedSaveMe && !Open("LifeRestoredPanel") && !Open("DeathAnimPanel"));
		}
		finally
		{
			server.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
			World.NewProcess();
		}
	}

	// The menu underlay shows the current character; the shop's character tab previews it on the character overlay and
	// the trolley tab shows the trolley overlay with its configured parts (the family camera is shown by the wheel test).
	[Fact]
	public void MenuPreviewsShowCharacterAndTrolley()
	{
		Boot();
		Func<Component, bool> shown = c => c.transform.Find("Characters/char_miderel").childCount > 0;
		Assert.True(shown((Component)UnityEngine.Object.FindObjectOfType(typeof(MainMenuUnderlay))));
		Do("tap MainMenu ShopsButtonPressed");
		Assert.True(Until(() => Open("Shop"), 60));
		Do("tap Shop SetStoreCharacter");
		Assert.True(Until(() => shown(CharacterOverlayController.Instance), 60));
		Do("tap Shop SetStoreTrolley");
		Assert.True(Until(() => TrolleyOverlayController.Instance.gameObject.activeInHierarchy, 60));
		Assert.True(OverlayTrolley.Instance.Model.transform.Find("body_default1").gameObject.activeSelf);
		Assert.False(CharacterOverlayController.Instance.gameObject.activeInHierarchy);
	}
}
