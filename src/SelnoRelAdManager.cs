/*
 * Implements the ad manager contract by forwarding each call to the shared FFAdverts singleton. It
 * reports NotReady itself when a sector is unavailable, and reloads the priority list on resume.
 */
using UnityEngine;

public class SelnoRelAdManager : IAdManager
{
	private static bool _IsVideoAvailable = false;
	
	public SelnoRelAdManager()
	{
        Debug.Log("[Advert]Setting up the advert plugins with FFAdverts from SelnoRelAdManager");
	}
	
	public static bool IsVideoAvailable
	{
		get
		{
			return _IsVideoAvailable;
		}
	}
	
	/// <summary>
	/// Only resuming (paused false) does anything; pausing is ignored.
	/// </summary>
	public void handleActiveStateChange( bool paused )
	{
		if( paused == false )
		{
			SingletonMonoBehaviour<FFAdverts>.Instance.GetOrLoadPriorityList();
		}
	}

    public bool isAdSectorAvailable( MiderelAdverts.AdSector sector )
	{
		return SingletonMonoBehaviour<FFAdverts>.Instance.isSectorAvailable( sector );
	}

    /// <summary>
    /// Availability is checked first, so an unavailable sector calls back NotReady rather than
    /// being triggered. A null callback is allowed.
    /// </summary>
    public void showAd( MiderelAdverts.AdSector sector, System.Action<FFAdverts.AdDisplayResult> callback )
	{
		if( SingletonMonoBehaviour<FFAdverts>.Instance.isSectorAvailable( sector ) )
		{
			SingletonMonoBehaviour<FFAdverts>.Instance.triggerSector( sector, callback );
		} else {
			if( callback != null )
				callback( FFAdverts.AdDisplayResult.NotReady );
		}
	}
	
	private static void _OnWarningDismissed()
	{
		FFTapJoy.Instance.ShowOfferWall( BuildConfig.GetData( "TapjoyNonRewardedCurrency" ), null );
	}
}
