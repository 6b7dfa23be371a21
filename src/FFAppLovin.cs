/*
 * Wraps the AppLovin SDK as an IAdProvider for interstitials and rewarded video. Init preloads one
 * ad of each kind and registers for SDK events, which arrive as strings in
 * onAppLovinEventReceived. That handler keeps the _hasInterstitial and _hasVideo load flags,
 * reloads after failed loads and closes, and resolves the callback stored by showAd once. showAd
 * clears the matching load flag, so the same ad is not reported available again until a new load
 * event arrives.
 */
using UnityEngine;
using System;

public class FFAppLovin : MonoBehaviour, IAdProvider
{
    // Interface
    public static FFAppLovin Instance { get; private set; }

    public static FFAppLovin GetOrCreateGameObject( string appId, Transform parent )
    {
        // Only the first call creates the object; later calls return it and ignore appId.
        if( Instance == null )
        {
            Debug.Log("FNAP - GetOrCreate FFAppLovin");
            GameObject lGo = new GameObject("FFAppLovin");
            Instance = lGo.AddComponent<FFAppLovin>();
            Instance.Init( appId );
            lGo.transform.parent = parent;
            Debug.Log("FNAP - GetOrCreate FFAppLovin Complete");
        }
        
        return Instance;
    }

    // Impl
    private const string INTERSTITIAL_LOADED              = "LOADEDINTER";
    private const string INTERSTITIAL_FAILED              = "LOADINTERFAILED";

    private const string REWARDED_INTERSTITIAL_LOADED     = "LOADEDREWARDED";
    private const string REWARDED_INTERSTITIAL_FAILED     = "LOADREWARDEDFAILED";

    private const string INTERSTITIAL_DISPLAYED           = "DISPLAYEDINTER";
    private const string REWARDED_INTERSTITIAL_DISPLAYED  = "DISPLAYEDREWARDED";
    private const string INTERSTITIAL_CLICKED             = "CLICKED";
    private const string INTERSTITIAL_CLOSED              = "HIDDENINTER";
    private const string REWARDED_INTERSTITIAL_CLOSED     = "HIDDENREWARDED";

    private const string REWARDED_INTERSTITIAL_STARTED    = "VIDEOBEGAN";
    private const string REWARDED_INTERSTITIAL_STOPPED    = "VIDEOSTOPPED";

    private const string REWARDED_INTERSTITIAL_REWARDED   = "REWARDAPPROVED";
    private const string REWARDED_INTERSTITIAL_REJECTED   = "REWARDREJECTED";
    private const string REWRDED_INTERSTITIAL_TIMEOUT     = "REWARDTIMEOUT";
    private const string REWARDED_INTERSTITIAL_SKIPPED    = "USERCLOSEDEARLY";

    private const string REWARDED_INTERSTITAL_INFO        = "REWARDINFOAPPROVED";

    /// <summary>
    /// Holds the callback of the ad being shown; it is cleared after its one result, and a new
    /// showAd replaces it.
    /// </summary>
    private System.Action<FFAdverts.AdDisplayResult> _callback;

    private bool _hasInterstitial;
    private bool _hasVideo;
    private bool _isEnabled = true;

    private void Init( string appId )
    {
        Debug.Log("FNAP - FFAppLovin Init");
        AppLovin.InitializeSdk();
        _hasInterstitial = false;
        _hasVideo = false;

        // Grab preloaded interstitial
        AppLovin.PreloadInterstitial();

        // Preload the rewarded Interstitial ad so it can be shown on user engagement.
        AppLovin.LoadRewardedInterstitial();

        // This is so we receive event callbacks in onAppLovinEventReceived
        AppLovin.SetUnityAdListener( "FFAppLovin" );
        Debug.Log("FNAP - FFAppLovin Init Complete");
    }

    public string getName()
    {
        return "AppLovin";
    }

