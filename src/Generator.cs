using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Builds the track as a linked chain of pooled MapPieces running from p_SceneFirst to p_SceneLast,
/// chooses the worlds to visit, and recycles pieces the player has passed.
/// </summary>
public class Generator : SingletonMonoBehaviour<Generator>
{
	/// <summary>
	/// Declared but not read anywhere in this class.
	/// </summary>
	public const float MIN_POWERUP_TIME = 17;

	// Used to track if we have allocated the game objects already
	bool p_Allocated = false;
	/// <summary>
	/// While this is true, the tutorial scene is generated; it is cleared when the player reaches
	/// the tutorial's transition fork.
	/// </summary>
	bool p_Tutorial = false;
    WorldsEnum m_ActiveWorld;

    public bool GeneratorActive { get; private set; }

	// Pool of all available scenes
	Pool<MapPiece> p_PiecesPool;

	//----------------- Scenes / Worlds
	[Header("-= Scenes / Worlds =-")]
	public SceneGroup m_SceneDefinitions;
    WorldsEnum m_SelsaVanForceScene = WorldsEnum.trainyard;

    [SerializeField]
    WorldsConfig m_WorldConfig;


	/// <summary>
	/// Scratch lists that are reused on every pick; they are created in Allocate with capacities
	/// from the scene definitions.
	/// </summary>
	List<Section> p_ValidSections;
	List<Scene> p_ValidScenes;

	//----------------- Scene output
	MapPiece p_SceneFirst;
	MapPiece p_SceneLast;
	/// <summary>
	/// The last piece of the current scene's body, where the exits to the next scene branch off.
	/// Reaching the piece after it triggers generation of the next scene.
	/// </summary>
	MapPiece p_SceneTransitionFork;

	Scene p_CurrentScene;
	/// <summary>
	/// The two scenes offered at the signpost. Scene 0 follows exit 0 of the fork and scene 1
	/// follows exit 1.
	/// </summary>
	Scene p_NextScene0;
	Scene p_NextScene1;

	Piece p_TransitionLeft;
	Piece p_TransitionRight;
    Piece p_TransitionStraight;

	//----------------- Miscellaneous Game Objects

	[Header("-= Misc. Items =-")]
	public GameObjectGroup m_MiderelGameObjects; // Group of all gameobjects that have pools/need to be allocated.
	public MiderelGameObject m_Coin; // Temporary Collectible to test system
	public MiderelGameObject m_CoinX2;
	public MiderelGameObject m_Wall; // Temporary Obstacle to test system
	public MiderelGameObject m_StartBanner; // it's the snowman... or star road banner.. what ever we had to show at the start
	public MiderelGameObject m_Icicle;

	[Header("-= Enemies =-")]
	public MiderelGameObject m_Elcroco;
	public MiderelGameObject m_Doncroco;
	public MiderelGameObject m_Scylla;
	public MiderelGameObject m_ElcrocoSurf;
	public MiderelGameObject m_DoncrocoSurf;
	public MiderelGameObject m_ScyllaSurf;

	//----------------- Powerups
	[Header("-= Powerups =-")]
	public MiderelGameObject m_PowerUpMysteryBox;
	public MiderelGameObject m_PowerUpRocket;

	public MiderelGameObject m_PowerUpRitToken;
	public MiderelGameObject m_PowerUpRutToken;
	public MiderelGameObject m_PowerUpRatToken;

	public MiderelGameObject m_PowerUpCar1Token;
	public MiderelGameObject m_PowerUpCar2Token;
	public MiderelGameObject m_PowerUpCar3Token;

	public MiderelGameObject m_PowerUpWitchToken;

	public MiderelGameObject m_PowerUpWheelToken;

	public MiderelGameObject m_PowerUpTrollJuice;
	
	public MiderelGameObject m_PowerUpHelmet;
	public MiderelGameObject m_PowerUpJumpWheels;
    public MiderelGameObject m_PowerUpMagnet;

    //----------------- Other

    [Header("-= Other =-")]
	public MiderelGameObject m_Tutorial;
    public MiderelGameObject m_TutorialHelmet;

	RandomField m_TrolleyRandomizer;

