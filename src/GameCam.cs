/*
 * Drives the game camera in LateUpdate from a target point, a target rotation, an offset along the
 * camera's own axes and a field of view. SetCamera sets all of these at once. Position changes
 * only the target and rotation, so the turn eases in. BlendCamera moves the offset and field of
 * view over a set time, and Shake adds random jitter that fades out. Each frame the final pose is
 * also written into Billboard's static fields. A registered toggle pauses time and hands control
 * to FreeCam, and LateUpdate leaves the camera alone while delta time is zero.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCam : SingletonMonoBehaviour<GameCam>
{
	private float m_FreeCamTimeScale;

	private void Awake() 
	{
		base.Awake();
		_camera = GetComponent<Camera>();
		_trans = transform;
		_currentRotation = _trans.rotation;

		// add an option to toggle freecam
		SelsaVan.AddFunction(-1, "Toggle Freecam", _ToggleFreeCam);
	}
	
	private void LateUpdate() 
	{
		// don't update anything if time isn't progressing
		if(Time.deltaTime > 0)
		{
			if(_blendCurrent > 0)
			{
				// The blend counts down, so percent falls from 1 to 0, and lerping from target
				// toward start by percent moves the value from start to target. Example: with a
				// time of 0.25, after 0.1 s percent is 0.6, so the offset is 40% of the way from
				// start to target.
				_blendCurrent -= Time.deltaTime;
				_blendCurrent = Mathf.Clamp(_blendCurrent, 0, float.MaxValue);
				
				float percent = _blendCurrent / _blendTime;
				
				_currentOffset = Vector3.Lerp(_blendTargetOffset, _blendStartOffset, percent);
				_currentFov = Mathf.Lerp(_blendTargetFov, _blendStartFov, percent);
			}

			float system_offsetDamp = 6f;
			{
				// Each frame closes delta time times 6 of the remaining angle, about 0.1 at 60
				// fps, so the turn slows as it nears the target.
				_currentRotation = Quaternion.Slerp(_currentRotation, _targetRotation, Time.deltaTime * system_offsetDamp);
			}
			_trans.rotation = _currentRotation;
			// The offset uses the axes of the new rotation, before the look-down tilt is applied.
			_trans.position = _target + _trans.right * _currentOffset.x + _trans.up * _currentOffset.y + _trans.forward * _currentOffset.z;
	        _camera.fieldOfView = _currentFov;
			
			// Jitter shrinks in a straight line with the remaining shake time. The guard avoids
			// dividing by zero.
			float shakePercent = _totalShakeTime > 0 ? (_shakeTime / _totalShakeTime) : 0;
			float randX = UnityEngine.Random.Range(-_shakeIntensityX, _shakeIntensityX) * shakePercent;
			float randY = UnityEngine.Random.Range(-_shakeIntensityY, _shakeIntensityY) * shakePercent;
			_trans.position += _trans.right * randX + _trans.up * randY;
	        // The tilt is applied after positioning, so it changes only where the camera looks.
	        // Rotation is reset from _currentRotation every frame, so the tilt does not build up.
	        _trans.Rotate(Vector3.right, Constants.CameraLookDown, Space.Self);
			
			_shakeTime -= Time.deltaTime;
			_shakeTime = Mathf.Clamp(_shakeTime, 0,float.MaxValue);

			// update billboard data
			Billboard.s_Direction = _trans.rotation;
			Billboard.s_CameraPosition = _trans.position;
			Billboard.s_CameraView = _trans.forward.normalized;
		}
	}

	private void _ToggleFreeCam()
	{
		if(FreeCam.Instance != null && FreeCam.Instance.gameObject.activeInHierarchy)
		{
			// The saved scale comes back only if time is still paused, so a scale changed while in
			// free cam is kept.
			if(Time.timeScale == 0)
				Time.timeScale = m_FreeCamTimeScale;

			FreeCam.Deactivate();
			_camera.enabled = true;
		}
		else
		{
			m_FreeCamTimeScale = Time.timeScale;
			// A time scale of zero also makes LateUpdate skip its work, which freezes the game
			// camera where it is.
			Time.timeScale = 0;

			FreeCam.Activate();
			_camera.enabled = false;
		}
	}
	
	public void Shake(float time, float intensityX, float intensityY)
	{
		_shakeTime = time;
		_totalShakeTime = time;
		_shakeIntensityX = intensityX;
		_shakeIntensityY = intensityY;
	}
	
	public void Position(Vector3 target, Quaternion targetRotation)
	{
		_target = target;
		_targetRotation = targetRotation;
	}
	
	public void SetCamera(Vector3 target, Quaternion targetRotation, Vector3 offset, float fov)
	{
		_blendCurrent = 0;
		
		_target = target;
		_targetRotation = targetRotation;
		// The current rotation is set too, so there is no slerp toward the new rotation.
		_currentRotation = _targetRotation;
		_currentOffset = offset;
		_currentFov = fov;
	}
	
	public void BlendCamera(Vector3 offset, float fov, float time = 0.25f)
	{
		_blendStartOffset = _currentOffset;
		_blendStartFov = _currentFov;

		_blendTargetOffset = offset;
		_blendTargetFov = fov;
		
		_blendTime = time;
		_blendCurrent = _blendTime;

		// A time of zero or less applies the values at once. With _blendCurrent at 0, LateUpdate
		// skips the blend, so percent never divides by a zero time.
		if(time <= 0)
		{
			_blendCurrent = 0;
			_currentOffset = offset;
			_currentFov = fov;
		}
	}

	private Camera 	_camera;
	private float 	_shakeIntensityX 	= 0;
	private float 	_shakeIntensityY 	= 0;
	private float	_shakeTime 			= 0;
	private float	_totalShakeTime 	= 1;
	private Transform _trans 			= null;

	private Vector3		_target				= Vector3.zero;
	private Quaternion 	_targetRotation 	= Quaternion.identity;
	private Quaternion 	_currentRotation	= Quaternion.identity;

	public Vector3	_currentOffset		= new Vector3(0,Constants.CameraOffsetY,Constants.CameraOffsetZ);
	[SerializeField]
	private Vector3	_blendStartOffset	= Vector3.zero;
	[SerializeField]
	private Vector3	_blendTargetOffset	= Vector3.zero;
	private float	_currentFov			= Constants.FieldOfView;
	private float	_blendStartFov		= 0;
	private float	_blendTargetFov		= 0;
	[SerializeField]
	private float	_blendCurrent		= 0;
	[SerializeField]
	private float 	_blendTime			= 1;
}