    public bool isAvailable( FFAdSector.AdType type )
    {
        if( _isEnabled )
        {
            if( type == FFAdSector.AdType.INTERSTITIAL )
            {            
                // The SDK's check and a load event seen since the last show are both needed.
                return AppLovin.HasPreloadedInterstitial() && _hasInterstitial;
            }
            else if( type == FFAdSector.AdType.REWARDED_VIDEO )
            {
                // Check with the SDK if a rewarded interstitial is available to be shown
                return AppLovin.IsIncentInterstitialReady() && _hasVideo;
            }
        }

        return false;
    }

    public void showAd( FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback )
    {
        if( isAvailable( type ) )
        {
            // Stored before showing so that the result events that follow can find it.
            _callback = callback;
            if( type == FFAdSector.AdType.INTERSTITIAL )
            {
                AppLovin.ShowInterstitial();
                // Clearing the flag makes isAvailable return false until the next load event, even
                // if the SDK already reports an ad.
                _hasInterstitial = false;
            }
            else if( type == FFAdSector.AdType.REWARDED_VIDEO )
            {
                AppLovin.ShowRewardedInterstitial();
                _hasVideo = false;
            }
        }
        else
        {
            if( callback != null )
            {
                callback( FFAdverts.AdDisplayResult.NotReady );
            }
        }
    }
    
    private void onAppLovinEventReceived( string ev )
    {
        Debug.Log("[FFAdverts] AppLovin Event: "+ev);
        // The checks run in order and the first constant found in the event string wins, so a new
        // constant must not be a substring of an event checked earlier.
        if( ev.Contains( INTERSTITIAL_LOADED ) )
        {
            _hasInterstitial = true;
        }
        else if( ev.Contains( INTERSTITIAL_FAILED ) ) 
        {
            _hasInterstitial = false;
            // A failed load is retried immediately with a new request.
            AppLovin.PreloadInterstitial();
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_LOADED ) )
        {
            _hasVideo = true;
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_FAILED) )
        {
            _hasVideo = false;
            AppLovin.LoadRewardedInterstitial();
        }
        else if( ev.Contains( INTERSTITIAL_DISPLAYED )  )
        {
            if( _callback != null )
            {
                // Interstitials count as Complete as soon as they are displayed, without waiting
                // for the close.
                _callback( FFAdverts.AdDisplayResult.Complete );
                _callback = null;
            }
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_DISPLAYED ) )
        {
            //noh-op
        }
        else if( ev.Contains( INTERSTITIAL_CLICKED ) )
        {
            //noh-op
        }
        else if( ev.Contains( INTERSTITIAL_CLOSED ) ) 
        {
            // A new ad is requested on close or on a failed load, so the next one starts loading
            // after this one is dismissed.
            AppLovin.PreloadInterstitial();
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_CLOSED ) )
        {
            // Closing a rewarded ad requests the next one.
            AppLovin.LoadRewardedInterstitial();
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_STARTED ) )
        {
            //noh-op
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_STOPPED ) )
        {
            //noh-op
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_REWARDED ) )
        {
            // Rewarded results map as follows: approved gives Complete, rejected or timed out
            // gives Failed, and closed early gives Skipped; the callback is cleared after any of
            // these.
            if( _callback != null )
            {
                _callback( FFAdverts.AdDisplayResult.Complete );
                _callback = null;
            }
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_REJECTED ) )
        {
            if( _callback != null )
            {
                _callback( FFAdverts.AdDisplayResult.Failed );
                _callback = null;
            }
        }
        else if( ev.Contains( REWRDED_INTERSTITIAL_TIMEOUT ) )
        {
            if( _callback != null )
            {
                _callback( FFAdverts.AdDisplayResult.Failed );
                _callback = null;
            }
        }
        else if( ev.Contains( REWARDED_INTERSTITIAL_SKIPPED ) )
        {
            if( _callback != null )
            {
                _callback( FFAdverts.AdDisplayResult.Skipped );
                _callback = null;
            }
        }
        else if( ev.Contains( REWARDED_INTERSTITAL_INFO ) )
        {
            //noh-op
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
