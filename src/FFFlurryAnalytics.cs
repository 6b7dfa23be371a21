/*
 * Exposes the analytics half of FFFlurry under its own name: each method forwards to the FFFlurry
 * method of the same name with the same arguments, so initialising here also subscribes FFFlurry's
 * ad event handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class FFFlurryAnalytics : object
{
    #region Public_Function_Defenition
    public static void initialise(string appId)
    {
        FFFlurry.initialise(appId);
    }

	/// <summary>
	/// Forwards to FFFlurry.startSession, whose body is empty, so a session is started only by
	/// initialise.
	/// </summary>
	public static void startSession()
    {
        FFFlurry.startSession();
    }

    public static void endSession()
    {
        FFFlurry.endSession();
    }

	public static void logEvent(string eventName, bool isTimed = false)
    {
        FFFlurry.logEvent(eventName, isTimed);
    }

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
    {
        FFFlurry.logEvent(eventName, parameters, isTimed);
    }

	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters = null)
    {
        FFFlurry.endTimedEvent(eventName, parameters);
    }

    public static void setAge(int age)
    {
        FFFlurry.setAge(age);
    }
    #endregion
}
