// Stands in for the game server's red/black/suit gamble (see Program.cs): the offer a paid spin's win
// brings in a gamble host game (Common.GambleTrigger, RedBlackSuit_GambleTrigger) and the gamble exchange
// under a game's path (RedBlackSuit_NetworkController).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class GambleRoutes
	{
		const string Api = SessionRoutes.Api;
		const int MaxGambles = 5;
		static readonly string[] Suits = { "H", "D", "S", "C" };
		static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
		/// <summary>The gamble host games (their game cards' GambleUnlockLevel) and the level that opens the gamble in each.</summary>
		static readonly Dictionary<string, int> Hosts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { { "AroundTheWorld", 1 }, { "Luxor", 5 }, { "Pirates", 10 } };

		/// <summary>A game card's GambleUnlockLevel: -1 for a game that hosts no gamble.</summary>
		public static int UnlockLevel(GameDef g)
		{
			string host = g.Keys.FirstOrDefault(Hosts.ContainsKey);
			return host == null ? -1 : Hosts[host];
		}

		/// <summary>
		/// Puts the gamble offer in a paid spin's Common when it won in a host game the account's level has
		/// opened: the win is the stake, on a colour (2x) or a suit (4x).
		/// </summary>
		public static Dictionary<string, object> Offer(Dictionary<string, object> common, Account a, GameDef g, long won, bool free)
		{
			if (won <= 0 || free || UnlockLevel(g) < 0 || a.Level < UnlockLevel(g)) return common;
			common["GambleTrigger"] = new
			{
				RedBlackSuit = new[]
				{
					new
					{
						BaseWager = won,
						PriorCards = new string[0],
						MultiplierBaseChoiceToChoices = new Dictionary<string, string[]> { { "2", new[] { "Red", "Black" } }, { "4", new[] { "Heart", "Diamond", "Spade", "Club" } } },
					},
				},
			};
			return common;
		}

		public static void Add(Router router, World world)
		{
			router.Add("POST", Api + "games/{game}/gambleexchange", r => GameRoutes.WithGame(r, g => Gamble(world, r, g)));
		}

		/// <summary>
		/// Red/black/suit gamble (RedBlackSuit_ChoiceRequest): stakes the last win on a drawn card; colour pays
		/// double, suit four times. Only what the last spin or gamble won may be staked.
		/// </summary>
		static Response Gamble(World world, Request r, GameDef g)
		{
			var play = GameRoutes.Play(r.Account, g);
			var pick = r.Field("RedBlackSuit") is JArray picks && picks.Count > 0 ? picks[0] as JObject : null;
			if (pick == null) return Response.Error(400, "No gamble choice");
			string choice = (string)pick.GetValue("Choice", StringComparison.OrdinalIgnoreCase);
			long wager = (long)(decimal)pick.GetValue("IKnowMyWager", StringComparison.OrdinalIgnoreCase);
			if (wager <= 0 || wager != play.Gambleable || play.Gambles >= MaxGambles) return Response.Error(400, "Nothing to gamble");
			string suit = Suits[world.Random.Next(4)], card = suit + Ranks[world.Random.Next(Ranks.Length)];
			bool red = suit == "H" || suit == "D";
			int multiplier = choice == "Red" || choice == "Black" ? 2 : 4;
			bool won = choice == "Red" ? red : choice == "Black" ? !red : choice != null && choice.Length > 0 && suit == choice.Substring(0, 1);
			world.Change(r.Account, Reason.SlotsGamePlay, won ? wager * (multiplier - 1) : -wager);
			play.Gambles++;
			play.Gambleable = won ? wager * multiplier : 0;
			return Response.Json(new { Card = card, WagerWon = won, CanPlayAgain = won && play.Gambles < MaxGambles, BaseWager = wager, Common = world.Common(r.Account) });
		}
	}
}
