/*
 * Wraps the AdMob interstitial API as an IAdProvider that serves only interstitials.
 * GetOrCreateGameObject creates the single instance, and Init requests the first interstitial and
 * subscribes to load events, which are only logged. showAd reports Complete as soon as the display
 * call is made and sets _shown, so OnApplicationPause asks for a new interstitial whenever the app
 * resumes afterwards.
 */
using UnityEngine;
using System;
using Prime31;

public class FFAdMob : MonoBehaviour, IAdProvider
{
    // Interface
    public static FFAdMob Instance { get; private set; }

    public static FFAdMob GetOrCreateGameObject(string appID, Transform parent)
    {
        // Only the first call creates the object; later calls return it and ignore appID.
        if (Instance == null)
        {
            Debug.Log("FNAP - GetOrCreate FFAdMob");
            GameObject lGo = new GameObject("AdMob");
            Instance = lGo.AddComponent<FFAdMob>();
            Instance.Init(appID);
            lGo.transform.parent = parent;
            Debug.Log("FNAP - GetOrCreate FFAdMob Complete");
        }
        return Instance;
    }

    // Impl
    private string _adId;
    private bool _shown;
    private bool _isEnabled = true;
    
    private void Init(string appID)
    {
        Debug.Log("FNAP - FFAdMob Init");
        _adId = appID;
        // The same appID is passed as both arguments of requestInterstital.
        AdMob.requestInterstital(appID, appID);
        AdMob.interstitialReceivedAdEvent += Instance.onInterstitialReceived;
        AdMob.interstitialFailedToReceiveAdEvent += Instance.onInterstitialFailed;
        Debug.Log("FNAP - FFAdMob Init Complete");
    }

    private void OnApplicationPause(bool lPaused)
    {
        // _shown is never cleared, so after the first display every resume requests a fresh
        // interstitial.
        if (!lPaused && _shown)
        {
            Debug.Log("[FFAdverts] AdMob advert shown, requesting fresh cache.");
            AdMob.requestInterstital(_adId, _adId);
        }
    }

    public string getName()
    {
        return "AdMob";
    }

    public bool isAvailable(FFAdSector.AdType type)
    {
        if (_isEnabled && type == FFAdSector.AdType.INTERSTITIAL)
        {
            // Readiness comes solely from the SDK; no local load flag is kept.
            return AdMob.isInterstitalReady();
        }

        return false;
    }

    public void showAd(FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback)
    {
        if (isAvailable(type))
        {
            AdMob.displayInterstital();
            _shown = true;
            if (callback != null)
            {
                // The result is Complete immediately after displayInterstital returns, not when
                // the ad is dismissed.
                callback(FFAdverts.AdDisplayResult.Complete);
            }
        }
        else
        {
            if (callback != null)
            {
                callback(FFAdverts.AdDisplayResult.NotReady);
            }
        }
    }

    private void onInterstitialReceived()
    {
        Debug.Log("[FFAdverts] AdMob interstitial received");
    }

    private void onInterstitialFailed(string error)
    {
        Debug.Log("[FFAdverts] AdMob interstitial failed");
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
