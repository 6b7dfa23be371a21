/*
 * When the splash sequence ends, this switches to MainMenu inside the scene named "scene", or
 * otherwise notifies the Preloader object's PreloadSceneController.
 */
using UnityEngine;

public class SplashScreens : MonoBehaviour
{
	public void SplashScreensComplete( )
	{
		if( Application.loadedLevelName.Equals("scene") )
		{
			UIController.Instance.DisplayPanel( name, false);
			UIController.Instance.DisplayPanel( "MainMenu", true);
		}
		else
		{
			// got here via preload scene
			GameObject.Find( "Preloader" ).GetComponent<PreloadSceneController>( ).SpashScreenComplete( );
		}
	}
}
