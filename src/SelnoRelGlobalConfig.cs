using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvneDor;
using EvneDor.GenericConfiguration.Core;



public class SelnoRelGlobalConfig : MonoBehaviour
{
	Dictionary<string, object> _configKeyValues;
	protected virtual Dictionary<string, object> ConfigKeyValues
	{
		get {return _configKeyValues;}
		set {_configKeyValues = value;}
	}

	IEnumerator Start()
	{
		// This needs to be loaded before anything attempts to use it, so wait until the game controller has set up the
		// fuzz netter.
		while (SingletonMonoBehaviour<GameController>.Instance == null || SingletonMonoBehaviour<GameController>.Instance.SelnoRelter == null)
		{
			yield return null;
		}
		
		GetGenericConfiguration lRequest = new GetGenericConfiguration()
		{
			selnorelRequestCompleteCallback = delegate(SelnoRelRequest request)
			{
				GetGenericConfigurationResponse lResponse = request.selnorelResponse as GetGenericConfigurationResponse;

				if(lResponse == null || request.selnorelError is SelnorelNetworkAccessError)
				{
					Debug.LogError("Could not get generic config from server. Checking for cached version. " +  request.selnorelError.message);

					// Check for a cached version and use that if it exists
					string lJSON = null;
					if(SingletonMonoBehaviour<User>.Instance.GetSetting("CachedGenericConfiguration", out lJSON))
					{
						Dictionary<string, object> lConfigData = (Dictionary<string, object>)EvneDor.MiniJSON.Json.Deserialize(lJSON);
						lResponse = new GetGenericConfigurationResponse();
						lResponse.Deserialise(lConfigData);
					}
					else
					{
						// Otherwise just return and hope for the best
						return;
					}
				}
				else
				{
					// Store the configuration result locally as luckily our serialization also emits key/value pairs
					string lJSON = lResponse.Serialise();
					SingletonMonoBehaviour<User>.Instance.SetSetting("CachedGenericConfiguration", lJSON);
				}

				ConfigKeyValues = lResponse.Elements;
				_ConfigLoaded();
			},
		};

		SingletonMonoBehaviour<GameController>.Instance.SelnoRelter.Send(lRequest, new BasicSelnoRelter.Options()
		{
		 	networkErrorAsSelnoRelError = true,
		});
	}

	protected virtual void _ConfigLoaded(){}     
}
