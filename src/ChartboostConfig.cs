/*
 * Lazily created singleton that looks up a Java bridge instance once and forwards the ad network's
 * app id and signature strings to it.
 */
using UnityEngine;

public class ChartboostConfig
{
	private static readonly string AndroidBridge = "com.supersonic.unity.androidbridge.AndroidBridge";
	
	private static ChartboostConfig mInstance = null;
	private static AndroidJavaObject _androidBridge;
		
	public static ChartboostConfig Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new ChartboostConfig();
			}
			
			return mInstance;
		}
	}
	
	public ChartboostConfig ()
	{
		// Runs on first Instance access. The class wrapper is disposed after the lookup, while the
		// returned bridge object stays in the static field for later calls.
		using( var androidBridge = new AndroidJavaClass(AndroidBridge) ) {
			_androidBridge = androidBridge.CallStatic<AndroidJavaObject>("getInstance");
		}
	}
	
	public void setAppId(string appId) {
		_androidBridge.Call("setChartboostAppId", appId);
	}
	
	public void setAppSignature(string appSignature) {
		_androidBridge.Call("setChartboostAppSignature", appSignature);
	}
}
