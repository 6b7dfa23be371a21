/*
 * Keeps static state for two ad spaces, an interstitial and a rewarded video, on top of the
 * FlurryAndroid calls, and also forwards analytics calls. initialise subscribes the handlers to
 * FlurryAndroidManager events once and starts the session. setAdSpaces and cacheAdverts fetch ads,
 * and the receive and fail handlers keep the availability flags current. showAd stores one caller
 * callback and displays an ad. The dismissal, video-complete and render-failed events then meet in
 * OnAdReallyComplete, which reports Complete or Failed once and asks FFFlurryAds.Instance to
 * recache.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using BrivaRo.Adverts;

public class FFFlurry : object
{
    /// <summary>
    /// Once render failures reach this count, rewarded video reports unavailable; the count is set
    /// to 0 only by the first initialise.
    /// </summary>
    private const int MAX_RENDER_FAILS = 2;
    private const long REQUEST_TIMEOUT = 5000L;
    #region Private_Variable_Declaration
    private static bool _initialised = false;
    private static bool _interstitialAvailable;
    private static string _interstitialSpace;
    private static bool _videoWatched;
    private static bool _videoAvailable;
    private static string _videoSpace;
    /// <summary>
    /// Set by a render failure or by a video ending unwatched; it decides Failed versus Complete in
    /// OnAdReallyComplete and is cleared by showAd.
    /// </summary>
    private static bool _videoErrorOccurred;
    /// <summary>
    /// A rewarded video is finished only when both the complete and the dismissed events have
    /// arrived, in either order; these two flags record which have arrived.
    /// </summary>
    private static bool _videoCompleteCallbackDone;
    private static bool _videoDismissedCallbackDone;
    private static int _renderFailCount;
    private static Action<AdvertDisplayResult> _callback;
    #endregion
    #region Public_Function_Definition
    /// <summary>
    /// Guarded so repeated calls, including those through FFFlurryAnalytics, subscribe the handlers
    /// once, and events are not handled twice.
    /// </summary>
    public static void initialise(string appId)
    {
        if(!_initialised)
        {
            _initialised = true;

            _interstitialAvailable = false;
            _videoAvailable = false;
            _renderFailCount = 0;
			_videoErrorOccurred = false;

			FlurryAndroidManager.onAdClosedEvent += onAdDismissed;
			FlurryAndroidManager.adAvailableForSpaceEvent += onAdAvailableForSpace;
			FlurryAndroidManager.adNotAvailableForSpaceEvent += onAdNotAvailableForSpace;
			FlurryAndroidManager.onApplicationExitEvent += onAdWillLeaveApplication;
			FlurryAndroidManager.onRenderFailedEvent += onRenderFailed;
			FlurryAndroidManager.spaceDidFailToReceiveAdEvent += onFailedToReceiveAd;
			FlurryAndroidManager.spaceDidReceiveAdEvent += onReceivedAd;
			FlurryAndroidManager.onVideoCompletedEvent += onVideoComplete;

            FlurryAndroid.onStartSession(appId, true, false);
        }
    }

    /// <summary>
    /// Availability is cleared because flags for the old spaces no longer apply; fetching starts
    /// here only when FFFlurryAds.Instance exists, otherwise cacheAdverts must be called later.
    /// </summary>
    public static void setAdSpaces(string interstitialSpace, string videoSpace)
    {
        _interstitialSpace = interstitialSpace;
        _videoSpace = videoSpace;
        _interstitialAvailable = false;
        _videoAvailable = false;

        if (FFFlurryAds.Instance != null)
        {
            cacheAdverts();
        }
    }

    /// <summary>
    /// Example: after two render failures _renderFailCount is 2, which is at least
    /// MAX_RENDER_FAILS, so RewardedVideo is unavailable even when an ad is cached.
    /// </summary>
    public static bool isAvailable(FFAdSector.AdType type)
    {
        if (type == FFAdSector.AdType.Interstitial)
        {
            return _interstitialAvailable;
        }
        else if (type == FFAdSector.AdType.RewardedVideo)
        {
            if (_renderFailCount >= MAX_RENDER_FAILS)
                return false;
            return _videoAvailable;
        }
        return false;
    }

    /// <summary>
    /// The availability flag is cleared before display so the same cached ad is not shown twice; a
    /// new one is flagged by onReceivedAd after a recache. Only one callback is kept, so a second
    /// showAd before completion replaces the first. When nothing is ready the callback gets
    /// NotReady at once and no state changes.
    /// </summary>
    public static void showAd(FFAdSector.AdType type, Action<AdvertDisplayResult> callback)
    {
        if (isAvailable(type))
        {
            _callback = callback;
            if (type == FFAdSector.AdType.Interstitial)
            {
                _interstitialAvailable = false;
                _videoErrorOccurred = false;
                FlurryAndroid.displayAd(_interstitialSpace, FlurryAdSize.FULLSCREEN, REQUEST_TIMEOUT);
            }
            else if (type == FFAdSector.AdType.RewardedVideo)
            {
                _videoErrorOccurred = false;
                _videoWatched = false;
                _videoCompleteCallbackDone = false;
                _videoDismissedCallbackDone = false;
                _videoAvailable = false;
                FlurryAndroid.displayAd(_videoSpace, FlurryAdSize.FULLSCREEN, REQUEST_TIMEOUT);
            }
        }
        else if (callback != null)
        {
            callback (AdvertDisplayResult.NotReady);
        }
    }

    public static void cacheAdverts()
    {
        FlurryAndroid.fetchAdsForSpace(_interstitialSpace, FlurryAdSize.FULLSCREEN);
        FlurryAndroid.fetchAdsForSpace(_videoSpace, FlurryAdSize.FULLSCREEN);
    }
    #endregion

    #region Flurry Callback Functions

    public static void onAdWillLeaveApplication(string adSpace)
    {
    }

    /// <summary>
    /// Counts towards MAX_RENDER_FAILS and ends the current ad as Failed.
    /// </summary>
    public static void onRenderFailed(string adSpace)
    {
        _videoErrorOccurred = true;
        _renderFailCount++;
        OnAdReallyComplete(adSpace);
    }

    /// <summary>
    /// An interstitial ends on dismissal alone, with the space name compared ignoring case. A video
    /// ends here only if its complete event already arrived. Otherwise the wait goes to
    /// FFFlurryAds.Instance.StartAdDismissedDelayedResponse, and OnDelayedDismissResponseComplete
    /// ends the video if it is called later.
    /// </summary>
    public static void onAdDismissed(string adSpace)
    {
        _videoDismissedCallbackDone = true;
        if (adSpace.Equals(_interstitialSpace, StringComparison.OrdinalIgnoreCase) || (_videoCompleteCallbackDone && _videoDismissedCallbackDone))
        {
            OnAdReallyComplete(adSpace);
        }
        else
        {
            FFFlurryAds.Instance.StartAdDismissedDelayedResponse ();
        }
    }

    /// <summary>
    /// Mirrors onAdDismissed and marks the video watched. Example: complete first defers; the later
    /// dismissal sees both flags and reports Complete, unless a render failure set the error flag.
    /// </summary>
    public static void onVideoComplete(string adSpace)
    {
        _videoWatched = true;
        _videoCompleteCallbackDone = true;
        if (adSpace.Equals(_interstitialSpace, StringComparison.OrdinalIgnoreCase) || (_videoCompleteCallbackDone && _videoDismissedCallbackDone))
        {
            OnAdReallyComplete(adSpace);
        }
        else
        {
            FFFlurryAds.Instance.StartAdDismissedDelayedResponse ();
        }
    }

    /// <summary>
    /// A video space ending without the complete event counts as failed; this comparison is
    /// case-sensitive, unlike the interstitial checks. The callback is cleared after its single
    /// call, so a later arrival on another path, such as the delayed response, reports nothing more
    /// but still requests a recache.
    /// </summary>
    public static void OnAdReallyComplete(string lAdSpace)
    {
        if (lAdSpace.Equals (_videoSpace) && !_videoWatched)
        {
            _videoErrorOccurred = true;
        }
        if (_callback != null)
        {
            _callback(_videoErrorOccurred ? AdvertDisplayResult.Failed : AdvertDisplayResult.Complete);
            _callback = null;
        }
        if (FFFlurryAds.Instance != null)
        {
            FFFlurryAds.Instance.DelayedRecache(lAdSpace);
        }
    }

    public static void OnDelayedDismissResponseComplete ()
    {
        OnAdReallyComplete (_videoSpace);
    }

    /// <summary>
    /// Marks a known space unavailable and schedules a retry fetch through DelayedRecache when
    /// FFFlurryAds.Instance exists; other space names are ignored.
    /// </summary>
    public static void onFailedToReceiveAd(string adSpace)
    {
        if(adSpace.Equals(_interstitialSpace))
        {
            _interstitialAvailable = false;
            if(FFFlurryAds.Instance != null)
            {
                FFFlurryAds.Instance.DelayedRecache(_interstitialSpace);
            }
        }
        else if(adSpace.Equals(_videoSpace))
        {
            _videoAvailable = false;
            if(FFFlurryAds.Instance != null)
            {
                FFFlurryAds.Instance.DelayedRecache(_videoSpace);
            }
        }
    }

    /// <summary>
    /// The interstitial space is checked first, so if both spaces had the same name only the
    /// interstitial flag would be set.
    /// </summary>
    public static void onReceivedAd(string adSpace)
    {
        if(adSpace.Equals(_interstitialSpace))
        {
            _interstitialAvailable = true;
        }
        else if(adSpace.Equals(_videoSpace))
        {
            _videoAvailable = true;
        }
    }

    public static void onAdAvailableForSpace(string adSpace)
    {

    }

    public static void onAdNotAvailableForSpace(string adSpace)
    {
    }
    #endregion

    public static void startSession()
    {
    }

    public static void endSession()
    {
        FlurryAndroid.onEndSession();
    }

    public static void logEvent(string eventName, bool isTimed = false)
    {
        FlurryAndroid.logEvent(eventName, isTimed);
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
    {
        FlurryAndroid.logEvent(eventName, parameters, isTimed);
    }

    /// <summary>
    /// A null dictionary selects the FlurryAndroid overload that takes no parameters.
    /// </summary>
    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters = null)
    {
        if (parameters == null)
        {
            FlurryAndroid.endTimedEvent(eventName);
        }
        else
        {
            FlurryAndroid.endTimedEvent(eventName, parameters);
        }
    }

    public static void setAge(int age)
    {
        FlurryAndroid.setAge(age);
    }

    #region Debug_Mode
    /// <summary>
    /// Calls to these methods are removed at compile time unless the DEBUG_ADVERTS symbol is
    /// defined.
    /// </summary>
    [Conditional("DEBUG_ADVERTS")]
    private static void DebugLog(string lLog)
    {
        UnityEngine.Debug.Log(string.Format("[Advert]{0}", lLog));
    }
    [Conditional("DEBUG_ADVERTS")]
    private static void DebugLogWarning(string lLog)
    {
        UnityEngine.Debug.LogWarning(string.Format("[Advert]{0}", lLog));
    }
    [Conditional("DEBUG_ADVERTS")]
    private static void DebugLogError(string lLog)
    {
        UnityEngine.Debug.LogError(string.Format("[Advert]{0}", lLog));
    }
    #endregion
}
