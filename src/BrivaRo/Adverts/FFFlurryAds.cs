/*
 * Hands ad availability and display to FFFlurry, after init has passed it the app id and the
 * interstitial and video ad space names. The enabled flag gates only isAvailable. Two coroutine
 * helpers support FFFlurry. DelayedRecache fetches a fullscreen ad for a space after RECACHE_DELAY
 * seconds, waits longer while recaching is disallowed, and keeps at most one pending fetch per
 * space. StartAdDismissedDelayedResponse waits three end-of-frame yields and then notifies
 * FFFlurry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
	public class FFFlurryAds : MonoBehaviour, IAdProvider
	{
		public static FFFlurryAds Instance { get; private set; }
		
		public static FFFlurryAds GetOrCreateGameObject(Transform parent)
		{
			if(Instance == null)
			{
				SelnoRelAdManager.DebugLog("GetOrCreate FFFlurryAds");
				GameObject obj = new GameObject("FFFlurryAds");
				Instance = obj.AddComponent<FFFlurryAds>();
				obj.transform.parent = parent;
                SelnoRelAdManager.DebugLog("GetOrCreate FFFlurryAds Complete");
			}
			
			return Instance;
		}
		
		private bool _isEnabled = true;
		private bool _allowedToRecache = true;
		
		private const float RECACHE_DELAY = 5f;
		
		private List<string> m_ActiveDelayedCaches;
		private bool m_DismissDelayActive;
		
		public void init(Dictionary<string, object> lInitData)
		{
			// Missing keys throw KeyNotFoundException, and non-string values become null before
			// they reach FFFlurry.
			string lID = lInitData["id"] as string;
			string lInterSpace = lInitData["interstitialSpace"] as string;
			string lVideoSpace = lInitData["videoSpace"] as string;
		    
			FFFlurry.initialise(lID);
			FFFlurry.setAdSpaces(lInterSpace, lVideoSpace);
			
			SelnoRelAdManager.DebugLog("FFFlurryAds Init Complete");
		}
		
		public string getName()
		{
			return "Flurry";
		}
    
		public bool isAvailable(FFAdSector.AdType type)
		{
			if(_isEnabled)
			{
				return FFFlurry.isAvailable(type);
			}
			
			return false;
		}
		
		/// <summary>
		/// Forwards straight to FFFlurry, which receives the callback.
		/// </summary>
		public void showAd(FFAdSector.AdType type, Action<AdvertDisplayResult> callback)
		{
			FFFlurry.showAd(type, callback);
		}
		
		public static void LogEventWithParameters(string lEvent, Dictionary<string, string> lParams, bool lIsTimed)
		{
		}
		
		public static void LogEvent(string lLogEvent, bool lIsTimed)
		{
		}
		
		public static void EndTimedEvent(string lEventName)
		{
		}
		
		public static void EndTimedEvent(string lEventName, Dictionary<string, string> lParams)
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
		
		public void DelayedRecache(string lSpace)
		{
			// The list is created lazily on the first delayed recache.
			if(m_ActiveDelayedCaches == null)
			{
				m_ActiveDelayedCaches = new List<string>();
			}
			
			// For example, two calls for the same space within five seconds start only one
			// coroutine, because the space stays listed until its fetch runs.
			if(!m_ActiveDelayedCaches.Contains(lSpace))
			{
				m_ActiveDelayedCaches.Add(lSpace);
				StartCoroutine(_DelayedRecache(lSpace));
			}
		}
		
		private System.Collections.IEnumerator _DelayedRecache(string lSpace)
		{
			// Waits five scaled seconds, then keeps polling once per frame while
			// SetAllowedToRecache(false) is in effect.
			yield return new WaitForSeconds(RECACHE_DELAY);
			while(!_allowedToRecache)
			{
				yield return null;
			}
			
			FlurryAndroid.fetchAdsForSpace(lSpace, FlurryAdSize.FULLSCREEN);
			// The space is removed only after the fetch, so a new recache for it can be queued
			// from then on.
			m_ActiveDelayedCaches.Remove(lSpace);
		}
		
		public void SetAllowedToRecache(bool lCanRecache)
		{
			_allowedToRecache = lCanRecache;
		}
		
		public void StartAdDismissedDelayedResponse()
		{
			// A second call while the three-frame wait is running is ignored.
			if(!m_DismissDelayActive)
			{
				StartCoroutine(_DelayedDismissalResponse());
			}
		}
		
		private System.Collections.IEnumerator _DelayedDismissalResponse()
		{
			// The first part of a coroutine runs synchronously inside StartCoroutine, so the guard
			// flag is set before StartAdDismissedDelayedResponse returns.
			m_DismissDelayActive = true;
			
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			m_DismissDelayActive = false;
			
			FFFlurry.OnDelayedDismissResponseComplete();
		}
	}
}
