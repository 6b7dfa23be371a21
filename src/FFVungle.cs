/*
 * Adapts the Vungle SDK to IAdProvider for rewarded video only. Init starts the SDK and subscribes
 * four event handlers. Only the viewed event decides an outcome: it compares watched time with the
 * ad's duration and reports Complete or Failed to the callback stored by showAd.
 */
using UnityEngine;
using System;

public class FFVungle : MonoBehaviour, IAdProvider
{
	System.Action<FFAdverts.AdDisplayResult>	_callback;
	
	private bool _isEnabled = true;
	
	public static FFVungle Instance { get; private set; }

    /// <summary>
    /// The first call creates and initialises the component; later calls return Instance and ignore
    /// appId.
    /// </summary>
    public static FFVungle GetOrCreateGameObject(string appId,Transform parent)
	{
        if (Instance == null)
        {
            Debug.Log("FNAP - GetOrCreate FFVungle");
            GameObject FFVungleGO = new GameObject("FFVungle");

            Instance = FFVungleGO.AddComponent<FFVungle>();

            Instance.Init(appId);
            FFVungleGO.transform.parent = parent;

            Debug.Log("FNAP - GetOrCreate FFVungle Complete");
		}
		return Instance;
	}
	
    private void Init(string appId)
	{
        Debug.Log("FNAP - FFVungle Init");
        Vungle.init(appId, string.Empty);

        Vungle.onAdStartedEvent += new System.Action(onAdStarted);

        Vungle.onAdEndedEvent += new System.Action(onAdEnded);

        Vungle.onAdViewedEvent += new System.Action<double, double>(onAdViewed);

        Vungle.onCachedAdAvailableEvent += new System.Action(onAdCached);
        Debug.Log("FNAP - FFVungle Init Complete");
	}

	
	public string getName()
	{
		return "Vungle";
	}

	/// <summary>
	/// Availability comes from Vungle.isAdvertAvailable, and only for rewarded video on an enabled
	/// provider.
	/// </summary>
	public bool isAvailable(FFAdSector.AdType type)
	{
        if (!_isEnabled)
            return false;
        if (type == FFAdSector.AdType.REWARDED_VIDEO)
            return Vungle.isAdvertAvailable();
		
        //Vungle doesn't have an interstitial.
		return false;
	}

	/// <summary>
	/// Stores the callback before playing; a request that is not available gets NotReady
	/// immediately.
	/// </summary>
	public void showAd(FFAdSector.AdType type, System.Action<FFAdverts.AdDisplayResult> callback)
	{
		if (isAvailable(type))
		{			
			_callback = callback;
            Vungle.playAd(true, string.Empty);
		}
		else
		{
			if (callback != null)
				callback(FFAdverts.AdDisplayResult.NotReady);
		}
	}

    private void onAdStarted()
    {
        Debug.Log("[FFAdverts] Vungle ad started");
    }

    private void onAdEnded()
    {
        Debug.Log("[FFAdverts] Vungle ad ended");
    }

    /// <summary>
    /// Watched time and duration arrive as doubles from onAdViewedEvent; nothing is reported when
    /// no callback was stored.
    /// </summary>
    private void onAdViewed(double watched, double duration)
    {
        Debug.Log("[FFAdverts] Vungle ad was viewed: (Watched) " + watched + "  (duration)" + duration);
        if (_callback != null)
        {
            // Allows one second of slack: with a 30-second ad, 29.2 watched gives Complete while
            // 28.5 gives Failed.
            if (watched >= (duration - 1.0))
            {
                _callback(FFAdverts.AdDisplayResult.Complete);
            }
            else
            {
                _callback(FFAdverts.AdDisplayResult.Failed);
            }
        }
    }

    private void onAdCached()
    {
        Debug.Log("[FFAdverts] Vungle cached an ad");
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
