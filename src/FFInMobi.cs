/*
 * Adapts the InMobi Android plugin to IAdProvider, serving interstitials and rewarded video as two
 * interstitial placements with separate ids. Init starts the SDK and requests both placements, and
 * the load and failure handlers then keep one availability flag per id. showAd plays a ready
 * placement, clears its flag and remembers one callback. The dismissal handler requests a fresh
 * load of that placement and fires the callback with Complete.
 */
using UnityEngine;
using System;

public class FFInMobi : MonoBehaviour, IAdProvider
{
	private string			_interstitialId;
	private string			_videoId;
	
	private bool			_interstitialAvailable;
	private bool			_videoAvailable;
	
	private bool			_interstitialFailed;
	private bool			_videoFailed;
	
	/// <summary>
	/// Holds the callback of the ad on screen; a later showAd replaces it, and dismissal clears it
	/// after one call.
	/// </summary>
	System.Action<FFAdverts.AdDisplayResult>	_callback;
	
	private bool _isEnabled = true;
	
	public static FFInMobi Instance { get; private set; }

    /// <summary>
    /// Creates the component once; repeat calls return Instance unchanged and ignore their ids.
    /// </summary>
    public static FFInMobi GetOrCreateGameObject(string interstitialId, string videoId, Transform parent)
	{
        if (Instance == null)
		{
            Debug.Log("FNAP - GetOrCreate FFInMobi");
            GameObject FFInMobiGO = new GameObject("InMobi");

            Instance = FFInMobiGO.AddComponent<FFInMobi>();
			Instance.Init(interstitialId,videoId);
			FFInMobiGO.transform.parent = parent;

            Debug.Log("FNAP - GetOrCreate FFInMobi Complete");
        }
        return Instance;
	}
	
    private void Init(string interstitialId, string videoId)
	{
        Debug.Log("FNAP - FFInMobi Init");
		
		// Both placements stay unavailable until a load handler reports them cached.
		_interstitialAvailable = false;
		_videoAvailable = false;

        _interstitialId = interstitialId;
        _videoId = videoId;
			
		Debug.Log("[FFAdverts] inmobi initialise android");
        InMobiAndroid.init(interstitialId, null);
		Debug.Log("[FFAdverts] inmobi initialise done. loading interstitials");
			
		InMobiAndroid.loadInterstitial(interstitialId);
        InMobiAndroid.loadInterstitial(videoId);
		Debug.Log("[FFAdverts] inmobi initialise load interstitial calls made");
        Debug.Log("FNAP - FFInMobi Init Complete");
	}
	
	public string getName()
	{
		return "InMobi";
	}

	public bool isAvailable(FFAdSector.AdType type)
	{
        if (_isEnabled)
        {
            // A failed load is asked for again the next time the placement is queried.
            if (type == FFAdSector.AdType.INTERSTITIAL && _interstitialFailed)
            {
                _interstitialFailed = false;
                InMobiAndroid.loadInterstitial(_interstitialId);
            }
            else if (type == FFAdSector.AdType.REWARDED_VIDEO && _videoFailed)
            {
                _videoFailed = false;
                InMobiAndroid.loadInterstitial(_videoId);
            }

            if (type == FFAdSector.AdType.INTERSTITIAL)
                return _interstitialAvailable;

            if (type == FFAdSector.AdType.REWARDED_VIDEO)
                return _videoAvailable;
        }

        return false;
	}

	/// <summary>
	/// The flag is cleared right after showing, so the same cached ad is not offered again until a
	/// reload succeeds; a disabled or unready provider answers NotReady at once.
	/// </summary>
	public void showAd(FFAdSector.AdType type, System.Action<FFAdverts.AdDisplayResult> callback)
	{
		if (isAvailable(type))
		{
			_callback = callback;
			
			if (type == FFAdSector.AdType.INTERSTITIAL)
			{
				InMobiAndroid.showInterstitial(_interstitialId);
				_interstitialAvailable = false;
			}
			else if (type == FFAdSector.AdType.REWARDED_VIDEO)
			{
				InMobiAndroid.showInterstitial(_videoId);
				_videoAvailable = false;
			}
		}
		else
		{
			if (callback != null)
				callback(FFAdverts.AdDisplayResult.NotReady);
		}
	}
	
	
	/** Custom actions **/
	
	private void onInterstitialLoaded(string adId)
	{
		Debug.Log("[FFAdverts] inmobi ad cached: " + adId);
		
		// An id that matches neither placement leaves both flags unchanged.
		if (adId.Equals(_interstitialId))
		{
			_interstitialAvailable = true;
		}
		else if (adId.Equals(_videoId))
		{
			_videoAvailable = true;
		}
	}
	
	
	private void onInterstitialFailed(string adId)
	{
		Debug.Log("[FFAdverts] inmobi cache failed: " + adId);
		
		if (adId.Equals(_interstitialId))
		{
			_interstitialAvailable = false;
			_interstitialFailed = true;
		}
		else if (adId.Equals(_videoId))
		{
			_videoAvailable = false;
			_videoFailed = true;
		}
	}

	
	private void onInterstitialDisplayed(string adId)
	{
		Debug.Log("[FFAdverts] inmobi ad displayed");
	}
	
	
	private void onInterstitialDismissed(string adId)
	{
		Debug.Log("[FFAdverts] inmobi ad dismissed");
		
		// Reloads whichever placement was dismissed, so it becomes available again once it is
		// cached.
		InMobiAndroid.loadInterstitial(adId);
		
		if (_callback != null)
		{
			_callback(FFAdverts.AdDisplayResult.Complete);
			_callback = null;
		}
	}
	
	
	private void onInterstitialPressed(string adId)
	{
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
