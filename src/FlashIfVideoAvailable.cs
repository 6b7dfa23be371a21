/*
 * Every two seconds, starts the sprite's alpha tween when the chosen video ad sector becomes
 * available, and stops it when the sector is not available, putting the sprite's alpha back to the
 * tween's from value. The tween's enabled flag records the current state, so each switch happens
 * only once per change.
 */
using UnityEngine;
using System.Collections;

public class FlashIfVideoAvailable : MonoBehaviour
{
	[SerializeField]
	private TweenAlpha	m_Tween;
	
	[SerializeField]
	private UISprite	m_SpriteTarget;
	
	public MiderelAdverts.AdSector		_videoSector;
	
	private void OnEnable()
	{
		// The stop before the start keeps only one _Tick loop running.
		StopCoroutine("_Tick");
		StartCoroutine("_Tick");
	}
	
	private void OnDisable()
	{
		StopCoroutine("_Tick");
	}
	
	private IEnumerator _Tick()
	{
		while(true)
		{
			if (MiderelAdverts.Instance != null)
			{
				if (MiderelAdverts.Instance.IsAdSectorAvailable(_videoSector) == true && m_Tween.enabled == false)
				{
					m_Tween.enabled = true;
				
					m_Tween.PlayForward();
				}
				else if (MiderelAdverts.Instance.IsAdSectorAvailable(_videoSector) == false && m_Tween.enabled == true)
				{
					m_Tween.enabled = false;
					
					m_SpriteTarget.alpha = m_Tween.from;
				}
			}
			
			yield return new WaitForSeconds(2.0f);
		}
	}
}
