/*
 * Checks the backend client without a game scene. A reply object serialised to JSON must come back
 * through EvneDorTools.ConvertObject as the same class with its nested values. A throwaway HTTP
 * listener on a free loopback port shows that a relter finishes requests on later frames, sends
 * the session header, and lets a response handler hold back completion callbacks. An unreachable
 * endpoint is reported as nothing or as an error, depending on an option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using EvneDor;
using EvneDor.Leaderboards.Standard;
using EvneDor.Ribbit.LoadBalancing;
using EvneDor.Session.Simple;
using EvneDor.UserAccount.Common;
using UnityEngine;
using Xunit;

public class BackendClientTests
{
	// A reply with nested objects and arrays round-trips through Serialise, JSON and the creator by "$classname".
	[Fact]
	public void ReplyRoundTripsByClassname()
	{
		var reply = new GetLeaderboardResponse
		{
			PersonalPositionEstimate = 2,
			Entries = new[] { new LeaderboardEntry { Score = 40, IsMe = true, User = new BasicSocialUserInformation() } },
		};
		// The cast fails the test with InvalidCastException if the conversion builds any other
		// type.
		var back = (GetLeaderboardResponse)EvneDorTools.ConvertObject((Dictionary<string, object>)EvneDor.MiniJSON.Json.Deserialize(reply.Serialise()));
		Assert.Equal(2, back.PersonalPositionEstimate);
		Assert.Equal(40, back.Entries[0].Score);
		Assert.True(back.Entries[0].IsMe);
		Assert.IsType<BasicSocialUserInformation>(back.Entries[0].User);
		// The sign-in writes its namespace-qualified class name, the key that GameServer looks
		// requests up by.
		Assert.Contains("\"$classname\":\"EvneDor.Session.Simple.SimpleSignIn\"", new SimpleSignIn("abc").Serialise());
		var friend = new EvneDor.Facebook.Friends.FacebookFriend { UserId = "f1", Identifiers = new[] { new EvneDor.Facebook.Friends.IdentifierMapping { Identifier = "id1" } } };
		var friendBack = (EvneDor.Facebook.Friends.FacebookFriend)EvneDorTools.ConvertObject((Dictionary<string, object>)EvneDor.MiniJSON.Json.Deserialize(friend.Serialise()));
		Assert.Equal("id1", friendBack.Identifiers[0].Identifier);
	}

	// A listener on 127.0.0.1 that answers each batch with the given reply and records the session header.
	sealed class Listener : IDisposable
	{
		readonly HttpListener m_Http = new HttpListener();
		public readonly List<string> Sessions = new List<string>();
		public string Address;

		public Listener(Func<string, string> answer)
		{
			// Port 0 makes the OS choose a free port, and the probe is stopped so the HttpListener
			// can register a prefix on that port.
			var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			free.Start();
			Address = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			m_Http.Prefixes.Add("http://" + Address + "/");
			m_Http.Start();
			Task.Run(async () =>
			{
				while (m_Http.IsListening)
				{
					HttpListenerContext c;
					// GetContextAsync throws once Dispose stops the listener, which ends the loop.
					try { c = await m_Http.GetContextAsync(); } catch { return; }
					string body = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
					// A request without the header adds null, which is how the sign-in shows in
					// the expected list.
					lock (Sessions) Sessions.Add(c.Request.Headers["X-Session-Id"]);
					byte[] reply = Encoding.UTF8.GetBytes(answer(body));
					c.Response.OutputStream.Write(reply, 0, reply.Length);
					c.Response.Close();
				}
			});
		}

		public void Dispose() { m_Http.Stop(); }
	}

	// The relter completes on a later frame, sends the session with all but the sign-in, and a batch may be held back.
	[Fact]
	public void RelterCompletesLaterSendsSessionAndLetsABatchBeHeld()
	{
		World.Fresh();
		// Any body mentioning SimpleSignIn gets a new session "s1", and everything else gets a
		// session error.
		using (var server = new Listener(body => body.Contains("SimpleSignIn")
			? "[{\"$classname\":\"EvneDor.Session.Simple.SimpleSignInResponse\",\"SessionId\":\"s1\",\"SessionHandler\":\"h\"}]"
			: "[{\"$classname\":\"EvneDor.SessionAuthenticationError\",\"message\":\"expired\"}]"))
		{
			var relter = new AuthenticatedSelnoRelter(new List<string> { server.Address });
			var signIn = new SimpleSignIn("me");
			// A stale session is set before the sign-in, so the check at the end shows the sign-in
			// still goes out without a session header.
			relter.Session = new SimpleSignInResponse { SessionId = "old" };
			relter.Send(signIn);
			bool done = false;
			// The callback is attached after Send yet still fires, because completion happens only
			// on a later frame driven by World.RunUntil.
			signIn.selnorelRequestCompleteCallback = r => done = true;
			Assert.False(done);
			World.RunUntil(() => done);
			Assert.Equal("s1", ((SimpleSignInResponse)signIn.selnorelResponse).SessionId);

			relter.Session = (SimpleSignInResponse)signIn.selnorelResponse;
			BasicSelnoRelter.HandleCallbacksDelegate held = null;
			// The handler stores the continuation instead of calling it, so the list request stays
			// pending until the test invokes it by hand.
			relter.OnResponseReceivedForRequests += (requests, next) => held = next;
			var list = new GetServerList();
			bool listDone = false;
			list.selnorelRequestCompleteCallback = r => listDone = true;
			relter.Send(list);
			World.RunUntil(() => held != null);
			Assert.False(listDone);
			held(new SelnoRelRequest[] { list });
			Assert.True(listDone);
			Assert.IsType<SessionAuthenticationError>(list.selnorelError);
			// The sign-in carried no session (null), and the later poll carried the session "s1"
			// it returned.
			Assert.Equal(new string[] { null, "s1" }, server.Sessions.ToArray());
		}
	}

	// A network failure leaves both results null, or gives SelnorelNetworkAccessError when the option asks for it.
	[Fact]
	public void NetworkFailureWithAndWithoutTheOption()
	{
		World.Fresh();
		// Nothing listens on loopback port 1 here, so both sends fail to connect.
		var relter = new BasicSelnoRelter(new List<string> { "127.0.0.1:1" });
		var plain = new GetServerList();
		var flagged = new GetServerList();
		int done = 0;
		plain.selnorelRequestCompleteCallback = flagged.selnorelRequestCompleteCallback = r => done++;
		relter.Send(plain);
		relter.Send(flagged, new BasicSelnoRelter.Options { networkErrorAsSelnoRelError = true });
		// Both callbacks run even on failure, and the count reaching 2 is the only sign that the
		// plain request finished.
		World.RunUntil(() => done == 2);
		Assert.Null(plain.selnorelError);
		Assert.Null(plain.selnorelResponse);
		Assert.IsType<SelnorelNetworkAccessError>(flagged.selnorelError);
	}
}
