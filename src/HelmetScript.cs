/*
 * Hides its own GameObject whenever OnFinish is invoked.
 */
using UnityEngine;

public class HelmetScript : MonoBehaviour 
{
	public void OnFinish()
	{
		gameObject.SetActive(false);
	}
}
