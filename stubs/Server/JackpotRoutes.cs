// Stands in for the game server's progressive jackpot routes (see Program.cs): the jackpots' set-up, their
// amounts and the winners of a game (ProgressiveController), and the jackpot's part of a spin: each paid spin
// adds to its game's jackpot, and a spin at the jackpot's line bet or more may win it (one in
// GAME_SERVER_JACKPOT_ODDS, default 5000), which the spin answer's Progressive reports. A jackpot is won only in
// the games whose spin answer the client reads with a Progressive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class JackpotRoutes
	{
		const string Api = SessionRoutes.Api;
		public const decimal Seed = 1000000m;
		/// <summary>Each game's jackpot starts (and starts again after a win) from its own seed: apart, as the client shows
		/// jackpots of one balance as one shared counter.</summary>
		static decimal SeedOf(GameDef g) { return Seed + 25000m * Array.IndexOf(GameRoutes.Games, g); }
		/// <summary>One paid spin in this many at the jackpot's line bet or more wins it: GAME_SERVER_JACKPOT_ODDS, else 5000.</summary>
		static readonly int Odds = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_JACKPOT_ODDS"), out int odds) && odds > 0 ? odds : 5000;
		static readonly decimal MinLineBet = Unlockables.LineBets[1].Value;
		/// <summary>The games whose spin answer the client reads with no Progressive (LionFestival's and Maskedballnights'
		/// ReelSpinDTO, NetworkModel.cs, and their SpinResult): their jackpot is never won, as a win there would be paid unseen.</summary>
		static readonly string[] NoProgressiveAnswer = { "lionfestival", "maskedballnights" };

		public static void Add(Router router, World world)
		{
			foreach (var g in GameRoutes.Games) g.Jackpot = SeedOf(g);
			router.Add("GET", Api + "progressive3/State", r => Response.Json(Jackpots(r.Query["gameId"])));
			router.Add("GET", Api + "progressive3/JackpotNumericsAllGames", r => Response.Json(JackpotNumerics()));
			router.Add("GET", Api + "progressive3/WinnersSpecificGame", r => Response.Json(Winners(r.Query["gameIDString"])));
		}

		/// <summary>JackpotInfo (Jackpots3): one single-level progressive per game, open from the second line bet up.</summary>
		public static object Jackpots(string gameId = null)
		{
			return new
			{
				BoundHighPercent = 1.05m,
				BoundLowPercent = 0.95m,
				ClientChangeRate = 2.5m,
				Disabled = false,
				JackpotIDToWinEvents = GameRoutes.Games.Select((g, i) => new { g, i }).ToDictionary(x => x.i + 1, x => new { Balance = (long)x.g.Jackpot, WinEvents = Enumerable.Reverse(x.g.Winners).ToList() }),
				GameJackpots = GameRoutes.Games.Select((g, i) => new { g, i }).Where(x => gameId == null || x.g.Keys.Contains(gameId, StringComparer.OrdinalIgnoreCase) || x.g.Id == gameId.ToLowerInvariant())
					.Select(x => new { GameId = x.g.Keys[0], Disabled = false, CatIfSingle = new[] { new { JackpotID = x.i + 1, MinLineBet, Disabled = false } } }).ToList(),
			};
		}

		/// <summary>
		/// A spin's part in its game's jackpot: a paid spin adds a hundredth of its wager; one at the jackpot's line
		/// bet or more may win it, paid to the balance, recorded among the game's winners and reset to the seed.
		/// Answers the spin's Progressive (ProgressiveDTO): the jackpot symbols' rows and the win, or none.
		/// </summary>
		public static object[] Spin(World world, Account a, GameDef g, long lineBet, long wager, bool free)
		{
			if (free) return new object[0];
			g.Jackpot += wager / 100m;
			if (NoProgressiveAnswer.Contains(g.Id) || lineBet < MinLineBet || world.Random.Next(Odds) != 0) return new object[0];
			decimal won = g.Jackpot;
			world.Change(a, Reason.ReelSpin, won);
			g.Winners.Add(new { FacebookId = a.FacebookToken == null ? null : a.Id.ToString(), AmountWon = won, EpochTimeM = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
			g.Jackpot = SeedOf(g);
			return new object[]
			{
				new
				{
					Active = new[]
					{
						new
						{
							PerReelRowNumbersContainingSymbols = Enumerable.Repeat(new[] { 1 }, 5).ToArray(),
							OnWin2 = new[] { new { Conventional = new[] { new { JackpotWinAmount = won } } } },
						},
					},
				},
			};
		}

		public static object JackpotNumerics()
		{
			return new { Jackpots = GameRoutes.Games.Select((g, i) => new { JackpotID = i + 1, GameId = g.Keys[0], Amount = g.Jackpot }).ToList() };
		}

		public static object Winners(string gameId)
		{
			var game = GameRoutes.Games.FirstOrDefault(g => gameId != null && (g.Id == gameId.ToLowerInvariant() || g.Keys.Contains(gameId)));
			return new { GameId = gameId, Winners = game == null ? new List<object>() : game.Winners };
		}
	}
}