    public Transform ActiveCrocoContainer;

    public WorldsEnum CurrentWorld { get { return this.m_ActiveWorld; } }

	public float challenge 
	{
		get 
		{
			// The challenge level is distance divided by 1000; for example, 2500 travelled gives a
			// challenge of 2.5, which is compared against each section's bounds.
			return PlayerController.Instance.distance / 1000;
		}
	}

    public bool summerPlaying
    {
        // The comparison is exact and case-sensitive, unlike the name lookup in GetSceneDef, so
        // the scene names must match these literals exactly.
        get { return this.p_CurrentScene.m_name == "Summer"; }
    }

    public bool isMine
    {
        get { return this.p_CurrentScene.m_name == "Mine"; }
    }

	public bool isIce
	{
		get { return this.p_CurrentScene.m_name == "Ice_Age"; }
	}

    public bool isPitstop
    {
        get { return this.p_CurrentScene.m_name == "Pitstop"; }
    }

    public Material Sign0Material
    {
        get { return this.p_NextScene0.m_signpostMaterial; }
    }

    public Material Sign1Material
    {
        get { return this.p_NextScene1.m_signpostMaterial; }
    }

    public WorldsConfig WorldConfig
    {
        get { return this.m_WorldConfig; }
    }

    public RandomField TrolleyRandomizer
    {
        get { return this.m_TrolleyRandomizer; }
    }

    public Scene CurrentScene
    {
        get { return this.p_CurrentScene; }
    }

    #region SelsaVan
    int m_SelsaVanSceneToggleIndex = 0;
    bool m_SelsaVanAllowSceneForce = false;

    int m_SelsaVanSceneSelectIndex = 0;
    #endregion

	public override void Awake() 
	{
		base.Awake();

		p_Allocated = false;
		p_Tutorial = false;

		p_SceneFirst = null;
		p_SceneLast = null;
		p_SceneTransitionFork = null;

		// Assumes a Transition scene whose section 1, group 0 holds the left, right and straight
		// pieces at indices 0 to 2, in that order.
		p_CurrentScene = GetSceneDef ("Trainyard");
		p_NextScene0 = null;
		p_NextScene1 = null;
		Scene lTransitionScene = GetSceneDef ("Transition");
		if (lTransitionScene != null) 
		{
			p_TransitionLeft = lTransitionScene.m_sections[1].m_piecesGroup[0].m_pieces[0];
			p_TransitionRight = lTransitionScene.m_sections[1].m_piecesGroup[0].m_pieces[1];
            p_TransitionStraight = lTransitionScene.m_sections[1].m_piecesGroup[0].m_pieces[2];
		}

        #region SelsaVan
        // Debug menu entries. The returned indices are kept so each entry can later be removed and
        // re-added in the same slot.
        m_SelsaVanSceneToggleIndex = SelsaVan.AddToggle(-1, "Allow Scene Force", false, _SceneForceToggle);
        m_SelsaVanSceneSelectIndex = SelsaVan.AddFunction(-1, "Scene Force: " + m_SelsaVanForceScene.ToString(), _SceneForceCycle);
        #endregion

		_tutorialPosition = 0;
	}

    // Get a scene from a name
    Scene GetSceneDef(string lName)
    {
        // The name match ignores case. The first match wins, and null is returned when no scene
        // has that name.
        for(int i=0; i < m_SceneDefinitions.m_scenes.Length; i++)
        {
            if(m_SceneDefinitions.m_scenes[i].m_name.Equals(lName, StringComparison.OrdinalIgnoreCase))
            {
                return m_SceneDefinitions.m_scenes[i];
            }
        }
        return null;
    }

    #region SelsaVan
    void _SceneForceToggle(bool lToggle) 
    {
        // The entry is re-added at the same index so its label reflects the new state.
        SelsaVan.RemoveToggle(m_SelsaVanSceneToggleIndex);
        SelsaVan.AddToggle(m_SelsaVanSceneToggleIndex, "Allow Scene Force", lToggle, _SceneForceToggle);
        m_SelsaVanAllowSceneForce = lToggle;
    }

