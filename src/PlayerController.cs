/*
 * Moves the player's cart along the generated track each frame and handles everything that happens
 * to it during a run. The current TrolleyState object sets speed and what the player may do, and
 * this singleton runs lane switches, jumps, slams and rams through a small JumpState machine timed
 * by _jumpTimeRemaining. Control calls only fill a one-slot input buffer. Update then runs the
 * state, adds up distance, rescans neighbouring lanes with ScanTrack, applies the buffered input,
 * places the cart and camera, and tests collision spheres against the current and next map pieces.
 * Pickups, powerups, energy, gold, hits and tutorial prompts all change fields shared here and
 * push results to the HUD. ResetPlayer and SetPlayerCharacter must run before StartPlayer, since
 * later paths use the trolley model and the character without null checks.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using EvneDor.MiderelTrollRace.StoreItems;


public class PlayerController : SingletonMonoBehaviour<PlayerController>
{
	/// <summary>
	/// Swipe direction held in _inputBuffer until ProcessInput handles it. None means nothing is
	/// pending.
	/// </summary>
	public enum Input
	{
		Left,
		Right,
		Up,
		Down,
		None
	}
	
	/// <summary>
	/// Powerup kinds passed to UsePowerup. None and Helmet have no case there and do nothing.
	/// </summary>
	public enum Inventory
	{
		None,
		StartRocket,
		SuperStartRocket,
		MiniRocket,
		MCTroll,
		Trollcopter,
		Battery,
		JumpWheels,
		Helmet,
		Magnet,
		TrollJuice,
	}
	
	/// <summary>
	/// Phase of the current move. Landed lasts a single frame: Update sets it when a move's timer
	/// reaches zero and clears it after ProcessInput in that same frame, so only input handled on
	/// that frame sees it.
	/// </summary>
	public enum JumpState
	{
		None,
		JumpUp,
		Slam,
		JumpLeft,
		JumpRight,
		Return,
		RammingLeft,
		RammingRight,
		Landed
	}
	
	public enum JumpSide
	{
		Left,
		Right
	}

	/// <summary>
	/// _currentState is the active behaviour object. _preserveLastState holds a copy of the trolley
	/// state taken on entering summer, so it can be rebuilt on leaving.
	/// </summary>
	TrolleyState _currentState;
	TrolleyState _preserveLastState;
	
	/// <summary>
	/// Updated only through the currentState setter. The many direct writes to _currentState in
	/// this class leave it unchanged.
	/// </summary>
	public TrolleyState PrevState { get; private set; }
	
	public SceneTraveler m_playerTraveler;
	public SceneTraveler m_playerForwardsTraveler;
	/// <summary>
	/// Filled by ScanTrack with points where a plane through the player crosses other track. Jump
	/// targets are chosen from these, and TakeHitWall reuses the first entry as a respawn point.
	/// </summary>
	public List<SceneTraveler> m_planeScanPoints;
	public List<SceneTraveler> m_forwardScanPoints;
	/// <summary>
	/// Recomputed on every Update, including while in DoNothingState.
	/// </summary>
	SceneTraveler m_PrimaryProjection;
	/// <summary>
	/// Lane-switch targets picked by ScanTrack each frame. A traveler whose current piece is null
	/// means there is no lane on that side, and InputLeft and InputRight then drop the input.
	/// </summary>
	public SceneTraveler m_jumpLeftPoint;
	public SceneTraveler m_jumpRightPoint;
	
	JumpState _jumpState;
	/// <summary>
	/// Counts down from _currentJumpLength to zero while a move is in progress. Any value above
	/// zero means airborne (isJumping), and the landing logic in Update runs only when it crosses
	/// to zero.
	/// </summary>
	float _jumpTimeRemaining;
	/// <summary>
	/// Step counter for TutorialRamResponse. TutorialMessage sets it to 1 for the left-ram lesson
	/// and to 4 for the right-ram lesson.
	/// </summary>
	int		_tutorialRamState  = 0;
	bool _lookingBack;

	/// <summary>
	/// Progress of the current move, running from 1 at its start down to 0 at its end. For example,
	/// 0.15 remaining of a 0.3 move gives 0.5.
	/// </summary>
	public float CurrentJumpCoeficient { get { return _jumpTimeRemaining / _currentJumpLength; } }
	public JumpState CurrentJumpState  { get { return _jumpState; } }
	
	GameObject m_TrolleyModel;
	GameObject m_LandingSparks;
	
	Vector3 _collisionPoint;
	
	/// <summary>
	/// Height filter passed to CollideAgainstObjects. It is 7 on the ground and after landing, 14
	/// during lane switches, rams and up-jumps, and 3 during a slam.
	/// </summary>
	int _heightMask;
	
	public SceneTraveler playerTraveller { get { return m_playerTraveler; } }
	public EnvironmentController environmentController { get { return m_EnviromentSettings; } }
	public TrolleyState currentState
	{
		get { return _currentState; }
		set
		{
			PrevState = _currentState;
			_currentState = value;
		}
	}
	public bool isJumping { get { return _jumpTimeRemaining > 0; } }
	public Vector3 getPosition { get { return m_Transform.position; } }
	public Vector3 getEffectPosition { get { return m_EffectPoint.transform.position; } }
	public Vector3 getCoinPoint { get { return m_CoinPoint.transform.position; } }
	public Transform getEffectTransform { get { return m_EffectPoint.transform; } }
	public Vector3 TrueTrolleyPosition { get { return m_TrolleyModel == null ? getPosition : m_TrolleyModel.transform.position; } }
	
	/// <summary>
	/// Buckets the smoothed lean with a dead zone of ±0.2. A _cartTilt of 0.3 reports right, -0.25
	/// reports left, and 0.1 reports middle. Collision, anchors, sparks and two-wheel distance all
	/// key off this bucket.
	/// </summary>
	public Side CurrentTiltSetting
	{
		get
		{
			if (_cartTilt > 0.2f)
				return Side.right;
			if (_cartTilt < -0.2f)
				return Side.left;
			return Side.middle;
		}
	}

	/// <summary>
	/// Curves sampled by move progress: _jumpCurve gives height, _duckCurve gives camera dip during
	/// a slam, and _ramCurve gives how far the cart lunges toward a ram target.
	/// </summary>
	[SerializeField] AnimationCurve _jumpCurve;
	[SerializeField] AnimationCurve _duckCurve;
	[SerializeField] AnimationCurve _ramCurve;
	
	[SerializeField] AudioCue _audioDuck;
	[SerializeField] AudioCue _audioJump;
	[SerializeField] AudioCue _audioLand;
	[SerializeField] public AudioCue _audioRam;
	[SerializeField] public AudioCue _audioRamDestroy;	
	MiderelObjectRuntime m_RamTarget;

	[SerializeField] Transform m_Trolley;
	[SerializeField] Transform m_LeftTiltAnchor;
	[SerializeField] Transform m_RightTiltAnchor;
	[SerializeField] Transform m_TiltTransform;
	
	[SerializeField] ModelProxy m_TrolleyProxy;
	[SerializeField] GameObject m_EffectPoint;
	[SerializeField] GameObject m_CoinPoint;
	[SerializeField] UnityEngine.Object m_CoinEffect;
	
	Vector3 _initCharPos;
	
	[SerializeField] EnvironmentController m_EnviromentSettings;
	[SerializeField] GameCam m_CameraController;
	[SerializeField] Transform m_CharacterAnchor;
	[SerializeField] GameHUD m_HUD;
	[SerializeField] GameOverPanel m_GOPanel;
	
	[SerializeField] Transform m_CharParent;
	
	/// <summary>
	/// Set by SetPlayerCharacter. Many animation calls use it without a null check.
	/// </summary>
	CharacterController m_CurrentChar;
 	bool _isInvincible;
	
	/// <summary>
	/// Run-state flags. The summer, wheel and magnet flags are cleared by ResetPlayer.
	/// _hasJumpWheels and _hasMagnet are also cleared when their timers in UpdateTimers run out.
	/// </summary>
	bool _inPitstop;
	bool _inSummer;
	bool _inIceWorld;
	bool _hasJumpWheels;
	bool _hasMagnet;
	bool _usedSaveMe;
	
	public bool usedSaveMe 
	{
		get{ return _usedSaveMe;}
		set{ _usedSaveMe = value;}
	}
	
	public int gold
	{
		get{ return _gold;}
		set{ _gold = value;}
	}
	
	public int level
	{
		get{ return _level;}
		set{ _level = value;}
	}
	
	public int ActivePowerupsUsed
	{
		get{ return m_ActivePowerupsUsed;}
		set{ m_ActivePowerupsUsed = value;}
	}
	
	public int PassivePowerupsUsed
	{
		get{ return m_PassivePowerupsUsed;}
		set{ m_PassivePowerupsUsed = value;}
	}
	
	public float distance
	{
		get{ return _distance;}
		set{ _distance = value;}
	}
	
	public float TwoWheelDistance
	{
		get{ return m_TwoWheelDistance;}
		set{ m_TwoWheelDistance = value;}
	}
	
	public float PowerupDistance
	{
		get{ return m_PowerupDistance;}
		set{ m_PowerupDistance = value;}
	}
	
	/// <summary>
	/// Floors the distance, so 499.9 shows as "499".
	/// </summary>
	public string distanceAsDisplayString
	{
		get{ return Mathf.FloorToInt((float)_distance).ToString();}
	}
	
	/// <summary>
	/// Meters left until 500, floored and never negative. For example, 120.4 travelled gives "379",
	/// and any distance past 500 gives "0".
	/// </summary>
	public string remainingFirst500
	{
		get{ return Mathf.FloorToInt(Mathf.Max(500f - (float)_distance, 0f)).ToString();}
	}
	
	public bool hasJumpWheels
	{
		get{ return _hasJumpWheels;}
		set{ _hasJumpWheels = value;}
	}
	
	public bool hasMagnet
	{
		get{ return _hasMagnet;}
		set{ _hasMagnet = value;}
	}
	
	/// <summary>
	/// Total length of the current move and the divisor for progress. It starts at 1 and
	/// ResetPlayer sets it back to 1, so progress has a nonzero divisor before the first move.
	/// </summary>
	float _currentJumpLength = 1;
	/// <summary>
	/// Delay after landing before the state's own animation is replayed. It is 0.4 after a lane
	/// switch, 0.25 after other moves, and 0 after a slam or in summer.
	/// </summary>
	float _endActionWait = 0.25f;
	
	/// <summary>
	/// Energy is lowered by DrainEnergy (floored at 0) and raised by GiveEnergy (capped at
	/// PlayerStartEnergy) and by RegenEnergy.
	/// </summary>
	float _currentEnergy;
	/// <summary>
	/// _desiredTilt is the lean target computed from device tilt. _cartTilt is the smoothed value
	/// that Tilt eases toward that target and LateUpdate applies.
	/// </summary>
	float _desiredTilt;
	float _cartTilt;
	
	float _activePowerupTime;
	
	float _invulnerabilityTime;
	float _jumpWheelsTime;
	float _magnetTime;
	
	/// <summary>
	/// Distance and challenge level recorded at the last hit that got past the invulnerability
	/// checks.
	/// </summary>
	float _lastHitDist;
	float _lastHitChallenge;
	/// <summary>
	/// Time since the last lookback pose. Only TryVictoryPose compares it with VictoryPoseTime.
	/// </summary>
	float _victoryPoseTimer;
	
	[SerializeField] GameObject m_RocketAnim;
	[SerializeField] GameObject m_MiniRocketAnim;
	[SerializeField] GameObject m_SuperRocketAnim;
    [SerializeField] GameObject	m_SweatAnim;
	[SerializeField] GameObject m_MagnetSparks;
	[SerializeField] GameObject	m_HeadStars;
	[SerializeField] ParticleSystem m_DustParticles;
	[SerializeField] UnityEngine.Object m_Explosion;
	[SerializeField] GameObject m_ExplosionPoint;
	[SerializeField] ParticleSystem m_SnowParticles;
	[SerializeField] ParticleSystem m_CarParticles1;
	[SerializeField] ParticleSystem m_CarParticles2;
	[SerializeField] ParticleSystem m_CopterParticles1;
	[SerializeField] ParticleSystem m_CopterParticles2;
	[SerializeField] GameObject m_HelmAnim;
	
	
	/// <summary>
	/// Vector from the landing lane back to the starting lane. PositionTrolley scales it by
	/// progress so the cart glides across as progress falls to 0. Slam reuses its y as the height
	/// the slam starts from.
	/// </summary>
	Vector3 _jumpOffset = Vector3.zero;
	Quaternion _jumpRotationStart = Quaternion.identity;

	/// <summary>
	/// Powerups used this run, counted only for paid uses. ResetPowerupStack uses them to limit
	/// what the HUD offers.
	/// </summary>
	int _carsUsedThisRun;
	int _rocketsUsedThisRun;
	int _helisUsedThisRun;
	/// <summary>
	/// Leftover fractions from AddGold: _restGold holds the half coin deferred by the 1.5× bonus,
	/// and _goldCarry holds the odd coin left when halving.
	/// </summary>
	int _restGold;
	int _goldCarry;
	
	
	public bool cheatInvincibility;
	public bool cheatNoEnergyDrain;
	
	[System.NonSerialized]
	public bool m_superRocketActive;
	
	/// <summary>
	/// Holds the most recent Control call. A move refused because of the current JumpState leaves
	/// it set, so it is retried every frame until accepted. A refusal from the state flags or a
	/// missing lane clears it.
	/// </summary>
	Input _inputBuffer = Input.None;
	/// <summary>
	/// Number of helmet hits left. At 0 the next damaging hit drops it below zero, which ends the
	/// run.
	/// </summary>
	int _currentHealth = 1;
	string m_ReasonForRunEnd;

	// obscured stuff
	CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _gold;
	/// <summary>
	/// These run counters use obscured wrapper types, which is why properties and arithmetic read
	/// them through casts such as (float)_distance.
	/// </summary>
	CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _level;
	CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_ActivePowerupsUsed;
	CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_PassivePowerupsUsed;
	CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _distance;
	CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_TwoWheelDistance;
	CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_PowerupDistance;
	float _paceModifier = 1f;
	
	/// <summary>
	/// Accumulated on every Update, even while idle, and zeroed by ResetPlayer.
	/// </summary>
	float m_PlayTime;
	
	SceneTraveler m_HighScoreProjection;
	
	public SceneTraveler PrimaryProjection
	{
		get{ return m_PrimaryProjection;}
	}
	
	public float PlayTime
	{
		get{ return m_PlayTime;}
	}
	
	//	Public Methods
	//-------------------------------------

	float _hitInvunerableTime;
	/// <summary>
	/// _hitInvunerableTime is a grace period after a hit during which TakeHit and TakeHitTrain
	/// return early. _vunerableOnHitTime is the stun window after a first hit; a further TakeHit
	/// inside it costs health.
	/// </summary>
	float _vunerableOnHitTime;
	
	public string ReasonForRunEnd
	{
		get{ return m_ReasonForRunEnd;}
		set{ m_ReasonForRunEnd = value;}
	}
	
	/// <summary>
	/// Creates the main travelers and scan lists, registers debug-menu actions and cheat toggles
	/// with SelsaVan, and starts in DoNothingState so that Update only projects until StartPlayer
	/// installs a moving state.
	/// </summary>
	protected void Awake()
	{
		base.Awake();
		
		_initCharPos = m_CharParent.position;
		
		m_playerTraveler = new SceneTraveler();
		m_playerForwardsTraveler = new SceneTraveler();
		m_planeScanPoints = new List<SceneTraveler>(8);
		m_forwardScanPoints = new List<SceneTraveler>(8);
		
		//here we add in the dev menu shortcuts
		SelsaVan.AddFunction(-1, "Give mystery box pickup", delegate() { ObjectCollide(PickupsEnum.MysteryBox); });
		SelsaVan.AddFunction(-1, "Give troll juice", delegate() { ObjectCollide(PickupsEnum.TrollJuice); });
		SelsaVan.AddFunction(-1, "Give jump wheels", delegate() { ObjectCollide(PickupsEnum.JumpWheels); });
		SelsaVan.AddFunction(-1, "Give magnet", delegate() { ObjectCollide(PickupsEnum.Magnet); });
		
		// Each toggle starts from the current cheat flag and writes changes back through the
		// matching setter.
		SelsaVan.AddToggle(-1, "Invincible", cheatInvincibility, delegate(bool val)
		{
			SetCheatInvincibility(val);
		});
		
		SelsaVan.AddToggle(-1, "Indefatigable", cheatNoEnergyDrain, delegate(bool val)
		{
			SetCheatNoEnergyDrain(val);
		});

		_currentState = new DoNothingState();
		
		_usedSaveMe = false;
	}

	protected void Update()
	{
		// See if we finished the player lookback.
		if (!AnimIsPlaying(CharAnim.lookback) && _lookingBack)
		{
			// The lookback pose from TryVictoryPose has ended, so the current state's own
			// animation is restored.
			_lookingBack = false;

			if (_currentState.loopingAnim)
				m_CurrentChar.PlayLooped(_currentState.stateAnimation, _currentHealth);
			else
				m_CurrentChar.Play(_currentState.stateAnimation, _currentHealth);
		}

		// LateUpdate leans with RotateAround, which adds to the current transform. Zeroing here
		// each frame keeps the lean from accumulating over frames.
		m_TiltTransform.localPosition = Vector3.zero;
		m_TiltTransform.localRotation = Quaternion.identity;
		
		if (m_CurrentChar != null)
			m_CurrentChar.transform.rotation = Quaternion.identity;
		
		// In DoNothingState, which is set by Awake and ResetPlayer, movement, input, collision and
		// timers are all skipped.
		if (!(_currentState is DoNothingState))
		{
			if (_jumpTimeRemaining > 0)
			{
				// Advance the current move's timer. The old value is kept so that crossing a
				// threshold can be detected.
				float oldJumpTimeRemaining = _jumpTimeRemaining;
				_jumpTimeRemaining -= Time.deltaTime;
				
				if (_jumpState == JumpState.RammingLeft || _jumpState == JumpState.RammingRight)
				{
					// The rammed cart is hit once, on the frame the timer first drops below 0.2 s
					// remaining. For example, going from 0.25 to 0.18 remaining fires it, and
					// later frames do not.
					if (oldJumpTimeRemaining > 0.2f && _jumpTimeRemaining < 0.2f && m_RamTarget)
					{
						m_RamTarget.RammedByPlayer();
					}
				}
				
				// The clamp makes the exact zero test below reliable when deltaTime overshoots.
				_jumpTimeRemaining = Mathf.Clamp(_jumpTimeRemaining, 0, float.MaxValue);
				
				if (_jumpTimeRemaining == 0)
				{
					// After a lane switch or up-jump, outside summer, the state animation waits on
					// _endActionWait. After a slam, or in summer, it replays immediately.
					if (_jumpState != JumpState.Slam && !_inSummer)
					{
						if (_jumpState == JumpState.JumpLeft || _jumpState == JumpState.JumpRight)
							_endActionWait = 0.4f;
						else
							_endActionWait = 0.25f;
					}
					else
					{
						_endActionWait = 0f;
						
						if (_currentState.loopingAnim)
							m_CurrentChar.PlayLooped(_currentState.stateAnimation, _currentHealth);
						else
							m_CurrentChar.Play(_currentState.stateAnimation, _currentHealth);
					}
					_jumpState = JumpState.None;
					
					
					SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.land, false);
					// Landing restores the ground height filter. JumpState passes through None to
					// Landed, and Landed is cleared further down after ProcessInput.
					_heightMask = 7;
					_jumpState = JumpState.Landed;
					StartCoroutine(_LandingSparks());
				}
			}
			else if(_endActionWait > 0)
			{
				// Counts down the post-landing delay, then restores the state animation once it
				// reaches zero.
				_endActionWait -= Time.deltaTime;
				_endActionWait = Mathf.Clamp(_endActionWait, 0, float.MaxValue);
				if (_endActionWait == 0)
				{
					if (_currentState.loopingAnim)
						m_CurrentChar.PlayLooped(_currentState.stateAnimation, _currentHealth);
					else
						m_CurrentChar.Play(_currentState.stateAnimation, _currentHealth);
				}
			}	
			
			float distanceDelta;
			// The state advances itself and returns the distance covered this frame. That value
			// drives the distance counters and the scan look-ahead.
			distanceDelta = _currentState.Update(Time.deltaTime, _isInvincible || cheatInvincibility);
			
			// Distance counters are frozen during the tutorial.
			if (!SingletonMonoBehaviour<Generator>.Instance.onTutorial)
			{
				bool firstDistance500 = ((float)_distance < 500);
				_distance += distanceDelta;
				m_HUD.SetMeters(distanceAsDisplayString);
				
				if (CurrentTiltSetting != Side.middle)
					m_TwoWheelDistance += distanceDelta;
			
				// The first frame that crosses 500 m refreshes the HUD powerup stack, because
				// start rockets are offered only up to 500 m.
				if (firstDistance500 && (float)_distance >= 500)
				{
					ResetPowerupStack();
				}
				
				// PowerupDistance counts only metres travelled under rockets, car or copter
				// states.
				if (currentState is TrolleyRocket ||
					currentState is TrolleySuperRocket ||
					currentState is TrolleyMiniRocket ||
					currentState is DrivingState ||
					currentState is FlyingState)
				{
					PowerupDistance += distanceDelta;
				}
			}
			
			// Converts per-frame distance into units per second for ScanTrack's look-ahead. A zero
			// deltaTime gives 0 instead of dividing by zero. For example, 0.5 units in 0.02 s is
			// 25 per second, so the forward probe goes 15 units ahead.
			ScanTrack(Time.deltaTime == 0f ? 0 : distanceDelta * (1f/Time.deltaTime));
			// Input is applied after the scan so that lane targets match this frame's position.
			ProcessInput();
			
			if (_jumpState == JumpState.Landed)
			{
				_jumpState = JumpState.None;
			}
			
			// Placement follows input so a move started this frame is drawn this frame. The
			// projection is taken after placement.
			PositionTrolley();
			m_PrimaryProjection = m_playerTraveler.ProjectOntoPrimaryCurve();

			// Objects are tested on the current piece and, when one exists, the next piece.
			// GetNext can return null.
			MapPiece current = m_playerTraveler.current;
			MapPiece next = current.GetNext();
		
			if (_hasMagnet)
			{
				current.MagnetizeObjects(new Sphere(_collisionPoint, Constants.PlayerMagnetCollisionRadius), 16);
				if (next != null)
					next.MagnetizeObjects(new Sphere(_collisionPoint, Constants.PlayerMagnetCollisionRadius), 16);
			}
			
			// The main sphere is tested with the last argument true. When the cart leans, a second
			// sphere 2 units toward the lean side is also tested, with false.
			current.CollideAgainstObjects(new Sphere(_collisionPoint, Constants.PlayerCollisionRadius), _heightMask, true);
			if (CurrentTiltSetting == Side.left)
				current.CollideAgainstObjects(new Sphere(_collisionPoint - m_Transform.right * 2f, Constants.PlayerCollisionRadius), _heightMask, false);
			else if (CurrentTiltSetting == Side.right)
				current.CollideAgainstObjects(new Sphere(_collisionPoint + m_Transform.right * 2f, Constants.PlayerCollisionRadius), _heightMask, false);
			
			if (next != null)
			{
				next.CollideAgainstObjects(new Sphere(_collisionPoint, Constants.PlayerCollisionRadius), _heightMask, true);
				if (CurrentTiltSetting == Side.left)
					next.CollideAgainstObjects(new Sphere(_collisionPoint - m_Transform.right * 2f, Constants.PlayerCollisionRadius), _heightMask, false);
				else if (CurrentTiltSetting == Side.right)
					next.CollideAgainstObjects(new Sphere(_collisionPoint + m_Transform.right * 2f, Constants.PlayerCollisionRadius), _heightMask, false);
			}
			
			// Powerup and hit timers tick only while the player is in a moving state.
			UpdateTimers(Time.deltaTime);
		}
		else
		{
			m_PrimaryProjection = m_playerTraveler.ProjectOntoPrimaryCurve();
		}
		
		// Bob runs every frame, so the character keeps its idle motion even in DoNothingState.
		HandleBob();
		
		//character swapping
		if((CurrentTiltSetting == Side.left && (_jumpState == JumpState.None)))
		{
			// Only the anchor on the lean side is kept active, and only while no move is in
			// progress. In every other case both anchors are hidden.
			if(m_LeftTiltAnchor.gameObject.activeInHierarchy == false)
			{
				m_LeftTiltAnchor.gameObject.SetActive(true);
			}
			if(m_RightTiltAnchor.gameObject.activeInHierarchy == true)
			{
				m_RightTiltAnchor.gameObject.SetActive(false);
			}
		}
		else if(CurrentTiltSetting == Side.right && (_jumpState == JumpState.None))
		{
			if(m_RightTiltAnchor.gameObject.activeInHierarchy == false)
			{
				m_RightTiltAnchor.gameObject.SetActive(true);
			}
			if(m_LeftTiltAnchor.gameObject.activeInHierarchy == true)
			{
				m_LeftTiltAnchor.gameObject.SetActive(false);
			}
		}
		else
		{
			if(m_LeftTiltAnchor.gameObject.activeInHierarchy == true)
			{	
				m_LeftTiltAnchor.gameObject.SetActive(false);
			}
			if(m_RightTiltAnchor.gameObject.activeInHierarchy == true)
			{
				m_RightTiltAnchor.gameObject.SetActive(false);
			}
		}
						
		m_PlayTime += Time.deltaTime;
	}
	
	/// <summary>
	/// Applies the lean after Update has reset the tilt transform. The trolley and the character
	/// both rotate by TiltDegrees × _cartTilt about the forward axis, pivoting on the anchor of the
	/// lean side. States without canLean force the tilt to zero, which also makes
	/// CurrentTiltSetting report middle.
	/// </summary>
	protected void LateUpdate()
	{		
		if (!_currentState.canLean)
		{
			_cartTilt = 0f;
		}
		
		if ((m_TiltTransform != null) &&
			(m_CurrentChar != null) &&
			(m_LeftTiltAnchor != null) &&
			(m_RightTiltAnchor != null) &&
			(_cartTilt != 0f))
		{
			if (_cartTilt < 0f)
			{
				m_TiltTransform.RotateAround(m_LeftTiltAnchor.position, m_Transform.forward, Constants.TiltDegrees * _cartTilt);
				
				m_CurrentChar.transform.RotateAround(m_LeftTiltAnchor.position, m_Transform.forward, Constants.TiltDegrees * _cartTilt);
			}
			else if (_cartTilt > 0f)
			{
				m_TiltTransform.RotateAround(m_RightTiltAnchor.position, m_Transform.forward, Constants.TiltDegrees * _cartTilt);
				
				m_CurrentChar.transform.RotateAround(m_RightTiltAnchor.position, m_Transform.forward, Constants.TiltDegrees * _cartTilt);
			}
		}
	}

	/// <summary>
	/// Editor-only drawing. It shows plane scan points in red, forward scan points in green, jump
	/// targets and the collision sphere in magenta, and the lean-side sphere. A white line is drawn
	/// from the primary-curve projection to the player whenever the two differ.
	/// </summary>
	void OnDrawGizmos()
	{
		if (m_planeScanPoints != null)
		{
			Gizmos.color = Color.red;
			for (int i = 0; i < m_planeScanPoints.Count; ++i)
			{
				Gizmos.DrawSphere(m_planeScanPoints[i].position, 0.5f);
			}
		}
		
		if (m_forwardScanPoints != null && m_playerForwardsTraveler.current != null)
		{
			Gizmos.color = Color.green;
			for (int i = 0; i < m_forwardScanPoints.Count; ++i)
			{
				Gizmos.DrawSphere(m_forwardScanPoints[i].position, 0.5f);
			}
		}
		
		if (m_jumpLeftPoint.current != null)
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawSphere(m_jumpLeftPoint.position, 0.5f);
		}
		
		if (m_jumpRightPoint.current != null)
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawSphere(m_jumpRightPoint.position, 0.5f);
		}
		
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(_collisionPoint, Constants.PlayerCollisionRadius);

		if (CurrentTiltSetting == Side.left)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(_collisionPoint - m_Transform.right * 2f, Constants.PlayerCollisionRadius);
		}
		else if (CurrentTiltSetting == Side.right)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(_collisionPoint + m_Transform.right * 2f, Constants.PlayerCollisionRadius);
		}

		
		if (m_PrimaryProjection.IsValid && 
			m_playerTraveler.IsValid &&
			m_PrimaryProjection.position != m_playerTraveler.position)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawLine(m_PrimaryProjection.position, m_playerTraveler.position);
			Gizmos.DrawCube(m_PrimaryProjection.position, Vector3.one * 0.5f);
		}
	}
	
	/// <summary>
	/// Only records the request. ProcessInput acts on it during Update, and a later Control call
	/// before then overwrites it.
	/// </summary>
	public void ControlLeft()
	{
		_inputBuffer = Input.Left;
	}
	
	public void ControlRight()
	{
		_inputBuffer = Input.Right;
	}
	
	public void ControlDown()
	{
		_inputBuffer = Input.Down;
	}
	
	public void ControlUp()
	{
		_inputBuffer = Input.Up;
	}
	
	/// <summary>
	/// Lean uses hysteresis. Starting from no lean needs |tiltFactor| above TiltHysteresis, while
	/// an existing lean is kept once it is above TiltThreshold. The target is the excess over
	/// TiltThreshold divided by 0.91 and scaled by TiltFactor, clamped to ±TiltMax, and any nonzero
	/// result is raised to at least 0.09. The target is recomputed only when the state allows
	/// leaning and the input differs from the current tilt.
	/// </summary>
	public void Tilt(float tiltFactor)
	{
		if (_cartTilt != tiltFactor && _currentState != null && _currentState.canLean)
		{
			if ((_desiredTilt == 0f && Mathf.Abs(tiltFactor) > Constants.TiltHysteresis) ||
				(_desiredTilt != 0f && Mathf.Abs(tiltFactor) > Constants.TiltThreshold))
			{
				_desiredTilt = Mathf.Clamp(_Sign(tiltFactor) * (Mathf.Abs(tiltFactor) - Constants.TiltThreshold) * (1/0.91f) * Constants.TiltFactor, -Constants.TiltMax, Constants.TiltMax);
				if (_desiredTilt != 0f)
				{
					_desiredTilt = _Sign(_desiredTilt) * Mathf.Max(0.09f, Mathf.Abs(_desiredTilt));
				}
				
				if (Mathf.Abs(_desiredTilt) < 0.09f)
				{
					_desiredTilt = 0;
				}
			}
			else
			{
				_desiredTilt = 0f;
			}
		}
		
		// The ease runs on every call, whether or not the target changed, closing deltaTime ×
		// TiltSpeed of the gap. For example, if that product is 0.1, a gap of 0.5 shrinks to 0.45.
		// The cart settles only if Tilt is called every frame.
		_cartTilt += (_desiredTilt - _cartTilt) * Time.deltaTime * Constants.TiltSpeed;
	}
        
	/// <summary>
	/// Unlike Mathf.Sign, which returns 1 for zero, this returns 0 for zero, so a zero input keeps
	/// the target at zero.
	/// </summary>
	private float _Sign (float lValue)
	{
		return lValue > 0.0f ? 1 : (lValue < 0.0f ? -1 : 0);
	}	

	/// <summary>
	/// From the ground, an up-jump or a slam, this first looks for an enemy cart within
	/// PlayerRamRadius of the left target. If one is found, the player rams it and stays in lane;
	/// otherwise the cart switches to the left lane. During a right switch, a left input sends the
	/// cart back. Other phases leave the buffer set, so the input retries next frame.
	/// </summary>
	public void InputLeft()
	{
		if (!_currentState.canSwitch)
		{
			_inputBuffer = Input.None;
			return;
		}
		
		if (m_jumpLeftPoint.current == null)
		{
			_inputBuffer = Input.None;
			return;
		}
		
		switch (_jumpState)
		{
		case JumpState.None:
		case JumpState.JumpUp:
		case JumpState.Slam:
			m_RamTarget = EnemyTrolleyHelper.CollidingWithEnemy(new Sphere(m_jumpLeftPoint.position, Constants.PlayerRamRadius));
			
			if (m_RamTarget)
			{
				// EndJumpNow zeroes the timer first, so Jump starts a full-length move, and any
				// up-jump or slam in progress is cancelled.
				EndJumpNow();
				Ram();
	
				_jumpState = JumpState.RammingLeft;
				_inputBuffer = Input.None;
				
				_heightMask = 14;
			}
			else
			{
				EndJumpNow();
				Jump(JumpSide.Left);
				_jumpState = JumpState.JumpLeft;
				_inputBuffer = Input.None;
	
				_heightMask = 14;
			}
			
			break;
		case JumpState.JumpRight:
			// No EndJumpNow here, so Jump computes the length minus the time still left. For
			// example, a 0.3 switch with 0.1 left returns in 0.2, matching the distance already
			// covered.
			Jump(JumpSide.Left);
			_jumpState = JumpState.Return;
			_inputBuffer = Input.None;
			break;
		case JumpState.Return:
		case JumpState.RammingLeft:
		case JumpState.RammingRight:
		case JumpState.Landed:
		default:
			break;
		}
	}

	/// <summary>
	/// Mirror of InputLeft for the right side. A right input during a left switch sends the cart
	/// back.
	/// </summary>
	public void InputRight()
	{
		if (!_currentState.canSwitch)
		{
			_inputBuffer = Input.None;
			return;
		}
		
		if (m_jumpRightPoint.current == null)
		{
			_inputBuffer = Input.None;
			return;
		}

		switch (_jumpState)
		{
			case JumpState.None:
			case JumpState.JumpUp:
			case JumpState.Slam:
				m_RamTarget = EnemyTrolleyHelper.CollidingWithEnemy(new Sphere(m_jumpRightPoint.position, Constants.PlayerRamRadius));
				
				if (m_RamTarget)
				{
					EndJumpNow();
					Ram();

					_jumpState = JumpState.RammingRight;
					_inputBuffer = Input.None;
					
					_heightMask = 14;
				}
				else
				{
					EndJumpNow();
					Jump (JumpSide.Right);
					_jumpState = JumpState.JumpRight;
					_inputBuffer = Input.None;

					_heightMask = 14;
				}
				
				break;
			case JumpState.JumpLeft:
				Jump (JumpSide.Right);
				_jumpState = JumpState.Return;
				_inputBuffer = Input.None;
				break;
			case JumpState.JumpRight:
			case JumpState.Return:
			case JumpState.RammingLeft:
			case JumpState.RammingRight:
			case JumpState.Landed:
			default:
				break;
		}
	}

	/// <summary>
	/// Up-jumps start from the ground or from a slam. During any other move the buffer is kept, so
	/// a jump pressed mid-move fires once the move and its landing frame are over.
	/// </summary>
	public void InputUp()
	{
		if (!_currentState.canJump)
		{
			_inputBuffer = Input.None;
			return;
		}

		switch (_jumpState)
		{
			case JumpState.None:
			case JumpState.Slam:
				JumpUp();
				_jumpState = JumpState.JumpUp;
				_inputBuffer = Input.None;
				
				_heightMask = 14;
				break;
			case JumpState.JumpUp:
			case JumpState.JumpLeft:
			case JumpState.JumpRight:
			case JumpState.Return:
			case JumpState.RammingLeft:
			case JumpState.RammingRight:
			case JumpState.Landed:
			default:
				break;
		}
	}

	/// <summary>
	/// Slams start from the ground, from an up-jump, or on the landing frame. A repeated down
	/// during a slam is dropped while more than a quarter of _currentJumpLength remains. A later
	/// press stays buffered and chains another slam on the landing frame.
	/// </summary>
	public void InputDown()
	{
		if (!_currentState.canSlam)
		{
			_inputBuffer = Input.None;
			return;
		}

		switch (_jumpState)
		{
			case JumpState.None:
			case JumpState.JumpUp:
			case JumpState.Landed:
				Slam();
				_jumpState = JumpState.Slam;
				_inputBuffer = Input.None;
				
				_heightMask = 3;
				break;
			case JumpState.Slam:
				if (_jumpTimeRemaining > _currentJumpLength * 0.25f)
					_inputBuffer = Input.None;
				break;
			case JumpState.JumpLeft:
			case JumpState.JumpRight:
			case JumpState.Return:
			case JumpState.RammingLeft:
			case JumpState.RammingRight:
			default:
				break;
		}
	}
	
	public void EndTutorial()
	{
		m_HUD.SetRocketBoost(true);
	}

	public void ResetTilt()
	{
		_cartTilt = 0f;
	}
	
	/// <summary>
	/// Enabling activates and restarts both copter emitters. Disabling only deactivates them.
	/// </summary>
	public void SetCopterParticles(bool enabled)
	{
		m_CopterParticles1.gameObject.SetActive(enabled);
		m_CopterParticles2.gameObject.SetActive(enabled);
		
		if (enabled)
		{
			m_CopterParticles1.Play();
			m_CopterParticles2.Play();
		}
	}
	
	/// <summary>
	/// Same as SetCopterParticles, except that disabling also stops the emitters.
	/// </summary>
	public void SetCarParticles(bool enabled)
	{
		m_CarParticles1.gameObject.SetActive(enabled);
		m_CarParticles2.gameObject.SetActive(enabled);
		
		if (enabled)
		{
			m_CarParticles1.Play();
			m_CarParticles2.Play();
		}
		else
		{
			m_CarParticles1.Stop();
			m_CarParticles2.Stop();
		}
	}
	
	/// <summary>
	/// Cancels any move immediately. With the timer at zero, Update's landing branch never runs, so
	/// no landing sound or sparks play.
	/// </summary>
	public void EndJumpNow()
	{
		_jumpTimeRemaining = 0;
		_jumpState = JumpState.None;
		_heightMask = 7;
	}

	public void SetAnimationState(CharAnim anim, bool loop)
	{
		Debug.Log ("set play " + anim + " and loop " + loop);
		if (loop)
			m_CurrentChar.PlayLooped(anim, _currentHealth);
		else
			m_CurrentChar.Play (anim, _currentHealth);
	}

	public void SetTrolleyVisible(bool visible)
	{
		m_TrolleyModel.SetActive(visible);
	}

	/// <summary>
	/// Does nothing if the value is unchanged. Otherwise it swaps dust for snow or back and
	/// restarts the one that is shown.
	/// </summary>
	public void SetIceScene(bool ice)
	{
		if (ice == _inIceWorld)
			return;
		_inIceWorld = ice;
		
		if (!ice)
		{
			m_DustParticles.gameObject.SetActive(true);
			m_DustParticles.Play();
			m_SnowParticles.gameObject.SetActive(false);
		}
		else
		{
			m_SnowParticles.gameObject.SetActive(true);
			m_SnowParticles.Play();
			m_DustParticles.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each change runs inside a fade callback, so the state swap happens only once the fade-in
	/// completes. Entering summer copies the trolley state into a new instance of the same runtime
	/// type and switches to SurfingIdle. At surfboard level 3 it also grants the magnet, and at
	/// level 4 the jump wheels, both set without touching their timers. Leaving summer drops both
	/// and restores the saved state, or TrolleyIdle if none was saved or it was a slowdown.
	/// </summary>
	public void SetSummerScene(bool summer)
	{
		if (summer == _inSummer)
			return;
		_inSummer = summer;
		
		if (!summer)
			SingletonMonoBehaviour<UIController>.Instance.TriggerFadeIn(delegate() {
				
				_hasJumpWheels = false;
                _hasMagnet = false;
				
				if (_preserveLastState != null && !(_preserveLastState is TrolleySlowDown))
				{
					// Activator needs a parameterless constructor on the saved type. CloneState
					// then copies its public fields over.
					_currentState = Activator.CreateInstance(_preserveLastState.GetType()) as TrolleyState;
					CloneState(_preserveLastState, ref _currentState);
					
					// A restored powerup keeps its protection for the rest of its run time. For
					// example, endTime 5 and currentTime 2 give 3 s plus
					// PowerupExtraInvicibilityTime.
					if ((_currentState is TrolleyRocket ||
						_currentState is TrolleySuperRocket ||
						_currentState is TrolleyMiniRocket ||
						_currentState is DrivingState ||
						_currentState is FlyingState))
						GiveInvulnerability(_currentState.endTime - _currentState.currentTime + Constants.PowerupExtraInvicibilityTime);

					if (_currentState is DrivingState)
					{
						SetCarParticles(true);
					}
					else if (_currentState is FlyingState)
					{
						SetCopterParticles(true);
					}
				}
				else
				{
					_currentState = new TrolleyIdle();
				}
				_currentState.OnStateStart();
							
				SingletonMonoBehaviour<UIController>.Instance.TriggerFadeOut(null, true);
			}, true);
		else
			SingletonMonoBehaviour<UIController>.Instance.TriggerFadeIn(delegate() {

				int surfLevel = 0;

				SurfboardUpgrade surfupgrade = (SurfboardUpgrade)SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<SurfboardUpgrade>();

				if (surfupgrade != null)
					surfLevel = surfupgrade.Level;
				
				if (surfLevel >= 3)
					_hasMagnet = true;

				if (surfLevel >= 4)
					_hasJumpWheels = true;


				
				// The copy is taken before OnStateEnd, so it holds the values the state had while
				// still active.
				_preserveLastState = Activator.CreateInstance(_currentState.GetType()) as TrolleyState;
				
                CloneState(_currentState, ref _preserveLastState);
					
				_currentState.OnStateEnd();
				
				_currentState = new SurfingIdle();
				_currentState.OnStateStart();
				
				SingletonMonoBehaviour<UIController>.Instance.TriggerFadeOut(null, true);
				// Any invulnerability carried into summer is cancelled.
				_isInvincible = false;	
				_invulnerabilityTime = 0;
			}, true);
	}

	//	Reset setups
	//-------------------------------------

	public void ResetPlayer()
	{
		// Replaces the trolley model from its proxy, destroying the previous one so only one
		// exists. It then resets energy, health, travelers, per-run counters, timers, effects and
		// HUD. Health equals the helmet upgrade value when the player owns a helmet utility, 1 if
		// owned with no upgrade, and 0 otherwise.
		if (m_TrolleyModel != null)
		{
			Destroy(m_TrolleyModel);
		}
		
		m_TrolleyModel = m_TrolleyProxy.ReplaceProxy().gameObject;
		
		m_HUD.SetNumExtraBatteries(SingletonMonoBehaviour<User>.Instance.GetUtilityCount<Battery>());
		m_HUD.SetBatteryLevel(100);
		
		_currentEnergy = Constants.PlayerStartEnergy;
		
		if(SingletonMonoBehaviour<User>.Instance.GetUtilityCount<Helmet>() > 0)
		{
			HelmetUpgrade currentHelmet = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<HelmetUpgrade>();
			if(currentHelmet==null)
				_currentHealth = 1;
			else
				_currentHealth = (int)currentHelmet.Value;
		}
		else
		{
			_currentHealth = 0;
		}
		
		if (SingletonMonoBehaviour<CrackEffect>.Instance != null)
			SingletonMonoBehaviour<CrackEffect>.Instance.Hide();
		m_playerTraveler = new SceneTraveler();
		m_playerForwardsTraveler = new SceneTraveler();
		m_planeScanPoints = new List<SceneTraveler>(8);
		m_forwardScanPoints = new List<SceneTraveler>(8);
		m_jumpLeftPoint = new SceneTraveler();
		m_jumpRightPoint = new SceneTraveler();
		_carsUsedThisRun = 0;
		_rocketsUsedThisRun = 0;
		_helisUsedThisRun = 0;
		_inPitstop = false;
		_inSummer = false;
		_hasJumpWheels = false;
		_lookingBack = false;
		_jumpWheelsTime = 0;
		m_HUD.HideJumpWHeelsTimer();
		_hasMagnet = false;
		_cartTilt= 0;
		_victoryPoseTimer = 0f;
		ResetPowerupStack();
		m_MiniRocketAnim.SetActive(false);
		m_SuperRocketAnim.SetActive(false);
		m_RocketAnim.SetActive(false);
		m_SweatAnim.SetActive(false);
		m_MagnetSparks.SetActive(false);
		m_DustParticles.gameObject.SetActive(false);
		m_SnowParticles.gameObject.SetActive(false);
		_isInvincible = false;
		SetTrolleyXRot(0f);
		_preserveLastState = null;
		
		_level = 1;
		_gold = 0;
		m_HUD.SetCoins(_gold.ToString());
		_distance = 0;
		m_HUD.SetMeters(distanceAsDisplayString);
		m_HUD.ResetTimer();
		ReasonForRunEnd = "None";
		ActivePowerupsUsed = 0;
		PassivePowerupsUsed = 0;
		PowerupDistance = 0;
		TwoWheelDistance = 0;
		
		_lastHitDist = 0;
		_lastHitChallenge = 0;
		
		EnergyToMax();
		
		_invulnerabilityTime = 0;
		_hitInvunerableTime = 0;
		_vunerableOnHitTime = 0;
		m_HeadStars.gameObject.SetActive(false);
		
		m_superRocketActive = false;
		
		_jumpState = JumpState.None;
		_inputBuffer = Input.None;
		_jumpTimeRemaining = 0;
		
		_currentJumpLength = 1;
		_jumpOffset = Vector3.zero;
		
		// DoNothingState makes Update skip movement until StartPlayer is called.
		_currentState = new DoNothingState();

		_heightMask = 7;
		
		m_RamTarget = null;
		m_PlayTime = 0;
		
		SingletonMonoBehaviour<AudioManager>.Instance.CutAllCues();
		SingletonMonoBehaviour<User>.Instance.NoDamageDistance = 0;

        _usedSaveMe = false;
		m_HUD.SetRocketBoost(false);
		SetCarParticles(false);
		SetCopterParticles(false);
		m_HUD.ClearMessages();
		
		ResetTutorial();
		
		ResetPowerupStack();
    }

	/// <summary>
	/// Places the cart at its traveler and snaps the camera with no blend, using a depth offset of
	/// 12.25.
	/// </summary>
	public void InitPosition()
	{
		PositionTrolley();
		SingletonMonoBehaviour<GameCam>.Instance.SetCamera(m_Transform.position, m_Transform.rotation, new Vector3(0, Constants.CameraOffsetY, 12.25f), Constants.FieldOfView);
	}
	
	/// <summary>
	/// Loads the selected character prefab from Resources, replaces whatever sits under the
	/// character anchor, and parents the new character at the anchor's origin. The callback runs
	/// even when loading fails, and in that case m_CurrentChar keeps its previous value.
	/// </summary>
	public void SetPlayerCharacter (System.Action lCallback)
	{
		// get character
		
		string lString = SingletonMonoBehaviour<User>.Instance.GetSafeCharString();
		
		Debug.Log ("Player controller setting character with charstring: " + lString);
		
		_LoadCharacter(lString, (UnityEngine.Object lObject) =>
		{
			if (lObject != null)
			{
				Generic.DestroyChildren (m_CharacterAnchor.gameObject);
				GameObject lGameObject = Instantiate(lObject) as GameObject;
				m_CurrentChar = lGameObject.GetComponent<CharacterController>();
				m_CurrentChar.gameObject.transform.parent = m_CharacterAnchor;
				m_CurrentChar.gameObject.transform.localPosition = Vector3.zero;
				Debug.Log ("m_CurrentChar set successfully to: " + m_CurrentChar + "(" + m_CurrentChar.name + ")");
			}
			else
			{
				Debug.Log ("RESOURCE IS NULL FOR CHAR SELECTION");
			}
			
			lCallback ();
		});
	}
	
	private void _LoadCharacter(string lCharacter, System.Action<UnityEngine.Object> lCallback)
	{
		// Synchronous load from the "GameCharacters/" folder. The callback is invoked before this
		// method returns.
		UnityEngine.Object lObject = Resources.Load<GameObject>("GameCharacters/" + lCharacter);
		
		if (lCallback != null)
			lCallback(lObject);
	}

	/// <summary>
	/// Blends the camera to the run position and starts a speed-up state matched to the current
	/// mode: surfing if the state is a SurfingState, trolley otherwise. TakeHit and TakeHitTrain
	/// also call this, so a hit restarts acceleration.
	/// </summary>
	public void StartPlayer()
	{
		SingletonMonoBehaviour<GameCam>.Instance.BlendCamera(new Vector3(0, Constants.CameraOffsetY, Constants.CameraOffsetZ), Constants.FieldOfView, Constants.StartBlendTime);
		
		if (_currentState is SurfingState)
			_currentState = new SurfingSpeedUp();
		else
			_currentState = new TrolleySpeedUp();
		_currentState.OnStateStart();
		
		m_DustParticles.gameObject.SetActive(true);
		m_DustParticles.Play();
		
		m_HUD.SetRocketBoost(true);
		ResetPowerupStack();
	}

	/// <summary>
	/// Does nothing if the state forbids powerups. forFree counts as passive and skips consuming
	/// inventory and the per-run counters. The vehicle and rocket cases cancel any move and install
	/// a new state. Battery only updates the HUD count, because callers refill energy themselves.
	/// Jump wheels default to 5 s and the magnet to 1 s when no upgrade exists.
	/// </summary>
	public void UsePowerup(Inventory item, bool forFree = false)
	{
		if (!_currentState.canUsePowerup)
			return;
		
		// Counted before the switch, so an item with no case still increments a counter.
		if (forFree)
			PassivePowerupsUsed++;
		else
			ActivePowerupsUsed++;

		switch (item)
		{
			case Inventory.MiniRocket:
				EndJumpNow();
				_currentState = new TrolleyMiniRocket();
				
				_currentState.OnStateStart();
				break;
			case Inventory.StartRocket:
				EndJumpNow();
				_currentState = new TrolleyRocket();
				_currentState.OnStateStart();
			
				if (!forFree)
				{
					SingletonMonoBehaviour<User>.Instance.UtilityUsed<StartRocket>();
					++_rocketsUsedThisRun;
				}
				
				ResetPowerupStack();
				break;
			case Inventory.SuperStartRocket:
				EndJumpNow();
				_currentState = new TrolleySuperRocket();
				_currentState.OnStateStart();
				m_superRocketActive = true;
			
				if (!forFree)
				{
					SingletonMonoBehaviour<User>.Instance.UtilityUsed<SuperStartRocket>();
					++_rocketsUsedThisRun;
				}
				
				ResetPowerupStack();
				break;
			case Inventory.MCTroll:
				EndJumpNow();
				_currentState = new DrivingStart();
				_currentState.OnStateStart();
				
				if (!forFree)
				{
					SingletonMonoBehaviour<User>.Instance.UtilityUsed<McTrollT1>();
					++_carsUsedThisRun;
				}
				
				ResetPowerupStack();
				break;
			case Inventory.Trollcopter:
				EndJumpNow();
				_currentState = new FlyingStart();
				_currentState.OnStateStart();

				if (!forFree)
				{
					SingletonMonoBehaviour<User>.Instance.UtilityUsed<TrollCopter>();
					++_helisUsedThisRun;
				}
				
				ResetPowerupStack();
				break;
			case Inventory.Battery:
				if (!forFree)
					SingletonMonoBehaviour<User>.Instance.UtilityUsed<Battery>();
				m_HUD.SetNumExtraBatteries(SingletonMonoBehaviour<User>.Instance.GetUtilityCount<Battery>());
				break;
			case Inventory.TrollJuice:
				TrollJuiceUpgrade currentTroll = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<TrollJuiceUpgrade>();
				float tempTroll = 0;
				if(currentTroll!=null)
				{
					tempTroll = (float)currentTroll.Value;
				}
				float refillAmount = tempTroll/100f;
				// Troll juice refills its upgrade value as a percent of the 150 maximum, so 40
				// adds 60. GiveEnergy caps the result at 150.
				GiveEnergy(Constants.PlayerStartEnergy * refillAmount);
				break;
			case Inventory.JumpWheels:
				JumpWheelsUpgrade currentJump = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<JumpWheelsUpgrade>();
                float temp2 = 5f;
				if(currentJump!=null)
				{
					temp2 = (float)currentJump.Value;
				}
                // The timer is shown on the HUD. UpdateTimers clears the flag when it runs out.
                _jumpWheelsTime = temp2;
                m_HUD.ShowJumpWheelsTimer(_jumpWheelsTime);
                _hasJumpWheels = true;
				break;
			case Inventory.Magnet:
				GoldMagnetUpgrade currentMagnet = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<GoldMagnetUpgrade>();
                 float temp3 = 1f;
				if(currentMagnet!=null)
				{
					temp3 = (float)currentMagnet.Value;
				}
                // Expiry in UpdateTimers hides the sparks and cuts the looping magnet cue started
                // here.
                _magnetTime = temp3;
                _hasMagnet = true;
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.magnet, true);
				m_MagnetSparks.SetActive(true);
                break;
		}
        
	}

	/// <summary>
	/// Advances the ram lesson by one step per call. Starting from 1: the first call shows Ram2
	/// with the left icon and moves to 2, and the next shows Ram4 and moves to 3. Starting from 4:
	/// it shows Ram2 with the right icon and moves to 5, then Ram4, which sets -1 and increments to
	/// 0. Steps 0 and 3 only increment.
	/// </summary>
	public void TutorialRamResponse()
	{
		switch (_tutorialRamState)
		{
			case 1:
				m_HUD.ShowRam2();
				m_HUD.ShowSwipeLeftIcon();
				break;
			case 2:
				m_HUD.ShowRam4();
				break;
			case 4:
				m_HUD.ShowRam2();
				m_HUD.ShowSwipeRightIcon();
				break;
			case 5:
				m_HUD.ShowRam4();
				_tutorialRamState = -1;
				break;
		}
		
		_tutorialRamState++;
	}
	
	/// <summary>
	/// Every id is compared case-insensitively and independently, so unknown ids do nothing. The
	/// ram ids also set the ram step counter and the generator's tutorial position. EnterSummer and
	/// ExitSummer switch summer mode.
	/// </summary>
	public void TutorialMessage(string locID)
	{
		if (locID == string.Empty)
			return;
		
		if (locID.Equals("tutorial_rotate1", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowTiltIntro();
		}

		if (locID.Equals("tutorial_rotate4", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowTiltSuccess();
		}


		if (locID.Equals("tutorial_ram1", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowRam1();
			m_HUD.ShowSwipeLeftIcon();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 4;
			_tutorialRamState = 1;
		}
		
		if (locID.Equals("tutorial_ram2", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowRam1();
			m_HUD.ShowSwipeRightIcon();
			_tutorialRamState = 4;
		}

		if (locID.Equals("tutorial_ram3", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowRam3();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 5;
		}

		if (locID.Equals("tutorial_gold1", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowCollectGold1();
		}

		if (locID.Equals("tutorial_gold2", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowCollectGold2();
		}
	
		if (locID.Equals("tutorial_jump2", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowJumpSuccess();
		}

		if (locID.Equals("tutorial_duck1", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowDuck();
		}

		if (locID.Equals("tutorial_duck2", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowDuckSuccess();
		}

		if (locID.Equals("tutorial_duck2", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowDuckSuccess();
		}

		if (locID.Equals("EnterSummer", StringComparison.OrdinalIgnoreCase))
			SetSummerScene(true);
		
		if (locID.Equals("ExitSummer", StringComparison.OrdinalIgnoreCase))
			SetSummerScene(false);
	}

	/// <summary>
	/// Handles tutorial markers by showing the matching swipe or tilt prompt and setting the
	/// generator's tutorialPosition. pitstopStopMarker halts the cart for a pit stop.
	/// </summary>
	public void TutorialCollide(string animation)
	{

		if (animation.Equals("pitstop", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowSwipeToPitstop();
		}

		if (animation.Equals("pitstopStopMarker", StringComparison.OrdinalIgnoreCase))
		{
			StopForPitstop();
		}

		if (animation.Equals("right", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowSwipeRight();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 0;
		}
		
		if (animation.Equals("left", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowSwipeLeft();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 0;
		}
		
		if (animation.Equals("up", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowJump();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 1;
		}

		if (animation.Equals("down", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowSwipeDownIcon();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 2;
		}

		if (animation.Equals("rotateleft", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowTiltLeft();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 3;
		}
		
		if (animation.Equals("rotateright", StringComparison.OrdinalIgnoreCase))
		{
			m_HUD.ShowTiltRight();
			SingletonMonoBehaviour<Generator>.Instance.tutorialPosition = 3;
		}
	}

	/// <summary>
	/// Applies a collected pickup. Helmets refill health to the upgrade value (1 with no upgrade)
	/// rather than adding to it. Tokens are recorded on the user and announced. Jump wheels,
	/// magnet, mini rocket and troll juice go through UsePowerup as non-free uses.
	/// </summary>
	public void ObjectCollide(PickupsEnum pickup)
	{
		switch (pickup)
		{
			case PickupsEnum.Helmet:
			case PickupsEnum.TutorialHelmet:
				
				HelmetUpgrade currentHelmet = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<HelmetUpgrade>();
				if(currentHelmet == null)
					_currentHealth = 1;
				else
					_currentHealth = 0 + (int)currentHelmet.Value;
				
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);

				if (pickup == PickupsEnum.TutorialHelmet)
				{
					m_HUD.TutorialHelmet();
					SingletonMonoBehaviour<User>.Instance.TutorialHelmetCollected = true;
					
					// The animation is replayed so the character shows the helmet health it now
					// has.
					SetAnimationState(_currentState.stateAnimation, _currentState.loopingAnim);
				}

				break;
			case PickupsEnum.DailyToken1:

				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_daily_challenge_token), true);
				m_HUD.ShowToken(1, SingletonMonoBehaviour<User>.Instance.UsingCarIcons);
				SingletonMonoBehaviour<User>.Instance.CollectDailyToken(DailyChallenge.TokenType.Rit);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
				
				break;
			case PickupsEnum.DailyToken2:

				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_daily_challenge_token), true);
				m_HUD.ShowToken(2, SingletonMonoBehaviour<User>.Instance.UsingCarIcons);
				SingletonMonoBehaviour<User>.Instance.CollectDailyToken(DailyChallenge.TokenType.Rut);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
				
				break;
			case PickupsEnum.DailyToken3:

				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_daily_challenge_token), true);
				m_HUD.ShowToken(3, SingletonMonoBehaviour<User>.Instance.UsingCarIcons);
				SingletonMonoBehaviour<User>.Instance.CollectDailyToken(DailyChallenge.TokenType.Rat);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
				
				break;
			
			case PickupsEnum.WitchToken:
				SingletonMonoBehaviour<User>.Instance.CollectWitchToken();
				
				// The count text replaces the "%d/%d" placeholder, and a second message appears
				// once 250 tokens are reached.
				string tokenCount = SingletonMonoBehaviour<User>.Instance.NumWitchTokens + "/ 250";
				
				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_witch_hunt_token).Replace("%d/%d", tokenCount), true);
				if(SingletonMonoBehaviour<User>.Instance.NumWitchTokens >= 250)
				{
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.achievement_witch_hunt_complete), true);
				}
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.witch_laugh, false);
				break;
			case PickupsEnum.WheelToken:
				SingletonMonoBehaviour<User>.Instance.CollectWheelOfFortuneToken();
				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_minigame_token), true);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
				break;
			case PickupsEnum.JumpWheels:
				UsePowerup(Inventory.JumpWheels);
				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_jumpwheels), true);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
				break;
			case PickupsEnum.Magnet:
				UsePowerup(Inventory.Magnet);
				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_magnet), true);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
				break;
			case PickupsEnum.MiniRocket:
				UsePowerup(Inventory.MiniRocket);
				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_mini_rocket), true);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
				break;
			case PickupsEnum.TrollJuice:
				UsePowerup(Inventory.TrollJuice);
				m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_troll_juice), true);
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.energy_pickup, false);
				break;
			case PickupsEnum.MysteryBox:
				// The int overload returns 0 to 94. That gives a token for 0–9 (10/95), a helmet
				// for 10–29, 100 gold for 30–49, 1000 gold for 50–54, a start rocket for 55–69, a
				// super rocket for 70–74, and 30 energy for 75–94.
				float rand = UnityEngine.Random.Range(0, 95);
				if (rand < 10)
				{
					SingletonMonoBehaviour<User>.Instance.CollectWheelOfFortuneToken();
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_minigame_token), true);
				}
				else if (rand < 30)
				{
					HelmetUpgrade currentHelmetItem = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<HelmetUpgrade>();
					// The helmet outcome refills health only when a helmet upgrade exists. The
					// message and sound play either way.
					if(currentHelmetItem!=null)
						_currentHealth = 0 + (int)currentHelmetItem.Value;
					
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_helmet), true);
					SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.pickup_collected, false);
					
					SetAnimationState(_currentState.stateAnimation, _currentState.loopingAnim);
				}
				else if (rand < 50)
				{
					AddGoldRaw(100);
					SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.sack_collected, false);
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_gold).Replace("%s", "100"), true);
				}
					else if (rand < 55)
				{
					AddGoldRaw(1000);
					SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.sack_collected, false);
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_gold).Replace("%s", "1000"), true);
				}
				else if (rand < 70)
				{
					StartRocket utilitem = new StartRocket();
					utilitem.Value = 1;
					// The rocket is added to inventory rather than fired, and the stack is
					// refreshed so the HUD offers it.
					SingletonMonoBehaviour<User>.Instance.UtilityPurchased(utilitem);
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_start_rocket), true);
					ResetPowerupStack();
				}
				else if (rand < 75)
				{
					SuperStartRocket utilitem = new SuperStartRocket();
					utilitem.Value = 1;
					SingletonMonoBehaviour<User>.Instance.UtilityPurchased(utilitem);
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.pickup_start_super_rocket), true);
					ResetPowerupStack();
				}
				else
				{
					GiveEnergy(30);
					SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.kiss, false);
					// Replaces the literal backslash-n-slash sequence in the localised text with a
					// real newline.
					m_HUD.ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.mystery_energy_kiss).Replace("\\n/", Environment.NewLine), true);
				}

				break;
		}
		
	}

	/// <summary>
	/// Shows dust or snow depending on _inIceWorld, or neither when disabled. It does not restart
	/// the emitters.
	/// </summary>
	public void SetParticles(bool enable)
	{
		if (!enable)
		{
			m_DustParticles.gameObject.SetActive(false);
			m_SnowParticles.gameObject.SetActive(false);
		}
		else if (_inIceWorld)
		{
			m_DustParticles.gameObject.SetActive(false);
			m_SnowParticles.gameObject.SetActive(true);
		}
		else
		{
			m_DustParticles.gameObject.SetActive(true);
			m_SnowParticles.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Overwrites any remaining time instead of adding to it. UpdateTimers counts it down and
	/// clears _isInvincible.
	/// </summary>
	public void GiveInvulnerability(float time)
	{
		_invulnerabilityTime = time;
		_isInvincible = true;
	}

	/// <summary>
	/// Subtracts, clamps gold at zero and returns the shortfall. For example, 30 gold with 50 taken
	/// leaves 0 and returns 20.
	/// </summary>
	public int TakeGold(int amount)
	{
		int retGold = 0;
		_gold -= amount;

		if (_gold < 0)
		{
			retGold = _gold;
			_gold = 0;
		}
		
		m_HUD.SetCoins(_gold.ToString());
		return Mathf.Abs (retGold);
	}
	
	public void AddGoldRaw (int inGold)
	{
		_gold+= inGold;
		m_HUD.SetCoins(_gold.ToString());
	}

	/// <summary>
	/// Pickup gold is halved, with the odd coin carried to the next call, unless the summer
	/// treasure hunt (summer plus surfboard level 2) is active. The philosopher's stone first
	/// multiplies by 1.5, deferring a lost half coin in _restGold. For example, with the stone and
	/// three coins, the first pickup adds 4 and the next adds 5. With no stone, two pickups of 5
	/// add 2, then 3.
	/// </summary>
	public void AddGold(int inGold)
	{
		int oldGold = _gold;
		int goldToAdd = inGold;
		
		if (SingletonMonoBehaviour<User>.Instance.HasPhilosophersStone())
		{
			goldToAdd = goldToAdd*3/2;
			
			int missingGold = (inGold * 3 + 1)/2 - goldToAdd;
			
			int restGoldToAdd = Mathf.Min (missingGold, _restGold);
			
			goldToAdd += restGoldToAdd;
			_restGold = missingGold - restGoldToAdd;
		}
		
		goldToAdd += _goldCarry;
		
		int surfLevel = 0;
		SurfboardUpgrade surf = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<SurfboardUpgrade>();
		if(surf!=null)
			surfLevel = surf.Level;
		
		bool treasureHuntSummer = SingletonMonoBehaviour<Generator>.Instance.summerPlaying && (surfLevel >= 2);
		
		if (!treasureHuntSummer)
		{
			_goldCarry = goldToAdd & 1;
			goldToAdd = goldToAdd >> 1;
		}

		_gold += goldToAdd;
		// The HUD is only refreshed when the total actually rose.
		if (_gold > oldGold)
		{
			m_HUD.SetCoins(_gold.ToString());
		}
	}
	
	public void SpeedUpAndMove()
	{
		if (_currentState is SurfingState)
			_currentState = new SurfingSpeedUp();
		else
			_currentState = new TrolleySpeedUp();
		_currentState.OnStateStart();
	}

	/// <summary>
	/// Also increments the user's out-of-energy count, including stops made for a pit stop through
	/// StopForPitstop.
	/// </summary>
	public void SlowToStop()
	{
		SingletonMonoBehaviour<User>.Instance.IncreaseRunOutOfEnergyCount();
		
		if (_currentState is SurfingState)
			_currentState = new SurfingSlowDown();
		else
			_currentState = new TrolleySlowDown();
		_currentState.OnStateStart();
	}
	
	/// <summary>
	/// Has no effect while surfing.
	/// </summary>
	public void ShowFullyRestedAnim()
	{
		if (!(_currentState is SurfingState))
		{
			Debug.Log ("showing full rest");
			_currentState = new TrolleyFullRested();
			_currentState.OnStateStart();
		}
	}

	public void EnergyToMax()
	{
		_currentEnergy = Constants.PlayerStartEnergy;
	}

	/// <summary>
	/// Adds energy and caps it at PlayerStartEnergy.
	/// </summary>
	public void GiveEnergy(float amount)
	{
		_currentEnergy += amount;
		
		if(_currentEnergy > Constants.PlayerStartEnergy)
		{
			_currentEnergy = Constants.PlayerStartEnergy;
		}
	}

	public void StopForPitstop()
	{
		SlowToStop();
		_inPitstop = true;
	}

	public void LeavePitStop()
	{
		_inPitstop = false;
		SpeedUpAndMove();
	}

	/// <summary>
	/// Ends the run. It records whether the distance beats the user's best, disables this component
	/// so Update and LateUpdate stop, pauses the game and hands the death details to
	/// DeathSceneController. The save-me panel is offered only if it was not used this run,
	/// internet is available, the caller allows it, and the ad sector is available. Otherwise the
	/// HUD's death path runs.
	/// </summary>
	public void Die(DeathType deathType, bool noSaveMe = false)
	{
		bool isHighScore = false;
		
		if (_distance > SingletonMonoBehaviour<User>.Instance.FurthestDistance)
		{
			isHighScore = true;
		}
		
		m_GOPanel.SetScore(_gold.ToString(), distanceAsDisplayString, isHighScore);
		enabled = false;
		SingletonMonoBehaviour<GameController>.Instance.PauseRun();
		
		SingletonMonoBehaviour<DeathSceneController>.Instance.sceneType = SingletonMonoBehaviour<Generator>.Instance.sceneType;
		SingletonMonoBehaviour<DeathSceneController>.Instance.deathType = deathType;
		SingletonMonoBehaviour<DeathSceneController>.Instance.character = m_CurrentChar;
		
		ReasonForRunEnd = deathType.ToString();
		
		if (!_usedSaveMe && SingletonMonoBehaviour<GameController>.Instance.HasInternet && !noSaveMe && SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.SAVE_ME))
		{
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("LifeRestoredPanel", true);
		}
		else
			m_HUD.DeathCrossPressed(false);
		
		SingletonMonoBehaviour<User>.Instance.LogDeath(deathType);
	}

	public void EnergyDrop()
	{
		_currentEnergy = 6;
	}
	
	/// <summary>
	/// Skipped by the cheat and during the tutorial. The holy grail halves the drain. The battery
	/// display is floor(energy / max × 100). At zero, a spare battery refills energy and is
	/// consumed through UsePowerup; with no battery the cart slows to a stop. Sweat shows at 37.5
	/// energy or below.
	/// </summary>
	public void DrainEnergy(float elapsedTime)
	{
		if (cheatNoEnergyDrain || SingletonMonoBehaviour<Generator>.Instance.onTutorial)
			return;
		
		float drain = elapsedTime;
		
		if(SingletonMonoBehaviour<User>.Instance.HasHolyGrail())
			drain *=0.5f;
		
		drain *= Constants.EnergyDrainRate;
		
		_currentEnergy-=drain;
		
		if (_currentEnergy < 0)
			_currentEnergy = 0;
		
		m_HUD.SetBatteryLevel(Mathf.FloorToInt(((_currentEnergy/Constants.PlayerStartEnergy) * 100)));

		if (_currentEnergy == 0)
		{
			if (SingletonMonoBehaviour<User>.Instance.GetUtilityCount<Battery>() > 0)
			{
				EnergyToMax();
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.charge, false);
				UsePowerup(Inventory.Battery);
			}
			else
				SlowToStop();
		}

		if (_currentEnergy <= 37.5f)
		{
			m_SweatAnim.SetActive(true);
		}
		else
		{
			m_SweatAnim.SetActive(false);
		}
	}
	
	/// <summary>
	/// Adds energy with no cap. Once energy reaches the maximum, the HUD pit-stop button is
	/// updated.
	/// </summary>
	public void RegenEnergy(float elapsedTime)
	{
		_currentEnergy += (elapsedTime * Constants.EnergyRechargeRate);
		
		m_HUD.SetBatteryLevel(Mathf.FloorToInt(((_currentEnergy/Constants.PlayerStartEnergy) * 100)));
		
		if (_currentEnergy <= 37.5f)
		{
			m_SweatAnim.SetActive(true);
		}
		else
		{
			m_SweatAnim.SetActive(false);
		}
		
		if (_currentEnergy >= Constants.PlayerStartEnergy)
		{
			m_HUD.UpdatePitstopButton();
		}
	}

	/// <summary>
	/// Both panels receive the banked gold plus the gold from this run.
	/// </summary>
	public void HandleStop()
	{
		if (!_inPitstop)
			m_HUD.ShowOutOfEnergyPanel(SingletonMonoBehaviour<User>.Instance.CurrentGold + _gold);
		else
			m_HUD.ShowPitStopPop(SingletonMonoBehaviour<User>.Instance.CurrentGold + _gold);	
	}
	
	public bool AnimIsPlaying(CharAnim anim)
	{
		if (m_CurrentChar == null)
			return false;
		
		return m_CurrentChar.AnimIsPlaying(anim);
	}
	
	public void ResetTutorial()
	{
		_tutorialRamState = 0;
	}
	
	/// <summary>
	/// NoDamageDistance is written before any check, so even ignored hits update it. The order of
	/// checks is grace period, jump wheels while airborne, invincibility, then tutorial restart. A
	/// first real hit stuns the player and opens the stun window. A hit inside that window costs
	/// health. For example, with one helmet, two stunned hits drop health to 0 and consume the
	/// helmet, and the next two end the run.
	/// </summary>
	public void TakeHit(DeathType deathType)
	{
		SingletonMonoBehaviour<User>.Instance.NoDamageDistance = distance - DistanceSinceLastHit;
		
		if (_hitInvunerableTime > 0)
			return;
		
		if (_hasJumpWheels)
			if (isJumping)
				return;
				
		
		if (cheatInvincibility || _isInvincible)
		{
			return;
		}
		
		if (SingletonMonoBehaviour<Generator>.Instance.onTutorial)
		{
			// In the tutorial a hit restarts the generator and the lesson instead of costing
			// anything.
			ResetTutorial();
			SingletonMonoBehaviour<Generator>.Instance.StopGenerator();
			
			SingletonMonoBehaviour<Generator>.Instance.StartGenerator(environmentController);
			
			StartPlayer();
			
			_currentState = new TrolleySpeedUp();
			_currentState.OnStateStart();
			
			m_HUD.ShowTutorialRetry();
			return;
		}
		
		if (_vunerableOnHitTime > 0)
		{
			SingletonMonoBehaviour<GameCam>.Instance.Shake(Constants.DamageShakeTime, Constants.DamageShakeHorizontal, Constants.DamageShakeVertical);
			_currentHealth--;
			if (_currentHealth == 0)
			{
				SingletonMonoBehaviour<User>.Instance.UtilityUsed<Helmet>();
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.lose_helmet, false);
				m_HelmAnim.SetActive(true);
			}
			else if (_currentHealth > 0) {
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.lose_helmet, false);
			}
			
			m_CurrentChar.health = _currentHealth;
			_hitInvunerableTime = Constants.InvincibleOnHit;
			_vunerableOnHitTime = Constants.VunerableOnHit;
			StartPlayer();
			
			// The slowdown is told whether the current world is summer.
			currentState.SlowDownFromHit(SingletonMonoBehaviour<Generator>.Instance.CurrentWorld == WorldsEnum.summer);
			
			GameObject g = Instantiate(m_Explosion, m_ExplosionPoint.transform.position, Billboard.s_Direction) as GameObject;
			g.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			g.transform.parent = m_ExplosionPoint.transform;
			if (_currentHealth < 0)
			{
				m_CurrentChar.health = _currentHealth;
				Die(deathType);
			}
		}
		else
		{
			_hitInvunerableTime = Constants.InvincibleOnHit;
			_vunerableOnHitTime = Constants.VunerableOnHit;
			m_HeadStars.gameObject.SetActive(true);
			StartPlayer();
			
			GameObject g = Instantiate(m_Explosion, m_ExplosionPoint.transform.position, Billboard.s_Direction) as GameObject;
			g.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			g.transform.parent = m_ExplosionPoint.transform;
			
			SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.seeing_stars, true);
			
			// After a stun a rival cart is placed in an adjacent lane, with the left lane tried
			// first. CanNewEnemySpawn must return true for the spawn to happen.
			if (m_jumpLeftPoint.IsValid &&
				EnemyTrolleyHelper.CanNewEnemySpawn(m_jumpLeftPoint))
			{
				m_playerTraveler.current.SpawnEnemyTrolley(m_jumpLeftPoint, true, false);
			}
			else if (m_jumpRightPoint.IsValid &&
					 EnemyTrolleyHelper.CanNewEnemySpawn(m_jumpRightPoint))
			{
				m_playerTraveler.current.SpawnEnemyTrolley(m_jumpRightPoint, true, false);
			}
		}

		// These values feed NoDamageDistance and LastHitChallenge for the next hit.
		_lastHitDist = _distance;
		_lastHitChallenge = ChallengeLevel;
		
		CrackEffect.Trigger();
	}
	
	/// <summary>
	/// Has no stun stage: each hit that passes the checks costs health at once, clears any stun
	/// window, head stars and stars cue, and starts the grace period. When health drops below zero,
	/// Die runs first and the remaining effects still follow.
	/// </summary>
	public void TakeHitTrain(DeathType deathType)
	{
		SingletonMonoBehaviour<User>.Instance.NoDamageDistance = distance - DistanceSinceLastHit;
		
		if (_hitInvunerableTime > 0)
			return;
		
		if (_hasJumpWheels)
			if (isJumping)
				return;
			
		if (cheatInvincibility || _isInvincible)
		{
			return;
		}
		
		_currentHealth--;
		if (_currentHealth == 0)
		{
			SingletonMonoBehaviour<User>.Instance.UtilityUsed<Helmet>();
			SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.lose_helmet, false);
            m_HelmAnim.SetActive(true);
		}
		else if (_currentHealth > 0) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.lose_helmet, false);
		}

		if (_currentHealth < 0)
		{
			m_CurrentChar.health = _currentHealth;
			Die(deathType);
		}
		
		m_CurrentChar.health = _currentHealth;
		_hitInvunerableTime = Constants.InvincibleOnHit;
		_vunerableOnHitTime = 0f;
		m_HeadStars.gameObject.SetActive(false);
		GameObject g = Instantiate(m_Explosion, m_ExplosionPoint.transform.position, Billboard.s_Direction) as GameObject;
		g.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		g.transform.parent = m_ExplosionPoint.transform;
		
		SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.seeing_stars);
		
		StartPlayer();
		
		CrackEffect.Trigger();
		
		_lastHitDist = _distance;
		_lastHitChallenge = ChallengeLevel;
	}

	/// <summary>
	/// Ignores the grace period and jump wheels. A protected player is only moved past the wall.
	/// Otherwise a health point is lost and the cart is moved to the first plane scan point
	/// advanced by 5, or to the start of the next piece when the scan list is empty. Below zero
	/// health the cart is repositioned and the run ends.
	/// </summary>
	public void TakeHitWall()
	{
		SingletonMonoBehaviour<User>.Instance.NoDamageDistance = distance - DistanceSinceLastHit;
		
		if (cheatInvincibility || _isInvincible)
		{
			if (m_planeScanPoints.Count > 0)
			{
				m_playerTraveler = m_planeScanPoints[0];
				m_playerTraveler.Advance(5f);
				SingletonMonoBehaviour<GameHUD>.Instance.FlashWhite();
			}
			else
			{
				m_playerTraveler = new SceneTraveler(m_playerTraveler.current.GetNext());
			}
			return;
		}
		
		_currentHealth--;
		if (_currentHealth == 0)
		{
			SingletonMonoBehaviour<User>.Instance.UtilityUsed<Helmet>();
            m_HelmAnim.SetActive(true);
		}
		
		if (_currentHealth >= 0)
		{
			m_CurrentChar.health = _currentHealth;
			if (m_planeScanPoints.Count > 0)
			{
				m_playerTraveler = m_planeScanPoints[0];
				m_playerTraveler.Advance(5f);
				SingletonMonoBehaviour<GameHUD>.Instance.FlashWhite();
				SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.lose_helmet, false);
			}
			else
			{
				m_playerTraveler = new SceneTraveler(m_playerTraveler.current.GetNext());
			}
		}
		else
		{
			m_CurrentChar.health = _currentHealth;
			if (m_planeScanPoints.Count > 0)
			{
				m_playerTraveler = m_planeScanPoints[0];
				m_playerTraveler.Advance(5f);
				SingletonMonoBehaviour<GameHUD>.Instance.FlashWhite();
			}
			else
			{
				m_playerTraveler = new SceneTraveler(m_playerTraveler.current.GetNext());
			}
			PositionTrolley();
			Die(DeathType.wall);
		}
		
		
	}

	/// <summary>
	/// Spawns the coin effect parented to the coin point, so it follows the cart.
	/// </summary>
	public void PlayGoldEffect()
	{
		GameObject g = Instantiate(m_CoinEffect, m_CoinPoint.transform.position, Billboard.s_Direction) as GameObject;
		g.transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
		g.transform.parent = m_CoinPoint.transform;
	}
	
	/// <summary>
	/// Plays the lookback only after VictoryPoseTime, with no move in progress and in a
	/// DefaultTrolleyState. Update restores the state animation when the lookback ends.
	/// </summary>
	public void TryVictoryPose()
	{
		if (_victoryPoseTimer >= Constants.VictoryPoseTime)
		{
			if (_jumpState == JumpState.None && _currentState is DefaultTrolleyState)
			{
				_victoryPoseTimer = 0f;
				m_CurrentChar.Play(CharAnim.lookback, _currentHealth);
				_lookingBack = true;
			}
		}
	}
	
	//	Private methods
	//-------------------------------------
	
	IEnumerator _LandingSparks()
	{
		// Sparks show only when the cart lands level. The child is looked up by path once and
		// cached; if it is missing, nothing shows and the lookup repeats on the next landing.
		if (CurrentTiltSetting == Side.middle)
		{
			if (m_LandingSparks == null)
			{
				var lTrans = m_Transform.FindChild ("Tilter/TrolleyBase/LandingSparks");
				if (lTrans != null)
				{
					m_LandingSparks = lTrans.gameObject;
				}
			}
			
			if (m_LandingSparks != null)
			{
				m_LandingSparks.SetActive(true);
				yield return new WaitForSeconds(0.25f);
				m_LandingSparks.SetActive(false);
			}
		}
	}
	
	IEnumerator _RamJumpUpdate()
	{
		while (true)
		{
			if (CurrentJumpCoeficient < 0.5f ||
				m_RamTarget == null)
			{
				if (m_RamTarget != null)
				{
					m_RamTarget.RammedByPlayer();
				}
				
				if (CurrentJumpState == JumpState.RammingLeft)
				{
					InputRight();
				}
				else if (CurrentJumpState == JumpState.RammingRight)
				{
					InputLeft();
				}
				break;
			}
			yield return null;
		}
		
		m_RamTarget = null;
	}
	
	void CancelRam()
	{
		StopCoroutine("_RamJumpUpdate");
		m_RamTarget = null;
	}
	
	/// <summary>
	/// Copies the listed public fields one by one. Any other field of the target keeps its
	/// constructor default.
	/// </summary>
	void CloneState(TrolleyState cloneFrom, ref TrolleyState cloneTo)
	{
		cloneTo.bigJumpAnim = cloneFrom.bigJumpAnim;
		cloneTo.canJump = cloneFrom.canJump;
		cloneTo.canLean = cloneFrom.canLean;
		cloneTo.canSlam = cloneFrom.canSlam;
		cloneTo.canSwitch = cloneFrom.canSwitch;
		cloneTo.canUsePowerup = cloneFrom.canUsePowerup;
		cloneTo.currentTime = cloneFrom.currentTime;
		cloneTo.duckAnim = cloneFrom.duckAnim;
		cloneTo.endTime = cloneFrom.endTime;
		cloneTo.horizontalBob = cloneFrom.horizontalBob;
		cloneTo.jumpAnim = cloneFrom.jumpAnim;
		cloneTo.loopingAnim = cloneFrom.loopingAnim;
		cloneTo.nextState = cloneFrom.nextState;
		cloneTo.speedIncrement = cloneFrom.speedIncrement;
		cloneTo.speedMod = cloneFrom.speedMod;
		cloneTo.stateAnimation = cloneFrom.stateAnimation;
		cloneTo.trolleyVisible = cloneFrom.trolleyVisible;
		cloneTo.verticalBob = cloneFrom.verticalBob;
		cloneTo.endWithAnim = cloneFrom.endWithAnim;
	}

	/// <summary>
	/// Offsets the character from its Awake position using the state's bob phases. Surfing uses a
	/// vertical wave only. The trolley sways up to 0.2 sideways and 0.33 vertically.
	/// </summary>
	void HandleBob()
	{	
		float x = 0f;
		float z = 0f;
		
		if (_currentState is SurfingState)
		{
			float offset = _currentState.verticalBob * 1f;			
			z = (Mathf.Sin(offset / 2f) * Mathf.Cos(offset * 2f)) / 10f;
		}
		else
		{
			x = (Mathf.Sin(_currentState.horizontalBob) / 5f);
			z = (Mathf.Cos(_currentState.verticalBob) / 3f);
		}
		
		m_CharParent.localPosition = new Vector3(_initCharPos.x + x, _initCharPos.y + z, _initCharPos.z);
	}
	
	void UpdateTimers(float elapsedTime)
	{
		// invulnerability
		if (_invulnerabilityTime > 0)
		{
			// Blinks the character at 4 Hz by moving it 1000 units up during the upper half of
			// each quarter second. For example, 1.3 s left gives 0.2 and the character stays
			// visible, while 1.2 s gives 0.8 and it is hidden. PositionTrolley ran earlier this
			// frame, so the hide lasts until the next frame's placement. Rocket states never
			// blink.
			float flash = (_invulnerabilityTime * 4) % 1f;
			
			if (flash > 0.5f && !(_currentState is TrolleyRocket) && !(_currentState is TrolleySuperRocket) && !(_currentState is TrolleyMiniRocket))
			{
				if (_currentState is DefaultTrolleyState || _currentState is SurfingState)
					m_CurrentChar.PositionCharacter(new Vector3(0f, 1000f, 0f));

			}
			
			_invulnerabilityTime -= elapsedTime;
			if (_invulnerabilityTime <= 0)
			{
				_isInvincible = false;
			}
		}
		
		// Jump wheels and magnet expire on their own timers.
		if (_jumpWheelsTime > 0)
		{
			_jumpWheelsTime -= elapsedTime;
			if (_jumpWheelsTime <= 0)
			{
				_hasJumpWheels = false;
			}
		}
		
		if (_magnetTime > 0)
		{
			_magnetTime -= elapsedTime;
			if (_magnetTime <= 0)
			{
				_hasMagnet = false;
				m_MagnetSparks.SetActive(false);
				SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.magnet);
			}
		}
		
		if (_hitInvunerableTime > 0)
		{
			float flash = (_hitInvunerableTime * 4) % 1f;
			
			if (flash > 0.5f)
			{			
			
				m_CurrentChar.PositionCharacter(new Vector3(0f, 1000f, 0f));
			}
			_hitInvunerableTime -= elapsedTime;
			if (_hitInvunerableTime < 0)
			{
				_hitInvunerableTime = 0;
			}
		}
		
		// When the stun window ends, the head stars and the looping stars cue stop.
		if (_vunerableOnHitTime > 0)
		{
			_vunerableOnHitTime -= elapsedTime;
			if (_vunerableOnHitTime < 0)
			{
				_vunerableOnHitTime = 0;
				m_HeadStars.gameObject.SetActive(false);
			
				SingletonMonoBehaviour<AudioManager>.Instance.CutCue(AudioCueName.seeing_stars);
			}
		}
		
		_victoryPoseTimer += elapsedTime;
	}
	
    /// <summary>
    /// Works out which powerups the HUD stack offers. Cars are limited per run by the car upgrade's
    /// value, or 1 without an upgrade. The start and super rockets are offered only before any
    /// rocket is used this run and within 500 m. The copter is offered once per run. All of them
    /// also require the item in inventory.
    /// </summary>
    public void ResetPowerupStack()
    {
		int mcTrollused = SingletonMonoBehaviour<User>.Instance.GetUtilityCount<McTrollT1>();
        
		int available = 1;
		
		McTrollT1Upgrade currentMCTroll = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<McTrollT1Upgrade>();
		if(currentMCTroll != null)
		{
			available = (int)currentMCTroll.Value;
			int left = available - _carsUsedThisRun;
			mcTrollused = Mathf.Min (mcTrollused, left);
		}
		else if (mcTrollused > 1)
		{
			mcTrollused = 1;
		}
		
		if (mcTrollused < 0)
		{
			mcTrollused = 0;
		}
		
		// Cars left this run, floored at zero, capped by how many the user owns. For example, an
		// upgrade of 3 with 1 used and 5 owned offers 2.
		available -= _carsUsedThisRun;
		if (available < 0) 
			available = 0;
		
        int count = SingletonMonoBehaviour<User>.Instance.GetUtilityCount<McTrollT1>();
		mcTrollused = Mathf.Min (count, available);
		
        bool startrocket = (SingletonMonoBehaviour<User>.Instance.GetUtilityCount<StartRocket>() > 0 &&
							_rocketsUsedThisRun == 0 && _distance <= 500);
		
        bool startsuper = (SingletonMonoBehaviour<User>.Instance.GetUtilityCount<SuperStartRocket>() > 0 &&
							_rocketsUsedThisRun == 0 && _distance <= 500);
				
        bool trollcopter = (SingletonMonoBehaviour<User>.Instance.GetUtilityCount<TrollCopter>() > 0 &&
							_helisUsedThisRun == 0);
		
		
        m_HUD.SetPowerupStack(mcTrollused, startrocket, startsuper, trollcopter);
    }
	
	/// <summary>
	/// Chooses lane-switch targets. Candidates come from the plane through the player and, unless
	/// the piece disables forward jumping or there is no piece ahead, from a plane 0.6 s ahead at
	/// the current speed. Only points 2 to 5 units away count, and the nearest on each side wins.
	/// </summary>
	void ScanTrack(float speed)
	{
		m_playerTraveler.current.ScanPlaneIntersectionPoints(m_playerTraveler.localPosition, m_playerTraveler.localScanTangent, m_planeScanPoints);
		
		m_playerForwardsTraveler = m_playerTraveler;
		m_playerForwardsTraveler.Advance(speed * 0.6f);
		
		if (m_playerForwardsTraveler.current == null || m_playerTraveler.current.piece.m_name.disableForwardJumping)
			m_forwardScanPoints.Clear();
		else
			m_playerForwardsTraveler.current.ScanPlaneIntersectionPoints(m_playerForwardsTraveler.localPosition, m_playerForwardsTraveler.localScanTangent, m_forwardScanPoints);
		
		m_jumpLeftPoint = new SceneTraveler();
		m_jumpRightPoint = new SceneTraveler();
		
		float minSqrDistance = 4f;
		float maxSqrDistance = 25f;
		
		Vector3 origin = m_playerTraveler.position;
		// sideAxis points to the player's left and offset runs from the point to the player, so a
		// positive dot means the point lies to the right.
		Vector3 sideAxis = Quaternion.AngleAxis(-90f, Vector3.up) * m_playerTraveler.tangent;
		float bestLeft = float.MaxValue;
		float bestRight = float.MaxValue;
		
		for (int i = 0; i < m_planeScanPoints.Count; ++i)
		{
			Vector3 offset = origin - m_planeScanPoints[i].position;
			float sqrDistance = offset.sqrMagnitude;
			
			if (sqrDistance < minSqrDistance || sqrDistance > maxSqrDistance)
				continue;
			
			if (Vector3.Dot(sideAxis, offset) > 0f)
			{
				if (sqrDistance < bestRight)
				{
					bestRight = sqrDistance;
					m_jumpRightPoint = m_planeScanPoints[i];
				}
			}
			else if (sqrDistance < bestLeft)
			{
				bestLeft = sqrDistance;
				m_jumpLeftPoint = m_planeScanPoints[i];
			}
		}
		
		if (m_playerForwardsTraveler.current == null)
			return;
		
		origin = m_playerForwardsTraveler.position;
		sideAxis = Quaternion.AngleAxis(-90f, Vector3.up) * m_playerForwardsTraveler.tangent;
		// A side already filled from the current plane starts at 0, so forward points can fill
		// only a side that had no target.
		bestLeft = m_jumpLeftPoint.current == null ? float.MaxValue : 0f;
		bestRight = m_jumpRightPoint.current == null ? float.MaxValue : 0f;
		
		for (int i = 0; i < m_forwardScanPoints.Count; ++i)
		{
			Vector3 offset = origin - m_forwardScanPoints[i].position;
			float sqrDistance = offset.sqrMagnitude;
			
			if (sqrDistance < minSqrDistance || sqrDistance > maxSqrDistance)
				continue;
			
			if (Vector3.Dot(sideAxis, offset) > 0f)
			{
				if (sqrDistance < bestRight)
				{
					bestRight = sqrDistance;
					m_jumpRightPoint = m_forwardScanPoints[i];
					// A forward target is moved back by the same look-ahead so it lines up with
					// the player's current position.
					m_jumpRightPoint.Advance(-speed * 0.6f);
				}
			}
			else if (sqrDistance < bestLeft)
			{
				bestLeft = sqrDistance;
				m_jumpLeftPoint = m_forwardScanPoints[i];
				m_jumpLeftPoint.Advance(-speed * 0.6f);
			}
		}
	}
	
	/// <summary>
	/// Dispatches the buffered input. Clearing the buffer is left to each Input method.
	/// </summary>
	void ProcessInput()
	{
		switch (_inputBuffer)
		{
			case Input.Left:
				InputLeft();
				break;
			case Input.Right:
				InputRight();
				break;
			case Input.Up:
				InputUp();
				break;
			case Input.Down:
				InputDown();
				break;
			case Input.None:
			default:
				break;
		}
	}
	
	/// <summary>
	/// Moves the traveler to the target lane at once. _jumpOffset points back to the start, so
	/// PositionTrolley draws the cart gliding across as progress falls. The move lasts RamJumpTime
	/// when a ram target is set, and SwitchTime otherwise.
	/// </summary>
	void Jump(JumpSide side)
	{
		SceneTraveler startTraveler = m_playerTraveler;
		
		if (side == JumpSide.Left)
			m_playerTraveler = m_jumpLeftPoint;
		else
			m_playerTraveler = m_jumpRightPoint;
		
		_jumpOffset = startTraveler.position - m_playerTraveler.position;
		_jumpRotationStart = m_playerTraveler.rotation;
		
		float jumpLength = (m_RamTarget != null) ? Constants.RamJumpTime : Constants.SwitchTime;
		_jumpTimeRemaining = jumpLength - _jumpTimeRemaining;
		_currentJumpLength = jumpLength;
		
		if (_currentState.jumpAnim != CharAnim.none)
			m_CurrentChar.Play(_currentState.jumpAnim, _currentHealth);
		
		SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.jump, false);
	}
	
	/// <summary>
	/// Only starts the timer. The player stays in lane, and PositionTrolley lunges toward the
	/// target while the ram runs.
	/// </summary>
	void Ram()
	{
		_jumpTimeRemaining = Constants.RamJumpTime;
		_currentJumpLength = Constants.RamJumpTime;
	}
	
	/// <summary>
	/// Jump wheels give the longer jump and the state's big-jump animation.
	/// </summary>
	void JumpUp()
	{
		_jumpOffset = Vector3.zero;
		_jumpRotationStart = m_playerTraveler.rotation;
		_jumpTimeRemaining = hasJumpWheels ? Constants.BigJumpTime : Constants.JumpTime;
		_currentJumpLength = _jumpTimeRemaining;
		
		if (_currentState.jumpAnim != CharAnim.none)
			m_CurrentChar.Play(hasJumpWheels ? _currentState.bigJumpAnim : _currentState.jumpAnim, _currentHealth);
		
		SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.jump, false);
	}
	
	/// <summary>
	/// Starts the slam from the current height, taken from the jump curve at the current progress,
	/// so the cart drops from where it is. PositionTrolley then lowers it by 50 units per second
	/// down to the track.
	/// </summary>
	void Slam()
	{
		float jumpProgress = _jumpTimeRemaining / _currentJumpLength;
		_jumpOffset.y = _jumpCurve.Evaluate(jumpProgress) * Constants.JumpHeight;
		_jumpTimeRemaining = Constants.DuckTime;
		
		if (_currentState.duckAnim != CharAnim.none)
			m_CurrentChar.Play(_currentState.duckAnim, _currentHealth);
		
		if (_jumpState == JumpState.None)
			SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.duck_from_standing, false);
		else
			SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.duck, false);
	}
	
	/// <summary>
	/// Places the root at the traveler and then the trolley, collision point and camera for the
	/// current move. A slam sits the collision point on the track. A ram moves it halfway along the
	/// lunge. Lane switches and jumps move it across with the glide but never up, so vertical
	/// avoidance rests on _heightMask.
	/// </summary>
	void PositionTrolley()
	{
		m_Transform.position = m_playerTraveler.position;
		m_Transform.rotation = m_playerTraveler.cameraRotation;
		
		Quaternion cameraRotation = m_playerTraveler.cameraRotation;
		float jumpProgress = _jumpTimeRemaining / _currentJumpLength;
		
		if (_jumpState == JumpState.Slam)
		{
			_jumpOffset.y -= Time.deltaTime * 50f;
			_jumpOffset.y = Mathf.Clamp(_jumpOffset.y, 0f, float.MaxValue);
			
			m_Trolley.position = m_Transform.position + m_Transform.up * _jumpOffset.y;
			_collisionPoint = m_Transform.position;
			m_CameraController.Position(m_Transform.position + m_Transform.up * (_jumpOffset.y * Constants.JumpFactor + _duckCurve.Evaluate(1f - jumpProgress) * Constants.CameraDuckAmount), cameraRotation);
		}
		else if (_jumpState == JumpState.RammingLeft || _jumpState == JumpState.RammingRight)
		{
			float ramProgress = 1f - _jumpTimeRemaining / _currentJumpLength;
			float ramAmount = _ramCurve.Evaluate(ramProgress);
			float height = _jumpCurve.Evaluate(jumpProgress) * Constants.JumpHeight;
			
			// This branch reads the target's transform, so m_RamTarget must stay set for the whole
			// ram.
			Vector3 trolleyPosition = Vector3.Lerp(m_Transform.position, m_RamTarget.m_TransformCache.position, ramAmount) + m_Transform.up * height;
			Vector3 cameraPosition = Vector3.Lerp(m_Transform.position, trolleyPosition, Constants.RamCameraFactor);
			Vector3 collisionPosition = Vector3.Lerp(m_Transform.position, m_RamTarget.m_TransformCache.position, ramAmount * 0.5f);
			
			m_Trolley.position = trolleyPosition;
			m_CameraController.Position(cameraPosition, cameraRotation);
			_collisionPoint = collisionPosition;
		}
		else
		{
			m_Trolley.position = m_Transform.position + _jumpOffset * jumpProgress + m_Transform.up * _jumpCurve.Evaluate(1f - jumpProgress) * Constants.JumpHeight;
			_collisionPoint = m_Transform.position + _jumpOffset * jumpProgress;
			m_CameraController.Position(m_Transform.position + _jumpOffset * jumpProgress + m_Transform.up * _jumpCurve.Evaluate(jumpProgress) * Constants.JumpHeight * Constants.JumpFactor, cameraRotation);
		}
		
		m_Trolley.rotation = m_playerTraveler.rotation;
		
		if (m_CurrentChar != null)
			m_CurrentChar.PositionCharacter(m_CharParent.position);
	}
	
	void SetTrolleyXRot(float rot)
	{
	}
	
	public Vector3 Position
	{
		get{ return m_playerTraveler.position;}
	}
	
	public int CurrentHealth
	{
		get{ return _currentHealth;}
	}
	
	public float CurrentEnergy
	{
		get{ return _currentEnergy;}
	}
	
	public int CurrentEnergyPercentage
	{
		get{ return Mathf.FloorToInt((_currentEnergy/Constants.PlayerStartEnergy) * 100);}
	}
	
	/// <summary>
	/// Distance in thousands of metres. For example, 2500 m gives 2.5.
	/// </summary>
	public float ChallengeLevel
	{
		get{ return (float)_distance / 1000f;}
	}
	
	public float DistanceSinceLastHit
	{
		get{ return _lastHitDist;}
	}
	
	public float LastHitChallenge
	{
		get{ return _lastHitChallenge;}
	}
	
	/// <summary>
	/// Reads the model created in ResetPlayer.
	/// </summary>
	public Vector3 TrolleyForward
	{
		get{ return m_TrolleyModel.transform.forward;}
	}
	
	public void SetCheatInvincibility(bool val)
	{
		cheatInvincibility = val;
	}
	
	public void SetCheatNoEnergyDrain(bool val)
	{
		cheatNoEnergyDrain = val;
	}
	
	/// <summary>
	/// Shows or hides the flame visual for one of the three rocket kinds. Other items are ignored.
	/// </summary>
	public void SetVisiblePowerupAnim(Inventory powerup, bool visible)
	{
		if (powerup == Inventory.StartRocket)
		{
			m_RocketAnim.SetActive(visible);
			SetTrolleyXRot(visible ? 12f : 0f);
		}
		else if (powerup == Inventory.SuperStartRocket)
		{
			m_SuperRocketAnim.SetActive(visible);
			SetTrolleyXRot(visible ? 12f : 0f);
		}
		else if (powerup == Inventory.MiniRocket)
		{
			m_MiniRocketAnim.SetActive(visible);
			SetTrolleyXRot(visible ? 12f : 0f);
		}
	}

}
