using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
	/// <summary>
	/// WebViewCrashDetector. Attaches to a GameObject and determines if any devices are likely to crash.
	/// </summary>
	public class WebViewCrashDetector : SingletonMonoBehaviour<WebViewCrashDetector>
	{
		/// <summary>
		/// When no check is active, every item counts as whitelisted.
		/// </summary>
		private const bool DEFAULT_WHITELIST_RESPONSE = true;

		private const string CHECK_FLAG_KEY = "CrashCheckActive";

		private const string LOCAL_TRIGGER_INDEX_KEY = "LocalTriggerIndex";

		private const int CHECK_DELAY_SECONDS = 5;

		private List<string> _whiteList;

		private bool _whitelistActive;

		private bool _isDisabledByServer = false;

		private int _serverTriggerIndex = -1;

		private int _localTriggerIndex = -1;

		private bool _checkPending = false;

		public void Start()
		{
			DontDestroyOnLoad(gameObject);

			// -1 means that no trigger index has been run on this device yet.
			if(!User.Instance.GetSetting(LOCAL_TRIGGER_INDEX_KEY, out _localTriggerIndex)){
				_localTriggerIndex = -1;
			}

			Debug.Log("WebViewCrashDetector: LocalTriggerIndex is " + _localTriggerIndex);

			bool lCheckFlag = false;
			// A flag still true at startup means the previous run ended before the delayed check
			// cleared it. This is taken as a crash during the check, and the whitelist is
			// enforced.
			if (User.Instance.GetSetting (CHECK_FLAG_KEY, out lCheckFlag)) {
				if (lCheckFlag) {
					Debug.Log ("WebViewCrashDetector: Check flag is still set. Crash detected. Hold on to your hats! She's going down!");
					_whitelistActive = true;
				} else {
					Debug.Log ("WebViewCrashDetector: Check flag is deactivated. A crash did not occur during a previous check.");
					_whitelistActive = false;
				}
			} else {
				// This would most likely be a clean install / clear data / upgrade from 1.02
				Debug.Log ("WebViewCrashDetector: Check flag was never set. Must be a clean install/data clear/update from 1.02");
			}
		}

		public void setWhitelist (string serverFlag)
		{
			if (_whiteList == null) {
				_whiteList = new List<string>();
			}

			_whiteList.Clear ();

			_whiteList.AddRange (serverFlag.Split ('|'));

			// the first entry names the flag itself and is not part of the whitelist
			_whiteList.RemoveAt(0);
		}

		public void setServerTriggerIndex(int index)
		{
			// An index of 0 disables detection permanently for this session and clears any pending
			// crash flag.
			if (index == 0) 
			{
				_isDisabledByServer = true;
				_localTriggerIndex = 0;
				_serverTriggerIndex = 0;

				User.Instance.SetSetting (CHECK_FLAG_KEY, false);
			} 
			else 
			{
				_serverTriggerIndex = index;

				// A newer server index than the last one checked starts a fresh test, so the
				// earlier crash result is dropped.
				if (_serverTriggerIndex > _localTriggerIndex) {
					_whitelistActive = false;

					User.Instance.SetSetting (CHECK_FLAG_KEY, false);
				}
			}
		}

		public bool isWhitelisted(string item)
		{
			if(!_isDisabledByServer && _whitelistActive && _whiteList != null)
			{
				return _whiteList.Contains(item.ToLower());
			}
			return DEFAULT_WHITELIST_RESPONSE;
		}

		//This function is called in AdManager before a call to show any form of ad.
		//It sets a flag that this ad will be checked for a fault
		public void setCheckFlag()
		{
			// The index is stored before the flag is set. Each server index is therefore tested at
			// most once on the device.
			if(_localTriggerIndex < _serverTriggerIndex && !_isDisabledByServer)
			{
				_localTriggerIndex = _serverTriggerIndex;

				User.Instance.SetSetting (LOCAL_TRIGGER_INDEX_KEY, _localTriggerIndex);

				User.Instance.SetSetting (CHECK_FLAG_KEY, true);

				_checkPending = true;
			}
		}


		//This function is called in our call ad static from the 
		//ad prefabs that are to be checked for integrity
		public void beginCheck()
		{
			// The check starts only when setCheckFlag has set the flag for this ad.
			if(_checkPending && !_isDisabledByServer)
			{
				_checkPending = false;
				StartCoroutine (delayedFlagCheck ());
			}
		}


		private IEnumerator delayedFlagCheck()
		{
			// If the app survives this long, the flag is cleared and no crash is recorded.
			yield return new WaitForSeconds (CHECK_DELAY_SECONDS);

			User.Instance.SetSetting(CHECK_FLAG_KEY, false);
		}
	}
}
