/*
 * Shows the stored audio and tutorial settings in the settings panel and writes the player's
 * changes back. Three static properties wrap User.Instance settings by key, and each getter stores
 * a default on first read so GetSetting always finds a value. OnEnable copies those values and the
 * FB login state into the widgets, and the change handlers write widget values back through the
 * same properties. Volume changes also tell the audio code to reapply its maximum volume.
 */
using UnityEngine;

public class SettingsMenu : FadeableMenu<SettingsMenu>
{
	[SerializeField] private UISlider			m_MusicVolumeSlider;
	[SerializeField] private UISlider			m_SFXVolumeSlider;
	[SerializeField] private MiderelUIToggle		m_TutorialToggle;
	[SerializeField] private MiderelUIToggle		m_FacebookToggle;
	[SerializeField] private UILabel			m_BambooLabel;

	/// <summary>
	/// The getter is not read-only: the first read stores Constants.DefaultMusicVolume under
	/// "MusicVolume", so the key exists from then on.
	/// </summary>
	public static float MusicVolume
	{
		get
		{
			if( !User.Instance.HasSetting( "MusicVolume" ) )
			{
				User.Instance.SetSetting( "MusicVolume", Constants.DefaultMusicVolume );
			}
			
			float val = 0.0f;
			User.Instance.GetSetting( "MusicVolume", out val );
			return val;
		}
		set
		{
			User.Instance.SetSetting( "MusicVolume", value );
		}
	}
	
	public static float SFXVolume
	{
		get
		{
			if( !User.Instance.HasSetting( "SFXVolume" ) )
			{
				User.Instance.SetSetting( "SFXVolume", Constants.DefaultSfxVolume );
			}
			
			float val = 0.0f;
			User.Instance.GetSetting( "SFXVolume", out val );
			return val;
		}
		set
		{
			User.Instance.SetSetting( "SFXVolume", value );
		}
	}

	/// <summary>
	/// Defaults to true on first read, so the tutorial stays on until the player switches it off.
	/// </summary>
	public static bool ShowTutorial
	{
		get
		{
			if( !User.Instance.HasSetting( "ShowTutorial" ) )
			{
				User.Instance.SetSetting( "ShowTutorial", true );
			}
			
			bool retVal = false;
			User.Instance.GetSetting( "ShowTutorial", out retVal );
			return retVal;
		}
		set
		{
			User.Instance.SetSetting( "ShowTutorial", value );
		}
	}

	/// <summary>
	/// Runs each time the panel is activated, so the widgets are refreshed from storage on every
	/// open.
	/// </summary>
	void OnEnable( )
	{
		m_MusicVolumeSlider.value 	= MusicVolume;
		m_SFXVolumeSlider.value 	= SFXVolume;
		m_TutorialToggle.value 		= ShowTutorial;
		// This toggle follows the live FB login state, not a stored setting.
		m_FacebookToggle.value		= FB.IsLoggedIn;
		
		string label = "Ver: 1.03.02.1801, Config: Android";
		
		m_BambooLabel.text = label;	
	}
	
	public void OnMusicVolumeChanged( )
	{
		MusicVolume = m_MusicVolumeSlider.value;
		// The new volume is stored before the audio manager is told to update.
		AudioManager.Instance.UpdateMaxVolume( true );
	}

	public void OnSFXVolumeChanged( )
	{
		SFXVolume = m_SFXVolumeSlider.value;
		AudioCue.UpdateMaxVolume( );
	}

    public void OnTutorialToggleChanged( )
    {
        ShowTutorial = m_TutorialToggle.value;
    }

    /// <summary>
    /// Switching off always logs out; switching on starts a login only when not already logged in.
    /// A failed login shows the returned error text in a popup.
    /// </summary>
    public void OnFacebookToggleChanged( )
    {
        if( !m_FacebookToggle.value )
        {
			FacebookLoginManager.Instance.Logout();
		}
		else if( !FB.IsLoggedIn )
		{
			FacebookLoginManager.Instance.Login( delegate( bool lSuccess, string lError )
			{
				if( !lSuccess )
				{
					MessagePopup.ShowMessage( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.menu_store_error )
											 , lError
					                         , LocalisationManager.Instance.GetLocalisation( LocalisationEnum.menu_store_ok ) );
				}
			} );
        }
    }
	
	public void RestorePurchasesPressed( )
	{
		AudioManager.Instance.PlayCue( AudioCueName.menu_select );
		Unibiller.restoreTransactions();
	}
	
	public void StatsPressed()
	{
		AudioManager.Instance.PlayCue( AudioCueName.menu_select );
		
		UIPanel panel = UIController.Instance.GetPanel( "PlayerStats" );
		
		// Passes this menu's GameObject name to the stats panel, then logs a metrics event.
		panel.GetComponent<PlayerStats>( ).Show( name );
	
		MetricsManager.LogEvent( "Stats Viewed" );
	}
	
	public void CreditsPressed( )
	{
		AudioManager.Instance.PlayCue( AudioCueName.menu_select );
		
		UIPanel panel = UIController.Instance.GetPanel( "Credits" );
		panel.GetComponent<Credits>( ).Show( name );
	}
}
