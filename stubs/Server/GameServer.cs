// Stand-in game server: answers the game's backend requests in the client's wire format (README.md, "Backend wire format"), from the precache seeds and Data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EvneDor;
using EvneDor.AdPriority;
using EvneDor.GenericConfiguration.Core;
using EvneDor.Leaderboards.Ranked;
using EvneDor.Leaderboards.Standard;
using EvneDor.MiderelTrollRace.Waterfall;
using EvneDor.MiniJSON;
using EvneDor.Ribbit.LoadBalancing;
using EvneDor.Session.Simple;
using EvneDor.SimpleIAP.SimpleVerification;
using EvneDor.StaticDataAPI.Core;
using EvneDor.Store.Cache;
using EvneDor.Store.Core;
using EvneDor.UserAccount.Common;

namespace StubServer
{
	public class GameServer
	{
		// The requests it parses, keyed by the "$classname" each class writes for itself.
		static readonly Dictionary<string, Func<SelnoRelRequest>> s_Requests = new Func<SelnoRelRequest>[]
		{
			() => new GetServerList(), () => new SimpleSignIn(null), () => new GetStoreDataVersion(), () => new GetStoreFronts(),
			() => new GetGenericConfiguration(), () => new GetWaterfall(), () => new AdPriority.GetAdPriority(null),
			() => new GetStaticDocumentRequest(), () => new SubmitScore(), () => new GetRankedLeaderboard(), () => new VerifyGooglePlayReceipt(null),
		}.ToDictionary(make => (Json.Deserialize(make().Serialise()) as Dictionary<string, object>)["$classname"] as string);

		string m_Resources;
		string m_Data;
		HttpListener m_Listener;
		Dictionary<string, string> m_Sessions = new Dictionary<string, string>();
		HashSet<string> m_Identifiers = new HashSet<string>();
		Dictionary<string, Dictionary<string, int>> m_Scores = new Dictionary<string, Dictionary<string, int>>();

		public string Address { get; private set; }

		// dataDir holds Resources/ (the game's seeds) and Data/; port 0 picks a free loopback port.
		public GameServer(string dataDir, int port)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Address = "127.0.0.1:" + port;
			m_Resources = Path.Combine(dataDir, "Resources");
			m_Data = Path.Combine(dataDir, "Data");
		}

		public void Start()
		{
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add("http://" + Address + "/");
			m_Listener.Start();
			Task.Run(Listen);
		}

		public void Stop()
		{
			m_Listener.Close();
		}

