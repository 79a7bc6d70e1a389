// Stands in for the game server: the mobile API that DorveRo.Network.NetworkManager, DotNetMobileServer's
// controllers and the authentication providers call (device sign-up, index, startup, balances, bonuses,
// rewards, purchases, challenges, quests, VIP, friends, the games' spins) and the CDN that StartUpInfo's
// asset root points at (asset manifest, LiteConfig version file and config.bin, localization sheet).
// It listens on 127.0.0.1 only; answers are computed from the request and the server's own state.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>Port setting: the first argument ("5080" or "port=5080"), else GAME_SERVER_PORT, else 5080.</summary>
		public static int PortSetting(string[] args)
		{
			string value = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (value != null && value.StartsWith("port=")) value = value.Substring(5);
			int port;
			return int.TryParse(value, out port) ? port : 5080;
		}

		public static int Main(string[] args)
		{
			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			using (var server = new HttpServer(PortSetting(args), Console.Out))
			{
				server.Start();
				Console.WriteLine("[server] listening on " + server.BaseUrl + " (API " + server.BaseUrl + "mobile/api/)");
				stop.WaitOne();
			}
			return 0;
		}
	}
}
