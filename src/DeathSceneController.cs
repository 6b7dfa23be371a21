/*
 * Runs a timed death sequence from a clock that Update advances. For every death type except
 * energy, it plays talking, three knocks and a wall-hit sound at fixed offsets around
 * p_knockDelay. It then starts a fade into End one second after the talking stops. Energy deaths
 * just wait five seconds before the same fade. m_EndBegun stops either scheduled path from
 * starting the fade again, including after Skipped has started it. End destroys the scene objects,
 * resets the clock and flag, hides the scene and shows either the game-over panel or the
 * wheel-of-fortune panel.
 */
using UnityEngine;

public enum DeathType
{
	unknown,
	wall,
	drown,
	energy,
	cliff,
	train,
	mamoth,
	dynomite,
	obstacle,
}

public class DeathSceneController: SingletonMonoBehaviour<DeathSceneController> 
{
	public SceneType sceneType;
	public DeathType deathType;
	public CharacterController character;
	
	// death vars
	private float p_time;
	
	//knock specific
	private GameObject p_deathAnimation;
	private GameObject p_mouthAnimation;
	private GameObject p_mouthStill;
	private float	p_knockDelay;
	private float	p_talkLength;

	public AudioCue m_outOfBreathSound;
	public AudioCue m_wallHitSounds;
	private bool	m_EndBegun;
	
	public override void Awake()
	{
		base.Awake ();
		// The scene starts inactive, so Update does not run until it is switched on.
		m_GameObject.SetActive (false);
	}
	
	private void Start () 
	{
	}
	
	void Update()
	{
		// Timers
		float prev = p_time;
		p_time += Time.deltaTime;

		if(deathType != DeathType.energy)
		{
			// Check each trigger time.....
			if(CrossedTime(prev, p_time, p_knockDelay - 0.666f)) // trigger mouth talking 
			{
				character.p_soundKnocking.Play(false,false,LanguageEnum.en);
				// This check runs before the end-talking check below, so the length is already set
				// in the frame talking starts. In the example, talking ends at 1.334 s plus this
				// length.
				p_talkLength = character.p_soundKnocking.GetLength();
			}											
			
			if(CrossedTime(prev, p_time, p_knockDelay)) // first knock
			{									
				character.p_soundKnock.Play(false,false,LanguageEnum.en);
			}											
			
			if(CrossedTime(prev, p_time, p_knockDelay + 0.1466f)) // second knock
			{ 						
				character.p_soundKnock.Play(false,false,LanguageEnum.en);
			}											
			
			if(CrossedTime(prev, p_time, p_knockDelay + 0.2932f)) // third knock
			{								
				character.p_soundKnock.Play(false,false,LanguageEnum.en);
			}		
			
			if(CrossedTime(prev, p_time, p_knockDelay - 0.666f + p_talkLength)) // end talking
			{					
				p_mouthAnimation.gameObject.SetActive(false);
				p_mouthStill.gameObject.SetActive(true);
			}
			
			// Wall deaths play the hit sound at a fixed 1.95 s, whatever p_knockDelay is.
			if(deathType == DeathType.wall && CrossedTime(prev, p_time, 1.95f))
			{
				m_wallHitSounds.Play(false, false, LanguageEnum.en);
			}

			// One second after the talking ends, the fade to End begins, unless Skipped already began it.
			if(!m_EndBegun && CrossedTime(prev, p_time, p_knockDelay - 0.666f + p_talkLength + 1f)) // end talking
			{					
				m_EndBegun = true;
				UIController.Instance.TriggerFadeIn(new System.Action(End), true);
			}
		}
		// if enough time has passed, trigger a fadeout when the energy knocks player down
		else if(p_time > 5 && !m_EndBegun)
		{
			m_EndBegun = true;
			UIController.Instance.TriggerFadeIn(new System.Action(End), true);
		}
	}

	private bool CrossedTime(float lower, float upper, float value)
	{
		// True only when value lies in (lower, upper], so each offset fires once. The clock starts
		// at 0, so an offset of 0 or less never fires. Example: with p_knockDelay 0.5, talking
		// would be due at -0.166 s and never starts.
		return (value > lower && value <= upper);
	}
	
	public void Play(){
		UIController.Instance.DisplayPanel("DeathAnimClicker");
	}
	
	public void End()
	{
		UIController.Instance.DisplayPanel("DeathAnimClicker", false);
		
		GameObject.Destroy(p_mouthAnimation);
		GameObject.Destroy(p_mouthStill);
		GameObject.Destroy(p_deathAnimation);
		p_time = 0.0f;
		m_EndBegun = false;
		
		// END OF SCENE: Cleanup ==========================================
		m_GameObject.SetActive (false);
		
		m_GameObject.SetActive (false);

		// set up next panel to display
		if(User.Instance.NumWheelOfFortuneTokens == 0)
			UIController.Instance.DisplayPanel("GameOverPanel");
		else
			UIController.Instance.DisplayPanel("WheelOfFortune");

		UIController.Instance.TriggerFadeIn(null, true);
	}

	public void Skipped()
	{
		Debug.Log("Skip called on Death Anim");
		// The flag is set first so the scheduled fade in Update does not start a second one.
		m_EndBegun = true;
		UIController.Instance.TriggerFadeIn(new System.Action(End), true);
	}
}
