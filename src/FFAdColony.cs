/*
 * Wraps the AdColony SDK as an IAdProvider that serves only rewarded video from a single zone.
 * GetOrCreateGameObject builds the one instance and calls Init, which configures the SDK and hooks
 * its availability and video-result callbacks. isAvailable combines the flag those callbacks keep
 * with the SDK's own zone check. showAd stores the caller's callback before starting playback, and
 * onVideoResult reports the outcome through triggerCallback.
 */
using UnityEngine;
using System;

public class FFAdColony : MonoBehaviour, IAdProvider
{
	// Interface
	public static FFAdColony Instance { get; private set; }

	public static FFAdColony GetOrCreateGameObject( string appVersion, string appID, string zoneID, Transform parent )
	{
		// Only the first call creates and configures the object; later calls return the existing
		// instance and ignore their arguments.
		if( Instance == null )
		{
			Debug.Log("FNAP - GetOrCreate FFAdColony");
			GameObject lGo = new GameObject("FFAdColony");
			Instance = lGo.AddComponent<FFAdColony>();
			Instance.Init( appVersion, appID, zoneID );
			lGo.transform.parent = parent;
			Debug.Log("FNAP - GetOrCreate FFAdColony Complete");
		}
		
		return Instance;
	}
	
	
	// Impl
	private string _zoneId;
	private bool _adAvailable;
	private bool _isEnabled = true;
	private Action<FFAdverts.AdDisplayResult> _callback;
	
	private void Init( string appVersion, string appID, string zoneID ) 
	{
		Debug.Log("FNAP - FFAdColony Init");
		_adAvailable = false;
		_zoneId = zoneID;
		AdColony.Configure( appVersion, appID, new[] { zoneID } );
		// These are plain assignments rather than +=, so they replace any handler set on the SDK
		// before.
		AdColony.OnAdAvailabilityChange = onAdAvailabilityChanged;
		AdColony.OnV4VCResult = onVideoResult;
		Debug.Log("FNAP - AdColony Init Complete");
	}
	
	public string getName()
	{
		return "AdColony";
	}
	
	public bool isAvailable( FFAdSector.AdType type )
	{
		if( _isEnabled && type == FFAdSector.AdType.REWARDED_VIDEO )
		{
			// _adAvailable starts false in Init and is only set by the SDK's availability
			// callback, so that flag and the SDK zone check must both be true.
			return _adAvailable && AdColony.IsV4VCAvailable( _zoneId );
		}
		
		return false;
	}
	
	public void showAd( FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback )
	{
		if( isAvailable( type ) )
		{
			// A second showAd before the result arrives replaces this stored callback, and the
			// earlier one is never invoked.
			_callback = callback;
			AdColony.ShowV4VC( false, _zoneId);
		}
		else
		{
			// When not ready the caller's callback is told directly; any callback stored
			// earlier is left untouched.
			if( callback != null )
			{
				callback( FFAdverts.AdDisplayResult.NotReady );
			}
		}
	}
	
	
	// Impl
	private void onAdAvailabilityChanged( bool available, string zoneId )
	{
		Debug.Log("[FFAdverts] AdColony ad available: " + available);
		_adAvailable = available;
	}
	
	private void onVideoResult( bool succeeded, string currencyName, int reward )
	{
		// The currency name and reward amount are ignored; only success or failure reaches the
		// caller.
		if( succeeded )
		{
			triggerCallback( FFAdverts.AdDisplayResult.Complete );
		}
		else
		{
			triggerCallback( FFAdverts.AdDisplayResult.Failed );
		}
	}
	
	private void triggerCallback( FFAdverts.AdDisplayResult result )
	{
		if( _callback != null )
		{
			_callback( result );
			// Clearing after the call means each show reports at most one result.
			_callback = null;
		}
	}

    // Can I have an advert?
    public bool isEnabled()
    {
        return _isEnabled;
    }

    // Sets the advert-enabled setting
    public void setEnabled( bool lEnabled )
    {
        _isEnabled = lEnabled;
    }

    
}
