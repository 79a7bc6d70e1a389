// Stands in for the game server's ReelChef pizza wheel (see Rounds.cs), in DorveRo.Network.Models.Games.ReelChef's
// WheelMiniGameEntryDTO: the player spins five times against the chef, whose slice is three after the player's;
// each landing shows its chips and whether it is a pizza. The player keeps the chips landed on, and takes the
// chef's too with more pizzas than the chef.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class ReelChefBonus : RoundGame
	{
		const int Slices = 10, Spins = 5, ChefOffset = 3;

		public override string[] Games { get { return new[] { "reelchef" }; } }

		public override string[] Actions { get { return new[] { "wheeladvance" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "FreeSpinChoiceTriggered", "WheelBonusTriggered", "PickBonusTriggered" }; } }

		protected override int Kinds { get { return 1; } }

		/// <summary>The slices ({chips, 1} a pizza, {0, 0} burnt) and the player's landings ({PSI, PC, PS, CC, CS}).</summary>
		protected override Round Start(BonusSpin spin, int kind, Random random)
		{
			var slices = Enumerable.Range(0, Slices).Select(i => i % 5 == 2 ? new[] { 0L, 0L } : new[] { spin.LineBet * (5 + 5 * random.Next(6)), 1L }).ToArray();
			var spins = Enumerable.Range(0, Spins).Select(_ => random.Next(Slices)).Select(player =>
			{
				var chef = slices[(player + ChefOffset) % Slices];
				return new Dictionary<string, object> { { "PSI", player }, { "PC", slices[player][0] }, { "PS", slices[player][1] == 1 }, { "CC", chef[0] }, { "CS", chef[1] == 1 } };
			}).ToList();
			long player0 = spins.Sum(s => (long)s["PC"]), chefChips = spins.Sum(s => (long)s["CC"]);
			bool win = spins.Count(s => (bool)s["PS"]) > spins.Count(s => (bool)s["CS"]);
			long won = player0 + (win ? chefChips : 0);
			var entry = new Dictionary<string, object>
			{
				{ "FutureSpins", spins }, { "PastSpins", new List<Dictionary<string, object>>() }, { "MoneyLeft", won }, { "RepresentsWin", win }, { "WheelSlicesChipsPizza", slices },
			};
			return New("WheelBonusTriggered", "WheelBonusInProgress", entry, won);
		}

		protected override bool? Advance(Round round, Request r, string action, Random random)
		{
			if (action != "wheeladvance") return null;
			if (Flag(r, "Clear")) return true;
			// A spin shown: it moves to the past, where a resumed wheel counts its spins from.
			var future = (List<Dictionary<string, object>>)round.Entry["FutureSpins"];
			if (future.Count <= 1) return null;
			((List<Dictionary<string, object>>)round.Entry["PastSpins"]).Add(future[0]);
			future.RemoveAt(0);
			return false;
		}
	}
}
