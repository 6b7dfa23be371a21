/*
 * Sends gameplay and store events to Flurry and Google Analytics and writes readable copies of
 * many of them to SelsaVan.Log. Start creates the Google Analytics component and the pending-timer
 * table, so any call that touches either one needs Start to have run first. Flurry times events
 * itself, but Google timing is handled here: LogEvent with lIsTimed records a start tick under the
 * event name, and EndTimedEvent removes it and sends the elapsed whole seconds. Pausing the app
 * stops the Google session, and resuming starts it again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MetricsManager : SingletonMonoBehaviour<MetricsManager>
{
    /// <summary>
    /// Static, so every caller shares the one component created in Start; it is null until then.
    /// </summary>
    private static GoogleAnalyticsV3 m_GoogleAnalytics;

    /// <summary>
    /// Start data of open Google timed events, keyed by event name, so only one timed event per
    /// name can be open at a time.
    /// </summary>
    private static Dictionary<string, MetricsManager.GaTimedEventData> m_GaTimedEventsPending;

    private void Start()
    {
        MetricsManager.m_GaTimedEventsPending = new Dictionary<string, MetricsManager.GaTimedEventData>();
        GameObject gameObject = new GameObject("GAv3");
        MetricsManager.m_GoogleAnalytics = gameObject.AddComponent<GoogleAnalyticsV3>();
        string data = BuildConfig.GetData("GoogleAnalyticsID");
        MetricsManager.m_GoogleAnalytics.productName = BuildConfig.GetData("GoogleAnalyticsName");
        MetricsManager.m_GoogleAnalytics.logLevel = GoogleAnalyticsV3.DebugMode.WARNING;
        // The one tracking ID from the build config is used for Android, iOS and every other
        // platform.
        MetricsManager.m_GoogleAnalytics.androidTrackingCode = (MetricsManager.m_GoogleAnalytics.IOSTrackingCode = (MetricsManager.m_GoogleAnalytics.otherTrackingCode = data));
        MetricsManager.m_GoogleAnalytics.bundleIdentifier = "com.garlavio.hugotrollrace2";
        MetricsManager.m_GoogleAnalytics.bundleVersion = BuildConfig.Version;
        MetricsManager.m_GoogleAnalytics.StartSession();
        SelsaVan.Log("[Metrics]GoogleAnalytics object created and set up.", false);
        FFFlurryAnalytics.initialise(BuildConfig.GetData("FlurryKey"));
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and with false on return, so
    /// Google sessions cover only foreground time.
    /// </summary>
    private void OnApplicationPause(bool lPaused)
    {
        if (lPaused)
        {
            MetricsManager.m_GoogleAnalytics.StopSession();
        }
        else
        {
            MetricsManager.m_GoogleAnalytics.StartSession();
        }
    }

    private void OnDispose()
    {
        MetricsManager.m_GoogleAnalytics.StopSession();
        MetricsManager.m_GoogleAnalytics.Dispose();
    }

    /// <summary>
    /// Flurry always receives the event, timed or not, even when lLogGoogle is false. For Google a
    /// plain event is sent at once with the name as its category, while a timed one is only
    /// recorded here and sent by EndTimedEvent.
    /// </summary>
    public static void LogEvent(string lEventName, bool lIsTimed = false, bool lLogGoogle = true)
    {
        FFFlurryAnalytics.logEvent(lEventName, lIsTimed);
        if (lLogGoogle)
        {
            if (lIsTimed)
            {
                // A second start under an open name is logged as an error and the first start tick
                // is kept, although Flurry has already been told of the second start.
                if (MetricsManager.m_GaTimedEventsPending.ContainsKey(lEventName))
                {
                    SelsaVan.LogError("[Metrics]Unable to start timed event, time event with this name already pending, end that timed event first.", false);
                }
                else
                {
                    Dictionary<string, MetricsManager.GaTimedEventData> dictionary = MetricsManager.m_GaTimedEventsPending;
                    string key = lEventName;
                    MetricsManager.GaTimedEventData gaTimedEventData = new MetricsManager.GaTimedEventData();
                    gaTimedEventData.eventParams = null;
                    // Ticks are 100-nanosecond units of local time, which EndTimedEvent divides by
                    // TicksPerSecond.
                    gaTimedEventData.startTick = DateTime.Now.Ticks;
                    dictionary.Add(key, gaTimedEventData);
                }
            }
            else
            {
                MetricsManager.m_GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(lEventName));
            }
        }
        SelsaVan.Log(string.Format("[Metrics] {0} {1}", lEventName, lIsTimed ? " Timed Begin..." : string.Empty), false);
    }

    /// <summary>
    /// Parameterised events go to Flurry only, not to Google. More than 10 parameters aborts before
    /// anything is sent, while values over 255 characters are only reported and the event is still
    /// sent.
    /// </summary>
    public static void LogEventWithParameters(string lEventName, Dictionary<string, string> lParameters, bool lIsTimed = false)
    {
        if (lParameters.Count > 10)
        {
            Debug.LogError("Max parameters for flurry (10) exceeded for event:" + lEventName + " Parameter count:" + lParameters.Count);
            return;
        }
        foreach (KeyValuePair<string, string> keyValuePair in lParameters)
        {
            if (keyValuePair.Value.Length > 255)
            {
                Debug.LogError(string.Concat(new object[]
                {
                    "Event parameter length is longer than 255! Parameter: ",
                    keyValuePair.Key,
                    " Value Length:",
                    keyValuePair.Value.Length,
                    " Value:\"",
                    keyValuePair.Value,
                    "\""
                }));
            }
        }
        FFFlurryAnalytics.logEvent(lEventName, lParameters, lIsTimed);
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(string.Format("[Metrics] {0} parameters:\n", lEventName));
        foreach (KeyValuePair<string, string> keyValuePair2 in lParameters)
        {
            stringBuilder.AppendLine(string.Format("{0} \t: {1}", keyValuePair2.Key, keyValuePair2.Value));
        }
        SelsaVan.Log(stringBuilder.ToString(), false);
    }

    public static void LogGoogleEvent(string lEventName, string lAction, long lValue = 0L)
    {
        MetricsManager.LogGoogleEvent(lEventName, lAction, lAction, lValue);
    }

    /// <summary>
    /// Action, label and value reach both services: as three string parameters for Flurry and as a
    /// full Google event. The shorter overload passes the action as the label as well.
    /// </summary>
    public static void LogGoogleEvent(string lEventName, string lAction, string lLabel, long lValue = 0L)
    {
        Dictionary<string, string> lParameters = new Dictionary<string, string>
        {
            {
                "Action",
                lAction
            },
            {
                "Label",
                lLabel
            },
            {
                "Value",
                lValue.ToString()
            }
        };
        FFFlurryAnalytics.logEvent(lEventName, lParameters, false);
        MetricsManager.m_GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(lEventName).SetEventAction(lAction).SetEventLabel(lLabel).SetEventValue(lValue));
        SelsaVan.Log(string.Format("[Metrics] {0} parameters:\n Action:{1}\n Label:{2}\n Value:{3}", new object[]
        {
            lEventName,
            lAction,
            lLabel,
            lValue
        }), false);
    }

    /// <summary>
    /// Flurry is told the event ended whether or not a Google start tick exists. The elapsed time
    /// is truncated to whole seconds, so a start 2.9 s ago gives 2.
    /// </summary>
    public static void EndTimedEvent(string lEventName, Dictionary<string, string> lParameters = null)
    {
        FFFlurryAnalytics.endTimedEvent(lEventName, lParameters);
        if (MetricsManager.m_GaTimedEventsPending.ContainsKey(lEventName))
        {
            MetricsManager.GaTimedEventData gaTimedEventData = MetricsManager.m_GaTimedEventsPending[lEventName];
            MetricsManager.m_GaTimedEventsPending.Remove(lEventName);
            long elapsedSeconds = (DateTime.Now.Ticks - gaTimedEventData.startTick) / TimeSpan.TicksPerSecond;
            if (lParameters != null)
            {
                // LogEvent always stores eventParams as null, so only lParameters fill this list,
                // with later values replacing earlier ones of the same key.
                if (gaTimedEventData.eventParams == null)
                {
                    gaTimedEventData.eventParams = new Dictionary<string, string>();
                }
                foreach (KeyValuePair<string, string> keyValuePair in lParameters)
                {
                    if (gaTimedEventData.eventParams.ContainsKey(keyValuePair.Key))
                    {
                        gaTimedEventData.eventParams[keyValuePair.Key] = keyValuePair.Value;
                    }
                    else
                    {
                        gaTimedEventData.eventParams.Add(keyValuePair.Key, keyValuePair.Value);
                    }
                }
            }
            if (gaTimedEventData.eventParams != null)
            {
                // Google receives one timing hit per parameter, named by its key and labelled by
                // its value, all with the same interval; two parameters send two hits.
                foreach (KeyValuePair<string, string> keyValuePair2 in gaTimedEventData.eventParams)
                {
                    MetricsManager.m_GoogleAnalytics.LogTiming(new TimingHitBuilder().SetTimingCategory(lEventName).SetTimingName(keyValuePair2.Key).SetTimingLabel(keyValuePair2.Value).SetTimingInterval(elapsedSeconds));
                }
            }
            else
            {
                MetricsManager.m_GoogleAnalytics.LogTiming(new TimingHitBuilder().SetTimingCategory(lEventName).SetTimingInterval(elapsedSeconds));
            }
        }
        else
        {
            SelsaVan.LogError("[Metrics]Unable to end timed event, no event with this name in pending list.", false);
        }
        if (lParameters == null)
        {
            SelsaVan.Log(string.Format("[Metrics] ... {0} ended.", lEventName), false);
            return;
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(string.Format("[Metrics] ... {0} ended with parameters:\n", lEventName));
        foreach (KeyValuePair<string, string> keyValuePair3 in lParameters)
        {
            stringBuilder.AppendLine(string.Format("{0} \t: {1}", keyValuePair3.Key, keyValuePair3.Value));
        }
        SelsaVan.Log(stringBuilder.ToString(), false);
    }

    public static void SetAge(int age)
    {
        FFFlurryAnalytics.setAge(age);
    }

    /// <summary>
    /// Purchases go to Flurry only. value.ToString() uses the current culture, so the decimal
    /// separator can differ between devices.
    /// </summary>
    public static void LogStorePurchase(string productName, string currency, double value)
    {
        string lEventName = "StorePurchase";
        Dictionary<string, string> lParameters = new Dictionary<string, string>
        {
            {
                "Product",
                productName
            },
            {
                "Currency",
                currency
            },
            {
                "Value",
                value.ToString()
            }
        };
        FFFlurryAnalytics.logEvent(lEventName, lParameters, false);
    }

    public static void SetUserData(string userID, int rank, int friendCount)
    {
    }

    /// <summary>
    /// Only writes to the log; neither analytics service is called.
    /// </summary>
    public static void GlobalStatS(string lEventName, Dictionary<string, int> lParameters = null)
    {
        if (lParameters != null)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(string.Format("[Metrics] GLOBAL {0} parameters:\n", lEventName));
            foreach (KeyValuePair<string, int> keyValuePair in lParameters)
            {
                stringBuilder.AppendLine(string.Format("{0} \t: {1}", keyValuePair.Key, keyValuePair.Value));
            }
            SelsaVan.Log(stringBuilder.ToString(), false);
            return;
        }
        SelsaVan.Log("[Metrics] GLOBAL " + lEventName, false);
    }

    /// <summary>
    /// Because of Conditional, calls to this method compile only in editor builds. It round-trips
    /// the parameters through JSON and logs each key or value that matches no original key or
    /// value; the key and value need not come from the same pair.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void ValidateJSONConversion(Dictionary<string, string> parameters)
    {
        bool valid = true;
        string json = Prime31.JsonExtensions.toJson(parameters);
        Dictionary<string, object> dictionary = Prime31.JsonExtensions.dictionaryFromJson(json);
        foreach (KeyValuePair<string, object> keyValuePair in dictionary)
        {
            // A value that comes back as something other than a string becomes null here and
            // counts as not found unless an original value is null.
            string jsonValue = keyValuePair.Value as string;
            string jsonKey = keyValuePair.Key;
            bool valueFound = false;
            bool keyFound = false;
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                if (parameter.Value == jsonValue)
                {
                    valueFound = true;
                }
                if (parameter.Key == jsonKey)
                {
                    keyFound = true;
                }
            }
            if (!valueFound || !keyFound)
            {
                if (!valueFound && !keyFound)
                {
                    Debug.LogError("Malformed dictionary to json conversion. Malformed Key:" + jsonKey + " Malformed Value:" + jsonValue);
                }
                else if (!keyFound)
                {
                    Debug.LogError("Malformed dictionary to json conversion. Valid Key:" + jsonKey + " Malformed Value:" + jsonValue);
                }
                else if (!valueFound)
                {
                    Debug.LogError("Malformed dictionary to json conversion. Malformed Key:" + jsonKey + " Valid Value:" + jsonValue);
                }
                valid = false;
            }
        }
    }

    /// <summary>
    /// Start tick and optional parameters of one open Google timed event.
    /// </summary>
    private class GaTimedEventData
    {
        public long startTick;
        public Dictionary<string, string> eventParams;
    }
}
