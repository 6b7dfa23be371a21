/*
 * Defines the shared behaviour of the player's movement states, which run as a chain. Each call of
 * Update moves the player through the Generator at the shared Speed times speedMod. When a timer
 * or a one-shot animation ends, it calls OnStateEnd, which makes nextState the PlayerController's
 * current state and starts it. Speed and PrevSpeed are static, so every state reads and writes one
 * value, and a constructor that assigns Speed changes it for the running state too. The protected
 * helpers compute a target speed from distance and ease the actual speed toward it.
 */
using UnityEngine;

public class TrolleyState
{
    public bool   trolleyVisible;
	public bool	  canLean;
	public bool   canJump;
	public bool   canSwitch;
	public bool	  canUsePowerup;
	public bool   canSlam;
	public bool   loopingAnim;
    public bool   endWithAnim = true;
    public float  speedMod = 1.0f;
	public float  speedIncrement = 1.0f;
	public float  currentTime;
	public float  endTime;

	public CharAnim stateAnimation;
	public CharAnim jumpAnim;
	public CharAnim bigJumpAnim;
	public CharAnim duckAnim;

	public static float Speed
	{
		get { return speed; }
		// Every assignment, even of the same value, first copies the old value into prevSpeed.
		set { prevSpeed = speed; speed = value; }
	}
	public static float PrevSpeed { get { return prevSpeed; } }

    public TrolleyState nextState;

	/// <summary>
	/// Builds the state that follows without letting its constructor change the current speed, for
	/// a state whose speed carries on until it ends.
	/// </summary>
	protected static T NextKeepingSpeed<T>() where T : TrolleyState, new()
	{
		float currentSpeed = Speed;
		T state = new T();
		Speed = currentSpeed;
		return state;
	}

	public static TrolleyState Instance;
	private static float speed = 0;
	private static float prevSpeed = 0;

	//instance variables for bobbing visually
	public float verticalBob = 0;
	public float horizontalBob = 0;

	public virtual void OnStateStart()
	{
		TrolleyState.Instance = this;

		SingletonMonoBehaviour<PlayerController>.Instance.SetTrolleyVisible(trolleyVisible);
		SingletonMonoBehaviour<PlayerController>.Instance.SetAnimationState(stateAnimation, loopingAnim);
	}

    public virtual float Update(float elapsedTime, bool invincible)
    {
        float distance = SingletonMonoBehaviour<Generator>.Instance.UpdatePlayer(SingletonMonoBehaviour<PlayerController>.Instance.environmentController, invincible, TrolleyState.Speed * speedMod);

        currentTime += elapsedTime;
        // An endTime of 0 disables the timer, so such a state can end here only through the
        // animation check below.
        if (endTime != 0f && currentTime >= endTime)
        {
            OnStateEnd();
        }
        // A state ends at most once per frame; the timer check takes precedence over a finished
        // one-shot animation.
        else if (endWithAnim && loopingAnim == false)
        {
            if (SingletonMonoBehaviour<PlayerController>.Instance.AnimIsPlaying(stateAnimation) == false)
            {
                OnStateEnd();
            }
        }

        return distance;
    }

    public virtual void OnStateEnd()
    {
        // The next state starts immediately, inside the current state's Update, so nextState must
        // already be set, normally by OnStateStart.
        SingletonMonoBehaviour<PlayerController>.Instance.currentState = nextState;
        SingletonMonoBehaviour<PlayerController>.Instance.currentState.OnStateStart();
    }

    protected float CalculateTrolleySpeed(bool summer) {
		if (summer)
        {
            // Summer returns a fixed top speed: the upgraded maximum only for a surfboard upgrade
            // of level 1 or more, otherwise the base surf maximum, including when there is no
            // upgrade.
            float speed = Constants.PlayerSurfSpeedMax;
			EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade surfboardUpgrade = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade>();
			if(surfboardUpgrade != null)
			{
				if(surfboardUpgrade.Level < 1)
				{
					speed = Constants.PlayerSurfSpeedMax;
				}
				else
				{
					speed = Constants.PlayerSurfUpgradedMax;
				}
			}
            return speed;
        }

		float startSpeed = 2f;
        float speedIncreaseFactor = 40.0f;  
        float weightMultiplier = 150f;
		float constantSpeed = 0f;

        float weight = SingletonMonoBehaviour<PlayerController>.Instance.LastHitChallenge * weightMultiplier;

        // The effective distance is distance minus DistanceSinceLastHit, plus 150 per unit of
        // LastHitChallenge.
        float distance = (SingletonMonoBehaviour<PlayerController>.Instance.distance - SingletonMonoBehaviour<PlayerController>.Instance.DistanceSinceLastHit) + weight;
        // Speed grows with the base-10 log of the effective distance. At 0 it is 2 + 40 × log10(3)
        // ≈ 21.1, and at about 2333 it is 2 + 40 × log10(10) = 42, before the cap at
        // PlayerStandardSpeedMax and the scene multiplier.
        float logValue  = startSpeed + speedIncreaseFactor * (Mathf.Log(0.003f * distance + 3f) / Mathf.Log(10f));
        float maxSpeed = Mathf.Min(logValue, Constants.PlayerStandardSpeedMax);
		float trolleySpeed = (maxSpeed + constantSpeed) * SingletonMonoBehaviour<Generator>.Instance.CurrentScene.m_playerSpeedMultiplier;
        return trolleySpeed;
    }

    protected float CalculateModifiedTrolleySpeed(float desiredSpeed, float currentSpeed, float deltaTime)
    {
        float airResistance = 0.05f;
        float speedDif = desiredSpeed - currentSpeed;
        float terminalVelocity = 1.5f * desiredSpeed;
        

        // Drag removes 5% of the speed per second of deltaTime; with a 0.02 s step the speed is
        // scaled by 0.999.
        currentSpeed *= 1 - (airResistance * deltaTime);

        float dotProduct = Vector3.Dot(SingletonMonoBehaviour<PlayerController>.Instance.TrolleyForward, Vector3.up);
        // Slope term: climbing (forward pointing up) reduces speed and descending raises it,
        // capped at 1.5 times the desired speed; a negative root argument from a steep climb at low
        // speed is clamped to zero.
        currentSpeed = Mathf.Min(Mathf.Sqrt(Mathf.Max(0f, (currentSpeed * currentSpeed) - (19.64f * (dotProduct) * currentSpeed * deltaTime))), terminalVelocity);
        // Accelerates toward desiredSpeed without passing it, but never pulls a faster speed down.
        // With a desired speed of 30, a speed of 29.9 and an acceleration step of 0.5, the result
        // is 30; a speed of 35 stays 35.
        currentSpeed = Mathf.Min(currentSpeed + (Constants.Acceleration*deltaTime), Mathf.Max(currentSpeed, desiredSpeed));
        return currentSpeed;
    }

	public void SlowDownFromHit(bool lSummer)
	{
		// Blends a quarter of the current speed with three quarters of the target and never raises
		// speed: 40 with a target of 20 becomes 25, while 10 stays 10. Going through the setter
		// makes PrevSpeed hold the speed from before the hit.
		Speed = Mathf.Min(speed, speed*0.25f + (CalculateTrolleySpeed(lSummer)*0.75f));
	}
}
