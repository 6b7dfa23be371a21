/*
 * Makes the attached camera render a depth texture once at startup and leaves any mode already set
 * in place.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour 
{
	void Start () 
	{
		Set();
	}
	
	void Set()
	{
		if(GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
	}
}
