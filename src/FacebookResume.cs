/*
 * On each resume, calls FB.ActivateApp again, but only once FacebookInit reports completion.
 */
using UnityEngine;

public class FacebookResume : MonoBehaviour
{
	/** Unity events **/
	
	void OnApplicationPause(bool lPauseStatus)
	{
		if (lPauseStatus == false)
		{
			if (FacebookInit.isInit == true)
			{
				FB.ActivateApp();
			}
		}
	}
}
