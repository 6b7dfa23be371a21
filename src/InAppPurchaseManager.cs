using UnityEngine;

public class InAppPurchaseManager : MonoBehaviour
{
	private static GenericInAppPurchasePlatform _instance;

	public static GenericInAppPurchasePlatform Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(GenericInAppPurchasePlatform)) as GenericInAppPurchasePlatform;
			}
			return _instance;
		}
	}

	public delegate void PreparationCompleteDelegate();
	public delegate void PurchaseSuccessDelegate(string productId, string countryCode, double price, string receipt, string signature);
	public delegate void PurchaseFailureDelegate();

	private void Awake()
	{
		// Added first so the Instance lookup below can find it.
#if UNITY_ANDROID
		gameObject.AddComponent<GooglePlayInAppPurchasePlatform> ();
#endif

		// If Google Play was not found, the generic platform is added so Instance stays non-null.
		if (Instance == null)
		{
			Debug.Log("InAppPurchaseManager: Falling back on Generic IAPs Platform. IAPS will not function.");
			gameObject.AddComponent<GenericInAppPurchasePlatform>();
		}
	}
}
