// Stand-in for the Supersonic Unity SDK (Supersonic.Agent, SupersonicEvents, SupersonicConfig, SupersonicError, SupersonicPlacement): ads load on a later frame; a shown video opens, rewards and closes, and the offer wall opens and credits, on later frames, full-screen (SdkLater.Show).
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ISupersonicAgent
{
	void start();
	void onPause();
	void onResume();
	void initRewardedVideo(string appKey, string userId);
	void initInterstitial(string appKey, string userId);
	void initOfferwall(string appKey, string userId);
	bool isRewardedVideoAvailable();
	bool isInterstitialAdAvailalbe();
	void showRewardedVideo();
	void showInterstitial();
	void showOfferwall();
}

public class Supersonic
{
	public static ISupersonicAgent Agent { get; } = new SupersonicEvents.Agent();
}

public class SupersonicConfig
{
	public static SupersonicConfig Instance { get; } = new SupersonicConfig();
	public void setClientSideCallbacks(bool status) { }
}

public class SupersonicError
{
	public int getErrorCode() { return 0; }
	public string getDescription() { return ""; }
}

public class SupersonicPlacement { }

public class SupersonicEvents : MonoBehaviour
{
	public static event Action onOfferwallInitSuccessEvent;
	public static event Action<SupersonicError> onOfferwallInitFailEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;

	internal class Agent : ISupersonicAgent
	{
		bool m_Video, m_Interstitial;

		public void start() { }
		public void onPause() { }
		public void onResume() { }
		public void initRewardedVideo(string appKey, string userId) { SdkLater.Run(() => m_Video = true); }
		public void initInterstitial(string appKey, string userId) { SdkLater.Run(() => m_Interstitial = true); }
		public void initOfferwall(string appKey, string userId) { SdkLater.Run(() => onOfferwallInitSuccessEvent?.Invoke()); }
		public bool isRewardedVideoAvailable() { return m_Video; }
		public bool isInterstitialAdAvailalbe() { return m_Interstitial; }

		public void showRewardedVideo()
		{
			m_Video = false;
			SdkLater.Show(() => onRewardedVideoAdOpenedEvent?.Invoke(), () =>
			{
				// Each shown video rewards and then closes, with an empty placement; the real SDK
				// rewards only a watched video and names the placement and its reward.
				onRewardedVideoAdRewardedEvent?.Invoke(new SupersonicPlacement());
				onRewardedVideoAdClosedEvent?.Invoke();
				m_Video = true;
			});
		}

		public void showInterstitial()
		{
			m_Interstitial = false;
			SdkLater.Show(null, () => m_Interstitial = true);
		}

		public void showOfferwall()
		{
			SdkLater.Show(() =>
			{
				onOfferwallOpenedEvent?.Invoke();
				// Every opening credits a fixed 100 under the single key "credits"; the real SDK
				// reports what the user earned, with totalCredits and totalCreditsFlag as well.
				onOfferwallAdCreditedEvent?.Invoke(new Dictionary<string, object> { { "credits", 100 } });
			}, null);
		}
	}
}
