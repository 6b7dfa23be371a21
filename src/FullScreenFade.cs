/*
 * Fades a full-screen sprite to or from black or white with one alpha tween: fade-in plays the
 * tween forward over a transparent colour, and fade-out plays it in reverse over an opaque colour.
 * FadeComplete waits one frame, clears the active flag, hides the tween's object after a fade-out
 * and then runs the stored callback. Until then, Update re-enables the tween whenever it gets
 * switched off. Only one callback is held, so starting a new fade replaces the previous fade's
 * callback.
 */
using UnityEngine;
using System.Collections;

public class FullScreenFade : SingletonMonoBehaviour<FullScreenFade>
{
	[SerializeField]
	private TweenAlpha		m_AlphaTweener;
	
	[SerializeField]
	private UISprite		m_TargetSprite;
	
	private System.Action	m_Callback;
	private bool			m_IsFadeOut;
	private bool			m_ShouldBeActive;
	
	public bool FadeInProgress { get { return m_AlphaTweener.enabled; } }
	
	private void Update()
	{
		if (m_ShouldBeActive == true && m_AlphaTweener.enabled == false)
		{
			m_AlphaTweener.enabled = true;
		}
	}
	
	private void FadeIn(System.Action lCallback, bool lIgnoreTimeScale = true)
	{
		m_AlphaTweener.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
		
		m_Callback = lCallback;
		
		m_AlphaTweener.ignoreTimeScale = lIgnoreTimeScale;
		m_AlphaTweener.PlayForward();
		// The direction is set before the reset, so the reset starts from the end that matches the
		// direction just chosen.
		m_AlphaTweener.ResetToBeginning();
		
		m_IsFadeOut = false;
		m_ShouldBeActive = true;
	}
	
	private void FadeOut(System.Action lCallback, bool lIgnoreTimeScale = true)
	{
		this.gameObject.SetActive(true);
		
		m_Callback = lCallback;
		
		m_AlphaTweener.ignoreTimeScale = lIgnoreTimeScale;
		m_AlphaTweener.PlayReverse();
		m_AlphaTweener.ResetToBeginning();
		
		m_IsFadeOut = true;
		m_ShouldBeActive = true;
	}
	
	public void FadeInBlack(System.Action lCallback, bool lIgnoreTimeScale = true)
	{
		// The RGB value picks black or white, while the tween itself drives alpha.
		m_TargetSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		FadeIn(lCallback, lIgnoreTimeScale);
	}
	
	public void FadeOutBlack(System.Action lCallback, bool lIgnoreTimeScale = true)
	{
		m_TargetSprite.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
		FadeOut(lCallback, lIgnoreTimeScale);
	}
	
	public void FadeInWhite(System.Action lCallback, bool lIgnoreTimeScale = true)
	{
		m_TargetSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		FadeIn(lCallback, lIgnoreTimeScale);
	}
	
	public void FadeOutWhite(System.Action lCallback, bool lIgnoreTimeScale = true)
	{
		m_TargetSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		FadeOut(lCallback, lIgnoreTimeScale);
	}
	
	public void FadeComplete()
	{
		StartCoroutine(_FrameDelayCallback());
	}
	
	public IEnumerator _FrameDelayCallback()
	{
		yield return null;
		
		m_ShouldBeActive = false;
		
		// Only a fade-out hides the tween's object; after a fade-in the sprite stays visible.
		if (m_IsFadeOut == true)
		{
			m_AlphaTweener.gameObject.SetActive(false);
		}
		
		if (m_Callback != null)
		{
			m_Callback();
		}
	}
}
