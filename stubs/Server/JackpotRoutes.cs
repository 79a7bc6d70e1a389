// Stands in for the game server's progressive jackpot routes (see Program.cs): the jackpots' set-up, their
// amounts and the winners of a game (ProgressiveController).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class JackpotRoutes
	{
		const string Api = SessionRoutes.Api;

		public static void Add(Router router, World world)
		{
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
				ClientChangeRate = 0.01m,
				Disabled = false,
				JackpotIDToWinEvents = new Dictionary<int, object>(),
				GameJackpots = GameRoutes.Games.Select((g, i) => new { g, i }).Where(x => gameId == null || x.g.Keys.Contains(gameId, StringComparer.OrdinalIgnoreCase) || x.g.Id == gameId.ToLowerInvariant())
					.Select(x => new { GameId = x.g.Keys[0], Disabled = false, CatIfSingle = new[] { new { JackpotID = x.i + 1, MinLineBet = (decimal)Unlockables.LineBets[1].Value, Disabled = false } } }).ToList(),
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
