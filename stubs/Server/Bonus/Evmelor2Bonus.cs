// Stands in for the game server's Evmelor2 dice bonus (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.Evmelor2. Three or more BONUS on a line of a paid spin trigger it
// (DiceGameTriggered, a DiceGameInPlayDTO): the server throws the dice then, up to ten throws or until a seven.
// Each throw pays the dice's sum times the line bet times the multiplier, which doubles raise by one; a seven
// pays nothing and ends the game; ten throws without one add the completion bonus. The client plays the throws
// (DiceAdvance, DiceGameRequestDTO: NumThrows moves them into the past ones; Clear claims MoneyLeft and ends the
// game) and gets back a BonusGameResultDTO (Common). The state sends the game in play (DiceGameInPlay).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public sealed class Evmelor2Bonus : BonusGame
	{
		const int MaxThrows = 10, CompletionBonusWagers = 10;

		sealed class DiceGame { public long WagerBasis, CompletionBonus, MoneyLeft; public List<object> Future, Past = new List<object>(); }

		static readonly Dictionary<GamePlay, DiceGame> InPlay = new Dictionary<GamePlay, DiceGame>();

		public override string[] Games { get { return new[] { "evmelor2" }; } }

		public override string[] Actions { get { return new[] { "DiceAdvance" }; } }

		public override string[] EventLists { get { return new[] { "DiceGameTriggered" }; } }

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			if (spin.Free || spin.BonusLines == 0 || spin.Scatters >= 3 || InPlay.ContainsKey(spin.Play)) return;
			var game = new DiceGame { WagerBasis = spin.Total, CompletionBonus = CompletionBonusWagers * spin.Total, Future = new List<object>() };
			long multiplier = 1, won = 0;
			for (int i = 0; i < MaxThrows; i++)
			{
				int a = 1 + spin.World.Random.Next(6), b = 1 + spin.World.Random.Next(6);
				bool seven = a + b == 7, doubles = a == b;
				if (doubles) multiplier++;
				long baseNumber = seven ? 0 : (a + b) * spin.LineBet;
				game.Future.Add(new { DiceA = a, DiceB = b, AddMultiplier = doubles, MultiplierHere = multiplier, BaseNumberHere = baseNumber,
					DiceNumberFactor = a + b, BaseNumberFactor = spin.LineBet, PayHere = baseNumber * multiplier });
				won += baseNumber * multiplier;
				if (seven) break;
			}
			game.MoneyLeft = won + (game.Future.Count == MaxThrows ? game.CompletionBonus : 0);
			InPlay[spin.Play] = game;
			spin.Event["DiceGameTriggered"] = new[] { Dto(game) };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			if (action != "DiceAdvance") return null;
			DiceGame game;
			if (!InPlay.TryGetValue(play, out game)) return Response.Error(400, "No dice game in play for " + g.Id);
			var throws = r.Field("NumThrows");
			int count = throws == null ? 0 : (int)throws;
			if (count > game.Future.Count) return Response.Error(400, "Only " + game.Future.Count + " throws left");
			game.Past.AddRange(game.Future.Take(count));
			game.Future.RemoveRange(0, count);
			var clear = r.Field("Clear");
			if (clear != null && clear.Type == JTokenType.Boolean && (bool)clear)
			{
				InPlay.Remove(play);
				world.Change(r.Account, Reason.SlotsGamePlay, game.MoneyLeft);
			}
			return Response.Json(new { Common = world.Common(r.Account) });
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			DiceGame game;
			if (InPlay.TryGetValue(play, out game)) state["DiceGameInPlay"] = new[] { Dto(game) };
		}

		/// <summary>The game in the client's DiceGameInPlayDTO.</summary>
		static object Dto(DiceGame game)
		{
			return new { game.WagerBasis, FutureThrows = game.Future.ToArray(), PastThrows = game.Past.ToArray(), PossibleCompletionBonus = new[] { game.CompletionBonus }, game.MoneyLeft };
		}
	}
}
