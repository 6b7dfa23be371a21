/*
 * Adapts Unity Ads to IAdProvider for rewarded video from one zone. Init starts Unity Ads only on
 * supported platforms. showAd stores the caller's callback and plays the zone, and
 * adDisplayCallback maps the Unity Ads result onto FFAdverts.AdDisplayResult.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class FFUnityAds : MonoBehaviour, IAdProvider
{
	private string _zoneId;

    private System.Action<FFAdverts.AdDisplayResult> _callback;
    
    private bool _isEnabled = true;
	
	public static FFUnityAds Instance { get; private set; }

    /// <summary>
    /// Only the first call creates and initialises the component; later calls return Instance and
    /// ignore their ids.
    /// </summary>
    public static FFUnityAds GetOrCreateGameObject(string appId, string zoneId, Transform parent)
	{
        if (Instance == null)
        {
            Debug.Log("FNAP - GetOrCreate FFUnityAds");
            GameObject FFUnityAdsGO = new GameObject("FFUnityAds");

            Instance = FFUnityAdsGO.AddComponent<FFUnityAds>();

            Instance.Init(appId, zoneId);
            FFUnityAdsGO.transform.parent = parent;

            Debug.Log("FNAP - GetOrCreate FFUnityAds Complete");
		}
		
		return Instance;
	}
    
    private void Init(string appId, string zoneId)
	{
        Debug.Log("FNAP - FFUnityAds Init");

        // On an unsupported platform _zoneId stays unset, but isAvailable returns false on the
        // isSupported check before reading it.
        if (Advertisement.isSupported)
        {
            _zoneId = zoneId;
            Advertisement.allowPrecache = true;

            Advertisement.Initialize(appId, false);
        }

        Debug.Log("FNAP - FFUnityAds Init Complete");
	}
	
	public string getName()
	{
		return "UnityAds";
	}

	public bool isAvailable(FFAdSector.AdType type)
	{
        if (!_isEnabled)
            return false;

        if (type == FFAdSector.AdType.REWARDED_VIDEO)
            return Advertisement.isSupported && Advertisement.isReady(_zoneId);

        //Unity doesn't have interstitials
		return false;
	}

	public void showAd(FFAdSector.AdType type, System.Action<FFAdverts.AdDisplayResult> callback)
	{
		if (isAvailable(type))
		{	
			_callback = callback;
			Advertisement.Show(_zoneId, new ShowOptions { pause=true, resultCallback=adDisplayCallback });
		}
		else
		{
			// A disabled, unready or interstitial request is answered NotReady at once, without
			// calling Unity Ads.
			if (callback != null)
				callback(FFAdverts.AdDisplayResult.NotReady);
		}
	}

    /// <summary>
    /// Finished becomes Complete, and Failed and Skipped keep their meaning; nothing is called when
    /// no callback was stored.
    /// </summary>
    private void adDisplayCallback(ShowResult result)
	{    
		if (_callback != null)
		{
			switch (result){
			case ShowResult.Failed:
				_callback(FFAdverts.AdDisplayResult.Failed);
				break;
			case ShowResult.Finished:
				_callback(FFAdverts.AdDisplayResult.Complete);
				break;
			case ShowResult.Skipped:
				_callback(FFAdverts.AdDisplayResult.Skipped);
				break;
			}
		}
        
        
	}

    public bool isEnabled()
    {
        return _isEnabled;
    }

    public void setEnabled(bool lEnabled)
    {
        _isEnabled = lEnabled;
    }
}
