/*
 * Calls FB.Init when the component awakes; its completion callback sets the shared isInit flag and
 * calls FB.ActivateApp.
 */
using UnityEngine;

public class FacebookInit : MonoBehaviour
{
	private static bool	_isInit = false;
	
	
	/** Unity events **/
	
	void Awake()
	{
		FB.Init(onInitComplete);
	}
	
	
	
	/** Methods **/
	
	private static void onInitComplete()
	{
		_isInit = true;
		
		FB.ActivateApp();
	}
	
	
	
	/** Accessors **/
	
	public static bool isInit
	{
		get
		{
			return _isInit;
		}
	}
}
