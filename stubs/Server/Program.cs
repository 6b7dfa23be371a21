// Starts the stand-in game server: dotnet run --project stubs/Server [port] (or GAME_SERVER_PORT; default 4500). Ctrl+C stops it.
using System;
using System.Threading;

namespace StubServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			var server = new GameServer(AppContext.BaseDirectory, string.IsNullOrEmpty(port) ? 4500 : int.Parse(port));
			server.Start();
			Console.WriteLine("[GameServer] listening on http://" + server.Address + "/");
			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
		}
	}
}
