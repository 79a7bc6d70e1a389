using System;
using System.IO;
using System.Linq;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// The lobby's games against the server stand-in: each first-engine game of the shipped game list is one that
	/// DotNetMobileServer registers (by the client's names), and reads its state and spins through its own
	/// controller unless the server's level ladder keeps it locked for a new player.
	/// </summary>
	[Collection("EngineLoop")]
	public class LobbyGamesTests
	{
		[Fact]
		public void Every_listed_game_reads_its_state_and_spins_through_its_controller_unless_locked()
		{
			StartTests.WithServer((url, serverLog) =>
			{
				ConfigManager.Get<SlotsConfig>();
				DeviceAuthenticatonProvider.ClearSavedCredentials();
				AuthenticationProviderFactory.RegisterProvider(new DeviceAuthenticatonProvider());
				var network = Singleton<INetworkManager, NetworkManager>.Instance;
				network.ClientVersion = "1.0.0.1";
				network.RootUrl = new Uri(url);
				global::DorveRo.Network.Models.Index index = null;
				StartUpInfo startup = null;
				network.Connect<StartUpInfo>(i => index = i, s => startup = s, ConnectionType.Initial);
				Assert.True(EngineLoop.RunUntil(() => startup != null, 3600), "no StartUpInfo\n" + serverLog);
				// What the scene holds: the managers the games' models register with and report to, and Bootstrap, the
				// state requests' recovery target (this test has made the connection itself). Managers is the scene's one
				// root of that name (Manager.GetInstance finds the first): an earlier test's managers may have made it.
				var managers = GameObject.Find("/Managers") ?? new GameObject("Managers");
				managers.AddComponent<GameManager>();
				managers.AddComponent<SlotsMetaControllers>();
				new GameObject("Bootstrap").AddComponent<global::DorveRo.Slots.Bootstrap>().enabled = false;
				var server = DotNetMobileServer.GetInstance();
				server.InitializeDynamicEndpointControllers(index);

				var listed = new GameList(File.ReadAllText(Path.Combine(StartTests.Root, "001_EvvaRel", "Resources", "Bundles", "definitions", "gamelist.json"))).List;
				var games = listed.Where(e => e.ParsedGameEngineVersion == global::GameEngine2.GameEngineCommonConfig.GameEngineVersion.GE1_5).Select(e => e.GameName).ToList();
				Assert.Equal(25, games.Count);
				// A new player opens most games; the few kept for later levels are refused.
				var open = games.Where(game => State(server, game, serverLog) != null).ToList();
				Assert.InRange(games.Count - open.Count, 1, 5);

				decimal credits = startup.Common.Balances.Credits;
				foreach (string game in open)
				{
					// The game reads its state as it opens (the current game's model), then spins.
					var metaData = State(server, game, serverLog);
					Assert.Contains(100L, ((State)metaData.GetState("SlotsState")).ValidPaylineWagers);
					SpinResult spin = null;
					server.Slots_Spin(game, 100, 0, s => spin = s, () => { });
					Assert.True(EngineLoop.RunUntil(() => spin != null, 1200), game + ": no spin answer\n" + serverLog);
					var deltas = spin.Common.Balances.Deltas.Where(d => d.CurrencyType == DeltaCurrencyType.Credits).ToList();
					long bet = 100L * metaData.GetPaylineDisplayConfig().totalPaylines;
					long paylines = Enumerable.Range(0, spin.PLW.Length / 3).Sum(i => spin.PLW[3 * i + 1]);
					Assert.Equal(-bet, deltas.First().Amount);
					Assert.True(deltas.Where(d => d.Reason == DeltaReason.ReelSpin).Sum(d => d.Amount) >= paylines - bet, game + ": the stops' win is not paid");
					Assert.Equal(credits + deltas.Sum(d => d.Amount), spin.Common.Balances.Credits);
					Assert.Contains(spin.Common.Balances.Deltas, d => d.CurrencyType == DeltaCurrencyType.Experience && d.Amount > 0);
					credits = spin.Common.Balances.Credits;
				}
			});
		}

		/// <summary>The game's state through its controller, or null where the server refuses it.</summary>
		static IGameModelsMetaData State(DotNetMobileServer server, string game, System.Text.StringBuilder serverLog)
		{
			IGameModelsMetaData metaData = null;
			bool refused = false;
			server.Game_GetMetaData(game, m => metaData = m, () => refused = true, false);
			Assert.True(EngineLoop.RunUntil(() => metaData != null || refused, 1200), game + ": no state answer\n" + serverLog);
			return metaData;
		}
	}
}
