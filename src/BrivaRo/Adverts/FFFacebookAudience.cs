/*
 * Wraps one Audience Network interstitial and tracks it with two flags: m_InterstitialLoaded means
 * an ad is ready, and m_RequestActive means a load is in flight, so idle checks start at most one
 * load at a time. _InitInterstitial creates the ad, wires its load, fail and close delegates, and
 * starts a load. Closing an ad disposes it and calls _InitInterstitial again, so every shown ad is
 * replaced by a fresh one that is already loading. isAvailable also restarts loading whenever it
 * finds the adapter idle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AudienceNetwork;

namespace BrivaRo.Adverts
{
	public class FFFacebookAudience : MonoBehaviour, IAdProvider
	{
		public static FFFacebookAudience Instance { get; private set; }
		
		public static FFFacebookAudience GetOrCreateGameObject(Transform parent)
		{
			if(Instance == null)
			{
				DebugLog("GetOrCreate FFFacebookAudience");
				GameObject obj = new GameObject("FFFacebookAudience");
				Instance = obj.AddComponent<FFFacebookAudience>();
				obj.transform.parent = parent;
				// The object survives scene loads, so the ad and its delegates stay alive across
				// scenes.
				DontDestroyOnLoad(obj);
				DebugLog("GetOrCreate FFFacebookAudience Complete");
			}
			
			return Instance;
		}
		
		private bool m_Enabled = true;
		
		private InterstitialAd	m_InterstitialAd;
		private bool			m_InterstitialLoaded;
		private bool			m_RequestActive;
		
		private string m_PlacementID;
		
		// Init.
		public void init(Dictionary<string, object> lInitData)
		{
			// Without a "PlacementID" entry no interstitial is created and nothing is registered.
			if(lInitData.ContainsKey("PlacementID"))
			{
				m_PlacementID = lInitData["PlacementID"] as string;
				_InitInterstitial();
				
				// Registers a debug action that shows a loaded ad, or otherwise starts a load if
				// none is pending and logs a warning.
				SelsaVan.AddFunction(-1, "FacebookAudience", delegate()
				{
					if(m_InterstitialAd == null)
					{
						DebugLogWarning("Warning, your interstitial ad is null!");
					}
					else if(m_InterstitialLoaded)
					{
						m_InterstitialAd.Show();
					}
					else
					{
						if(!m_RequestActive)
						{
							m_InterstitialAd.LoadAd();
						}
						DebugLogWarning("Unable to show advert, interstitial not loaded.");
					}
				});
				
				DebugLog("FFFacebookAudience Init complete.");
			}
			else
			{
				DebugLog("Could not find PlacementID in the init data dictionary.");
			}
		}
		
		// Helper methods etc.
		private void _InitInterstitial()
		{
			DebugLog("Initializing new interstitial object with placement ID: " + m_PlacementID);
			m_InterstitialAd = new InterstitialAd(m_PlacementID);
			
			DebugLog("Registering game object with interstitial.");
			m_InterstitialAd.Register(gameObject);
			
			m_InterstitialAd.InterstitialAdDidLoad = delegate()
			{
				DebugLog("Interstitial Loaded.");
				// A successful load ends the in-flight request, which lets isAvailable return
				// true.
				m_InterstitialLoaded = true;
				m_RequestActive = false;
			};
			
			DebugLog("Setting up the interstitial delegates.");
			m_InterstitialAd.InterstitialAdDidFailWithError = delegate(string lError)
			{
                DebugLog("Interstitial failed to load: " + lError);
				// A failure clears both flags, so the next isAvailable call issues a new request.
				m_InterstitialLoaded = false;
				m_RequestActive = false;
			};
			
			m_InterstitialAd.InterstitialAdDidClose = delegate()
			{
				DebugLog("Interstitial closed, disposing interstitial.");
				// Disposes the shown ad and builds a replacement, which reassigns m_InterstitialAd
				// and resets both flags through _InitInterstitial.
				m_InterstitialAd.Dispose();
				DebugLog("Interstitial disposed, initializing a new one.");
				_InitInterstitial();
			};
			
			m_InterstitialAd.InterstitialAdDidClick = delegate()
			{
				DebugLog("InterstitialAdDidClick");
			};
            
			DebugLog("Setting flags and triggering load request.");
			// Clears the loaded flag before loading so a recreated ad is never reported ready
			// until its own load callback fires.
			m_InterstitialLoaded = false;
			m_InterstitialAd.LoadAd();
			m_RequestActive = true;
		}
		
		// Interface implementation.
		public string getName()
		{
			return "FacebookAudience";
		}
		
		public bool isAvailable(FFAdSector.AdType type)
		{
			if(type == FFAdSector.AdType.Interstitial)
			{
				// For example, after a failed load both flags are false, so this call sets
				// m_RequestActive and loads, and it returns false until InterstitialAdDidLoad
				// fires.
				if(m_InterstitialAd != null && !m_InterstitialLoaded && !m_RequestActive)
				{
					m_RequestActive = true;
					m_InterstitialAd.LoadAd();
				}
				return m_InterstitialLoaded;
			}
			return false;
		}
		
		public void showAd(FFAdSector.AdType type, Action<AdvertDisplayResult> callback)
		{
			if(type == FFAdSector.AdType.Interstitial)
			{
				if(m_InterstitialLoaded)
				{
					// Complete is reported right after Show returns, not when the ad closes.
					m_InterstitialAd.Show();
					if(callback != null)
					{
						callback(AdvertDisplayResult.Complete);
					}
				}
				else
				{
					if(callback != null)
					{
						callback(AdvertDisplayResult.NotReady);
					}
				}
			}
			else
			{
				// Only interstitials are supported, so any other type is reported as Failed
				// instead of NotReady.
				if(callback != null)
				{
					callback(AdvertDisplayResult.Failed);
				}
			}
		}
		
		public bool isEnabled()
		{
            return m_Enabled;
		}
		
		public void setEnabled(bool lEnabled)
		{
            m_Enabled = lEnabled;
		}
		
		// Debug log methods.
		private static void DebugLog(string lMessage)
		{
			Debug.Log(string.Format("[FacebookAudience] {0}", lMessage));
		}
		
		private static void DebugLogWarning(string lMessage)
		{
			Debug.LogWarning(string.Format("[FacebookAudience] {0}", lMessage));
		}
		
		private static void DebugLogError(string lMessage)
		{
			Debug.LogError(string.Format("[FacebookAudience] {0}", lMessage));
		}
	}
}
