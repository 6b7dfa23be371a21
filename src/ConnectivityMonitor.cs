/*
 * Keeps an online/offline state for each networking client linked through LinkSelnoRelter, by
 * asking the server for its server list every PollingIntervalInSeconds in Update and by checking
 * every response batch the client reports. A successful poll resets the client's endpoints to the
 * link's seeds plus the returned servers, syncs SelnoRelTime and marks the link online. A
 * network-access failure restores the seeds and marks it offline. Session errors from either path
 * go to ResolveSessionErrors, which passes them to the link's reauthentication delegate and
 * resends them once that reports success. IndicatorController turns a link's state plus a zone
 * flag into a show/hide signal.
 */
using UnityEngine;
using System.Collections.Generic;
using EvneDor;
using EvneDor.Session;
using EvneDor.Session.Simple;
using EvneDor.Ribbit.LoadBalancing;
using System;
using Network;

/// <summary>
/// Singleton that polls each linked SelnoRelter for its server list and tracks its online state;
/// Primary is the link the UI bridge and instant checks use.
/// </summary>
public class ConnectivityMonitor : SingletonMonoBehaviour<ConnectivityMonitor>
{
	/// <summary>
	/// CheckForInternetConnectionInstantly polls this link; while it is null, that check answers
	/// false at once.
	/// </summary>
	public static SelnoRelterLink Primary;

	/// <summary>
	/// Created in Awake and only appended to by LinkSelnoRelter, so links must be made after Awake
	/// has run.
	/// </summary>
	protected List<SelnoRelterLink> _linkedSelnoRelters;	

	public delegate void ConnectivityStatusChangeDelegate (BasicSelnoRelter selnoRelter);
	/// <summary>
	/// The handler must call the Action&lt;bool&gt; when done; until then, later session errors on
	/// the link are queued instead of starting another attempt.
	/// </summary>
	public delegate void AttemptSessionReauthenticationDelegate (AuthenticatedSelnoRelter selnoRelter, Action<bool> sessionReauthenticationComplete);

	public class SelnoRelterLink
	{
		/// <summary>
		/// Seconds of realtimeSinceStartup at the last poll; 0 means poll on the next Update, so a
		/// disconnect resets it to 0 and PollSelnoRelter never stores 0.
		/// </summary>
		public float LastPollTime = 0;
		/// <summary>
		/// Null until the first change; null reads as offline but still lets SetToOfflineMode raise
		/// OnConnectionDown, so the first failure is reported.
		/// </summary>
		private bool? _CurrentlyOnline;
		
		public BasicSelnoRelter SelnoRelter;
		private bool _SupportsRibbit;
		/// <summary>
		/// Endpoint snapshot from EnableRibbit; the client's endpoint list is reset to it after a
		/// network failure or a successful poll.
		/// </summary>
		public List<string> InitialSeeds;
		
		
		public event ConnectivityStatusChangeDelegate OnConnectionUp;
		public event ConnectivityStatusChangeDelegate OnConnectionDown;
		
		/// <summary>
		/// If none is set, session-error requests on this link are logged and are neither passed on
		/// nor resent.
		/// </summary>
		public AttemptSessionReauthenticationDelegate OnSessionRequiresReauthentication;

		/// <summary>
		/// Requests held while this link's reauthentication is in flight; null means none is running,
		/// so further session errors on this link join this list instead of starting a second sign-in.
		/// </summary>
		internal List<SelnoRelRequest> RequestsToBeSentAfterSessionResolution;
		
		public bool CurrentlyOnline {	get { return _CurrentlyOnline ?? false; } }
		public bool SupportsRibbit { get { return _SupportsRibbit; } }

		/// <summary>
		/// Needs SelnoRelter set first, since it copies its current endpointUrls as the seeds;
		/// without this call, polling only logs a warning.
		/// </summary>
		public SelnoRelterLink EnableRibbit ()
		{
			_SupportsRibbit = true;
			InitialSeeds = new List<string>(SelnoRelter.endPointUrls.ToArray());
			return this;
		}
		
		/// <summary>
		/// Raises OnConnectionUp only on a change from offline or unknown, so repeated successful
		/// polls raise nothing.
		/// </summary>
		public void SetToOnlineMode ()
		{
			if (CurrentlyOnline == false) {
				SelsaVan.Log ("[Connectivity] Connection has come up.");
				_CurrentlyOnline = true;
				if(OnConnectionUp != null)
					OnConnectionUp (SelnoRelter);
				else
					SelsaVan.LogWarning("[Connectivity] OnConnectionUp has no listeners.");
			}
		}
		
