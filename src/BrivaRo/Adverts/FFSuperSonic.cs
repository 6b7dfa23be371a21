/*
 * Wraps the Supersonic agent for rewarded video, interstitials and the offer wall. init starts the
 * agent, sets up all three formats with the app id and the device id, and subscribes to
 * SupersonicEvents. For a rewarded video, showAd stores the callback and arms a two-second
 * timeout. The opened event cancels the timeout and marks the video as displayed, the rewarded
 * event sets _hasReward, and the closed event reports Complete or Incomplete. Update reports a
 * failure when the timeout runs out, or on a silent failure: the user touches the screen after the
 * app was paused during a displayed video.
 * Offer-wall credits go out through the static OnOfferwallCreditsRecieved action, not through a
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
	public class FFSuperSonic : MonoBehaviour, IAdProvider
	{
		public static FFSuperSonic Instance { get; private set; }
		
		public static FFSuperSonic GetOrCreateGameObject(Transform parent)
		{
			if(Instance == null)
			{
				Debug.Log("FNAP - GetOrCreate FFSuperSonic");
				GameObject obj = new GameObject("FFSuperSonic");
				Instance = obj.AddComponent<FFSuperSonic>();
				// SupersonicEvents lives on the same object as the adapter.
				obj.AddComponent<SupersonicEvents>();
				obj.transform.parent = parent;
				Debug.Log("FNAP - GetOrCreate FFSuperSonic Complete");
			}
			
			return Instance;
		}
		
		private bool _isEnabled = true;
		private bool _hasReward;
		
		private Action<AdvertDisplayResult> _callback;

		private const float AD_DISPLAY_TIMEOUT = 2f;
		private float _adTimeout;
		
		private bool _offerwallInitSuccess;
		
		// Video state.
		private bool _videoDisplayed;
		private bool _pausedDuringVideo;
		
		/// <summary>
		/// Static, so any listener can receive credits no matter which instance raised them.
		/// </summary>
		public static Action<int> OnOfferwallCreditsRecieved;
		
		public void init(Dictionary<string, object> lInitData) 
		{
			string appId = lInitData["appId"] as string;
			Debug.Log("FFSuperSonic Init");
			Supersonic.Agent.start();
			Supersonic.Agent.initRewardedVideo(appId,SystemInfo.deviceUniqueIdentifier);
			Supersonic.Agent.initInterstitial(appId,SystemInfo.deviceUniqueIdentifier);
			Supersonic.Agent.initOfferwall(appId, SystemInfo.deviceUniqueIdentifier);

			SupersonicEvents.onOfferwallInitSuccessEvent += ()
			=>
			{
				_offerwallInitSuccess = true;
				Debug.Log("FFSuperSonic onOfferwallInitSuccessEvent");
			};

			SupersonicEvents.onOfferwallInitFailEvent += (SupersonicError error) 
			=>
			{
				_offerwallInitSuccess = false;
				Debug.Log("FFSuperSonic onOfferwallInitFailEvent: " + error.getErrorCode() + " > " + error.getDescription());
			};

			SupersonicEvents.onOfferwallOpenedEvent += () 
			=> 
			{
				Debug.Log("FFSuperSonic onOfferwallOpenedEvent");
			};

			//Credits earned from offerWall. 
			SupersonicEvents.onOfferwallAdCreditedEvent += (Dictionary<string, object> dict) =>
			{
				Debug.Log("FFSuperSonic onOfferwallAdCreditedEvent.");
				if (dict.ContainsKey("credits") && OnOfferwallCreditsRecieved != null) {
					// For example, a "credits" value of 50 becomes "50" and then 50; a non-integer
					// value makes int.Parse throw FormatException.
					OnOfferwallCreditsRecieved(int.Parse(dict["credits"].ToString()));
				}
			};
			
			//Assign RewardedVideo events
			SupersonicConfig.Instance.setClientSideCallbacks(true);
			SupersonicEvents.onRewardedVideoAdOpenedEvent 			+= onRewardedVideoAdOpenedEvent;
			SupersonicEvents.onRewardedVideoAdRewardedEvent 		+= onRewardedVideoAdRewardedEvent;
			// The closed event is handled by onRewardedVideoAdEndedEvent, which delivers the final
			// result.
			SupersonicEvents.onRewardedVideoAdClosedEvent 			+= onRewardedVideoAdEndedEvent;
			Debug.Log("FFSuperSonic Init Complete");
		}
		
		// Forward pause state to the SDK and track pauses during video.
		private void OnApplicationPause(bool lPaused)
		{
			if(Supersonic.Agent != null)
			{
				if(lPaused)
				{
					Supersonic.Agent.onPause();
					// _pausedDuringVideo is set only while a video is marked as displayed, and
					// Update uses it as a failure signal.
					if(_videoDisplayed)
					{
						_pausedDuringVideo = true;
					}
				}
				else
				{
					Supersonic.Agent.onResume();
				}
			}
		}
		
		// IAdProvider implementation.
		public string getName()
		{
			return "SuperSonic";
		}
		
		public bool isAvailable(FFAdSector.AdType type)
		{
			if(_isEnabled)
			{
				if(type == FFAdSector.AdType.RewardedVideo)
				{
					return Supersonic.Agent.isRewardedVideoAvailable();
				}
				else if(type == FFAdSector.AdType.Interstitial)
				{
					return Supersonic.Agent.isInterstitialAdAvailalbe();
				}
				else if(type == FFAdSector.AdType.OfferWall)
				{
					// The offer wall counts as available once its init success event has fired,
					// and becomes unavailable again after a fail event.
					return _offerwallInitSuccess;
				}
			}
			return false;
		}
		
		public void showAd(FFAdSector.AdType type, Action<AdvertDisplayResult> callback)
		{
			if(isAvailable(type))
			{
				if(type == FFAdSector.AdType.RewardedVideo)
				{
					// Resets the per-video state before showing so flags left over from an earlier
					// video cannot trigger a failure or a reward.
					_adTimeout = AD_DISPLAY_TIMEOUT;
					
					_pausedDuringVideo = false;
					_videoDisplayed = false;
					_hasReward = false;
					
					Supersonic.Agent.showRewardedVideo();
					
					// The callback is kept for the event handlers and for Update to finish later.
					_callback = callback;
				}
				else if(type == FFAdSector.AdType.Interstitial)
				{
					Supersonic.Agent.showInterstitial();
					if(callback != null)
					{
						// Interstitials report Complete at once, without waiting for any close
						// event.
						callback(AdvertDisplayResult.Complete);
					}
				}
				else if(type == FFAdSector.AdType.OfferWall)
				{
					// No callback is called on this path; credits arrive through
					// OnOfferwallCreditsRecieved.
					Supersonic.Agent.showOfferwall();
				}
			}
			else if(callback != null)
			{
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
		
		private void onRewardedVideoAdOpenedEvent()
		{
			_videoDisplayed = true;
			// A negative value stops the countdown branch in Update and enables the
			// pause-and-touch failure check.
			_adTimeout = -1f;
		}
		
		private void onRewardedVideoAdRewardedEvent(SupersonicPlacement placement)
		{
			// A reward counts only while a callback is pending.
			if(_callback != null)
			{
				_hasReward = true;
			}
		}
		
		private void onRewardedVideoAdEndedEvent()
		{
			_videoDisplayed = false;
			_pausedDuringVideo = false;
			
			if(_callback != null)
			{
				// _callback is not cleared here; with _videoDisplayed now false, Update cannot
				// report a failure afterwards.
				_callback(_hasReward ? AdvertDisplayResult.Complete : AdvertDisplayResult.Skipped);
				_hasReward = false;
			}
		}
		
		private void Update()
		{
			if(_callback != null)
			{
				// SuperSonic failing silently, check if paused or reached timeout.
				bool lFailed = false;
				// For example, with 0.5 s unscaled frames the two-second timeout runs for four
				// frames and then fails the video if it never opened; unscaled time keeps counting
				// even when Time.timeScale is zero.
				if(_adTimeout > 0f)
				{
					_adTimeout -= Time.unscaledDeltaTime;
					lFailed = _adTimeout <= 0f;
				}
				else if(_pausedDuringVideo && _videoDisplayed && Input.touchCount > 0)
				{
					lFailed = true;
				}
				
				if(lFailed)
				{
					_callback(AdvertDisplayResult.Failed);
					_callback = null;
				}
			}
		}
	}
}
