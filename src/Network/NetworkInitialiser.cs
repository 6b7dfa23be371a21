/*
 * Builds the authenticated client from the seed addresses, links it to ConnectivityMonitor with
 * ribbit enabled and makes it Primary. Its reauthentication handler signs in again with the
 * anonymous identifier and reports whether that worked. ConnectivityMonitor.Instance must exist
 * before InitialiseNetwork runs.
 */
using System;
using System.Collections.Generic;

using EvneDor;
using EvneDor.Session.Simple;

namespace Network
{
	public static class NetworkInitialiser
	{
		public static string[] SeedAddresses
		{	
			get
			{
				// The seeds Ribbit resets to whenever the server list is reset; GAME_SERVER ("host:port") replaces the seed.
				string lServer = Environment.GetEnvironmentVariable("GAME_SERVER");
				return new string[] { string.IsNullOrEmpty(lServer) ? "game-server.example:4500" : lServer };
			}
		}

		public static string ClientBuildType
		{
			get 
				{ return "Unity5"; }
		}

		public static string ServerType
		{
			get
			{
				return "Dev";
			}
		}


		public static void InitialiseNetwork()
		{
			// The seeds become the client's endpoints here and are copied again into InitialSeeds
			// by EnableRibbit.
			var fNetter = new AuthenticatedSelnoRelter(new List<string>(SeedAddresses));
			fNetter.ClientVersion = BuildConfig.Version;
			fNetter.ClientBuildType = ClientBuildType;

			var fNetLink = ConnectivityMonitor.Instance.LinkSelnoRelter(fNetter);
			fNetLink.EnableRibbit();

			fNetLink.OnSessionRequiresReauthentication += (AuthenticatedSelnoRelter selnoRelter, Action<bool> sessionReauthenticationComplete)=>{
				RefreshSession(selnoRelter, 
				               (EvneDor.SelnoRelRequest signInRequest)=>{
					// Success means only that the sign-in request ended without an error.
					sessionReauthenticationComplete(signInRequest.selnorelError == null);
				});
			};
			
			// Set last so the link is fully configured before UIConnectivityBridge or instant
			// checks pick it up.
			ConnectivityMonitor.Primary = fNetLink;
		}

		public static void RefreshSession(AuthenticatedSelnoRelter selnorel, Action<SelnoRelRequest> OnComplete)
		{
			var signInRequest = new SimpleSignIn(AnonymousIdentifierManager.AnonymousIdentifier);
			signInRequest.IsFirstUseOfIdentifier = AnonymousIdentifierManager.AnonymousIdentifierIsProvisional;
			selnorel.Send(signInRequest);

			signInRequest.selnorelRequestCompleteCallback = (SelnoRelRequest reqB)=>{
				if(signInRequest.selnorelError == null)
				{
					var signInResponse = (SimpleSignInResponse)signInRequest.selnorelResponse;

					// A server-issued identifier replaces the local one; otherwise a successful
					// sign-in confirms a provisional identifier.
					if(signInResponse.NewIdentifier != null)
					{
						AnonymousIdentifierManager.OnNewIdentifierProvidedByServer(signInResponse.NewIdentifier);							
					}
					else if(AnonymousIdentifierManager.AnonymousIdentifierIsProvisional)
					{
						AnonymousIdentifierManager.ConfirmProvisionalIdentifier();
					}
					
					selnorel.Session = signInResponse;
				}

				// Called on failure too; callers read signInRequest.selnorelError.
				OnComplete(signInRequest);
			};
		}

	}
}
