/*
 * At Start, reads the build number from a buildInformation JSON text asset in Resources, exposes
 * it through Version and logs it with the build config. If the asset or its buildNumber key is
 * absent, Version stays empty and an error is logged.
 */
using UnityEngine;
using System.Collections.Generic;
using EvneDor.MiniJSON;

public class BambooLog : SingletonMonoBehaviour<BambooLog>
{
	private string m_Version = string.Empty;
	private string m_BuildConfig = string.Empty;

	public string Version
	{
		get { return m_Version; }
	}

	public string GetBuildConfig()
	{
		string s = string.Empty;
		
		// An empty m_BuildConfig gives an empty result; otherwise the config is returned with a
		// leading slash.
		if(s != m_BuildConfig)
			return s + "/" + m_BuildConfig;
		else return s;
	}

	private void Start()
	{
		Object lObj = Resources.Load("buildInformation", typeof(TextAsset));
		if (lObj != null)
		{
			Dictionary<string, object> lData = (Dictionary<string, object>) Json.Deserialize((lObj as TextAsset).text);
			if (lData.ContainsKey ("buildNumber"))
			{
				m_Version = lData["buildNumber"].ToString();
			} 
			else 
			{
				Debug.LogError("[Application] buildInformation does not contain 'buildNumber' entry");
			}
		}
		else
		{
			Debug.LogError("[Application] buildInformation text asset missing. No build numbers available");
		}


		Debug.Log("[Application] Build Number: " + m_Version + " Config:" + GetBuildConfig());
	}
}
