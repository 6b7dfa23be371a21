/*
 * Wraps the ad manager: Start creates it and hooks provider setup, sector validation, pre-show and
 * server-flag callbacks, then _DelayedInit waits for GameController before calling Init. Game code
 * asks for ads by AdSector, which GetSectorName maps to the manager's sector names. DisplayAdvert
 * marks a takeover ad active until the manager reports a result, then resumes paused audio. The
 * first general interstitial can be forced to fail once when its metadata asks for it. Logging
 * goes through methods that compile away unless the symbol defined below is set.
 */
#define HUGOADVERTS_LOG

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BrivaRo.Adverts;
using System.Diagnostics;

public class MiderelAdverts : SingletonMonoBehaviour<MiderelAdverts>
{
	public bool isTakeoverAdActive { get; private set; }

	#region Sector Info & Debugging
	public enum AdSector { INTERSTITIAL, SAVE_ME, START_BOOST, COIN_OFFER, WATERFALL, OFFERWALL, DOUBLE_VIDEO };

	/// <summary>
	/// Conditional drops every call to this method, argument building included, when
	/// HUGOADVERTS_LOG is not defined.
	/// </summary>
	[Conditional("HUGOADVERTS_LOG")]
	private static void DebugLog(string lLog)
	{
		UnityEngine.Debug.Log(string.Format("[Advert]{0}", lLog));
	}
	
	[Conditional("HUGOADVERTS_LOG")]
	private static void DebugLogWarning(string lLog)
	{
		UnityEngine.Debug.LogWarning(string.Format("[Advert]{0}", lLog));
	}

	[Conditional("HUGOADVERTS_LOG")]
	private static void DebugLogError(string lLog)
	{
		UnityEngine.Debug.LogError(string.Format("[Advert]{0}", lLog));
	}
	#endregion
	
	private IAdManager _adManager;

	private AdSector m_LastSector = AdSector.INTERSTITIAL;

	/// <summary>
	/// Set during metadata validation and consumed by the next interstitial request, which then
	/// reports NotReady without asking the manager.
	/// </summary>
	bool m_ForceFailInterstitial = false;
	/// <summary>
	/// Once cleared, the metadata check is skipped for the rest of this instance's life, so the
	/// forced failure happens at most once.
	/// </summary>
	bool m_NeedToCheckInterstitialFlag = true;

	#region Setup
	private void Start() 
	{
		isTakeoverAdActive = false;
		_adManager = SelnoRelAdManager.CreateInstance(SelnoRelAdManager.LoggingMode.Verbose);
		SelnoRelAdManager.OnPluginCreated = _OnProviderInit;
		SelnoRelAdManager.CustomMetaDataValidationMethod = _CustomMetaDataValidation;
		// Removing before adding leaves a single subscription on these static events.
		SelnoRelAdManager.OnPresentSector -= _OnAboutToShowSector;
		SelnoRelAdManager.OnPresentSector += _OnAboutToShowSector;
		SelnoRelAdManager.OnProcessServerFlags -= _OnProcessServerFlags;
		SelnoRelAdManager.OnProcessServerFlags += _OnProcessServerFlags;

		StartCoroutine(_DelayedInit());
	}

	/// <summary>
	/// Waits one frame at a time until GameController has its SelnoRelter, because Init needs it as
	/// an argument.
	/// </summary>
	private IEnumerator _DelayedInit()
	{
		while(GameController.Instance.SelnoRelter == null)
		{
			yield return null;
		}

		if(_adManager is SelnoRelAdManager)
		{
			int lTierSetting = 3;
			SelnoRelAdManager.Instance.Init(GameController.Instance.SelnoRelter, BuildConfig.Version, lTierSetting);
		}
		else
		{
			DebugLog("[Advert] AdManager is not a SelnoRelAdManager");
		}
	}

	private void Update()
	{
		// Just doing every frame, not a performance problem. Update if that becomes the case
		if(GameController.Instance != null && Generator.Instance != null)
		{
			if(FFFlurryAds.Instance != null)
			{
				// Recaching is allowed only while the Generator is inactive.
				FFFlurryAds.Instance.SetAllowedToRecache(Generator.Instance.GeneratorActive == false);
			}

			if(FFAdMob.Instance != null)
			{
				FFAdMob.Instance.SetAllowedToRecache(Generator.Instance.GeneratorActive == false);
			}
		}
    }
	
	private void OnApplicationPause(bool pauseState)
	{
		// Only resumes (pauseState false) are forwarded, so the value passed on is always false.
		if(_adManager != null && pauseState == false)
		{
			_adManager.handleActiveStateChange(pauseState);
		}
	}

	private void _OnProviderInit(IAdProvider lProvider)
	{
		Dictionary<string, object> settings = new Dictionary<string, object>();
		// The lower-cased name is matched against fixed provider names; each match adds its keys
		// from BuildConfig, and any other provider is initialised with an empty dictionary.
		string lName = lProvider.getName().ToLower();

		if (lName.Equals("supersonic"))
		{
			settings.Add("appId",BuildConfig.GetData("SuperSonicAppID"));
		}

		// Runs on every provider init, reassigning the same static offerwall callback each time.
		FFSuperSonic.OnOfferwallCreditsRecieved = OnOfferwallPointsEarned;

		if (lName.Equals("admob"))
		{
			settings.Add("id", BuildConfig.GetData("AdMobID"));
		}

		if (lName.Equals("chartboost"))
		{
			settings.Add("id", BuildConfig.GetData("ChartboostID"));
			settings.Add("signature", BuildConfig.GetData("ChartboostSignature"));
		}

		if (lName.Equals("flurry"))
		{
			settings.Add("id", BuildConfig.GetData("FlurryKey"));
			settings.Add("interstitialSpace", BuildConfig.GetData("FlurryInterstitialSpace"));
			settings.Add("videoSpace", BuildConfig.GetData("FlurryVideoSpace"));
		}

		if (lName.Equals("facebookaudience"))
		{
			settings.Add("PlacementID", BuildConfig.GetData("FacebookInterstitial"));
		}
		
		lProvider.init(settings);
	}

