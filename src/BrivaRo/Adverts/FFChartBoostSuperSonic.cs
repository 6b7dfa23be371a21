/*
 * Exposes interstitials from an Android Java plugin through the common ad interface, always at the
 * single location INTERSTITIAL_NAME. init must run before isAvailable or showAd, because it
 * creates the static Java class handle that every JNI helper calls through and then starts the
 * first cache. isAvailable asks the plugin for a cached ad each time it is called, and showAd runs
 * that same check before it asks the plugin to show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
	public class FFChartBoostSuperSonic : MonoBehaviour, IAdProvider
	{
		public static FFChartBoostSuperSonic Instance { get; private set; }
		
		/// <summary>
		/// Builds the component only when Instance is null, so repeated calls return the first
		/// adapter and ignore later parent arguments.
		/// </summary>
		public static FFChartBoostSuperSonic GetOrCreateGameObject(Transform parent)
		{
			if(Instance == null)
			{
				SelnoRelAdManager.DebugLog("FNAP GetOrCreate FFChartBoostSuperSonic");
				GameObject obj = new GameObject("FFChartBoostSuperSonic");
				Instance = obj.AddComponent<FFChartBoostSuperSonic>();
				obj.transform.parent = parent;
				SelnoRelAdManager.DebugLog("FNAP GetOrCreate FFChartBoostSuperSonic Complete");
			}
			
			return Instance;
		}
		
		
		private const string INTERSTITIAL_NAME = "interstitial";
		
		private bool _isEnabled = true;
		
		private static AndroidJavaClass _pluginClass;
		
		private Action<AdvertDisplayResult> _callback;
		
		public void init(Dictionary<string, object> lInitData)
		{
			// The indexer throws KeyNotFoundException if "id" or "signature" is missing, and "as
			// string" yields null for a non-string value.
			string lID = lInitData["id"] as string;
			string lSig = lInitData["signature"] as string;
			
			SelnoRelAdManager.DebugLog("FNAP FFChartBoostSuperSonic Init");
			_pluginClass = new AndroidJavaClass("com.brivaro.ffchartboostinterstitials.FFChartboost");
			_pluginClass.CallStatic("init", lID, lSig, true);
			
			// The plugin is asked to cache an interstitial once here, right after init.
			cacheInterstitial(INTERSTITIAL_NAME);
			
			SelnoRelAdManager.DebugLog("FNAP FFChartBoostSuperSonic Init Complete");
		}
		
		public string getName()
		{
			return "Chartboost";
		}
		
		public bool isAvailable(FFAdSector.AdType type)
		{
			// A disabled provider, or any type other than Interstitial, reports false without
			// making a JNI call.
			if(_isEnabled && type == FFAdSector.AdType.Interstitial)
			{
				return hasInterstitial(INTERSTITIAL_NAME);
			}
			
			return false;
		}
		
		public void showAd(FFAdSector.AdType type, Action<AdvertDisplayResult> callback)
		{
			// Readiness goes through isAvailable, so the enabled flag and the type check apply
			// here too.
			if(isAvailable(type))
			{
				_callback = callback;
				if(type == FFAdSector.AdType.Interstitial)
				{
					showInterstitial(INTERSTITIAL_NAME);
					// The plugin calls nothing back: the result is given on show (as FFAdMob) and the next ad is cached.
					cacheInterstitial(INTERSTITIAL_NAME);
					if(_callback != null) _callback(AdvertDisplayResult.Complete);
				}
			}
			else if(callback != null)
			{
				// Called at once and synchronously for unavailable, disabled or unsupported types.
				callback(AdvertDisplayResult.NotReady);
			}
		}
		
		public bool isEnabled()
		{
			return _isEnabled;
		}
		
		public void setEnabled(bool lEnabled)
		{
			_isEnabled = lEnabled;
		}
		
		private void cacheInterstitial(string location)
		{
			SelnoRelAdManager.DebugLog("FNAP JNI CALL: cacheInterstitial");
			_pluginClass.CallStatic("cacheInterstitial", location);
		}
		
		private bool hasInterstitial(string location)
		{
			SelnoRelAdManager.DebugLog("FNAP JNI CALL: hasInterstitial");
			return _pluginClass.CallStatic<bool>("hasCachedInterstitial", location);
		}

		private void showInterstitial(string location)
		{
			SelnoRelAdManager.DebugLog("FNAP JNI CALL: showInterstitial");
			_pluginClass.CallStatic("showInterstitial", location);
		}
	}
}
