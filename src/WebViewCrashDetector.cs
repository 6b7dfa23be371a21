/*
 * Persists a check flag before a risky step and clears it again after a few seconds, so a flag
 * still set at the next launch counts as a crash and switches lookups to a server-supplied
 * allow-list. Start restores the saved state. The server then supplies the list and a trigger
 * index, and beginCheck with setCheckFlag arms and disarms one check per new server index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WebViewCrashDetector : SingletonMonoBehaviour<WebViewCrashDetector>
{
	#region whitelist
	/// <summary>
	/// Returned by isWhitelisted whenever the list is not in use, so every item passes unless a
	/// crash was detected.
	/// </summary>
	private const bool DEFAULT_WHITELIST_RESPONSE = true;
	
	private List<string> _whiteList;
	
	private bool _whitelistActive;
	
	private bool _isDisabledByServer;
	
	private const string CHECK_FLAG_KEY = "CrashCheckActive";
	
	private const string LOCAL_TRIGGER_INDEX_KEY = "LocalTriggerIndex";
	
	/// <summary>
	/// Both indexes start at -1, and a check is armed only while the local index is below the
	/// server index, so each server index is checked at most once per device.
	/// </summary>
	private int _serverTriggerIndex = -1;
	
	private int _localTriggerIndex = -1;
	
	#endregion
	
	//The delay before an app is determined to be in the clear after a crash
	private const int CHECK_DELAY_SECONDS = 5;

	public void Start()
	{
		DontDestroyOnLoad(gameObject);
		
		// Restored from settings so that a trigger already checked on an earlier launch is not
		// armed again.
		if(!User.Instance.GetSetting(LOCAL_TRIGGER_INDEX_KEY, out _localTriggerIndex))
		{
			_localTriggerIndex = -1; //clean install. Just in case the server never sends it.
		}
		Debug.Log("WebViewCrashDetector: LocalTriggerIndex is " + _localTriggerIndex);
		bool CheckFlag = false;
		
		if(User.Instance.GetSetting(CHECK_FLAG_KEY, out CheckFlag))
		{
			// Only delayedFlagCheck or the server clears the flag, so finding it still true means
			// the previous run ended before the delay elapsed.
			if(CheckFlag)
			{
				Debug.Log("WebViewCrashDetector: Check flag is still set. Crash detected. Hold on to your hats! She's going down!");
				_whitelistActive = true;
			}
			else
			{
				Debug.Log("WebViewCrashDetector: Check flag is deactivated. A crash did not occur during a previous check.");
				_whitelistActive = false;
			}
		}
		else
		{
			Debug.Log ("WebViewCrashDetector: Check flag was never set. Must be a clean install/data clear/update from 1.02");			
		}
	}
	

	public void setWhitelist(string serverFlag)
	{
		if(_whiteList == null)
		{
			_whiteList = new List<string>();
		}
		
		_whiteList.Clear();
		_whiteList.AddRange(serverFlag.Split('|'));
		// Split keeps the empty leading field, e.g. "|a|b" gives "", "a", "b", and dropping index
		// 0 leaves a and b.
		_whiteList.RemoveAt(0); //since the server indexes pipe separated lists from 1...
	}

	/// <summary>
	/// This should only be done once before every session, to set the index for this session.
	/// If the server index is higher than the device index (the server has an update), then 
	/// the whitelist will be deactivated and the check flag will be cleared.
	/// </summary>
	/// <param name="index"></param>
	public void setServerTriggerIndex(int index)
	{
		// Zero disables the detector for the session: isWhitelisted then always returns the
		// default, and setCheckFlag and beginCheck do nothing.
		if(index == 0)
		{
			_isDisabledByServer = true; //The server wants to reset the affected users' state.
			_localTriggerIndex = 0;
			_serverTriggerIndex = 0;
			User.Instance.SetSetting(CHECK_FLAG_KEY, false);
		}
		else
		{
			_serverTriggerIndex = index;
			// A new server index, e.g. 3 against a saved 2, turns the list off and clears any
			// pending flag.
			if(_serverTriggerIndex > _localTriggerIndex)
			{
				_whitelistActive = false;
				User.Instance.SetSetting(CHECK_FLAG_KEY, false);
			}
		}
	}

	public bool isWhitelisted(string item)
	{
		// The list applies only after a detected crash, when the server has not disabled it, and
		// once setWhitelist has run.
		if(!_isDisabledByServer && _whitelistActive && _whiteList != null)
		{
			return _whiteList.Contains(item.ToLower());
		}
		
		return DEFAULT_WHITELIST_RESPONSE;
	}
	
	//This function should only be called when needed for effeciency and stability
	public void setCheckFlag()
	{
		// The saved index is raised together with the flag so this trigger is not armed again on
		// later launches.
		if(_localTriggerIndex < _serverTriggerIndex && !_isDisabledByServer)
		{
			//We know we got a trigger, so make it so:
			_localTriggerIndex = _serverTriggerIndex;
			User.Instance.SetSetting(LOCAL_TRIGGER_INDEX_KEY, _localTriggerIndex);
			User.Instance.SetSetting(CHECK_FLAG_KEY, true);
		}
	}
	
	//This should be called only when you are ready to check.
	//Generally this should not be done in an area called /every launch/, since the crash is so rarely witnessed.
	public void beginCheck()
	{
		// The callers run setCheckFlag first, which raises the local index to the server's, so
		// the timer starts when the saved flag is set rather than on the index test.
		bool lCheckFlag = false;
		User.Instance.GetSetting(CHECK_FLAG_KEY, out lCheckFlag);
		if(lCheckFlag && !_isDisabledByServer)
		{
			StartCoroutine(delayedFlagCheck());
		}
	}
	
	private IEnumerator delayedFlagCheck()
	{
		// WaitForSeconds counts scaled game time, and if the process dies first, the flag set by
		// setCheckFlag stays saved.
		yield return new WaitForSeconds(CHECK_DELAY_SECONDS); 
		
		//If we make it to the next line, the app has not crashed. 
		//We'll set the flag to false as if the app never paused.
		User.Instance.SetSetting(CHECK_FLAG_KEY, false);
	}
}
