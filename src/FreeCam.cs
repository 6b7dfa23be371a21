using UnityEngine;

/// <summary>
/// Debug fly camera driven by touch. A one-finger drag rotates and a two-finger pinch moves forward
/// or back.
/// </summary>
public class FreeCam : SingletonMonoBehaviour<FreeCam>
{
	public enum VerticalMode
	{
		ControlAndSpace,
		LikeSceneView
	}

	[Header("-= Movement Values =-")]
	public float m_MoveSpeed = 8;
	public float m_RotationSpeed = 8;
	public VerticalMode m_VerticalMoveMode;

	[Header("-= Other Settings =-")]
	public float m_ShiftMod = 1;

	private int m_TargetMouseButton = 1;
	private bool m_DragActive = false;
	private float m_PinchValue = 0;
	private float m_LastTime = 0;
	/// <summary>
	/// Uses real time rather than Time.deltaTime, because the game cam sets timeScale to 0 while
	/// this camera is active.
	/// </summary>
	private float m_FakeDeltaTime = 1;

	public override void Awake()
	{
		base.Awake();
		m_GameObject.SetActive(false);
	}

	/// <summary>
	/// Resets the clock on enable so the first frame does not see the whole time spent disabled as
	/// one step.
	/// </summary>
	void OnEnable() { m_LastTime = Time.realtimeSinceStartup; }
	void Update()
	{
		// get del time
		m_FakeDeltaTime = Time.realtimeSinceStartup-m_LastTime;

		// get del angles and movement
		Vector2 delAng = GetRotationDelta();
		Vector3 delMove = GetMovementDelta();

		// if we're not currently dragging...
		if(m_DragActive == false)
		{
			// check if we SHOULD be dragging (touch input)
			if(Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
			{
				m_DragActive = true;
				Screen.lockCursor = true;
			}
		}
		// else if we're in the middle of dragging...
		else
		{
			// update orientation from del angles
			m_Transform.Rotate(Vector3.up, delAng.x*m_RotationSpeed, Space.World);
			// Yaw is applied around world up and pitch around local right, so the horizon stays
			// level however far it turns.
			m_Transform.Rotate(Vector3.right, -delAng.y*m_RotationSpeed, Space.Self);

			// check if we should END dragging...
			if(Input.touchCount == 0)
			{
				m_DragActive = false;
				Screen.lockCursor = false;
			}
		}

		// update translation
		m_Transform.Translate(delMove.x, 0, delMove.z, Space.Self);
		// Vertical motion is in world space so climbing is unaffected by pitch. Pinch currently
		// only yields z, so y stays 0.
		m_Transform.Translate(0, delMove.y, 0, Space.World);

		// update last time
		m_LastTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Starts at the game camera's pose so switching cameras does not jump the view.
	/// </summary>
	public static void Activate()
	{
		// position and rotate me first
		FreeCam.Instance.transform.position = GameCam.Instance.transform.position;
		FreeCam.Instance.transform.rotation = GameCam.Instance.transform.rotation;

		// turn me on (this ends the game cam updates)
		FreeCam.Instance.m_GameObject.SetActive(true);

	}

	public static void Deactivate()
	{
		// only if instance exists
		if(FreeCam.Instance != null)
			FreeCam.Instance.m_GameObject.SetActive(false);
	}
	
	public Vector3 GetMovementDelta()
	{
		// check for pinch
		if(Input.touchCount == 2)
		{
			// if started pinching...
			if(Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
			{
				// fresh start
				m_PinchValue = 0;
			}
			// else if pinching
			else
			{
				// find new delta
				Vector2 nextDistance = Input.touches[0].position-Input.touches[1].position;
				// Subtracting each touch's delta gives last frame's positions, so the magnitude
				// difference is how far the fingers spread this frame.
				Vector2 currDistance = (Input.touches[0].position-Input.touches[0].deltaPosition) - (Input.touches[1].position-Input.touches[1].deltaPosition);
				// The clamp keeps the accumulated pinch within ±m_MoveSpeed. With speed 8 the
				// value stays between -8 and 8, and the speed scales the step again below.
				m_PinchValue = Mathf.Clamp(m_PinchValue+(nextDistance.magnitude-currDistance.magnitude), -m_MoveSpeed, m_MoveSpeed);
			}

			// convert to vector
			return new Vector3(0, 0, 1) * m_PinchValue * m_FakeDeltaTime * m_MoveSpeed * .5F;
		}

		return Vector3.zero;
	}

	public Vector2 GetRotationDelta()
	{
		// check for single finger swipe
		if(Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved)
		{
			// Scaled by real frame time, so a 10-pixel swipe over a 0.02 s frame gives a 0.2 input
			// before the rotation speed is applied.
			return (Input.touches[0].deltaPosition * m_FakeDeltaTime);
		}

		return Vector2.zero;
	}
}
