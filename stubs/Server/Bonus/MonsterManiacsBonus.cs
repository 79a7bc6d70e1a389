// Stands in for the game server's MonsterManiacs rounds (see Rounds.cs), in DorveRo.Network.Models.Games.
// MonsterManiacs' DTOs: the coffin pick (PickGameInPlayDTO) and the two wheels (WheelMiniGameEntryDTO).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class MonsterManiacsBonus : RoundGame
	{
		/// <summary>Coffins on the board, and the vampires (MonsterManiacsPickBonusSubView.Vampires) a coffin may hold.</summary>
		const int Coffins = 15, Vampires = 3;

		public override string[] Games { get { return new[] { "monstermaniacs" }; } }

		public override string[] Actions { get { return new[] { "pick", "wheeladvance" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "FreeSpinsTriggeredFromAccumulated", "WheelBonusTriggered", "PickBonusTriggered" }; } }

		protected override int Kinds { get { return 2; } }

		protected override Round Start(BonusSpin spin, int kind, Random random)
		{
			return kind == 0 ? Coffin(spin.LineBet, random) : TwoWheels(spin.LineBet, random);
		}

		/// <summary>
		/// The coffins: each pick ({chips, 0, vampire}) pays its chips times its pick number, until the last one, a
		/// vampire ({0, 0, vampire}); the unpicked coffins' chips are revealed at the end (PostReveal).
		/// </summary>
		static Round Coffin(long lineBet, Random random)
		{
			int picks = 3 + random.Next(4);
			var future = Chips(random, lineBet, picks, 5, 10, 15, 20, 30).Select(chips => new[] { chips, 0L, random.Next(Vampires) })
				.Concat(new[] { new[] { 0L, 0L, random.Next(Vampires) } }).ToList();
			long won = future.Select((p, i) => p[0] * (i + 1)).Sum();
			var entry = new Dictionary<string, object>
			{
				{ "ChipPicksFuture", future }, { "ChipWinsHistory", new long[0][] }, { "EndsOnVampireCollect", false },
				{ "PostReveal", Chips(random, lineBet, Coffins - 1, 5, 10, 15, 20, 30).Select(chips => new[] { chips }).ToArray() }, { "MoneyLeft", won },
			};
			return New("PickBonusTriggered", "PickBonusInProgress", entry, won);
		}

		protected override bool? Advance(Round round, Request r, string action, Random random)
		{
			if (action == "wheeladvance") return AdvanceTwoWheels(round, r, action);
			if (action != "pick" || round.InProgress != "PickBonusInProgress") return null;
			if (Flag(r, "Clear")) return true;
			// A coffin opened: its chips go to the history ({vampire, chips}), which a resumed round counts its picks from.
			var future = (List<long[]>)round.Entry["ChipPicksFuture"];
			if (future.Count <= 1) return null;
			round.Entry["ChipWinsHistory"] = ((long[][])round.Entry["ChipWinsHistory"]).Concat(new[] { new[] { future[0][2], future[0][0] } }).ToArray();
			future.RemoveAt(0);
			return false;
		}
	}
}