    void _SceneForceCycle()
    {
        // Cycles through the forced world in a fixed loop. A value that is not listed in the
        // switch leaves the forced world unchanged.
        switch(m_SelsaVanForceScene) 
        {
            case WorldsEnum.trainyard: { m_SelsaVanForceScene = WorldsEnum.mine;       break;  }
            case WorldsEnum.mine:       { m_SelsaVanForceScene = WorldsEnum.great_bridge;   break;  }
            case WorldsEnum.great_bridge:     { m_SelsaVanForceScene = WorldsEnum.desert;      break;  }
            case WorldsEnum.desert:     { m_SelsaVanForceScene = WorldsEnum.eldorado;      break;  }
            case WorldsEnum.eldorado:   { m_SelsaVanForceScene = WorldsEnum.ice_age;     break;  }
            case WorldsEnum.ice_age:    { m_SelsaVanForceScene = WorldsEnum.jungle;      break;  }
				case WorldsEnum.jungle:   { m_SelsaVanForceScene = WorldsEnum.paris;     break;  }
				case WorldsEnum.paris:   { m_SelsaVanForceScene = WorldsEnum.summer;     break;  }
				case WorldsEnum.summer:   { m_SelsaVanForceScene = WorldsEnum.trainyard;     break;  }
        }

        SelsaVan.RemoveFunction(m_SelsaVanSceneSelectIndex);
        SelsaVan.AddFunction(m_SelsaVanSceneSelectIndex, "Scene Force: "  + m_SelsaVanForceScene.ToString(), _SceneForceCycle);
    }
    #endregion

	/// <summary>
	/// Pools are built only once per Generator. The enemy randomizer is rebuilt on every call.
	/// </summary>
	public void Allocate()
	{
		if (!p_Allocated)
		{
			#region Initialize Pools

			m_MiderelGameObjects.InitPools();

			#endregion

			// Set this system as allocated so we don't run this code again
			p_PiecesPool = new Pool<MapPiece>(m_SceneDefinitions.m_maxPieces + 32);
			for (int i = 0; i < p_PiecesPool.capacity; i++) 
			{
				p_PiecesPool.Add (new MapPiece());
			}
			p_ValidSections = new List<Section>(m_SceneDefinitions.m_maxSections);
			p_ValidScenes = new List<Scene>(m_SceneDefinitions.m_scenes.Length);

			p_Allocated = true;
		}

		#region Enemy Randomizer

		m_TrolleyRandomizer = new RandomField();
		// The croco variants are added with increasing third arguments (0, 10 and 20); the meaning
		// of the arguments is defined by RandomField.
		m_TrolleyRandomizer.Add( m_Elcroco.pool, 1.0f, 0f, 5f );
		m_TrolleyRandomizer.Add( m_Doncroco.pool, 1.0f, 10f, 5f );
		m_TrolleyRandomizer.Add( m_Scylla.pool, 1.0f, 20f, 5f );

		#endregion
	}

	public void StartGenerator(EnvironmentController m_EnviromentSettings)
	{
        // StopGenerator runs before any new pieces are pushed, so the old track is fully returned
        // to the pool first.
        Allocate();

        // Remove old scenery if it exists
        StopGenerator();

		_powerupTime = 0;

		if( SettingsMenu.ShowTutorial )
		{
			if(HighScoreMarker.Instance != null) // test data gets generated before anything, without the score marker
				HighScoreMarker.Instance.ReHide(); // if the score was already rendered, it needs to hide again :O

			p_CurrentScene = GetSceneDef("Tutorial");
			p_Tutorial = true;
		}
		else
		{
			p_CurrentScene = GetSceneDef("Trainyard");
			p_Tutorial = false;
		}

		// Now clear out scene defs in use
		p_NextScene0 = null;
		p_NextScene1 = null;

        PlayerController.Instance.ResetPlayer();

		// And now generate the first scene.
		GenerateScene(p_CurrentScene);

		// Now place the player at the start of the path.
		// The very first Scene is always the same
		PlayerController.Instance.m_playerTraveler = new SceneTraveler(p_SceneFirst);
		// Instantiates the models within the given range of the start position; 202500 equals 450
		// squared, so the value is likely a squared distance.
		p_SceneFirst.InstanciateRange(PlayerController.Instance.m_playerTraveler.position, 202500);
		m_EnviromentSettings.ForceSettings(p_SceneFirst.piece.m_name.m_enviromnet);

		// Place the banner on the first path peice
		SceneTraveler lBannerTraveler = new SceneTraveler(p_SceneFirst, 1);
		// The banner stands 38 units along the first piece.
		lBannerTraveler.Advance(38);
		MiderelObjectRuntime snowman = Generator.Instance.m_StartBanner.pool.Pop();
		snowman.m_TransformCache.localPosition = lBannerTraveler.position;
		snowman.m_TransformCache.parent = p_SceneFirst.m_TrackModelTransform;
		p_SceneFirst.AddTrackObject(snowman);

		// Move the player to the right position
		PlayerController.Instance.m_playerTraveler = new SceneTraveler(p_SceneFirst, 1);
		PlayerController.Instance.InitPosition();
		
		// Update to default
		p_prevMapPiece = null;
		
		// Enable generator for updates
		GeneratorActive = true;
		
		GameCam.Instance.gameObject.SetActive(true);
        if(HighScoreMarker.Instance != null) {
            HighScoreMarker.Instance.gameObject.SetActive(true);
        }
	}

