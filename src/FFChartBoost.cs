/*
 * Wraps the Chartboost SDK as an IAdProvider for interstitials and rewarded video, using one named
 * location for each. Init registers handlers for interstitial, more-apps and rewarded events and
 * asks the SDK to cache one interstitial and one video. showAd stores the caller's callback, and
 * the dismissal handlers report the result and recache. onRewardedVideoCompleted records whether
 * the reward was earned before the video is dismissed. Availability is read from the SDK's cache,
 * with no local load flags.
 */
using UnityEngine;
using System;

public class FFChartBoost : MonoBehaviour, IAdProvider 
{
    // Interface
    public static FFChartBoost Instance { get; private set; }

    public static FFChartBoost GetOrCreateGameObject( string appId, string signature, Transform parent )
    {
        // Only the first call creates the object; later calls return it and ignore appId and
        // signature.
        if( Instance == null )
        {
            Debug.Log("FNAP - GetOrCreate FFChartBoost");
            GameObject lGo = new GameObject("FFChartBoost");
            Instance = lGo.AddComponent<FFChartBoost>();
            Instance.Init( appId, signature );
            lGo.transform.parent = parent;
            Debug.Log("FNAP - GetOrCreate FFChartBoost Complete");
        }
    
        return Instance;
    }

    // Impl
    private const string INTERSTITIAL_NAME = "interstitial";
    private const string VIDEO_NAME = "video";

    private Action<FFAdverts.AdDisplayResult> _callback;
    /// <summary>
    /// Set when the SDK reports a completed rewarded video, and read on dismissal to choose
    /// Complete or Skipped.
    /// </summary>
    private bool _didReceiveReward;
    private bool _isEnabled = true;

    private void Init( string appId, string signature )
    {
        Debug.Log("FNAP - FFChartBoost Init");
        Chartboost.init( appId, signature, string.Empty, string.Empty, true );
        
        ChartboostAndroid.setImpressionsUseActivities( true );
        
        // Register handler for interstial ads
        Chartboost.didCacheInterstitialEvent += onInterstitialCached;
        Chartboost.didFailToCacheInterstitialEvent += onInterstitialCacheFailed;
        Chartboost.didFinishInterstitialEvent += onInterstitialDismissed;
        
        // Register handler for more apps ads
        Chartboost.didCacheMoreAppsEvent += onMoreAppsCached;
        // The more-apps handlers only log; no more-apps ad is cached or shown here.
        Chartboost.didFailToCacheMoreAppsEvent += onMoreAppsCacheFailed;
        Chartboost.didFinishMoreAppsEvent += onMoreAppsDismissed;

        // Register handler for rewarded video ads
        Chartboost.didCacheRewardedVideoEvent += onRewardedVideoCached;
        Chartboost.didFailToLoadRewardedVideoEvent += onRewardedVideoCacheFailed;
        Chartboost.didFinishRewardedVideoEvent += onRewardedVideoDismissed;
        Chartboost.didCompleteRewardedVideoEvent += onRewardedVideoCompleted;

        // Request interstitial
        Chartboost.cacheInterstitial( INTERSTITIAL_NAME );

        // request rewarded video video
        Chartboost.cacheRewardedVideo( VIDEO_NAME );
        Debug.Log("FNAP - FFChartBoost Init Complete");
    }

    public string getName() 
    {
        return "Chartboost";
    }
    
    public bool isAvailable( FFAdSector.AdType type ) 
    {
        // If the provider is disabled, or the type is neither interstitial nor rewarded video,
        // false is returned.
        if( _isEnabled )
        {
            if( type == FFAdSector.AdType.INTERSTITIAL )
            {
                return Chartboost.hasCachedInterstitial( INTERSTITIAL_NAME );
            }
            else if( type == FFAdSector.AdType.REWARDED_VIDEO )
            {
                return Chartboost.hasCachedRewardedVideo( VIDEO_NAME );
            }
        }
    
        return false;
    }
    
    public void showAd( FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback )
    {
        if( isAvailable( type ) )
        {
            // Stored for the dismissal handler; a second showAd before dismissal replaces it.
            _callback = callback;
            if( type == FFAdSector.AdType.INTERSTITIAL )
            {
                Chartboost.showInterstitial( INTERSTITIAL_NAME );
            }
            else if( type == FFAdSector.AdType.REWARDED_VIDEO )
            {
                Chartboost.showRewardedVideo( VIDEO_NAME );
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
    
    // Handle interstitial ad callbacks
    private void onInterstitialCached( string zone )
    {
        Debug.Log("[FFAdverts] Chartboost interstitial cached");
    }
    
    private void onInterstitialCacheFailed( string zone, string error )
    {
        // Load failures are only logged; in this class a new cache request is made only on
        // dismissal.
        Debug.Log("[FFAdverts] Chartboost interstitial failed: " + error );
    }
    
    private void onInterstitialDismissed( string zone, string reason )
    {
        Debug.Log("[FFAdverts] Chartboost interstitial dismissed: " + reason);
        if( _callback != null )
        {
            // don't know how to check if user resulted early or not.
            _callback( FFAdverts.AdDisplayResult.Complete );
            _callback = null;
        }

        // always recache in case the cooldown has elapsed.
        if( !isAvailable( FFAdSector.AdType.INTERSTITIAL ) )
        {
            Chartboost.cacheInterstitial( INTERSTITIAL_NAME );
        }
    }
    
    // Handle more apps ad callbacks
    private void onMoreAppsCached( string zone )
    {
        Debug.Log("[FFAdverts] Chartboost more apps cached");
    }
    
    private void onMoreAppsCacheFailed( string zone, string error )
    {
        Debug.Log("[FFAdverts] Chartboost more apps failed: " + error);
    }
    
    private void onMoreAppsDismissed( string zone, string reason )
    {
        Debug.Log("[FFAdverts] Chartboost more apps dismissed: " + reason);
    }

    // Handle rewarded video callbacks
    private void onRewardedVideoCached( string zone )
    {
        Debug.Log("[FFAdverts] Chartboost rewarded video cached");
    }
    
    private void onRewardedVideoCacheFailed( string zone, string error )
    {
        Debug.Log("[FFAdverts] Chartboost rewarded video failed: " + error);
    }
    
    private void onRewardedVideoDismissed( string zone, string reason )
    {
        Debug.Log("[FFAdverts] Chartboost rewarded vide dismissed: " + reason);
        if( _callback != null )
        {
            // If onRewardedVideoCompleted ran before dismissal the caller gets Complete, otherwise
            // Skipped; the flag is reset together with the callback.
            _callback( _didReceiveReward ? FFAdverts.AdDisplayResult.Complete : FFAdverts.AdDisplayResult.Skipped );
            _callback = null;
            _didReceiveReward = false;
        }

        // always recache in case the cooldown has elapsed.
        if( !isAvailable( FFAdSector.AdType.REWARDED_VIDEO ) )
        {
            Chartboost.cacheRewardedVideo( VIDEO_NAME );
        }
    }
    
    private void onRewardedVideoCompleted( int reward )
    {
        Debug.Log("[FFAdverts] Chartboost rewarded video completed: " + reward );
        // This only sets the flag; the result is sent from the dismissal handler.
        _didReceiveReward = true;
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
