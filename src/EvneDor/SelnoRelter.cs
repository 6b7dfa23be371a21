// Sends requests to the backend over HTTP (see the wire format in the README) and completes them on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using EvneDor.MiniJSON;
using EvneDor.Session.Simple;

namespace EvneDor
{
	public class BasicSelnoRelter
	{
		public class Options
		{
			/// <summary>
			/// When true, a request that gets no usable reply gets a SelnorelNetworkAccessError;
			/// when false, both its error and response stay null.
			/// </summary>
			public bool networkErrorAsSelnoRelError;
		}

		public delegate void HandleCallbacksDelegate(SelnoRelRequest[] requests);
		public delegate void ResponseReceivedDelegate(SelnoRelRequest[] requests, HandleCallbacksDelegate continueProcessing);

		// Sees each finished batch before any callback; it calls continueProcessing with the requests to complete.
		public event ResponseReceivedDelegate OnResponseReceivedForRequests;

		public List<string> endPointUrls;
		public string ClientVersion;
		public string ClientBuildType;

		/// <summary>
		/// Round-robin counter that moves on once per exchange: with 3 endpoints, exchanges 0, 1, 2
		/// and 3 use endpoints 0, 1, 2 and 0.
		/// </summary>
		private int m_NextEndPoint;

		// Runs the exchanges as coroutines on the main thread.
		private class Pump : MonoBehaviour {}
		/// <summary>
		/// One static host serves every relter instance; Send creates it on first use and creates
		/// it again if Unity has destroyed it.
		/// </summary>
		private static Pump s_Pump;

		public BasicSelnoRelter(List<string> endPoints)
		{
			endPointUrls = endPoints;
		}

		public void SafelyAddEndpoint(string endPoint)
		{
			if (!string.IsNullOrEmpty(endPoint) && !endPointUrls.Contains(endPoint))
				endPointUrls.Add(endPoint);
		}

		public void Send(SelnoRelRequest request)
		{
			Send(new SelnoRelRequest[] { request }, null);
		}

		public void Send(SelnoRelRequest request, Options options)
		{
			Send(new SelnoRelRequest[] { request }, options);
		}

		public void Send(SelnoRelRequest[] requests, Options options)
		{
			if (s_Pump == null)
			{
				var host = new GameObject("SelnoRelter");
				// The host survives scene loads, so exchanges still running are not cut off by a
				// scene change.
				UnityEngine.Object.DontDestroyOnLoad(host);
				s_Pump = host.AddComponent<Pump>();
			}
			// A null options object becomes the default, in which network failures are not turned
			// into errors.
			s_Pump.StartCoroutine(Exchange(requests, options ?? new Options()));
		}

		protected virtual Dictionary<string, string> Headers(SelnoRelRequest[] requests)
		{
			var headers = new Dictionary<string, string>();
			headers["Content-Type"] = "application/json";
			headers["X-Client-Version"] = ClientVersion ?? "";
			headers["X-Client-Build-Type"] = ClientBuildType ?? "";
			return headers;
		}

		private IEnumerator Exchange(SelnoRelRequest[] requests, Options options)
		{
			var body = new StringBuilder("[");
			for (int i = 0; i < requests.Length; i++)
			{
				requests[i].selnorelError = null;
				requests[i].selnorelResponse = null;
				// The body is a JSON array of the requests in the order given, and the replies are
				// matched back to the requests by position.
				body.Append(i > 0 ? "," : "").Append(requests[i].Serialise());
			}
			string url = endPointUrls[m_NextEndPoint++ % endPointUrls.Count];
			var www = new WWW(url.Contains("://") ? url : "http://" + url, Encoding.UTF8.GetBytes(body.Append("]").ToString()), Headers(requests));
			// Execution resumes here on a later frame, once the request has finished or failed.
			yield return www;

			// One reply per request, in order; a missing or unknown reply counts as a network failure.
			var replies = string.IsNullOrEmpty(www.error) ? Json.Deserialize(www.text) as List<object> : null;
			for (int i = 0; i < requests.Length; i++)
			{
				// Replies beyond the number of requests are ignored, and a reply that is not a
				// JSON object converts to null.
				var reply = replies != null && i < replies.Count ? EvneDorTools.ConvertObject(replies[i] as Dictionary<string, object>) : null;
				requests[i].selnorelError = reply as SelnoRelError;
				// A reply is either an error or a response, so at most one field is set; a reply
				// with an unknown "$classname" sets neither.
				requests[i].selnorelResponse = reply as SelnoRelResponse;
				if (requests[i].selnorelError == null && requests[i].selnorelResponse == null && options.networkErrorAsSelnoRelError)
					requests[i].selnorelError = new SelnorelNetworkAccessError { message = string.IsNullOrEmpty(www.error) ? "No reply" : www.error };
			}

			if (OnResponseReceivedForRequests != null)
				OnResponseReceivedForRequests(requests, Complete);
			else
				Complete(requests);
		}

		private static void Complete(SelnoRelRequest[] requests)
		{
			for (int i = 0; i < requests.Length; i++)
			{
				if (requests[i].selnorelRequestCompleteCallback != null)
					requests[i].selnorelRequestCompleteCallback(requests[i]);
			}
		}
	}

	public class AuthenticatedSelnoRelter : BasicSelnoRelter
	{
		public SelnoRelSession Session;

		public AuthenticatedSelnoRelter(List<string> endPoints) : base(endPoints) {}

		// The session goes with every batch except one made only of SimpleSignIn.
		protected override Dictionary<string, string> Headers(SelnoRelRequest[] requests)
		{
			var headers = base.Headers(requests);
			// Array.Exists is true when any request is not a SimpleSignIn, so an empty batch or
			// one made only of sign-ins goes without session headers.
			if (Session != null && Array.Exists(requests, r => !(r is SimpleSignIn)))
			{
				headers["X-Session-Id"] = Session.SessionId ?? "";
				headers["X-Session-Handler"] = Session.SessionHandler ?? "";
			}
			return headers;
		}
	}
}
