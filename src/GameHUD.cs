/*
 * Drives the in-run heads-up display: distance and coin counters, a ten-segment battery gauge,
 * powerup and daily-challenge token icons, tutorial prompts and popup messages, plus the pause,
 * death, out-of-energy and pit-stop panels and their buttons. There are three popup channels:
 * gold, white and the ready-steady countdown. Each shows one message while its tween is enabled
 * and queues further text, and the fade-end callbacks dequeue the next item; the last countdown
 * fade resumes the game. One countdown field, _currentTime, is set when an energy panel opens,
 * ticked down in Update and shortened by time spent with the app paused. Panel buttons set it to a
 * tiny positive value so the next frame finishes it. Button handlers switch panels behind
 * UIController fades and hand work to the game, player and advert singletons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake overrides the SingletonMonoBehaviour base, so base.Awake runs before this class reads its
/// own references.
/// </summary>
public class GameHUD : SingletonMonoBehaviour<GameHUD> {

	[SerializeField] private TutorialPanel m_TutorialPanel;
	[SerializeField] private UILabel m_Meters;
	[SerializeField] private UILabel m_Coins;
	[SerializeField] private UILabel m_RemainingFreeBoostM;
	[SerializeField] private TweenScale m_CoinScale;
	[SerializeField] private UISprite m_WhiteFade;
	[SerializeField] private GameObject m_GreenHugolingToken;
	[SerializeField] private GameObject m_RedHugolingToken;
	[SerializeField] private GameObject m_BlueHugolingToken;
	[SerializeField] private GameObject m_RedCarToken;
	[SerializeField] private GameObject m_YellowCarToken;
	[SerializeField] private GameObject m_GreenCarToken;
	[SerializeField] private GameObject m_RedTick;
	[SerializeField] private KnockCallbacks m_Knocker;
	[SerializeField] private GameObject m_ExtraBattery;
	[SerializeField] private UILabel m_ExtraBatteryLabel;
	[SerializeField] private UILabel m_RefillCurrentGoldLabel;
	[SerializeField] private UILabel m_RefillButtonText;
	[SerializeField] private UISprite m_EmergencyRefillButton;
	[SerializeField] private BoxCollider m_EmergencyRefillBoxCollider;
	/// <summary>
	/// Shown while an out-of-energy refill countdown is running and hidden again by Update once
	/// that countdown reaches zero.
	/// </summary>
	[SerializeField] private GameObject[] m_HidableElements;
	[SerializeField] private UISprite m_PitstopRefillButton;
	[SerializeField] private BoxCollider m_PitstopRefillBoxCollider;
	[SerializeField] private UISprite m_PitstopGoButton;
	[SerializeField] private BoxCollider m_PitstopGoBoxCollider;
	[SerializeField] private UILabel m_BatteryTimerLabel;
	/// <summary>
	/// Indexed 0 to 9 by SetBatteryLevel, one segment per 10 energy levels.
	/// </summary>
	[SerializeField] private UISprite[] m_BatterySegments;
	/// <summary>
	/// Index 0 is the normal segment colour and index 1 the low-energy colour, used when the level
	/// is below 14.
	/// </summary>
	[SerializeField] private Color[] m_BatteryCols;
	[SerializeField] private UISprite m_BatteryGlow;
	/// <summary>
	/// SetPowerupStack walks indexes 0 to 4, so at least five entries are needed; Awake reads entry
	/// 0's height as the lowered row.
	/// </summary>
	[SerializeField] private GameObject[] m_CarIcons;
	[SerializeField] private GameObject m_RocketIcon;
	[SerializeField] private GameObject m_SuperRocketIcon;
	[SerializeField] private GameObject m_HeliIcon;
	[SerializeField] private UILabel m_PopupText;
	[SerializeField] private TweenAlpha m_PopTextAnim;
	[SerializeField] private UILabel m_WhitePopupText;
	[SerializeField] private TweenAlpha m_WhitePopTextAnim;
	[SerializeField] private UILabel m_ReadySteadyText;
	[SerializeField] private TweenAlpha m_ReadySteadyAnim;
	[SerializeField] private GameObject m_ProgBarGO;
    [SerializeField] private UIProgressBar m_ProgBar;
	[SerializeField] private GameObject m_StartRocketIcons;
	[SerializeField] private GameObject m_RocketIconIcon;
	[SerializeField] private GameObject m_SuperRocketIconIcon;
	[SerializeField] private GameObject m_VideoRocketIcons;
	[SerializeField, Header("-= Debug Labels =-")]private GameObject m_DebugLabels;
	[SerializeField] private UILabel m_SpeedLabel;
	[SerializeField] private UILabel m_DeltaSpeedLabel;
	[SerializeField] private UILabel m_SceneModLabel;

	/// <summary>
	/// Seconds left on the energy regen countdown shown on the battery timer label; zero or less
	/// means no countdown is running.
	/// </summary>
	private float _currentTime = 0;
	/// <summary>
	/// Seconds since the last low-energy beep; it grows every frame and is reset only when the beep
	/// plays, limiting beeps to one per 0.5 s.
	/// </summary>
	private float _energyLowBeepTime = 0;
	private float _carY;
	/// <summary>
	/// Remaining and full duration of the jump-wheels bar; their ratio is the bar value, from 1
	/// down to 0.
	/// </summary>
	private float _jumpWheelsTime;
	private float _jumpWheelsTotalDuration;
	/// <summary>
	/// Accumulates frame time during the 400 to 500 m rocket offer and toggles the flashing icons
	/// each time it passes 0.2 s.
	/// </summary>
	private float _rocketFlashTimer;
	/// <summary>
	/// Pending gold, white and countdown texts, each waiting for its tween to finish before
	/// showing.
	/// </summary>
	private Queue<string> _popupTextStack;
	private Queue<string> _popupWhiteTextStack;
	private Queue<string> _popupReadySteadyGo;

    override public void Awake()
    {
		base.Awake();
		// Taken before SetPowerupStack moves any car icon, so it keeps the icon's starting height.
		_carY = m_CarIcons[0].transform.position.y;

		// The toggle starts in whatever state the debug labels have in the scene and calls
		// SetDebugLabelsVisible when flipped.
		SelsaVan.AddToggle(-1, "Debug Labels", m_DebugLabels.activeInHierarchy, SetDebugLabelsVisible);
    }

	/// <summary>
	/// Tick count at the moment the app was paused; recorded only while an energy panel is open.
	/// </summary>
	private long pausedAtTime;
	void OnApplicationPause(bool paused)
	{
		SelsaVan.Log("paused status: " + paused);
		// Only the two energy panels run a regen countdown, so pauses at other times leave energy
		// and timer alone.
		if (UIController.Instance.PanelIsOpen("OutOfEnergyPanel") || UIController.Instance.PanelIsOpen("PitStopPanel"))
        {
			
		    if (paused)
				pausedAtTime = System.DateTime.Now.Ticks;
			else
			{
				// Ticks are 100-nanosecond units, so a 90 s pause gives 900,000,000 ticks and
				// passedTime 90.0.
				var passedTime = (float)System.TimeSpan.FromTicks((System.DateTime.Now.Ticks-pausedAtTime)).TotalSeconds;
				// The player gains energy for the time away, and the countdown is shortened by the
				// same number of seconds.
				PlayerController.Instance.RegenEnergy(passedTime);
                _currentTime -= passedTime;
				// Clamped to 0.001 rather than 0 because Update only runs the countdown branch
				// while the value is above zero; the next frame then takes it to zero or below and
				// runs the finish logic (clear the label, rested anim, free GO button).
				if (_currentTime <= 0)
					_currentTime = 0.001f;
				SelsaVan.Log("passed time: " + passedTime);
			}
		}
	}

	/// <summary>
	/// Set by the START_BOOST advert callback and used up in OnReadySteadyFadeEnd when the resume
	/// countdown ends.
	/// </summary>
	private bool _awardBoostOnResume = false;

	private void OnEnable()
	{
		// New queues on every enable, so messages left over from a previous run are not shown.
		_popupTextStack = new Queue<string>();
		_popupWhiteTextStack = new Queue<string>();
		_popupReadySteadyGo = new Queue<string>();

		m_Meters.text = "0";
		m_Coins.text = "0";
		m_BatteryTimerLabel.text = string.Empty;
		m_RedTick.SetActive(false);

		// Each collected token shows either its car or its hugoling variant, depending on the
		// user's icon choice; uncollected tokens hide both variants.
		bool usingCarIcons = User.Instance.UsingCarIcons;
		if(User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rit))
		{
			m_RedCarToken.SetActive(usingCarIcons);
			m_GreenHugolingToken.SetActive(!usingCarIcons);
		}
		else
		{
			m_RedCarToken.SetActive(false);
			m_GreenHugolingToken.SetActive(false);
		}
		if(User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rut))
		{
			m_YellowCarToken.SetActive(usingCarIcons);
			m_RedHugolingToken.SetActive(!usingCarIcons);
		}
		else
		{
			m_YellowCarToken.SetActive(false);
			m_RedHugolingToken.SetActive(false);
		}
		if(User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rat))
		{
			m_GreenCarToken.SetActive(usingCarIcons);
			m_BlueHugolingToken.SetActive(!usingCarIcons);
		}
		else
		{
			m_GreenCarToken.SetActive(false);
			m_BlueHugolingToken.SetActive(false);
		}
		// With startupCheck true, the tick reflects an already completed set without queueing the
		// congratulation messages again.
		_CheckRedTick(true);

		m_BatteryGlow.enabled = false;

		// The start rocket offer needs internet and is skipped in the tutorial; in the else branch
		// the video rocket icons keep their current state.
		if(!Generator.Instance.onTutorial && GameController.Instance.HasInternet)
		{
			m_StartRocketIcons.SetActive(true);
			m_VideoRocketIcons.SetActive(true);	
		}
		else
		{
			m_StartRocketIcons.SetActive(false);
		}
		UIController.Instance.DisplayPanel("PausePanel", false);
		UIController.Instance.DisplayPanel("TutorialPanel", true);
		m_WhiteFade.gameObject.SetActive(false);
	}

	private void Update()
	{

	    // The debug labels update only while visible and while the player, generator and current
	    // scene all exist.
	    if ( m_DebugLabels.activeInHierarchy && PlayerController.Instance != null && Generator.Instance!=null && Generator.Instance.CurrentScene != null)
	    {
            m_SpeedLabel.text = "Speed: " + TrolleyState.Speed;
            m_DeltaSpeedLabel.text = "SpeedDelta: " + (TrolleyState.Speed - TrolleyState.PrevSpeed);
            m_SceneModLabel.text = "SceneMod: " + Generator.Instance.CurrentScene.m_playerSpeedMultiplier;
	    }
		if(_currentTime>0)
		{
			
			_currentTime -= Time.deltaTime;
			// Runs on the single frame the countdown crosses zero.
			if(_currentTime <= 0)
			{
				m_BatteryTimerLabel.text = string.Empty;
				// The out-of-energy panel turns its buy button into a free GO button: it hides the
				// price elements and restores full opacity and the collider, even when the player
				// had too little gold.
				if(UIController.Instance.PanelIsOpen("OutOfEnergyPanel"))
				{
					PlayerController.Instance.ShowFullyRestedAnim();
					m_RefillButtonText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.go_button);
					foreach(GameObject hidableElement in m_HidableElements)
					{
						hidableElement.SetActive(false);
					}
					m_EmergencyRefillButton.color = new Color(1,1,1,1);
					m_EmergencyRefillBoxCollider.enabled = true;
				}
				else if(UIController.Instance.PanelIsOpen("PitStopPanel"))
				{
					PlayerController.Instance.ShowFullyRestedAnim();
				}
			}
			else
			{
				// For example, 75.4 s gives minutes 1 and seconds 15, shown as "01:15", and 65.0 s
				// gives "01:05"; the minutes always get a single leading "0".
				int minutes = Mathf.FloorToInt(_currentTime/60);
				int seconds = Mathf.FloorToInt(_currentTime%60);
				string secondsText = seconds.ToString();
				if(seconds<10)
					secondsText = "0"+seconds;
				m_BatteryTimerLabel.text = "0"+minutes+":"+secondsText;
			}
		}
		if(_jumpWheelsTime>0)
		{
			_jumpWheelsTime-=Time.deltaTime;
			// The bar drains linearly; with a 4 s duration and 1 s left, the value is 0.25.
			m_ProgBar.value = _jumpWheelsTime/_jumpWheelsTotalDuration;

			if(_jumpWheelsTime<=0)
			{
				m_ProgBarGO.SetActive(false);
			}
		}

		_energyLowBeepTime += Time.deltaTime;

		// The start rocket offer ends once the player reaches 500 m.
		if(PlayerController.Instance.distance>=500)
		{
			m_StartRocketIcons.SetActive(false);
		}

		// The flashing runs only while a START_BOOST advert is available. The icon checks go in
		// order: super rocket, then rocket, then neither. In the last case only the video icons
		// flash.
		if(MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.START_BOOST))
		{
			if(PlayerController.Instance.distance > 400 && PlayerController.Instance.distance < 500)
			{
				_rocketFlashTimer += Time.deltaTime;

				if(m_SuperRocketIcon.activeInHierarchy)
				{
					if(_rocketFlashTimer > 0.2f)
					{
						m_SuperRocketIconIcon.SetActive(!m_SuperRocketIconIcon.activeInHierarchy);
						_rocketFlashTimer = 0;
						if(m_StartRocketIcons.activeInHierarchy)
						{
							m_VideoRocketIcons.SetActive(!m_VideoRocketIcons.activeInHierarchy);
						}		
					}
				}
				else if(m_RocketIcon.activeInHierarchy)
				{
					if(_rocketFlashTimer > 0.2f)
					{
						m_RocketIconIcon.SetActive(!m_RocketIconIcon.activeInHierarchy);
						_rocketFlashTimer = 0;
						if(m_StartRocketIcons.activeInHierarchy)
						{
							m_VideoRocketIcons.SetActive(!m_VideoRocketIcons.activeInHierarchy);
						}		
					}
				}
				else
				{
					if(_rocketFlashTimer > 0.2f)
					{
						_rocketFlashTimer = 0;
						if(m_StartRocketIcons.activeInHierarchy)
						{
							m_VideoRocketIcons.SetActive(!m_VideoRocketIcons.activeInHierarchy);
						}		
					}
				}
			}
		}
		else
		{
			m_VideoRocketIcons.SetActive(false);
		}

		// KeyCode.Escape also receives the Android back button. It quits from the pause panel and
		// pauses otherwise.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			var gameHUD = UIController.Instance.GetPanel("GameHUD").GetComponent<GameHUD>();
            UIPanel pausePanel  = UIController.Instance.GetPanel("PausePanel");

            if (pausePanel.gameObject.activeInHierarchy)
				gameHUD.QuitPressed();
			else
				gameHUD.PausePressed();
		}
	}

	public void ResetTimer()
	{
		// Setting the value to 0 rather than 0.001 stops the countdown without running Update's
		// finish logic.
		_currentTime = 0;
		m_BatteryTimerLabel.text = string.Empty;
	}

	/// <summary>
	/// The tutorial prompts show localised white text through ShowMessageInterrupt, which drops any
	/// queued white messages, and some also show a gesture icon on the tutorial panel.
	/// </summary>
	public void ShowTutorialRetry() 
	{ 
		ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_again), false); 
		HideTilt(); 
	}

	public void TutorialHelmet() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_helmet), false); }
	
	public void ShowSwipeLeft() 
	{ 
		ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_swipe1), false); 
		m_TutorialPanel.ShowSwipeLeft();
	}
	/// <summary>
	/// The Icon variants show only the gesture, with no text.
	/// </summary>
	public void ShowSwipeLeftIcon() { m_TutorialPanel.ShowSwipeLeft(); }
	public void ShowSwipeToPitstop()
	{
		ShowSwipeRightIcon();
		ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pitstop_tutorial), false);
	}
	public void ShowSwipeRight() 
	{ 
		ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_swipe1), false); 
		m_TutorialPanel.ShowSwipeRight();
	}
	public void ShowSwipeRightIcon() { m_TutorialPanel.ShowSwipeRight(); }
	public void ShowSwipeSuccess() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_swipe2), false); }
	
	public void ShowJump() { 
		ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_jump1), false); 
		m_TutorialPanel.ShowSwipeUp();
	}
	public void ShowSwipeUpIcon() { m_TutorialPanel.ShowSwipeUp(); }
	public void ShowJumpSuccess() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_jump2), false); }
	
	public void ShowDuck() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_duck1), false); }
	public void ShowSwipeDownIcon() { m_TutorialPanel.ShowSwipeDown(); }
	public void ShowDuckSuccess() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_duck2), false); }
	
	public void ShowTiltLeft() 
	{ 
		m_TutorialPanel.ShowLeftTilt();
		ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_rotate2), false); 
	}

	public void ShowNeutralTilt()
	{
		m_TutorialPanel.ShowNeutralTilt();
	}

	public void HideTilt()
	{
		m_TutorialPanel.HideTilt();
	}

	public void ShowTiltRight() 
	{ 
		m_TutorialPanel.ShowRightTilt();
		ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_rotate3), false); 
	}

	public void ShowTiltIntro() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_rotate1), false); }

	public void ShowTiltSuccess() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_rotate4), false); HideTilt(); }

	public void ShowRam1() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_ram1), false); }
	public void ShowRam2() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_ram2), false); }
	public void ShowRam3() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_ram3), false); }
	public void ShowRam4() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_ram4), false); }

	public void ShowCollectGold1() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_gold1), false); }
	public void ShowCollectGold2() { ShowMessageInterrupt(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.tutorial_gold2), false); }

	public void ShowJumpWheelsTimer(float duration)
	{
		m_ProgBarGO.SetActive(true);
		// Both fields get the same duration, so the bar starts full at value 1 and Update drains
		// it.
		_jumpWheelsTime = _jumpWheelsTotalDuration = duration;
		m_ProgBar.value = _jumpWheelsTime/_jumpWheelsTotalDuration;
	}

	public void HideJumpWHeelsTimer()
	{
		m_ProgBarGO.SetActive(false);
		// Zeroing the remaining time stops Update from draining or hiding the bar again.
		_jumpWheelsTime = _jumpWheelsTotalDuration = 0;
		m_ProgBar.value = 0;
	}

	/// <summary>
	/// The tween's enabled flag marks the channel as busy. Texts arriving while it plays are
	/// queued, and OnReadySteadyFadeEnd clears the flag and shows the next one.
	/// </summary>
	public void ShowReadySteadyMessage(string text)
	{
		if(m_ReadySteadyAnim.enabled)
		{
			_popupReadySteadyGo.Enqueue(text);
		}
		else
		{
			m_ReadySteadyText.text = text;
			m_ReadySteadyAnim.enabled = true;
		}
	}

	/// <summary>
	/// Drops the queue for the chosen colour and restarts its tween from the start, so the text
	/// appears at once even mid-fade. The other colour's queue and any message it is showing are
	/// left as they are.
	/// </summary>
	public void ShowMessageInterrupt(string text, bool goldFont)
	{
		if(goldFont)
		{
			_popupTextStack = new Queue<string>();
			m_PopTextAnim.ResetToBeginning();
			this.m_PopupText.text = text;
			m_PopTextAnim.enabled = true;
			m_PopTextAnim.PlayForward();
		}
		else
		{
			_popupWhiteTextStack = new Queue<string>();
			m_WhitePopTextAnim.ResetToBeginning();
			this.m_WhitePopupText.text = text;
			m_WhitePopTextAnim.enabled = true;
			m_WhitePopTextAnim.PlayForward();
		}
	}

	/// <summary>
	/// A message starts only when neither the gold nor the white tween is running, otherwise it
	/// waits in its colour's queue. This relies on the fade-end handlers having reset the tween,
	/// because it does not call ResetToBeginning itself.
	/// </summary>
	public void ShowMessage(string text, bool goldFont)
	{
		if(goldFont)
		{
			if(!m_WhitePopTextAnim.enabled && !m_PopTextAnim.enabled)
			{
				this.m_PopupText.text = text;
				m_PopTextAnim.enabled = true;
			}
			else
			{
				_popupTextStack.Enqueue(text);
			}
		}
		else
		{
			if(!m_WhitePopTextAnim.enabled && !m_PopTextAnim.enabled)
			{
				this.m_WhitePopupText.text = text;
				m_WhitePopTextAnim.enabled = true;
			}
			else
			{
				_popupWhiteTextStack.Enqueue(text);
			}
		}
	}

	/// <summary>
	/// carNum is 1-based, so carNum 3 activates index 2; 0 or any value above 5 hides every car
	/// icon. The car sits at the rocket icon's position, or at its x on the _carY row when a
	/// powerup icon is also shown. UpdateAnchors makes the NGUI widget follow the move.
	/// </summary>
	public void SetPowerupStack(int carNum, bool hasRocket, bool hasSuperRocket, bool hasHeli)
	{
		for(int i = 0; i<5; ++i)
		{
			if(i == carNum-1)
			{
				m_CarIcons[i].SetActive(true);
				if(hasRocket || hasSuperRocket || hasHeli)
				{
					m_CarIcons[i].transform.position = new Vector3(m_RocketIcon.transform.position.x, _carY, m_RocketIcon.transform.position.z);
				}
				else
				{
					m_CarIcons[i].transform.position = m_RocketIcon.transform.position;
				}
				m_CarIcons[i].GetComponent<UIWidget>().UpdateAnchors();
			}
			else
			{
				m_CarIcons[i].SetActive(false);
			}
		}
		//Powerups are exclusive so can only have 1
		if(hasSuperRocket)
		{
			m_SuperRocketIcon.SetActive(true);
			m_SuperRocketIconIcon.SetActive(true);
			m_RocketIcon.SetActive(false);
			m_HeliIcon.SetActive(false);
		}
		else if(hasRocket)
		{
			m_SuperRocketIcon.SetActive(false);
			m_RocketIcon.SetActive(true);
			m_RocketIconIcon.SetActive(true);
			m_HeliIcon.SetActive(false);
		}
		else if(hasHeli)
		{
			m_SuperRocketIcon.SetActive(false);
			m_RocketIcon.SetActive(false);
			m_HeliIcon.SetActive(true);
		}
		else
		{
			m_SuperRocketIcon.SetActive(false);
			m_RocketIcon.SetActive(false);
			m_HeliIcon.SetActive(false);
		}
	}

	/// <summary>
	/// level is spread over ten segments of 10. For level 47, sector is 4 and percent is 0.7:
	/// segments 0 to 3 are solid, segment 4 is at alpha 0.7 and segments 5 to 9 are transparent.
	/// Level 100 gives sector 10, so all ten segments are solid.
	/// </summary>
	public void SetBatteryLevel(int level)
	{
		int lowerBatt = 0;
		if(level<14)
		{
			lowerBatt = 1;
			m_BatteryGlow.enabled = true;
			m_BatteryGlow.color = Color.red;
			// The beep plays only after 0.5 s have built up in _energyLowBeepTime, however often
			// this method is called.
			if(_energyLowBeepTime >= 0.5f)
			{
				AudioManager.Instance.PlayCue(AudioCueName.energy_low);
				_energyLowBeepTime = 0;
			}
		}
		else
		{
			m_BatteryGlow.color = Color.white;
			m_BatteryGlow.enabled = false;
		}
		// level/10 is already integer division, so for 47 this is 4.
		int currentSector = Mathf.FloorToInt((float)(level/10));
		float currentSectorPercent = ((level%10)/10f);

		for(int i=0; i<10; ++i)
		{
			if(currentSector == i)
			{
				m_BatterySegments[i].color = new Color(m_BatteryCols[lowerBatt].r, m_BatteryCols[lowerBatt].g, m_BatteryCols[lowerBatt].b, currentSectorPercent);
			}
			else if(currentSector>i)
			{
				m_BatterySegments[i].color = m_BatteryCols[lowerBatt];
			}
			else if(currentSector<i)
			{
				m_BatterySegments[i].color = new Color(0,0,0,0);
			}
		}
	}

	public void ShowPitStopPop(int currentGold)
	{
		UIController.Instance.DisplayPanel("PitStopPanel", true);
		// A refill costs 200 gold, so below that the button is dimmed to half alpha and its
		// collider is disabled.
		if(currentGold < 200)
		{
			m_PitstopRefillButton.color = new Color(1,1,1,0.5f);
			m_PitstopRefillBoxCollider.enabled = false;
		}
		else
		{
			m_PitstopRefillButton.color = new Color(1,1,1,1);
			m_PitstopRefillBoxCollider.enabled = true;
		}
		// Two seconds of countdown per missing energy unit up to 150; for example, energy 30 gives
		// (150 - 30) / 0.5 = 240 s, shown as "04:00".
		_currentTime = (150f - PlayerController.Instance.CurrentEnergy)/0.5f;
		m_BatteryGlow.enabled = true;
		m_BatteryGlow.color = Color.white;
	}
	
	/// <summary>
	/// Dims and disables the refill button whatever the gold amount.
	/// </summary>
	public void UpdatePitstopButton()
	{
		m_PitstopRefillButton.color = new Color(1,1,1,0.5f);
		m_PitstopRefillBoxCollider.enabled = false;
	}

	/// <summary>
	/// Same 200-gold rule and countdown formula as ShowPitStopPop. This panel also shows the gold
	/// total, the buy label and the price elements, and Update reverses these when the countdown
	/// ends.
	/// </summary>
	public void ShowOutOfEnergyPanel(int currentGold)
	{
		UIController.Instance.DisplayPanel("OutOfEnergyPanel", true);
		m_RefillCurrentGoldLabel.text = currentGold.ToString();
		if(currentGold < 200)
		{
			m_EmergencyRefillButton.color = new Color(1,1,1,0.5f);
			m_EmergencyRefillBoxCollider.enabled = false;
		}
		else
		{
			m_EmergencyRefillButton.color = new Color(1,1,1,1);
			m_EmergencyRefillBoxCollider.enabled = true;
		}
		m_RefillButtonText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.buyenergy2_button);
		foreach(GameObject hidableElement in m_HidableElements)
		{
			hidableElement.SetActive(true);
		}
		_currentTime = (150f - PlayerController.Instance.CurrentEnergy)/0.5f;
		m_BatteryGlow.enabled = true;
		m_BatteryGlow.color = Color.white;
	}

	public void SetNumExtraBatteries(int num)
	{
		// A count of zero hides the extra battery badge; any other count, including a negative
		// one, is shown.
		if(num == 0)
		{
			m_ExtraBatteryLabel.text = string.Empty;
			m_ExtraBattery.SetActive(false);
		}
		else
		{
			m_ExtraBatteryLabel.text = num.ToString();
			m_ExtraBattery.SetActive(true);
		}
	}

	public void SetMeters(string numMeters)
	{
		this.m_Meters.text = numMeters;
	}

	public void SetCoins(string numCoins)
	{
		this.m_Coins.text = numCoins;
		// Restarting the scale tween on every update makes the coin counter pulse each time it
		// changes.
		m_CoinScale.ResetToBeginning();
		m_CoinScale.enabled = true;
	}

	public void SetBoostMeters(string remainingMeters)
	{
		m_RemainingFreeBoostM.text = remainingMeters;
	}

	public void DisplayDeathPopup(bool visible)
	{
		UIController.Instance.DisplayPanel("LifeRestoredPanel", visible);
	}

	/// <summary>
	/// num 1 to 3 selects the red, yellow or green car token, or the green, red or blue hugoling
	/// token; any other number is ignored. Each setter rechecks the tick.
	/// </summary>
	public void ShowToken(int num, bool car)
	{
		switch(num)
		{
		case 1:
			if(car)
			{
				SetRedCarToken(true);
			}
			else
			{
				SetGreenHugolingToken(true);
			}
			break;
		case 2:
			if(car)
			{
				SetYellowCarToken(true);
			}
			else
			{
				SetRedHugolingToken(true);
			}
			break;
		case 3:
			if(car)
			{
				SetGreenCarToken(true);
			}
			else
			{
				SetBlueHugolingToken(true);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Only the queued texts are dropped; a message already fading stays until it ends.
	/// </summary>
	public void ClearMessages()
	{
		_popupTextStack.Clear();
		_popupWhiteTextStack.Clear();
	}

	/// <summary>
	/// Forced off in the tutorial or offline. The video icons are shown either way, and the "500"
	/// label matches the 500 m offer limit in Update.
	/// </summary>
	public void SetRocketBoost(bool enable)
	{
		if(Generator.Instance.onTutorial || !GameController.Instance.HasInternet)
		{
			enable = false;
		}
		m_StartRocketIcons.SetActive(enable);
		m_VideoRocketIcons.SetActive(true);
		if(enable)
		{
			m_RemainingFreeBoostM.text = "500";
		}
		else
		{
			m_RemainingFreeBoostM.text = "0";
		}
	}

	#region Tokens
	private void SetGreenHugolingToken(bool visible)
	{
		m_GreenHugolingToken.SetActive(visible);
		_CheckRedTick(false);
	}

	private void SetRedHugolingToken(bool visible)
	{
		m_RedHugolingToken.SetActive(visible);
		_CheckRedTick(false);
	}

	private void SetBlueHugolingToken(bool visible)
	{
		m_BlueHugolingToken.SetActive(visible);
		_CheckRedTick(false);
	}

	private void SetRedCarToken(bool visible)
	{
		m_RedCarToken.SetActive(visible);
		_CheckRedTick(false);
	}

	private void SetYellowCarToken(bool visible)
	{
		m_YellowCarToken.SetActive(visible);
		_CheckRedTick(false);
	}

	private void SetGreenCarToken(bool visible)
	{
		m_GreenCarToken.SetActive(visible);
		_CheckRedTick(false);
	}

	/// <summary>
	/// The tick needs all three hugoling tokens or all three car tokens to be active in the
	/// hierarchy, so a token counts only if its parents are active too. Congratulations are queued
	/// only when the tick goes from hidden to shown outside the startup check.
	/// </summary>
	private void _CheckRedTick(bool startupCheck)
	{
		bool showTick = false;
		if(m_GreenHugolingToken.activeInHierarchy && m_RedHugolingToken.activeInHierarchy && m_BlueHugolingToken.activeInHierarchy)
		{
			showTick = true;
		}
		else if(m_RedCarToken.activeInHierarchy && m_YellowCarToken.activeInHierarchy && m_GreenCarToken.activeInHierarchy)
		{
			showTick = true;
		}
		if(!m_RedTick.activeInHierarchy && showTick && !startupCheck)
		{
			ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.daily_challenge_congratulations), true);
			ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.daily_challenge_completed), true);
			// The prize key is built from the daily index plus one: index 0 gives
			// "daily_challenge_prize1". Its text then replaces "%s" in the coins message.
			string prize = LocalisationManager.Instance.GetLocalisation("daily_challenge_prize"+(User.Instance.CurrentDailyIndex()+1));
			ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.daily_challenge_coins_for_you).Replace("%s", prize), true);
			ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.daily_challenge_try_again_tomorrow), true);
		}
		m_RedTick.SetActive(showTick);
	}
	#endregion

	/// <summary>
	/// Starts the white flash coroutine, which runs on its own.
	/// </summary>
	public void FlashWhite()
	{
		StartCoroutine(_WhiteFade());
	}

	/// <summary>
	/// Fades a white overlay from alpha 1 to 0 over 0.35 s. It uses NGUI's RealTime.deltaTime
	/// rather than Time.deltaTime, so it is not tied to Time.timeScale.
	/// </summary>
	private IEnumerator _WhiteFade()
	{
		m_WhiteFade.gameObject.SetActive(true);
		var lTime = 0.35f;
		var lElapsed = 0f;
		m_WhiteFade.color = Color.white;

		while (lElapsed < lTime)
		{
			lElapsed += RealTime.deltaTime;
			float lProgress = lElapsed / lTime;
			m_WhiteFade.color = new Color(1f, 1f, 1f, 1f-lProgress);

			yield return null;
		}
		m_WhiteFade.gameObject.SetActive(false);
	}

	/// <summary>
	/// After the gold tween finishes, the gold queue is served first and then the white one. If the
	/// white tween is still running, ShowMessage puts the dequeued text back at the end of its
	/// queue.
	/// </summary>
	public void OnTextFadeEnd()
	{
		m_PopTextAnim.enabled = false;
		this.m_PopupText.text = string.Empty;
		m_PopTextAnim.ResetToBeginning();
		if(_popupTextStack.Count != 0)
		{
			ShowMessage(_popupTextStack.Dequeue(), true);
		}
		else if(_popupWhiteTextStack.Count != 0)
		{
			ShowMessage(_popupWhiteTextStack.Dequeue(), false);
		}
	}

	/// <summary>
	/// Mirrors OnTextFadeEnd with the order swapped: pending white texts first, then gold.
	/// </summary>
	public void OnWhiteTextFadeEnd()
	{
		m_WhitePopTextAnim.enabled = false;
		this.m_WhitePopupText.text = string.Empty;
		m_WhitePopTextAnim.ResetToBeginning();
		if(_popupWhiteTextStack.Count != 0)
		{
			ShowMessage(_popupWhiteTextStack.Dequeue(), false);
		}
		else if(_popupTextStack.Count != 0)
		{
			ShowMessage(_popupTextStack.Dequeue(), true);
		}
	}

	/// <summary>
	/// For the four-text countdown, ending "3" shows "2" and ending "2" shows "1", each with the
	/// get-ready cue. Ending "1" shows the last text, which empties the queue, so the go cue plays.
	/// When that last fade ends, the game resumes and any advert-earned start rocket is fired.
	/// </summary>
	public void OnReadySteadyFadeEnd()
	{
		m_ReadySteadyAnim.enabled = false;
		m_ReadySteadyText.text = string.Empty;
		m_ReadySteadyAnim.ResetToBeginning();
		if(_popupReadySteadyGo.Count != 0)
		{
			ShowReadySteadyMessage(_popupReadySteadyGo.Dequeue());
			if(_popupReadySteadyGo.Count == 0)
			{
				AudioManager.Instance.PlayCue(AudioCueName.resume_game_countdown_go);
			}
			else
			{
				AudioManager.Instance.PlayCue(AudioCueName.resume_game_countdown_get_ready);
			}
		}
		else
		{
			GameController.Instance.Resume();
			if(_awardBoostOnResume)
			{
				PlayerController.Instance.UsePowerup(PlayerController.Inventory.StartRocket, true);
				m_StartRocketIcons.SetActive(false);
				_awardBoostOnResume = false;
			}
		}
	}

	#region Button Events
	/// <summary>
	/// Does nothing while the life-restored panel is open. Clearing the countdown queue and tween
	/// keeps a resume countdown already in progress from resuming the game under the pause menu.
	/// </summary>
	public void PausePressed()
	{
		if(!UIController.Instance.PanelIsOpen("LifeRestoredPanel"))
		{
			UIController.Instance.DisplayPanel("PausePanel", true);
			GameController.Instance.PauseRun();
			AudioManager.Instance.PlayCue(AudioCueName.menu_select);
			_popupReadySteadyGo.Clear();
			m_ReadySteadyAnim.ResetToBeginning();
			m_ReadySteadyAnim.enabled = false;
		}
	}

	/// <summary>
	/// The panel switching and the return to the menu run inside the fade-in callback, so they
	/// happen while the screen is covered.
	/// </summary>
	public void QuitPressed()
	{
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		UIController.Instance.TriggerFadeIn(delegate
		{
			UIController.Instance.DisplayPanel("GameHUD", false);
			UIController.Instance.DisplayPanel("PausePanel", false);
			UIController.Instance.DisplayPanel("LifeRestoredPanel", false);
			UIController.Instance.DisplayPanel("OutOfEnergyPanel", false);
			UIController.Instance.DisplayPanel("PitStopPanel", false);
			GameController.Instance.ReturnToMainMenu();
			UIController.Instance.TriggerFadeOut(null, true);
		}, true);
	}

	/// <summary>
	/// The old run is ended before the new one starts, all behind the fade, and the knock animation
	/// plays once the screen fades back.
	/// </summary>
	public void RestartPressed()
	{
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		UIController.Instance.TriggerFadeIn(delegate 
		{
			UIController.Instance.DisplayPanel("PausePanel", false);
			UIController.Instance.DisplayPanel("LifeRestoredPanel", false);
			UIController.Instance.DisplayPanel("OutOfEnergyPanel", false);
			UIController.Instance.DisplayPanel("PitStopPanel", false);
			GameController.Instance.EndRun();
			GameController.Instance.StartRun();
			UIController.Instance.TriggerFadeOut(null, true);
			m_Knocker.PlayAnim();
		}, true);
	}

	/// <summary>
	/// The first text shows at once because PausePressed left the countdown tween disabled; the
	/// other three queue behind it. The get-ready cue here covers that first text.
	/// </summary>
	public void ContinuePressed()
	{
		UIController.Instance.DisplayPanel("PausePanel", false);
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown) + " 3");
		ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown) + " 2");
		ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown) + " 1");
		ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown_done));
		AudioManager.Instance.PlayCue(AudioCueName.resume_game_countdown_get_ready);
	}

	/// <summary>
	/// timeScale is reset both before and inside the fade callback, so the fade and the death scene
	/// run at normal speed.
	/// </summary>
	public void DeathCrossPressed(bool playSound = true)
	{
		if(playSound)
			AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		Time.timeScale = 1;
		UIController.Instance.TriggerFadeIn(delegate 
		{
			Time.timeScale = 1;
			AudioManager.Instance.CutAllCues();
			AudioManager.Instance.FadeMusic();
			Generator.Instance.StopGenerator();
			UIController.Instance.DisplayPanel("LifeRestoredPanel", false);
			UIController.Instance.DisplayPanel("GameHUD", false);
			UIController.Instance.DisplayPanel("DeathAnimPanel", true);
			DeathSceneController.Instance.Play();
			UIController.Instance.TriggerFadeOut(null, true);
		}, true);	
	}

	/// <summary>
	/// A completed SAVE_ME advert clears the run-end reason and resumes through the same countdown
	/// as ContinuePressed. Any other result goes to the death screen, which plays the select sound
	/// again.
	/// </summary>
	public void DeathCamPressed()
	{
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		MetricsManager.LogEvent("Save Me Pressed");
		MetricsManager.LogGoogleEvent ("Save Me", "Pressed", 1);

		MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.SAVE_ME, (lResult)=> {
			if (lResult == BrivaRo.Adverts.AdvertDisplayResult.Complete) {
				UIController.Instance.DisplayPanel("LifeRestoredPanel", false);
				ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown) + " 3");
				ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown) + " 2");
				ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown) + " 1");
				ShowReadySteadyMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.resume_game_countdown_done));
				AudioManager.Instance.PlayCue(AudioCueName.resume_game_countdown_get_ready);
				PlayerController.Instance.usedSaveMe = true;
                PlayerController.Instance.ReasonForRunEnd = "None";
			} else {
				Time.timeScale = 1;
				DeathCrossPressed();
			}
		});

	}

	/// <summary>
	/// The panel is closed first, so when Update takes the 0.001 countdown to zero it only clears
	/// the timer label.
	/// </summary>
	public void OutOfEnergyCross()
	{
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		UIController.Instance.DisplayPanel("OutOfEnergyPanel", false);
		m_BatteryGlow.enabled = false;
		_currentTime = 0.001f;
		PlayerController.Instance.Die(DeathType.energy, true);
	}

	/// <summary>
	/// If the countdown has already finished, the player leaves for free. Otherwise 200 gold is
	/// spent and 37.5 energy is given, which at the countdown's 0.5-per-second rate equals 75 s of
	/// waiting. Both paths restart the player.
	/// </summary>
	public void OutOfEnergyRefill()
	{
		UIController.Instance.DisplayPanel("OutOfEnergyPanel", false);
		m_BatteryGlow.enabled = false;
		if(_currentTime <= 0)
		{
		}
		else
		{
			User.Instance.TrySpendGold(PlayerController.Instance.TakeGold(200));
			_currentTime = 0.001f;
			PlayerController.Instance.GiveEnergy(37.5f);
			MetricsManager.LogEvent("Emergency Energy Refill");
			MetricsManager.LogGoogleEvent ("Emergency Refill", "Purchased", 1);
		}
		PlayerController.Instance.SpeedUpAndMove();
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	}

	/// <summary>
	/// Reached only with at least 200 gold, since the refill collider is disabled below that. The
	/// player's energy is filled to maximum before leaving the pit stop.
	/// </summary>
	public void PitStopRefill()
	{
		UIController.Instance.DisplayPanel("PitStopPanel", false);
		m_BatteryGlow.enabled = false;
		_currentTime = 0.001f;
		User.Instance.TrySpendGold(PlayerController.Instance.TakeGold(200));
		PlayerController.Instance.EnergyToMax();
		PlayerController.Instance.LeavePitStop();
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		MetricsManager.LogEvent("Pitstop Energy Refill");
	}

	/// <summary>
	/// Leaves the pit stop without buying; the 0.001 value lets Update clear the timer label on the
	/// next frame.
	/// </summary>
	public void PitStopGo()
	{
		UIController.Instance.DisplayPanel("PitStopPanel", false);
		m_BatteryGlow.enabled = false;
		_currentTime = 0.001f;
		PlayerController.Instance.LeavePitStop();
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	}

	/// <summary>
	/// The four powerup buttons each ask the player to use the matching inventory item and then
	/// play the select cue.
	/// </summary>
	public void PressedCar()
	{
		PlayerController.Instance.UsePowerup(PlayerController.Inventory.MCTroll);
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	}

	public void PressedSuperRocket()
	{
		PlayerController.Instance.UsePowerup(PlayerController.Inventory.SuperStartRocket);
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	}

	public void PressedRocket()
	{
		PlayerController.Instance.UsePowerup(PlayerController.Inventory.StartRocket);
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	}

	public void PressedHeli()
	{
		PlayerController.Instance.UsePowerup(PlayerController.Inventory.Trollcopter);
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	}

	/// <summary>
	/// Accepted only when the player's state allows powerups and outside the tutorial. The run is
	/// paused and the pause panel shown while the advert plays. Afterwards, a completed view hides
	/// the offer icons and sets the boost flag, and ContinuePressed starts the countdown, at whose
	/// end the boost is fired.
	/// </summary>
	public void WatchVideoRocketPress()
	{
		if(PlayerController.Instance.currentState.canUsePowerup && !Generator.Instance.onTutorial)
		{
			AudioManager.Instance.PlayCue(AudioCueName.menu_select);
			GameController.Instance.PauseRun();
			_popupReadySteadyGo.Clear();
			m_ReadySteadyAnim.ResetToBeginning();
			m_ReadySteadyAnim.enabled = false;
			PausePressed();
			MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.START_BOOST, (lResult) =>
			{
				_awardBoostOnResume = lResult == BrivaRo.Adverts.AdvertDisplayResult.Complete;
				if (_awardBoostOnResume) {
					m_StartRocketIcons.SetActive(false);
					m_VideoRocketIcons.SetActive(false);
				}
				ContinuePressed();
			});
		}
	}

	/// <summary>
	/// Callback for the debug toggle registered in Awake.
	/// </summary>
	public void SetDebugLabelsVisible(bool lVisible)
	{
		m_DebugLabels.SetActive(lVisible);
	}


	#endregion
}
