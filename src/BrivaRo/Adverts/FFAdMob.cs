using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
	/// <summary>
	/// Creates abstraction around AdMob plugin from prime31. Allows for loosley tied implementation with sector controller and unity Gameobject.so it can be multi instanced.
	/// </summary>
	public class FFAdMob : MonoBehaviour, IAdProvider
	{

		private const float RECACHE_DELAY = 5.0f;
		private string _adId;
		private bool _shown;
		private bool _delayedRecacheActive = false;

		private bool _isEnabled = true;
		private bool _allowedToRecache = true;

		public static FFAdMob Instance { get; private set; }

		/// <summary>
		/// Creates a new game object (or returns existing istance) for Google Ads from the Admob plugin.
		/// </summary>
		public static FFAdMob GetOrCreateGameObject (Transform parent)
		{

			// One AdMob object exists for the process. Later parents are ignored.
			if (Instance == null) {
				Debug.Log("FNAP - GetOrCreate FFAdMob");
				GameObject lGameObject = new GameObject ("AdMob");
				Instance = lGameObject.AddComponent<FFAdMob> ();
				lGameObject.transform.parent = parent;
				Debug.Log("FNAP - GetOrCreate FFAdMob Complete");
			}
			return Instance;
		
		}

		public void init (Dictionary<string, object> lInitData)
		{
			string lID = lInitData ["id"] as string;
			_adId = lID;
			Debug.Log("FNAP - FFAdMob Init");
			// dont auto request an interstitial, pre cache first
			Prime31.AdMob.interstitialReceivedAdEvent += Instance.onInterstitialReceived;
			Prime31.AdMob.interstitialFailedToReceiveAdEvent += Instance.onInterstitialFailed;
			Prime31.AdMob.requestInterstital (lID, lID);

			Debug.Log("FNAP - FFAdMob Init Complete");
		}

		private void OnApplicationPause (bool lPaused)
		{
			// Returning from a shown interstitial requests the next one, because each loaded
			// interstitial is shown only once.
			if (!lPaused && _shown) {
				Debug.Log ("[FFAdverts] AdMob advert shown, requesting fresh cache.");
				Prime31.AdMob.requestInterstital (_adId, _adId);
				_shown = false;
			}
		}

		public string getName ()
		{
			return "AdMob";
		}

		/// <summary>
		/// Determines whether ads for the specified network are available to be shown.
		/// </summary>
		public bool isAvailable (FFAdSector.AdType type)
		{
			// Only interstitials are supported. Other types always report as unavailable.
			if (_isEnabled && type == FFAdSector.AdType.Interstitial) {
				return Prime31.AdMob.isInterstitalReady ();
			}
			return false;
		}

		/// <summary>
		/// Shows an advert, callback is supplied to determine any user interactions that may affect communication
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void showAd (FFAdSector.AdType type, Action<AdvertDisplayResult> callback)
		{
			if (isAvailable (type)) {
				Prime31.AdMob.displayInterstital ();
				_shown = true;

				// AdMob does not send back a callback, yet!
				if (callback != null) {
					// Complete is reported as soon as display is requested, before the user closes
					// the advert.
					callback (AdvertDisplayResult.Complete);
				}
			} else if (callback != null) {
				callback (AdvertDisplayResult.NotReady);
			}
		}

		private void onInterstitialReceived ()
		{
			Debug.Log ("[FFAdverts] AdMob interstitial received");
		}

		private void onInterstitialFailed (string error)
		{
			Debug.Log ("[FFAdverts] AdMob interstitial failed");

			// Only one retry can be pending at a time, so repeated failures do not stack retries.
			if (!_delayedRecacheActive) {
				_delayedRecacheActive = true;
				StartCoroutine (_DelayedRecache ());
			}
		}

		/// <summary>
		/// Determines if this provider is valid for use.
		/// </summary>
		/// <returns><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</returns>
		public bool isEnabled ()
		{
			return _isEnabled;
		}

		public void setEnabled (bool lEnabled)
		{
			_isEnabled = lEnabled;
		}

		private IEnumerator _DelayedRecache ()
		{
			yield return new WaitForSeconds (RECACHE_DELAY);
			// Waits until recaching is allowed again. The retry happens on the first frame after
			// SetAllowedToRecache(true).
			while (!_allowedToRecache) {
				yield return null;
			}
			Prime31.AdMob.requestInterstital (_adId, _adId);
			_delayedRecacheActive = false;
		}

		public void SetAllowedToRecache (bool lCanRecache)
		{
			_allowedToRecache = lCanRecache;
		}
	}
}
