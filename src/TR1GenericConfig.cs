using UnityEngine;



public class TR1GenericConfig : SelnoRelGlobalConfig
{
	public static TR1GenericConfig Instance{get; private set;}
	
	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(Instance != this)
		{
			Destroy(gameObject);
		}
	}
	
	void OnDestroy()
	{
		if(Instance == this)
		{
			Instance = null;
		}
	}

	protected override void _ConfigLoaded ()
	{
		base._ConfigLoaded ();

		// iOS verification
		if (ConfigKeyValues.ContainsKey("iOSReceiptVerification"))
		{
			bool lIOSReceiptVerification = (bool)ConfigKeyValues["iOSReceiptVerification"];
			IOSInAppPurchasePlatform.UseVerification = lIOSReceiptVerification;
		}

#if UNITY_ANDROID
		// Android verification
		if (ConfigKeyValues.ContainsKey("AndroidReceiptVerification"))
		{
			bool lPlayReceiptVerification = (bool)ConfigKeyValues["AndroidReceiptVerification"];
			GooglePlayInAppPurchasePlatform.UseVerification = lPlayReceiptVerification;
		}
#endif
	}
}
