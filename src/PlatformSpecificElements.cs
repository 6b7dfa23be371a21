using UnityEngine;

//! Class to diable items based on given platform.
public class PlatformSpecificElements : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_IOS;

	[SerializeField]
	private GameObject m_Android;

	/// <summary>
	/// Always shows the Android element and hides the iOS one, whatever the platform.
	/// </summary>
	void Awake () 
	{
		m_IOS.SetActive(false);
		m_Android.SetActive(true);
	}
}
