using UnityEngine;
using System.Runtime.InteropServices;
using System; 
using System.Collections;
using System.Collections.Generic;

public class FFInAppPurchaseIOS : MonoBehaviour {
	#region Member Variables
	public string[] productIDs;					// Provide this list of product ids from iTunes connect.
	private static FFInAppPurchaseIOS _instance;
	[HideInInspector]
	public bool hasCalledFetch = false;
	#endregion
	
	#region Singleton
	
	public static FFInAppPurchaseIOS Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(FFInAppPurchaseIOS)) as FFInAppPurchaseIOS;
			}
			
			return _instance;
		}
	}

	#endregion

	// Unity2D Events
	public Action OnRetrieveStoreData;
	public Action OnFailedPurchase;
	public Action<StoreItem> OnGetReceipt;
	public Action OnInvalidReciept;
	
	public List<StoreItem> storeItems;
	
	// Flag for checking to see if the app has its products for sale. 
	// This is done after the fetch happens at the beginning of execution.
	[HideInInspector]
	public bool hasStoreData { get; private set; }
	
	// Enum for receipt validation.
	public enum RecieptValidationState {
		Unchecked,
		Valid,
		Invalid
	}

	public class StoreItem {
		public string id;
		public string name;
		public string description;
		public string localizedPrice;
		public float price;
		public bool purchased;
		public string reciept;
		public RecieptValidationState recieptValidation;


		public override string ToString () {
			return "ID: "+id+"\nName: "+name+"\nDescription: "+description+"\nPrice: "+price+"\nLocalized Price: "+localizedPrice+"\nPurchasedFlag: "+purchased;
		}
	}

	private bool _needToCheckForProducts = false;
	private bool _lookoutForReceipts = false;
	
	#region iOS Native Calls
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	protected static extern void FetchStoreData ( String productIdentifiers );		// Also calls GetValidProducts
	#else
	protected static void FetchStoreData ( String productIdentifiers ) {
	}
	#endif
	
	// (Use this to see if all product data has been retrieved yet.)
	public static bool StoreDataReady () {
#if UNITY_IPHONE
		return _FetchStoreDataReady();
#else
		return true;
#endif		
	}
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern bool _FetchStoreDataReady ();
	#endif
	
	// Get details about store items.
	// (This is after validation, so all of the valid IDs incoming will have
	// matching data in these categories.)
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern int _NumberOfValidItems ();
	#endif
	public static int NumberOfValidItems () {
#if UNITY_IPHONE
		return _NumberOfValidItems();
#else
		return 0;
#endif
	}

	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreItemTitle ( int pos );
	#endif
	public static string GetStoreItemTitle ( int pos ) {

#if UNITY_IPHONE
		return _GetStoreItemTitle ( pos );
#else
		return "TITLE";
#endif
	}

	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreItemDescription ( int pos );
	#endif
	public static string GetStoreItemDescription ( int pos ) {
#if UNITY_IPHONE
		return _GetStoreItemDescription ( pos );
#else
		return "DESCRIPTION";
#endif
	}
	
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern float _GetStoreItemPrice ( int pos );
	#endif
	public static float GetStoreItemPrice ( int pos ) {
#if UNITY_IPHONE
		return _GetStoreItemPrice ( pos );
#else
		return 0;
#endif
	}

	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreItemTitle ( string itemID );
	#endif
	public static string GetStoreItemTitle ( string itemID ) {
#if UNITY_IPHONE
		return _GetStoreItemTitle ( itemID );
#else
		return "TITLE";
#endif
	}
	
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreItemDescription ( string itemID );
	#endif
	public static string GetStoreItemDescription ( string itemID ) {
#if UNITY_IPHONE
		return _GetStoreItemDescription ( itemID );
#else
		return "DESCRIPTION";
#endif
	}

	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern float _GetStoreItemPrice ( string itemID );
	#endif
	public static float GetStoreItemPrice ( string itemID ) {
#if UNITY_IPHONE
		return _GetStoreItemPrice ( itemID );
#else
		return 0;
#endif
	} 

	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreItemLocalizedPrice ( int pos );
	#endif
	public static string GetStoreItemLocalizedPrice ( int pos ) {
#if UNITY_IPHONE
		return _GetStoreItemLocalizedPrice ( pos );
#else
		return string.Empty;
#endif
	} 
	
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreItemLocalizedPrice ( string itemID );
	#endif
	public static string GetStoreItemLocalizedPrice ( string itemID ) {
#if UNITY_IPHONE
		return _GetStoreItemLocalizedPrice ( itemID );
#else
		return string.Empty;
#endif
	} 
	
	// React to purchasing (instance check does the fetch stuff). 
	// Useful commands:
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetPurchasedItemID ();
	#endif
	public static string GetPurchasedItemID () {
#if UNITY_IPHONE
		return _GetPurchasedItemID ();
#else
		return string.Empty;
#endif
	} 

	// Allows the Receipt to be managed.
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetPurchasedItemReciept ();
	#endif
	public static string GetPurchasedItemReciept () {
#if UNITY_IPHONE
		return _GetPurchasedItemReciept ();
#else
		return string.Empty;
#endif
	}
	
	// Restore Previous Purchases.
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern void _RestorePreviousPurchases ();
	#endif
	public static void RestorePreviousPurchases () {
#if UNITY_IPHONE
		_RestorePreviousPurchases ();
#endif
	}
	
	// Store Items
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreItemID ( int pos );
	#endif
	public static string GetStoreItemID ( int pos ) {
#if UNITY_IPHONE
		return _GetStoreItemID ( pos );
#else
		return string.Empty;
#endif
	} 
	
	// Security Functions
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern bool _FFInAppPurchasesEnabled ();
	#endif
	public static bool PurchasesEnabled () {
#if UNITY_IPHONE
		return _FFInAppPurchasesEnabled();
#else
		return false;
#endif
	} 
	
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern bool _RetrievalHasFailed ();
	#endif
	public static bool HasFailure () {
#if UNITY_IPHONE
		return false;
#else
		return true;
#endif
	} 
	
	// Product Purchasing
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern void _PurchaseItem ( string itemID );
	#endif
	
	public static void PurchaseItem ( string itemID ) {
#if UNITY_IPHONE
		_PurchaseItem(itemID);
#endif
	}
	
	// Active Store Country
	#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern string _GetStoreCountryCode ();
	#endif
	
	public static string GetStoreCountryCode () {
#if UNITY_IPHONE
		return _GetStoreCountryCode();
#else
		return string.Empty;
#endif
	}
	
	#endregion

	#region Startup and Checking
	void Awake () {
	}
	
	void Update () {
		if(!hasStoreData) {
			// Check to see if each product has been validated with a local game store.
			hasStoreData = StoreDataReady();
		} 
		// Now that the game data has successfully called all products associated with it,
		// proceed to the rest of the implementation.
		else {
			if(_needToCheckForProducts) {
				_RetrieveStoreData(productIDs);
				if(OnRetrieveStoreData != null) OnRetrieveStoreData();
				_needToCheckForProducts = false;
			} else {
				_UpdatePurchasedIDs();
			}	
		}
	}
	
	// Allows us to fetch product data based on the IDs given from the parent game code.
	public static void FetchProductData(string[] productIDs) {
		Debug.Log("FFInAppPurchase.FetchProductData() called.");
		
		string productsIDString = string.Empty;
		for(int i = 0; i < productIDs.Length; i++) {
			if(productsIDString.Length > 0) productsIDString += ",";
			productsIDString += productIDs[i];
		}
		
		FetchStoreData(productsIDString);
		
		Debug.Log("FFInAppPurchase.FetchProductData() complete.");
	}
	
	// After fetching, call !required for update replenishment.
	private void _RetrieveStoreData(string[] productIDs) {
		if(NumberOfValidItems() == 0) {
			return;
		}

		// base variable to fill in for tracking local prices from native string
		string localPrice = String.Empty;
		
		// Fill up the store items. 
		Debug.Log("Retrieving store data...");
		storeItems = new List<StoreItem>();
		for(int i = 0; i < productIDs.Length; i++) {
			
			string title = GetStoreItemTitle(i);
			if(string.IsNullOrEmpty(title)) {
				Debug.Log(productIDs[i]+": Product ID not found in valid list.");
				continue;
			}
			
			localPrice = GetStoreItemLocalizedPrice(productIDs[i]);
			
			// Create a temp item.
			StoreItem tempItem = new StoreItem();
			tempItem.id = productIDs[i];
			tempItem.name = title;
			tempItem.description = GetStoreItemDescription(productIDs[i]);
			tempItem.localizedPrice = localPrice;
			tempItem.price = GetStoreItemPrice(productIDs[i]);
			tempItem.purchased = false;
			
			Debug.Log("Store item added for product ID: "+productIDs[i]+"\n"+tempItem.ToString()
				+"\nLocalPrice String: " + tempItem.localizedPrice);
			storeItems.Add(tempItem);
		}

		_UpdatePurchasedIDs();
		Debug.Log("STORE COUNTRY CODE: " + GetStoreCountryCode());
	}
	
	private void _UpdatePurchasedIDs() {
		if(storeItems == null) return;

		// Check for any purchased item IDs and reciepts. If there
		// are any and the previous call was successful, set their
		// flag to purchased.
		string id = GetPurchasedItemID();
		while(!string.IsNullOrEmpty(id)) {
			string reciept = GetPurchasedItemReciept();
			
			for(int i = 0; i < storeItems.Count; i++) {
				if ( storeItems [ i ].id.Equals( id, StringComparison.OrdinalIgnoreCase ) ) {
					storeItems[i].purchased = true;
					
					storeItems[i].reciept = reciept;
					_TriggerReceiptEvent(storeItems [ i ], RecieptValidationState.Unchecked );
					break;
				}
			}
			
			// Get the next value, or return null after all final counts of purchased values
			// are exhausted.
			id = GetPurchasedItemID();
		}
	}
	#endregion

	#region Custom Events
	
	private void _TriggerReceiptEvent ( StoreItem item, RecieptValidationState recieptStatus ) {

		if(_needToCheckForProducts) {
			return;
		}

		Debug.Log("_TriggerReceiptEvent called in FFInAppPurchase with reciept status: "+recieptStatus.ToString());
		switch(recieptStatus) {
		case RecieptValidationState.Unchecked:
			if(OnGetReceipt != null) OnGetReceipt(item);
			break;
		case RecieptValidationState.Valid:
			if(OnGetReceipt != null) OnGetReceipt(item);
			break;
		case RecieptValidationState.Invalid:
			if(OnInvalidReciept != null) OnInvalidReciept();
			break;
		}

	}
	#endregion

	#region Referencing Methodss
	public bool HasPurchasedItem ( string id ) {
		if (storeItems == null || storeItems.Count == 0) return false;
		for ( int i = 0; i < storeItems.Count; i++ ) {
			try {
				if ( string.IsNullOrEmpty( id ) || string.IsNullOrEmpty ( storeItems[i].id ) ) continue;
				if ( storeItems[i].id.Equals ( id, StringComparison.OrdinalIgnoreCase ) ) {
					return storeItems[i].purchased;
				}
			}
			catch( Exception ex ) {
				Debug.Log ( "Error checking purchase of item: " + ex.Message );
			}
		}
		Debug.Log ( "No matching item found, retruning false." );

		return false;
	}
	
	public StoreItem GetItem ( string id ) {
		if (storeItems == null || storeItems.Count == 0) return null;
		for ( int i = 0; i < storeItems.Count; i++ ) {
			if ( string.IsNullOrEmpty( id ) || string.IsNullOrEmpty ( storeItems[i].id ) ) continue;
			if ( storeItems[i].id.Equals ( id, StringComparison.OrdinalIgnoreCase ) ) {
				return storeItems[i];
			}
		}
		return null;
	}
	
	public void RestorePriorPurchases () {
		Debug.Log("Call made to restore all previous purchases.");
		FFInAppPurchaseIOS.RestorePreviousPurchases();
	}
	#endregion

	private IEnumerator CheckForFailure () {
		while(true) {
			yield return new WaitForSeconds(1);
		}
	}
	


}