	private void _OnProcessServerFlags(string[] lFlags)
	{
		for(int i = 0; i < lFlags.Length; ++i)
		{
			if(lFlags[i].Contains("REDUCED_ANALYTICS_IDX="))
			{
				// Takes the text after the first '=', e.g. "REDUCED_ANALYTICS_IDX=5" gives 5.
				string lValue = lFlags[i].Split('=')[1];
				int lServerVal = Convert.ToInt32(lValue);
				int lLocalVal = -1;

				SingletonMonoBehaviour<User>.Instance.GetSetting("ReducedAnalyticsIdx", out lLocalVal);
				// The stored index is replaced and ReducedAnalytics set false when the server
				// value is higher or negative: local 2 with server 3 updates, server 2 does not,
				// server -1 does.
				if(lLocalVal < lServerVal || lServerVal < 0)
				{
					SingletonMonoBehaviour<User>.Instance.SetSetting("ReducedAnalyticsIdx", lServerVal);
					SingletonMonoBehaviour<User>.Instance.SetSetting("ReducedAnalytics", false);
				}
			}
		}
	}
	#endregion
	
	#region API
	public void DisplayAdvert(AdSector sector, Action<AdvertDisplayResult> callback = null)
	{
		// One NotReady result consumes the forced failure, so the next interstitial goes to the
		// manager.
		if(sector == AdSector.INTERSTITIAL && m_ForceFailInterstitial == true)
		{
			m_ForceFailInterstitial = false;
			
			if (callback != null)
			{
				callback(AdvertDisplayResult.NotReady);
			}
		}
		else if (_adManager != null)
		{
			DebugLog("DisplayAdvert for sector: " + sector);
			m_LastSector = sector;
			isTakeoverAdActive = true;
			_adManager.showAd(GetSectorName(sector), delegate(AdvertDisplayResult lResult) {
				
				if(AudioManager.Instance != null)
				{
					AudioManager.Instance.ResumeAudio();
				}
				isTakeoverAdActive = false;
				
				if (callback != null)
				{
					callback(lResult);
					// Nulling the captured callback means a second result from the manager never
					// reaches the caller.
					callback = null;
				}
			});
		}
		else if (callback != null)
		{
			// Without a manager every request fails at once.
			callback(AdvertDisplayResult.Failed);
		}
	}
	
	public bool IsAdSectorAvailable(AdSector sector)
	{
		if (_adManager != null)
		{
			return _adManager.isAdSectorAvailable(GetSectorName(sector));
		}
		
		return false;
	}
	
	public string GetSectorName(AdSector lSector)
	{
		switch (lSector)
		{
			case AdSector.INTERSTITIAL:
			return "GeneralInterstitial";
			
		case AdSector.SAVE_ME:
			return "SaveMe";
			
		case AdSector.START_BOOST:
			return "StartBoost";
			
		case AdSector.COIN_OFFER:
			return "CoinOffer";
			
		case AdSector.WATERFALL:
			return "Waterfall";
			
		case AdSector.OFFERWALL:
			return "Offerwall";
			
		case AdSector.DOUBLE_VIDEO:
			return "DoubleVideo";
			
		// Unknown sectors fall back to the general interstitial name.
		default:
			return "GeneralInterstitial";
		}
	}
	#endregion
	
	#region Callbacks
	private void _OnAboutToShowSector(FFAdSector lSector)
	{
		// Only rewarded videos pause audio here; DisplayAdvert's result handler resumes audio for
		// every sector.
		if(AudioManager.Instance != null && lSector.sectorType == FFAdSector.AdType.RewardedVideo)
		{
			AudioManager.Instance.PauseAudio();
		}
	}

	private bool _CustomMetaDataValidation(string lSectorName, EvneDor.AdPriority.AdPriority.AdSectorMetaData lMetaData)
	{
		DebugLog("_CustomMetaDataValidation called in MiderelAdverts for sector: " + lSectorName);
		
		if(lSectorName.Equals("GeneralInterstitial", StringComparison.OrdinalIgnoreCase) == true)
		{

			if(m_NeedToCheckInterstitialFlag == true)
			{
				if(lMetaData.additionalMisc.Contains("IGNORE_FIRST_REQUEST") == true)
				{
					m_ForceFailInterstitial = true;
					m_NeedToCheckInterstitialFlag = false;
				}
			}
		}
		
		// Validation never rejects a sector; it only records the interstitial flag.
		return true;
	}
	
	private static void OnOfferwallPointsEarned(int lAmount)
	{
		DebugLog("[Advert] OnOfferwallPointsEarned called. Awarding player with coins: " + lAmount);
		//Award the player with the 'amount'
		SingletonMonoBehaviour<User>.Instance.AddGold(lAmount);
	}
	#endregion

	public FFAdSector GetSector(AdSector lSector)
	{
		// Any other manager type yields null.
		if(_adManager is SelnoRelAdManager)
		{
			SelnoRelAdManager netManager = _adManager as SelnoRelAdManager;
			return netManager.FindSector(GetSectorName(lSector));
		}

		return null;
	}
}
