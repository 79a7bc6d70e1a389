// Stands in for the game server's Mirage rounds (see Rounds.cs), in the BonusGameModels its controller reads:
// the balloon pick (PG_13_002: five picks, some cards giving more) and the two wheels (WG_13_002, as
// MonsterManiacs' wheels).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class MirageBonus : RoundGame
	{
		const int Cards = 15, StartingPicks = 5;

		public override string[] Games { get { return new[] { "mirage" }; } }

		public override string[] Actions { get { return new[] { "pick", "wheeladvance" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "FreeSpinsTriggeredFromAccumulated", "WheelBonusTriggered", "PickBonusTriggered" }; } }

		protected override int Kinds { get { return 2; } }

		protected override Round Start(BonusSpin spin, int kind, Random random)
		{
			return kind == 0 ? TwoWheels(spin.LineBet, random) : Balloons(spin.LineBet, random);
		}

		/// <summary>The cards picked in turn ({chips, more picks}) until the picks run out, and those left unpicked.</summary>
		static Round Balloons(long lineBet, Random random)
		{
			var future = new List<long[]>();
			for (int picks = StartingPicks; picks > 0 && future.Count < Cards; picks--)
			{
				long more = future.Count + picks < Cards - 2 && random.Next(5) == 0 ? 1 + random.Next(2) : 0;
				future.Add(new[] { more > 0 ? 0L : lineBet * (5 + 5 * random.Next(8)), more });
				picks += (int)more;
			}
			var unpicked = Chips(random, lineBet, Cards - future.Count, 5, 10, 20, 40).Select(chips => new[] { chips, 0L }).ToArray();
			var entry = new Dictionary<string, object>
			{
				{ "ChipPicksFuture", future }, { "ChipPicksWinHistory", new long[0][] }, { "ChipPicksUnpicked", unpicked }, { "MoneyLeft", future.Sum(p => p[0]) },
			};
			return New("PickBonusTriggered", "PickBonusInProgress", entry, future.Sum(p => p[0]));
		}

		protected override bool? Advance(Round round, Request r, string action, Random random)
		{
			if (action == "wheeladvance") return AdvanceTwoWheels(round, r, action);
			if (action != "pick" || round.InProgress != "PickBonusInProgress") return null;
			if (Flag(r, "Clear")) return true;
			// A card picked: it goes to the history ({card, chips, more picks}).
			var future = (List<long[]>)round.Entry["ChipPicksFuture"];
			if (future.Count <= 1) return null;
			round.Entry["ChipPicksWinHistory"] = ((long[][])round.Entry["ChipPicksWinHistory"]).Concat(new[] { new[] { (long)First(r, "Picks"), future[0][0], future[0][1] } }).ToArray();
			future.RemoveAt(0);
			return false;
		}
	}
}
