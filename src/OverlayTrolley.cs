/*
 * Lets the player turn the trolley by dragging. A drag disables the rotation tween and sets the Y
 * angle directly, clamped between the tween's from and to Y values. When the drag stops, the tween
 * is re-enabled after five seconds, unless a new drag cancels that wait first.
 */
using System.Collections;
using UnityEngine;

public class OverlayTrolley : SingletonMonoBehaviour<OverlayTrolley>
{
	private const float	RETURN_DELAY = 5.0f;

	[SerializeField]
	private TweenRotation	m_RotationTweener;
	
	[SerializeField]
	private TrolleyModel	m_TrolleyModel;
	
	public TrolleyModel Model { get { return m_TrolleyModel; } }
	
	private void OnEnable()
	{
		if (m_RotationTweener != null)
		{
			m_RotationTweener.enabled = true;
		}
	}
	
	// Rotate this trolley by given amount
	public void RotateFromDrag(Vector2 lDragVector)
	{
		StopCoroutine("_RestartAutoRotation");
		
		// Scale drag vector so mouse movement leads to something reasonable.
		lDragVector *= 0.4f;
		
		m_RotationTweener.enabled = false;
		Vector3 lNewRot = m_Transform.localEulerAngles;
		// For example, a drag of x = 50 becomes 20 after scaling, which lowers Y by 20 degrees
		// before the clamp.
		lNewRot.y = Mathf.Clamp(lNewRot.y - lDragVector.x, m_RotationTweener.from.y, m_RotationTweener.to.y); 
		m_Transform.localEulerAngles = lNewRot;
	}
	
	public void DragStopped()
	{
		StartCoroutine("_RestartAutoRotation");
	}
	
	private IEnumerator _RestartAutoRotation()
	{
		yield return new WaitForSeconds(RETURN_DELAY);
		m_RotationTweener.enabled = true;
	}
}
