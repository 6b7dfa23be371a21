/*
 * Spins a prize wheel. It starts at rate 40 and speeds up each frame until Stop is called, then
 * slows down until the rate is within ±4. At that point the Z angle is mapped to one of twelve
 * 30-degree segments, and the prize is reported to the panel once. Near each peg boundary a tick
 * sounds while the wheel is slowing below 200; below 30 a peg hit reverses the rate, with a
 * three-frame cooldown. Restart resets the state for the next spin.
 */
using UnityEngine;

public class Wheel : MonoBehaviour 
{
	private const float SPIN_DECAY_RATE = 0.55f;
	private const float SPIN_INCR_RATE = 2.5f;
	private const float MAX_SPIN = 400f;
	private const float START_SPIN = 40f;
	private const float PEG_BOUNCE_VALUE = 30.0f;

	private const float SPIN_STOPPED_VAL = 4f;

	[SerializeField]
	private WheelOfFortunePanel m_WheelPanel;

	private Transform _thisTrans;
	private Vector3 _spinVec;
	private float _spinRate;
	private float _bounceBackCounter;
	private bool _decaySpin;
	private bool _stopped;

	private void Start() 
	{
		_thisTrans = this.transform;
		_spinVec = Vector3.zero;
		Restart();
	}

	private void Update() 
	{
		if (_HitPeg() && _spinRate < 200.0f && _decaySpin == true)
		{
			AudioManager.Instance.PlayCue(AudioCueName.spingame_tick);
		}
				
		if (_spinRate < PEG_BOUNCE_VALUE)
		{
			if (_bounceBackCounter <= 0f && _HitPeg())
			{	
				// After reversing, the rate is negative and stays below 30, and the decay below
				// pulls it toward zero from either sign.
				_spinRate = -_spinRate;
				_bounceBackCounter = 3f;
			}
			
			_bounceBackCounter--;
		}

		if (_spinRate > SPIN_STOPPED_VAL || _spinRate < -SPIN_STOPPED_VAL)
		{
			_spinVec.z = -_spinRate;
			_thisTrans.Rotate(_spinVec * Time.deltaTime);

			if (_decaySpin)
			{
				// Each frame removes 45% of the rate per second; for example, at 400 with a frame
				// of 1/60 s, the rate drops by 3.
				_spinRate -= (_spinRate - (_spinRate * SPIN_DECAY_RATE)) * Time.deltaTime;
			}
			else if (_spinRate < MAX_SPIN)
			{
				// This adds 150% of the rate per second until the rate reaches MAX_SPIN.
				_spinRate += (_spinRate * SPIN_INCR_RATE - _spinRate) * Time.deltaTime;
			}
		}
		else if (!_stopped)
		{
			WheelItems get = WheelItems.Battery;

			// Converts a 0–360 Euler angle to the (-180, 180] range; for example, 270 becomes -90,
			// which gives LgCoin.
			var angle = _ConstrainTo180(_thisTrans.localEulerAngles.z);

			if (angle >= -15.0f && angle < 15.0f)
			{
				get = WheelItems.SmCoin;
			}
			else if (angle >= 15.0f && angle < 45.0f)
			{
				get = WheelItems.Rocket;
			}
			else if (angle >= 45.0f && angle < 75.0f)
			{
				get = WheelItems.Battery;
			}
			else if (angle >= 75.0f && angle < 105.0f)
			{
				get = WheelItems.SuRocket;
			}
			else if (angle >= 105.0f && angle < 135.0f)
			{
				get = WheelItems.Skull;
			}
			else if (angle >= 135.0f && angle < 165.0f)
			{
				get = WheelItems.SmCoin;
			}
			else if (angle >= 165.0f && angle <= 180.0f)
			{
				get = WheelItems.Rocket;
			}
			else if (angle >= -180.0f && angle < -165.0f)
			{
				get = WheelItems.Rocket;
			}
			else if (angle >= -165.0f && angle < -135.0f)
			{
				get = WheelItems.Helmet;
			}
			else if (angle >= -135.0f && angle < -105.0f)
			{
				get = WheelItems.SmCoin;
			}
			else if (angle >= -105.0f && angle < -75.0f)
			{
				get = WheelItems.LgCoin;
			}
			else if (angle >= -75.0f && angle < -45.0f)
			{
				get = WheelItems.Skull;
			}
			else if (angle >= -45.0f && angle < -15.0f)
			{
				get = WheelItems.Token;
			}

			_stopped = true;
			m_WheelPanel.ShowItemReceived(get);
		}
	}

	public void Stop()
	{
		_decaySpin = true;
	}

	public void Restart()
	{
		_decaySpin = false;
		_stopped = false;
		_bounceBackCounter = 0f;
		_spinRate = START_SPIN;
	}

	public enum WheelItems
	{
		SmCoin, // 200
		Rocket,
		SuRocket,
		Battery,
		Skull,
		Helmet,
		Token,
		LgCoin // 750		
	}

	float _ConstrainTo180(float angle)
	{
		if (angle > 180.0f)
		{
			angle -= 360.0f;
		}
		
		return angle;
	}

	bool _HitPeg()
	{
		// The result is true within about a degree of each segment edge; for example, 15.5 gives
		// floor(30.5 % 30) = 0, and -16 gives floor(-1 % 30) = -1, because C# % keeps the sign.
		float value = Mathf.Floor((_ConstrainTo180(_thisTrans.localEulerAngles.z) + 15f) % PEG_BOUNCE_VALUE);

		if (value >= -1f && value <= 1f)
		{
			return true;
		}

		return false;
	}
}
