using UnityEngine;


public class UIConnectivityBridge : SingletonMonoBehaviour<UIConnectivityBridge> 
{
	[Tooltip("Names of Managed buttons which should be disabled when offline" )]
	public string[] OnlineOnlyButtons = new string[0];
	
	void Start () 
	{	
	
	}
	
	// Update is called once per frame
	void Update () {
		// Waits each frame until Primary exists, subscribes once, then disables itself so handlers
		// are never added twice.
		if (ConnectivityMonitor.Primary != null) {
			ConnectivityMonitor.Primary.OnConnectionUp += OnConnectionUp;
			ConnectivityMonitor.Primary.OnConnectionDown += OnConnectionDown;
			enabled = false;
		} 
	}
	
	public void OnConnectionUp( EvneDor.BasicSelnoRelter selnorel)
	{
		EnableAllButtons(true);
	}
	
	public void OnConnectionDown( EvneDor.BasicSelnoRelter selnorel)
	{
		EnableAllButtons(false);
	}
	
	private void EnableAllButtons( bool enabled)
	{
		for (int i = 0; i < OnlineOnlyButtons.Length; ++i) {
			// Names that do not resolve to a managed button are logged and skipped so the rest
			// still toggle.
			var button = UIController.Instance.GetButton(OnlineOnlyButtons[i]);
			if( button == null )
			{
				Debug.LogError( "[Connectivity] Error while attempting to " + (enabled == true ? "enable" : "disable" ) + " button. No such Managed button '" + OnlineOnlyButtons[i] + "'."); 
				continue;
			}			
			EnableButton(button, enabled);
		}
	}

	// this is a work around to deal with the issue of internal prime 31 button controller flags being broken - once a button has had its collider disabled with a PreFrameButtonController it is likely
	// never to be reactivatable( see: PreFrameButtonController and ButtonController ). We can re-toggle the game object and the collider - which will bring the button to a useable state
	public static void EnableButton( UIButton button, bool enabled)
	{	
		// The toggle only runs for active objects; inactive buttons just get their collider set.
		bool wasEnabled = button.gameObject.activeInHierarchy;
		if(wasEnabled == true)
		{
			button.gameObject.SetActive(false);
		}		
		button.gameObject.GetComponent<BoxCollider2D>().enabled = enabled;
		if(wasEnabled == true)
		{
			button.gameObject.SetActive(true);
		}		
	}	

}