    public void StopGenerator()
    {
        // Junctions hold two branches. Both are popped first, then the junction itself, so that no
        // branch is left orphaned.
        while (p_SceneFirst != null)
        {
            if (p_SceneFirst.numExits > 1)
            {
                MapPiece entrance = p_SceneFirst;

                p_SceneFirst = entrance.GetNext(1);
                while (p_SceneFirst != null)
                {
                    PopScenePiece(null);
                }

                p_SceneFirst = entrance.GetNext(0);
                while (p_SceneFirst != null)
                {
                    PopScenePiece(null);
                }

                p_SceneFirst = entrance;
            }
            PopScenePiece(null);
        }
        p_SceneFirst = null;
        p_SceneLast = null;
        p_SceneTransitionFork = null;

        GeneratorActive = false;
        if(HighScoreMarker.Instance != null) {
            HighScoreMarker.Instance.gameObject.SetActive(false);
        }
    }

	public float powerupTime
	{
		get {
			return _powerupTime;
		}
		set {
			_powerupTime = value;
		}
	}

	float _powerupTime;
	int _tutorialPosition;

	public SceneType sceneType
	{
		get {
			return p_CurrentScene.m_sceneType;
		}
	}

	public bool onTutorial
	{
		get {
			return p_Tutorial;
		}
	}

	public int tutorialPosition
	{
		get {
			return _tutorialPosition;
		}
		set {
			_tutorialPosition = value;
		}
	}