		/// <summary>
		/// Raises OnConnectionDown when leaving online or the unknown start state; later failures
		/// only log.
		/// </summary>
		public void SetToOfflineMode ()
		{
			if (CurrentlyOnline == true || !_CurrentlyOnline.HasValue) {
				SelsaVan.Log ("[Connectivity] Connection has gone down.");
				_CurrentlyOnline = false;
				if(OnConnectionDown != null)
					OnConnectionDown (SelnoRelter);
				else
					SelsaVan.LogWarning("[Connectivity] OnConnectionDown has no listeners.");
			} else {
				SelsaVan.Log ("[Connectivity] Connection is still down.");
			}
		}
		
		
		/// <summary>
		/// Hooked into the SelnoRelter's responses: a request with neither error nor response counts
		/// as a disconnect, and session errors are pulled out for reauthentication so the rest
		/// continue normally.
		/// </summary>
		public void OnResponseCallback (SelnoRelRequest[] requests, BasicSelnoRelter.HandleCallbacksDelegate continueProcessing)
		{
			List<SelnoRelRequest> updatedRequests = new List<SelnoRelRequest>(requests);
			
			bool disconnected = false;
			
			bool resolveAuthentication = false;
			List<SelnoRelRequest> authRequiredRequests = new List<SelnoRelRequest>();

			for (int i = 0; i < requests.Length; ++i) {
				// A request that finished with neither error nor response counts as a lost
				// connection, and one such request marks the whole batch disconnected.
				if (requests [i].selnorelError == null && requests [i].selnorelResponse == null) {
					disconnected = true;
				}
				if (requests[i].selnorelError != null && requests[i].selnorelError is SessionAuthenticationError)
				{
					// need reauthentication
					resolveAuthentication = true;
					authRequiredRequests.Add(requests[i]);
					updatedRequests.Remove(requests[i]);
				}
			}

			if (disconnected == true) {
				SetToOfflineMode(); // update the stats here to let others respond
				// Zeroing LastPollTime makes Update poll again on the next frame instead of
				// waiting out the interval.
				LastPollTime = 0;
			}
			
			if(resolveAuthentication)
			{
				resolveAuthentication = true;
				
				// Goes through the singleton so the requests are queued per link and resent after
				// reauthentication.
				ConnectivityMonitor.Instance.ResolveSessionErrors(this, authRequiredRequests.ToArray());
			}
			
			// If every request in the batch needed reauthentication, nothing is handed on now.
			if (updatedRequests.Count > 0)
				continueProcessing (updatedRequests.ToArray ());
		}
	}
	
	/// <summary>
	/// OnDisplayStatusChange gets true only while inside the zone and the link is not online, and
	/// is re-raised on each zone assignment and each link up or down event.
	/// </summary>
	public class IndicatorController
	{
		public delegate void DisplayStatusChangeDelegate (bool showIndicator);
		
		public event DisplayStatusChangeDelegate OnDisplayStatusChange;
		
		private bool _IsInsideDisplayableZone = false;
		public bool IsInsideDisplayableZone
		{
			set { _IsInsideDisplayableZone = value; StatusChangeOccured(); }
			get { return _IsInsideDisplayableZone; }
		}

		private SelnoRelterLink _SelnoRelterLink;
		
		public IndicatorController (SelnoRelterLink selnoRelterLink)
		{
			selnoRelterLink.OnConnectionDown += OnConnectionChanged;
			selnoRelterLink.OnConnectionUp += OnConnectionChanged;
			_SelnoRelterLink = selnoRelterLink;
		}
		
		private void OnConnectionChanged (BasicSelnoRelter selnoRelter)
		{
			StatusChangeOccured ();
		}
		
		private void StatusChangeOccured ()
		{
			if (OnDisplayStatusChange == null)
				return;

			// CurrentlyOnline is false while the state is unknown, so entering the zone before any
			// successful poll shows the indicator.
			if (_IsInsideDisplayableZone == true && _SelnoRelterLink.CurrentlyOnline == false) {
				OnDisplayStatusChange (true);
			} else {
				OnDisplayStatusChange (false);			
			}
		}
	}
	
	public int PollingIntervalInSeconds = 30;
	
	public override void Awake ()
	{
		base.Awake ();
		_linkedSelnoRelters = new List<SelnoRelterLink> ();
	}
	
	public SelnoRelterLink LinkSelnoRelter (BasicSelnoRelter selnoRelter)
	{
		var selnoRelterLink = new SelnoRelterLink ();
		selnoRelterLink.SelnoRelter = selnoRelter;
		// Routes every response batch of this client through the link, so disconnects and session
		// errors are seen.
		selnoRelterLink.SelnoRelter.OnResponseReceivedForRequests+= selnoRelterLink.OnResponseCallback;
		_linkedSelnoRelters.Add (selnoRelterLink);
		return selnoRelterLink;
	}
	
	void Update ()
	{
		for (int i = 0; i < _linkedSelnoRelters.Count; ++i) {
			SelnoRelterLink link = _linkedSelnoRelters [i];
			// Example: with interval 30 and the last poll at 100, the next poll runs once realtime
			// passes 130.
			if (Time.realtimeSinceStartup - link.LastPollTime > PollingIntervalInSeconds || link.LastPollTime == 0) {
				PollSelnoRelter(link);
			}			
		}
	}
	
