using System;
using System.Collections.Generic;
using UnityEngine;
using EvneDor.MiniJSON;
using EvneDor;
using EvneDor.Store.Cache;
using EvneDor.Store.Core;

public class StoreDataCacheManager {

	public static TextAsset PreCachedData;

	#region Cache Functions

	private const string CACHED_STORE_DATA_STOREFRONTS_KEY = "CachedStoreData_GetStoreFrontsResponse";
	private const string CACHED_STORE_DATA_VERSION_KEY = "CachedStoreData_Version";

	/// <summary>
	/// Gets called to ensure client always starts with a version at least as up to date as when binary shipped
	/// </summary>
	private static void InitialisedShippedVersionOfCache() {
		TextAsset ta = CacheManager.Instance.LoadCachedFile("PreCached_StoreVersion");
		PreCachedData = ta;
		var parsedVersionDictionary = Json.Deserialize(ta.text) as Dictionary<string, object>;
		GetStoreDataVersionResponse storeVersionResponse = new GetStoreDataVersionResponse();
		storeVersionResponse.Deserialise(parsedVersionDictionary);

		int currentCachedVersion = PlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);
		int shippedVersion = storeVersionResponse.RevisionNumber;
		if(shippedVersion > currentCachedVersion) {
			TextAsset newTa = CacheManager.Instance.LoadCachedFile("PreCached_StoreFronts");
			PlayerPrefs.SetString(CACHED_STORE_DATA_STOREFRONTS_KEY, newTa.text);
			PlayerPrefs.SetInt(CACHED_STORE_DATA_VERSION_KEY, shippedVersion);
			PlayerPrefs.Save();
		}
	}

	private static GetStoreFrontsResponse FetchCurrentlyCachedGetStoreFrontsResponse() {
		int version = PlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);
		Debug.Log("[StoreDataCacheManager] Using locally cached content at version " + version);
		string cachedResponse = PlayerPrefs.GetString(CACHED_STORE_DATA_STOREFRONTS_KEY, string.Empty);
		var parsedDictionary = Json.Deserialize(cachedResponse) as Dictionary<string, object>;

		GetStoreFrontsResponse response = new GetStoreFrontsResponse();
		response.Deserialise(parsedDictionary);
		return response;
	}

	public static GetStoreFrontsResponse ForceLoadCachedStoreData() {
		InitialisedShippedVersionOfCache();
		return FetchCurrentlyCachedGetStoreFrontsResponse();
	}

	private static void UpdateCurrentlyCachedGetStoreFrontsResponse(GetStoreFrontsResponse response, int versionNumber) {
		string serializedResponse = response.Serialise();
		PlayerPrefs.SetString(CACHED_STORE_DATA_STOREFRONTS_KEY, serializedResponse);
		PlayerPrefs.SetInt(CACHED_STORE_DATA_VERSION_KEY, versionNumber);
		PlayerPrefs.Save();
	}

	private static bool CheckOnlineVersionIsNewerAndAcceptable(GetStoreDataVersionResponse onlineVersions) {
		TextAsset ta = CacheManager.Instance.LoadCachedFile("PreCached_StoreVersion");
		var shippedDictionary = Json.Deserialize(ta.text) as Dictionary<string, object>;
		GetStoreDataVersionResponse shippedResponse = new GetStoreDataVersionResponse();
		shippedResponse.Deserialise(shippedDictionary);

		if(onlineVersions.CriticalVersion > shippedResponse.CriticalVersion) {	// reject online data if its critical version is newer than the shipped critical version
			return false;
		}
		else {
			int currentCachedVersion = PlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);
			if(currentCachedVersion < onlineVersions.RevisionNumber) {	// if cached version is less than server version, force an update
				return true;
			}
			else {
				return false;
			}
		}
	}

	public static void GetCachedStoreData(BasicSelnoRelter selnoRelter, Action<GetStoreFrontsResponse> callback) {
		InitialisedShippedVersionOfCache();

		GetStoreDataVersion versionFetch = new GetStoreDataVersion();
		if(selnoRelter != null) {
			selnoRelter.Send(versionFetch, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
		}
		else {	// if no selnorelter instance supplied, just return previously cached version
			callback(FetchCurrentlyCachedGetStoreFrontsResponse());
			return;
		}

		versionFetch.selnorelRequestCompleteCallback = (SelnoRelRequest cacheRequest) =>		// call the cache version fetch
		{
			// Can check if there is any error in deserializing on the response for this.
			// if not, proceed with the updating the data version by checking against the local cached version.
			if(cacheRequest.selnorelError != null)	// no connection, return current cached version.
			{
				callback(FetchCurrentlyCachedGetStoreFrontsResponse());
				return;
			}

			GetStoreDataVersionResponse versionResponse = (GetStoreDataVersionResponse)cacheRequest.selnorelResponse;
			if(!CheckOnlineVersionIsNewerAndAcceptable(versionResponse)) {	// no need to make request for full storefront, return current cached version
				callback(FetchCurrentlyCachedGetStoreFrontsResponse());
				return;
			}
			
			// otherwise, proceed to requesting the actual version		
			GetStoreFronts getStoreFrontRequest = new GetStoreFronts();
			selnoRelter.Send(getStoreFrontRequest, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
			getStoreFrontRequest.selnorelRequestCompleteCallback = (SelnoRelRequest req) =>
			{
				if (req.selnorelError != null)	// no connection, return current cached version
				{
					callback(FetchCurrentlyCachedGetStoreFrontsResponse());
					return;
				}

				GetStoreFrontsResponse response = (GetStoreFrontsResponse)req.selnorelResponse;	// sweet, got a response... cache it and return it.

				UpdateCurrentlyCachedGetStoreFrontsResponse(response, versionResponse.RevisionNumber);
				callback(response);
			};
		};
	}

	#endregion Cache Functions
}