	MapPiece p_prevMapPiece;
	public float UpdatePlayer(EnvironmentController m_EnviromentSettings, bool invincible, float pace)
	{
		PlayerController lPlayer = PlayerController.Instance;

		// Counts up while playing; it is reset in StartGenerator and can be set from outside.
		powerupTime += Time.deltaTime;
			
		MapPiece lPrevMapPiece = p_prevMapPiece;
			
		// Advance our player along the piece and check for leftover distance
		float lTimeStep = pace * Time.deltaTime;
		// Advance returns the part of the step it could not cover. The planned move is the step
		// minus this leftover, so it drops to zero at the end of the track.
		float lFraction = lPlayer.m_playerTraveler.Advance(lTimeStep);
		float plannedMoveDistance = lTimeStep - lFraction;	
	
		if (lFraction > 0)
		{
			// We couldn't advance as far as we wanted because we reached the end
			// so put us at the start of the next piece
			if (lPlayer.m_playerTraveler.current == null)
			{
				// we've made it further than the last traveler...
				if (invincible)
				{
					// Moves the player to exit 0 of the last piece; when not invincible, the
					// player then dies against a wall.
					lPlayer.m_playerTraveler = new SceneTraveler(lPrevMapPiece.GetNext (0));
					p_SceneLast = lPlayer.m_playerTraveler.current.FindEnd();
				}
				else {
					lPlayer.m_playerTraveler = new SceneTraveler(lPrevMapPiece.GetNext (0));
					p_SceneLast = lPlayer.m_playerTraveler.current.FindEnd();

					lPlayer.Die(DeathType.wall, false);
				}
			}
			else {
				Debug.LogError("Playe reached the end the track, error!!!");
			}
		}
		// Did we actually enter a new piece?
			
		if (lPrevMapPiece != lPlayer.m_playerTraveler.current)
		{
			m_EnviromentSettings.BlendTo(lPlayer.m_playerTraveler.current.piece.m_name.m_enviromnet);
			
			// Did we enter the scene transition?
			if(lPlayer.m_playerTraveler.current == p_SceneTransitionFork && p_Tutorial) 
			{
				SettingsMenu.ShowTutorial = false;
				p_Tutorial = false;
				_tutorialPosition = 0;
				PlayerController.Instance.EndTutorial();
			}

			// Recycles the pieces behind the player, but only once the player is at least two
			// pieces past the head of the chain, so the piece just left is kept.
			if((p_SceneFirst != lPlayer.m_playerTraveler.current) && (p_SceneFirst != lPlayer.m_playerTraveler.current.prev))
			{
				// We entered a new scene
				PopScenePiece(lPlayer.m_playerTraveler.current);
				
				// If we've reached a transition, then now generate the next scene to display
				if (lPlayer.m_playerTraveler.current.prev == p_SceneTransitionFork)
				{
					GenerateNextScene();
				}
			}
		}

        //instanciate nearby objects
        lPlayer.m_playerTraveler.current.InstanciateRangeOne(lPlayer.m_playerTraveler.position, 250000);

		if (GeneratorActive) 
			EnemyTrolleyHelper.CheckForActivations();

		p_prevMapPiece = PlayerController.Instance.m_playerTraveler.current;
		return plannedMoveDistance;
	}

	/// <summary>
	/// Assumes the player is on a branch just past p_SceneTransitionFork and that the next scenes
	/// have been chosen; on a fork with two exits both scenes must be non-null.
	/// </summary>
	public void GenerateNextScene()
	{
		PlayerController lPlayer = PlayerController.Instance;

		// Update Scene link end 
		p_SceneLast = lPlayer.m_playerTraveler.current.FindEnd();
		
		// Recycle first scene
		p_SceneFirst.Reposition();
		
		// Generate new scene
		if (p_SceneTransitionFork.numExits > 1)
		{
			// The scene matching the exit the player took is generated; the other scene is logged
			// as the one rejected.
			if (p_SceneTransitionFork.GetNext(0) == lPlayer.m_playerTraveler.current)
			{
				GenerateScene( p_NextScene0 );
				
				// Log the path taken to metrics
				LogSceneChoice(p_NextScene0.m_WorldType.ToString(), p_NextScene1.m_WorldType.ToString());
			}
			else 
			{
				GenerateScene( p_NextScene1 );
				
				// Log the path taken to metrics
				LogSceneChoice(p_NextScene1.m_WorldType.ToString(), p_NextScene0.m_WorldType.ToString());
			}
		}
		else
		{
			GenerateScene( p_NextScene0 );
			
			// Log the path taken to metrics
			LogSceneChoice(p_NextScene0.m_WorldType.ToString(), "None");
		}
	}
	
	void LogSceneChoice(string lSelected, string lOther)
	{
	}