	void PollSelnoRelter (SelnoRelterLink link, Action<bool> HasInternetCallback = null)
	{
		if(link == null)
		{
			if(HasInternetCallback != null)
				HasInternetCallback(false);
			
			return; 
		}
		
		// Truncated to whole seconds; within the first second this gives 0, which Update reads as
		// never polled, so it is bumped to 0.1.
		link.LastPollTime = (int)Time.realtimeSinceStartup;
		if (link.LastPollTime == 0)
		{
			link.LastPollTime = 0.1f;
		}
		
		if (link.SupportsRibbit == true) {
			var loadBalancingRequest = new GetServerList ();
			link.SelnoRelter.Send (loadBalancingRequest, new BasicSelnoRelter.Options { networkErrorAsSelnoRelError = true });
			
			loadBalancingRequest.selnorelRequestCompleteCallback = (SelnoRelRequest req) => {
				if (req.selnorelError != null)
				{
					if(req.selnorelError is SelnorelNetworkAccessError)
					{
						// Drops servers learned from earlier polls so the next attempt starts from
						// the seeds.
						link.SelnoRelter.endPointUrls = new List<string>(link.InitialSeeds.ToArray());
						link.SetToOfflineMode();
					}
					else if(req.selnorelError is SessionAuthenticationError)
					{
						SelsaVan.Log("[Connectivity] Session error - may be in need of re-authentication.");

						ResolveSessionErrors(link, new SelnoRelRequest[]{req});
					}
					else
					{
						Debug.LogError( "[Connectivity] An unknown connection error has occurred while updating the load balancing list." );
					}
					
					if(HasInternetCallback != null)
						HasInternetCallback(false);
				}
				else
				{
					var loadBalancingResponse = (GetServerListResponse)req.selnorelResponse;
					// Rebuilt from the seeds each time so servers missing from the latest list are
					// not kept.
					link.SelnoRelter.endPointUrls = new List<string>(link.InitialSeeds.ToArray());
					for (int i = 0; i < loadBalancingResponse.serverList.Length; ++i) {
						link.SelnoRelter.SafelyAddEndpoint (loadBalancingResponse.serverList [i]);
					}

					SelnoRelTime.SynchroniseWithServerTime(loadBalancingResponse.dateTime);

					link.SetToOnlineMode();
					
					if(HasInternetCallback != null)
						HasInternetCallback(true);
				}
			};
		} else {
			// SetToOnlineMode is reached only from a successful poll, so a link without
			// EnableRibbit never goes online.
			SelsaVan.LogWarning( "[Connectivity] Non-ribbit clusters are not currently supported - skipping SelnoRelter" );
			if(HasInternetCallback != null)
				HasInternetCallback(false);
		}
	}
		
	/// <summary>
	/// Ignores the interval and restarts its timer; the callback answers when the server-list
	/// request completes, or at once if no poll is sent.
	/// </summary>
	public void CheckForInternetConnectionInstantly (Action<bool> hasInternetCallback)
	{
		PollSelnoRelter(Primary, hasInternetCallback);
	}

	/// <summary>
	/// Returns true when the requests were queued or a reauthentication started, false for a
	/// non-authenticated client or no handler.
	/// </summary>
	private bool ResolveSessionErrors(SelnoRelterLink link, SelnoRelRequest[] requests)
	{
		var afn = link.SelnoRelter as AuthenticatedSelnoRelter;
		if(afn == null)
		{
			Debug.LogError("[Connectivity] ResolveSessionErrors called on SelnoRelter which is not of type AuthenticatedSelnoRelter.");
			return false;
		}		

		afn.Session = null;

		if(link.OnSessionRequiresReauthentication != null)
		{
			// A non-null list means a sign-in is already running, so the requests join it.
			if(link.RequestsToBeSentAfterSessionResolution != null)
			{
				link.RequestsToBeSentAfterSessionResolution.AddRange(requests);
			}
			else
			{
				link.RequestsToBeSentAfterSessionResolution = new List<SelnoRelRequest>();
				link.RequestsToBeSentAfterSessionResolution.AddRange(requests);
				
				link.OnSessionRequiresReauthentication(
					afn,(bool success)=>{
						
						if(success)
						{
							link.SelnoRelter.Send( link.RequestsToBeSentAfterSessionResolution.ToArray(), new BasicSelnoRelter.Options() );
						}
						else
						{
							Debug.LogError("[Connectivity] OnSessionRequiresReauthentication handler was unable to restore session validity.");
							link.SetToOfflineMode();
						}
						
						// Cleared after either outcome, so the next session error starts a fresh
						// attempt; on failure the queued requests are not resent.
						link.RequestsToBeSentAfterSessionResolution = null;
					});
			}
			
			return true;
		}
		else
		{
			SelsaVan.LogWarning("[Connectivity] OnSessionRequiresReauthentication has no listeners.");
			return false;
		}
	}
}