		async Task Listen()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await m_Listener.GetContextAsync(); }
				catch (Exception) { return; }
				try { Serve(context); }
				catch (Exception e) { Console.Error.WriteLine(e); }
			}
		}

		// One POSTed JSON array of requests in, one array of replies out; anything else is a 400.
		void Serve(HttpListenerContext context)
		{
			// A GET is a file from Data/ (the asset bundles in Data/Android/), plain letters and digits only; else a 404.
			if (context.Request.HttpMethod == "GET")
			{
				string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
				string file = Path.Combine(m_Data, Path.Combine(parts));
				bool found = parts.All(p => p.Length > 0 && p.All(char.IsLetterOrDigit)) && File.Exists(file);
				byte[] bytes = found ? File.ReadAllBytes(file) : new byte[0];
				context.Response.StatusCode = found ? 200 : 404;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
				return;
			}
			string reply = null;
			try
			{
				var batch = context.Request.HttpMethod == "POST" ? Json.Deserialize(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()) as List<object> : null;
				if (batch != null)
				{
					string session = context.Request.Headers["X-Session-Id"];
					reply = "[" + string.Join(",", batch.Select(request => Answer(request as Dictionary<string, object>, session).Serialise())) + "]";
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}
			byte[] body = Encoding.UTF8.GetBytes(reply ?? "");
			context.Response.StatusCode = reply != null ? 200 : 400;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		SelnoRelObject Answer(Dictionary<string, object> json, string sessionId)
		{
			string name = json.GetValueOrDefault<string>("$classname");
			Console.WriteLine("[GameServer] " + name);
			Func<SelnoRelRequest> make;
			SelnoRelRequest request = name != null && s_Requests.TryGetValue(name, out make) ? make() : null;
			if (request != null)
				request.Deserialise(json);
			if (request is SimpleSignIn)
				return SignIn((SimpleSignIn)request);
			string user;
			if (sessionId == null || !m_Sessions.TryGetValue(sessionId, out user))
				return new SessionAuthenticationError { message = "No valid session" };

			switch (request)
			{
				case GetServerList r:
					return new GetServerListResponse { serverList = new[] { Address }, dateTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
				case GetStoreDataVersion r:
					return Load<GetStoreDataVersionResponse>(Read(m_Resources, "PreCache/Unity5/PreCached_StoreVersion"));
				case GetStoreFronts r:
					return Load<GetStoreFrontsResponse>(Read(m_Resources, "PreCache/Unity5/PreCached_StoreFronts"));
				case GetGenericConfiguration r:
					return new GetGenericConfigurationResponse { Elements = Json.Deserialize(Read(m_Data, "GenericConfiguration")) as Dictionary<string, object> };
				case GetWaterfall r:
					return Load<GetWaterfallResponse>(Read(m_Resources, "PreCached_Waterfall"));
				case AdPriority.GetAdPriority r:
					string plan = (Json.Deserialize(Read(m_Resources, "PreCache/Unity5/PreCachedAdverts")) as Dictionary<string, object>).GetValueOrDefault<string>(r.Platform ?? "");
					return plan != null ? Load<AdPriority.GetAdPriorityResponse>(plan) : Error("No ad plan for platform " + r.Platform);
				case GetStaticDocumentRequest r:
					bool known = !string.IsNullOrEmpty(r.DocumentName) && r.DocumentName.All(char.IsLetterOrDigit) && File.Exists(Path.Combine(m_Data, r.DocumentName + ".json"));
					return known ? new GetStaticDocumentResponse { DocumentText = Read(m_Data, r.DocumentName) } : Error("No such document " + r.DocumentName);
				case SubmitScore r:
					var board = Board(r.LeaderboardKey);
					int best;
					if (!board.TryGetValue(user, out best) || (r.Ascending ? r.Score < best : r.Score > best))
						board[user] = r.Score;
					return new VoidResponse();
				case GetRankedLeaderboard r:
					return Ranked(r, user);
				case VerifyGooglePlayReceipt r:
					// A purchase check: the stand-in never confirms a receipt.
					return new VerifyReceiptResponse { ResponseData = "IAPINVALID", Signature = "" };
			}
			return Error("Unsupported request " + name);
		}

		// A taken identifier offered as first use, or none at all, gets a new one (30 random bytes in base64, as the client makes them).
		SelnoRelObject SignIn(SimpleSignIn request)
		{
			var response = new SimpleSignInResponse { SessionId = Guid.NewGuid().ToString("N"), SessionHandler = Address };
			string id = request.Identifier;
			if (string.IsNullOrEmpty(id) || (request.IsFirstUseOfIdentifier && m_Identifiers.Contains(id)))
				id = response.NewIdentifier = Convert.ToBase64String(RandomNumberGenerator.GetBytes(30));
			m_Identifiers.Add(id);
			m_Sessions[response.SessionId] = id;
			return response;
		}

		// One rank: the caller and up to UserBuffer players either side, best first.
		GetRankedLeaderboardResponse Ranked(GetLeaderboard request, string user)
		{
			var order = Board(request.LeaderboardKey).OrderBy(e => request.Ascending ? e.Value : -e.Value).ToList();
			int buffer = Math.Max(request.UserBuffer, 1);
			int me = Math.Max(0, order.FindIndex(e => e.Key == user));
			var entries = order.Skip(Math.Max(0, me - buffer)).Take(2 * buffer + 1).Select(e => new LeaderboardEntry
			{
				Score = e.Value,
				IsMe = e.Key == user,
				User = new BasicSocialUserInformation { Identifier = e.Key, DisplayName = "Player " + e.Key.Substring(0, Math.Min(6, e.Key.Length)) },
			});
			return new GetRankedLeaderboardResponse { Ranks = new[] { new LeaderboardRank { Entries = entries.ToArray(), RankIndex = 0, RankBoundary = 0 } } };
		}

		Dictionary<string, int> Board(string key)
		{
			Dictionary<string, int> board;
			if (!m_Scores.TryGetValue(key ?? "", out board))
				m_Scores[key ?? ""] = board = new Dictionary<string, int>();
			return board;
		}

		static string Read(string dir, string name)
		{
			return File.ReadAllText(Path.Combine(dir, name + ".json"));
		}

		static T Load<T>(string text) where T : SelnoRelObject, new()
		{
			var obj = new T();
			obj.Deserialise(Json.Deserialize(text) as Dictionary<string, object>);
			return obj;
		}

		static SelnoRelError Error(string message)
		{
			return new SelnoRelError { message = message };
		}
	}
}