	/// <summary>
	/// The two picks are made in order with p_NextScene0 cleared first, because SelectNextScene
	/// excludes p_NextScene0 and the second pick should not repeat the first.
	/// </summary>
	public void ChoseNextScenes()
	{
		Scene lCurrent = p_CurrentScene;

    // select the next scenes for the signpost
		p_NextScene0 = null;
		p_NextScene0 = SelectNextScene();
		p_NextScene1 = SelectNextScene();
		
        // Low energy forces Pitstop into slot 0 unless the player is already there, replacing the
        // random first pick. Nothing prevents slot 1 from also being Pitstop.
        if ( PlayerController.Instance.CurrentEnergy < 50f
             && lCurrent.m_name != "Pitstop")
        {
            p_NextScene0 = GetSceneDef("Pitstop");
        }
		}

// Level selector based upon level requirements and play history
public Scene SelectNextScene()
{
    // Eligible scenes are enabled in the world config, have a start index greater than 0 and no
    // higher than the player's level, are not the current scene or p_NextScene0, and are unlocked
    // when gated.
    p_ValidScenes.Clear();

    for (int i = 0; i < m_SceneDefinitions.m_scenes.Length; i++)
    {
        #region SelsaVan
        if (m_SelsaVanAllowSceneForce)
        {
            // With force on, only the matching scene is kept, whatever its level or lock state.
            if (m_SceneDefinitions.m_scenes[i].m_name.ToString().Equals(m_SelsaVanForceScene.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                p_ValidScenes.Add(m_SceneDefinitions.m_scenes[i]);
            }
        }
        else
        #endregion
        {
            Scene lScene = m_SceneDefinitions.m_scenes[i];

            if (!m_WorldConfig.IsWorldEnabled(lScene.m_WorldType))
            {
                continue;
            }

            // select world 
            if ( (lScene.m_startIndex <= PlayerController.Instance.level)
                 && (lScene.m_startIndex > 0)
                 && (lScene != p_CurrentScene)
                 && (lScene != p_NextScene0))
            {
                // some worlds are gated...
                if (lScene.m_requiredUpgrade.Length > 0)
                {
                    if (User.Instance.IsWorldUnlocked(lScene.m_name))
                    {
                        p_ValidScenes.Add(lScene);
                    }
                } else {
                    // this is an ungated world
                    p_ValidScenes.Add(lScene);
                }
            }
        }
    }

    // Random.Range with integer bounds excludes the maximum. If no scene qualifies, the list is
    // empty and indexing it throws.
    Scene lSelectedScene = p_ValidScenes[UnityEngine.Random.Range(0, p_ValidScenes.Count)];

    return lSelectedScene;
}

public void OnDrawGizmos()
{
    if (p_SceneFirst != null)
        p_SceneFirst.DrawGizmos();
}

public void GenerateScene(Scene scene)
{
	m_ActiveWorld = scene.m_WorldType;

    /*
     * Metadata storage for a single scene
     * KEY OBJECTS:
     * p_PiecesPool : [MapPiece]
     * p_ValidSections : [Section]
     * Section : { Challenge Level, [Pieces] }
     * Pieces : { Searching order, Piece Count, [Piece] }
     * Piece : { Resource, Enviroment, Height, Weight }
     */

	if (m_ActiveWorld == WorldsEnum.eldorado) {
		User.Instance.SetSetting("reached_eldorado", true);
	}
	AudioManager.Instance.PlaySceneMusic(scene.m_musicName);

    // reset working list
    p_ValidSections.Clear();

    // select a valid section...
    foreach (Section lSection in scene.m_sections)
    {
			// A negative bound means there is no limit on that side; for example, min -1 and max 3
			// accepts any challenge up to 3.
			if (lSection.m_challengeMin.m_challenge < 0 || challenge >= lSection.m_challengeMin.m_challenge) {
			    if (lSection.m_challengeMax.m_challenge < 0 || challenge <= lSection.m_challengeMax.m_challenge) {
                    p_ValidSections.Add(lSection);
                }
            }
    }

    // failsafe, in case we haven't got any pathways ?!?
    if (p_ValidSections.Count == 0)
    {
        // When no section fits the challenge, every section becomes eligible so the scene still
        // gets a body.
        foreach (Section lSection in scene.m_sections)
        {
            p_ValidSections.Add(lSection);
        }
    }

    // start with the enterance into the level, unless the player just died.
    if (PlayerController.Instance.level > 1)
    {
		    int doubleTransition = 0;

	      if(PlayerController.Instance.m_superRocketActive) {
	          doubleTransition = 2;
	      } else {
	          doubleTransition = 1;
	      }

	      for(int i = 0; i < doubleTransition; i++) {

	          switch (UnityEngine.Random.Range(0, 3))
	          {
	              case 0:
	                  PushScenePiece(p_TransitionLeft);
	                  break;
	              case 1:
	                  PushScenePiece(p_TransitionRight);
	                  break;
	              case 2:
	                  PushScenePiece(p_TransitionStraight);
	                  break;
	          }
	      }
    }

    // Every scene starts with one of its in-transitions and ends with one of its out-transitions.
    Piece lScenePiece = scene.m_inTransition[UnityEngine.Random.Range(0, scene.m_inTransition.Length)];
    PushScenePiece(lScenePiece);

		// if this is a tutorial, just put up 1-2 levels worth of chest.

		if (scene.m_name != "Tutorial") {
			// Generate random number of sections
			for (int j = 0; j < scene.m_num_sections; j++)
			{
				//Select a valid header;
					Section section = p_ValidSections [UnityEngine.Random.Range (0, p_ValidSections.Count)];
					//Generate the piece-array
					foreach (Pieces data in section.m_piecesGroup) {
							switch (data.m_order) {
							case Order.ordered:
									GenerateOrdered (data);
									break;
							case Order.random:
									GenerateRandom (data);
									break;
							case Order.shuffle:
									GenerateShuffle (data);
									break;
							default:
									Debug.Log ("invalid order enum value.");
									break;
							}
					}

			}
		} else {
		  int MAXTUTORIALSECTIONS;
			int CURSTART;
			// The tutorial plays its sections in order from the saved position; once the helmet
			// has been collected, the final section is skipped.
			if (User.Instance.TutorialHelmetCollected) {
				MAXTUTORIALSECTIONS = p_ValidSections.Count-1;
				CURSTART = _tutorialPosition;
			} else {
 				MAXTUTORIALSECTIONS = p_ValidSections.Count;
				CURSTART = _tutorialPosition;
			}

			for (int j = CURSTART; j < MAXTUTORIALSECTIONS; j++)
 			{
				//Select a valid header;
				Section section = p_ValidSections [j];
				//Generate the piece-array
				foreach (Pieces data in section.m_piecesGroup) {
						GenerateOrdered (data);
				}

			}
		}

    // Generate the last piece array INCLUDING the center Out-piece
    // Transition timing is: Boom-boom-pause
    Piece lOutPiece = scene.m_outTransition[UnityEngine.Random.Range(0, scene.m_outTransition.Length)];
    PushScenePiece(lOutPiece);

    // Link outgoing forks
    p_SceneTransitionFork = p_SceneLast;
    if (p_SceneTransitionFork.piece.m_name.m_exits.Length == 1)
    {
        p_SceneLast = p_SceneTransitionFork;
        PushScenePiece(p_TransitionRight);
        PushScenePiece(p_TransitionLeft);
    }
    else
    {
        p_SceneLast = p_SceneTransitionFork;
        PushScenePiece(p_TransitionRight);
        PushScenePiece(p_TransitionLeft);

        p_SceneLast = p_SceneTransitionFork;
        // The piece is attached to exit 1 of the fork, giving the second branch.
        PushScenePiece(p_TransitionLeft, 1);
        PushScenePiece(p_TransitionLeft);
    }

    // Update to tell the next generator that this is the active scene
  	PlayerController.Instance.level = PlayerController.Instance.level + 1;
    p_CurrentScene = scene;

		PlayerController.Instance.SetIceScene (isIce);
	}

	#region Piece Generation
	void GenerateOrdered(Pieces group)
	{
	
		foreach (Piece piece in group.m_pieces) {
				PushScenePiece (piece);
		}
	}

	void GenerateRandom(Pieces group)
	{
		// Weighted pick; for example, weights 1, 3 give a draw in [0,4), so under 1 picks the
		// first piece and otherwise the second.
		float search = 0f;

		// Calculate the sum of all the weights
		foreach (Piece piece in group.m_pieces) {
			search += piece.m_weight;
		}

		// Generate number of pieces within range
		int number = UnityEngine.Random.Range(group.m_countMin, group.m_countMax + 1);

		for (int i = 0; i < number; i++) 
		{
			// Random weight of total percentage
			float random = UnityEngine.Random.Range (0f, search);

			bool lIsAccepted = false;
			float offset = 0f;
			foreach (Piece piece in group.m_pieces) {
				offset += piece.m_weight;
				// Randomly select from an array of possible pieces
				if (random < offset) {
					lIsAccepted = true;				
					PushScenePiece (piece);
					break;
				} 
			}
			// If ALL the pieces were denied, we need to push the last piece on. 
			if (!lIsAccepted)
			{
				// Reached only when no piece was accepted, such as when the draw equals the weight sum.
				PushScenePiece(group.m_pieces[group.m_pieces.Length-1]);
			}
		}
	}

	void GenerateShuffle(Pieces group)
	{
		// The integer range excludes its maximum, hence the +1 to include m_countMax.
		int number = UnityEngine.Random.Range(group.m_countMin, group.m_countMax + 1);
		//get a random number of pass.
		int countSelected = 0;
		// When more pieces are asked for than the group holds, the group is shuffled again and
		// pushed again until the count is met.
		while (countSelected < number) {	//Pass through the array
				// The shuffle reorders the shared definition array in place. Because it uses
				// Range(0, i + 1), an element may stay in its own slot.
				for (int i = group.m_pieces.Length - 1; i > 0; i--) {
						int rand = UnityEngine.Random.Range (0, i + 1);
						Piece temp = group.m_pieces [i];
						group.m_pieces [i] = group.m_pieces [rand];
						group.m_pieces [rand] = temp;
				}
				// Push each section until we reached just enough sections
				for (int i = 0; i < group.m_pieces.Length; i++) 
				{
					PushScenePiece (group.m_pieces [i]);
					countSelected++;

					if (countSelected >= number) {
						break;
					}
		    }
      }
	}
	#endregion

	//Adds a given MapPieceObject to the end of the MapPieceList
	public void PushScenePiece(Piece piece, int index=0)
	{
		MapPiece lScenePiece = p_PiecesPool.Get ();
		if (lScenePiece == null)
			lScenePiece = new MapPiece();
		// Links the new piece after the current tail at exit index, so the tail must already be
		// set before a branch piece is pushed.
		lScenePiece.Place (p_SceneLast, piece, index);

		p_SceneLast = lScenePiece; // Update the last piece
		if (p_SceneFirst == null)
			p_SceneFirst = lScenePiece;
	}

	//Removes a given MapPieceObject to the end of the MapPieceList
	public void PopScenePiece(MapPiece active)
	{
        // first check that we are currently on the first piece and that there isn't some junctions ahead
		if (p_SceneFirst.numExits > 1)
        {
            // which path leads to the active piece ?  Don't delete that one...
            int lActiveIndex = -1;
            for (int i = 0; i < p_SceneFirst.numExits; i++)
            {
                if (p_SceneFirst.GetNext(i).FindInPath(active))
                {
                    lActiveIndex = i;
                    break;
                }
            }

            MapPiece lStartPiece = p_SceneFirst;

            // delete all other paths
            for (int i = 0; i < p_SceneFirst.numExits; i++)
            {
                // Ignore path that leads to active
                if (i != lActiveIndex)
                {
                    // Remove tail back to junction
                    p_SceneFirst = p_SceneFirst.GetNext(i);
                    while (p_SceneFirst != null)
                    {
                        PopScenePiece(null);
                    }

                    // Reset start of queue
                    p_SceneFirst = lStartPiece;
                }
            }

            // if we are ACTIVE return to the active piece, if not then DESTROY everything
            if (lActiveIndex >= 0)
            {
                // Continues along exit 0 even when the active piece was found on another branch.
                p_SceneFirst = p_SceneFirst.GetNext(0);
                p_SceneLast = p_SceneFirst.GetNext(0).FindEnd();
            }
            else
            {
                p_SceneFirst = null;
                p_SceneLast = null;
            }

            // now pop the first of this path off the queue and back to the pool
            lStartPiece.BreakLinks();
            lStartPiece.DestroyModel();
            p_PiecesPool.Add(lStartPiece);
        }
        else
        {
            // remove ourselves from the top of the list, if anyone else has a copy ... that's their problem !
            MapPiece lObjPop = p_SceneFirst;

            // Set new start
            p_SceneFirst = p_SceneFirst.GetNext(0);
            if (p_SceneFirst == null)
                p_SceneLast = null;

            // pop this object
            lObjPop.BreakLinks();
            lObjPop.DestroyModel();
            p_PiecesPool.Add(lObjPop);
        }
	}
}
