/*
 * Opens MainMenu on Start and fades in from black. The fade helpers use the FullScreenFade
 * singleton when it exists, or else show "FadePanel" and use its FullScreenFade. When neither is
 * available, the callback runs at once, so callers still get their continuation.
 */
using UnityEngine;
using System;

public class UIController : UIBase<UIController> 
{
    [SerializeField] private AudioClip                  m_MenuMusic;

    public AudioClip MenuMusic
    {
        get
        {
            return m_MenuMusic;
        }
    }

	public override void Awake()
	{
		base.Awake( );
	}
	
	void Start( )
	{
        DisplayPanel( "MainMenu", true );
		
		if( FullScreenFade.Instance != null )
		{
			FullScreenFade.Instance.FadeOutBlack( null, false );
		}
	}

	void Update()
	{
	}
	
	public delegate void UICallback( );
	
	/// <summary>
	/// lCallback is handed to the fader, or called immediately if no fade panel could be shown.
	/// </summary>
	public void TriggerFadeIn( Action lCallback, bool lIgnoreTimeScale = true )
	{
		if( FullScreenFade.Instance != null )
		{
			FullScreenFade.Instance.FadeInBlack( lCallback, lIgnoreTimeScale );
		}
		else
		{
			UIPanel panel	= DisplayPanel( "FadePanel", true );
		
			if( panel != null )
			{
				// Assumes the fade panel carries a FullScreenFade component.
				FullScreenFade fader = panel.GetComponent< FullScreenFade >( );
				fader.FadeInBlack( lCallback, lIgnoreTimeScale );
			}
			else if( lCallback != null )
			{
				lCallback( );
			}
		}
	}
	
	public void TriggerFadeOut( Action lCallback = null, bool lIgnoreTimeScale = true )
	{
		if( FullScreenFade.Instance != null )
		{
			FullScreenFade.Instance.FadeOutBlack( lCallback, lIgnoreTimeScale );
		}
		else
		{
			UIPanel panel	= DisplayPanel( "FadePanel", true );
		
			if( panel != null )
			{
				FullScreenFade fader = panel.GetComponent< FullScreenFade >( );
				fader.FadeOutBlack( lCallback, lIgnoreTimeScale );
			}
			else if( lCallback != null )
			{
				lCallback( );
			}
		}
	}
}
