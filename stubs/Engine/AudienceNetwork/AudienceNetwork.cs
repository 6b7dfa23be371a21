// Stand-in for the Facebook Audience Network SDK parts the game's AudienceNetwork files lack (InterstitialAd, IAdUtilityBridge, AdUtilityBridgeAndroid): an ad loads on a later frame and, when shown full-screen (SdkLater.Show), closes on a later frame.
using System;
using UnityEngine;

namespace AudienceNetwork
{
	public interface IAdUtilityBridge { }

	public class AdUtilityBridgeAndroid : IAdUtilityBridge { }

	public class InterstitialAd : IDisposable
	{
		bool m_Loaded, m_Disposed;

		public InterstitialAd(string placementId) { }

		public Action InterstitialAdDidLoad { get; set; }
		public Action<string> InterstitialAdDidFailWithError { get; set; }
		public Action InterstitialAdDidClose { get; set; }
		public Action InterstitialAdDidClick { get; set; }

		public void Register(GameObject gameObject) { }

		public void LoadAd()
		{
			SdkLater.Run(() => { if (!m_Disposed) { m_Loaded = true; InterstitialAdDidLoad?.Invoke(); } });
		}

		public bool Show()
		{
			if (!m_Loaded || m_Disposed) return false;
			m_Loaded = false;
			SdkLater.Show(null, () => { if (!m_Disposed) InterstitialAdDidClose?.Invoke(); });
			return true;
		}

		public void Dispose() { m_Disposed = true; }
	}
}
