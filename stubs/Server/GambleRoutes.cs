// Stands in for the game server's red/black/suit gamble (see Program.cs): the gamble exchange under a
// game's path (RedBlackSuit_NetworkController).
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class GambleRoutes
	{
		const string Api = SessionRoutes.Api;
		const int MaxGambles = 5;
		static readonly string[] Suits = { "H", "D", "S", "C" };
		static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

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
