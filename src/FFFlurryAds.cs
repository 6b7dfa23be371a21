/*
 * Wraps the FFFlurry calls as one IAdProvider component. GetOrCreateGameObject builds a single
 * child object, passes it the app id and both ad spaces, and keeps it as Instance. Availability
 * and display are both handed to FFFlurry, and availability is also gated by an enable flag that
 * can be switched at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public class FFFlurryAds : MonoBehaviour, IAdProvider
{
	private bool _isEnabled = true;
	
	public static FFFlurryAds Instance { get; private set; }

    /// <summary>
    /// Only the first call creates anything; later calls return the existing Instance and ignore
    /// their arguments, so the ids in use are those from the first call.
    /// </summary>
    public static FFFlurryAds GetOrCreateGameObject(string appId,string interstitialSpace,string videoSpace,Transform parent)
	{
        if (Instance == null)
		{
            Debug.Log("FNAP - GetOrCreate FFFlurryAds");
			
			GameObject FFFlurryAdsGO = new GameObject("FFFlurryAds");

			Instance = FFFlurryAdsGO.AddComponent<FFFlurryAds>();
            Instance.Init(appId, interstitialSpace, videoSpace);
			FFFlurryAdsGO.transform.parent = parent;
            Debug.Log("FNAP - GetOrCreate FFFlurryAds Complete");
        }
		
		return Instance;
	}
    
    private void Init(string appId, string interstitialSpace, string videoSpace)
	{
        Debug.Log("FNAP - FFFlurryAds Init Complete");
        FFFlurry.initialise(appId);
        FFFlurry.setAdSpaces(interstitialSpace, videoSpace);

        Debug.Log("FNAP - FFFlurryAds Init Complete");
	}

	public string getName()
	{
		return "Flurry";
	}

	/// <summary>
	/// A disabled provider reports unavailable without asking FFFlurry.
	/// </summary>
	public bool isAvailable(FFAdSector.AdType type)
	{
        if (_isEnabled)
            return FFFlurry.isAvailable(type);

        return false;
	}

	/// <summary>
	/// Passes the callback straight to FFFlurry; this method does not check the enable flag itself.
	/// </summary>
	public void showAd(FFAdSector.AdType type, System.Action<FFAdverts.AdDisplayResult> callback)
	{
        FFFlurry.showAd(type, callback);
	}
	
    public static void LogEventWithParameters(string lEvent, Dictionary< string, string > lParams, bool lIsTimed)
    {

    }

    public static void LogEvent(string lLogEvent, bool lIsTimed)
    {
    }

    public static void EndTimedEvent(string lEventName)
    {
    }

    public static void EndTimedEvent(string lEventName, Dictionary< string, string > lParams)
    {
    }

    public static void SetAge(int lAge)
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
