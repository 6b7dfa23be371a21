/*
 * Turns touch, keyboard, mouse and accelerometer input into player commands. Each action is
 * wrapped in an InputCommand subclass that forwards to PlayerController, and GameInput builds one
 * of each in Start. Keys fire when pressed down. Swipes go through ProcessSwipe, which remembers
 * where the press began and, once the pointer has moved far enough, fires at most one swipe per
 * press. Tilt is sent every frame from the accelerometer, or in the mouse path from the built-up
 * scroll wheel value.
 */
using UnityEngine;


public class InputCommand
{
	/// <summary>
	/// Both overloads do nothing by default, and each subclass overrides only one. Calling the
	/// other one has no effect, as Execute() does on Tilt.
	/// </summary>
	public virtual void Execute(){}
	public virtual void Execute(float val){}
}

public class MoveLeft : InputCommand
{
	public override void Execute()
	{
		PlayerController.Instance.ControlLeft();
	}
}

public class MoveRight : InputCommand
{
	public override void Execute()
	{
		PlayerController.Instance.ControlRight();
	}
}

public class Jump : InputCommand
{
	public override void Execute()
	{
		PlayerController.Instance.ControlUp();
	}
}

public class Duck : InputCommand
{
	public override void Execute()
	{
		PlayerController.Instance.ControlDown();
	}
}

public class Tilt : InputCommand
{
	public override void Execute(float val)
	{
		PlayerController.Instance.Tilt(val);
	}
}

public class GameInput : MonoBehaviour 
{
	// swipe section
	float _tiltAmount = 0;
	float _tiltTarget = 0;
	float m_SwipeMinDist = 40;
	
	InputCommand _leftCommand;
	InputCommand _rightCommand;
	InputCommand _upCommand;
	InputCommand _downCommand;
	InputCommand _tiltCommand;

	protected enum SwipeState
	{
		Begin,
		Moving,
		End,
		Cancel,
	}

	Vector3 m_NspDownAt;
	bool m_IsDown = false;
	bool m_Detected = false;

	// Use this for initialization
	void Start () 
	{
		_leftCommand = new MoveLeft();
		_rightCommand = new MoveRight();
		_upCommand = new Jump();
		_downCommand = new Duck();
		_tiltCommand = new Tilt();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// iPad / iPhone
		if(Input.touches.Length > 0)
		{
			// Only the first touch drives swipes; other fingers are ignored.
			ProcessSwipeFromTouch(Input.touches[0]);
		}
		CheckKeyboardInput();

		// Sent every frame, even when the value has not changed.
		_tiltCommand.Execute(Input.acceleration.x);
	}

	public void CheckKeyboardInput()
	{
		if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
		{
			_leftCommand.Execute();
		}
		if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
		{
			_rightCommand.Execute();
		}
		if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
		{
			_upCommand.Execute();
		}
		if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
		{
			_downCommand.Execute();
		}
	}

	public void CheckControllerInput()
	{
		
	}

	public void ProcessSwipeFromTouch(Touch touch)
	{
		switch(touch.phase)
		{
		case TouchPhase.Began:
			ProcessSwipe(SwipeState.Begin, touch.position);
			break;
		case TouchPhase.Moved:
			ProcessSwipe(SwipeState.Moving, touch.position);
			break;
		case TouchPhase.Ended:
			ProcessSwipe(SwipeState.End, touch.position);
			break;
		case TouchPhase.Canceled:
			ProcessSwipe(SwipeState.Cancel, touch.position);
			break;
		}
	}

	public void ProcessSwipeFromMouse()
	{
		bool isDown = Input.GetMouseButton(0);

		bool changed = false;
		// Press, release and hold map to Begin, End and Moving. When the button is up in both
		// frames, no swipe call is made.
		if(isDown && !m_IsDown)
		{
			changed = true;
			ProcessSwipe(SwipeState.Begin, Input.mousePosition);
		}
		else if(!isDown && m_IsDown)
		{
			changed = true;
			ProcessSwipe(SwipeState.End, Input.mousePosition);
		}
		else if(isDown && m_IsDown)
		{
			changed = true;
			ProcessSwipe(SwipeState.Moving, Input.mousePosition);
		}

		// use mouse wheel for tilting
		_tiltAmount += Input.GetAxis("Mouse ScrollWheel");
		_tiltAmount = Mathf.Clamp(_tiltAmount, -1, 1);
		_tiltCommand.Execute(_tiltAmount);
	}

	protected void ProcessSwipe(SwipeState state, Vector3 position)
	{
		switch(state)
		{
			case SwipeState.Begin:
				// A second Begin while already pressed is ignored, which keeps the original start
				// point.
				if(!m_IsDown)
				{
					m_IsDown = true;
					m_NspDownAt = position;
					m_Detected = false;
				}
				break;
			case SwipeState.Moving:
				if(m_IsDown)
				{
					// m_Detected stays true until the next Begin, so one press can trigger at most
					// one swipe.
					if(!m_Detected)
						m_Detected = ProcessPoint(position);
				}
				break;
			case SwipeState.End:
				if(m_IsDown)
				{
					// End gives a quick flick that never reached the distance while Moving one
					// last chance to register.
					if(!m_Detected)
						m_Detected = ProcessPoint(position);
				}

				m_IsDown = false;
				break;
			case SwipeState.Cancel:
				// Cancel releases the press without testing the point.
				m_IsDown = false;
				break;
		}
	}

	private bool ProcessPoint(Vector3 position)
	{
		Vector2 nvec = (Vector2)(position-m_NspDownAt);
		float nvecd = Vector2.Distance(position, m_NspDownAt);
		
		// if more than minimum distance...
		if(nvecd > m_SwipeMinDist)
		{
			nvec.Normalize();
		
			// check if is up
			float dirTrim = 0.7F;
			// On a unit vector, an x size below 0.7 means within about 44 degrees of vertical; the
			// example normalizes to (0.447, 0.894), so up fires. The vertical and horizontal bands
			// cannot both match, but an exact diagonal such as (0.707, 0.707) matches neither.
			// That case still returns true and uses up the swipe.
			if(nvec.y > 0 && nvec.x > -dirTrim && nvec.x < dirTrim)
			{
				_upCommand.Execute();
			}
			else if(nvec.y < 0 && nvec.x > -dirTrim && nvec.x < dirTrim)
			{
				_downCommand.Execute();
			}

			if(nvec.x < 0 && nvec.y > -dirTrim && nvec.y < dirTrim)
			{
				_leftCommand.Execute();
			}
			else if(nvec.x > 0 && nvec.y > -dirTrim && nvec.y < dirTrim)
			{
				_rightCommand.Execute();
			}

			return true;
		}

		return false;
	}
}
