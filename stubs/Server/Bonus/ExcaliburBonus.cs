// Stands in for the game server's Excalibur rounds (see Rounds.cs), in the BonusGameModels its controller reads:
// the card pick (PG_13_001: three cards, then the sword that multiplies them) and the wheel (WG_13_001: a chip
// wheel whose empty slice, the frog, gives a multiplier and a second spin). The wheel's slices are the game's
// own (its state's WheelCosmeticSupport), in line bets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class ExcaliburBonus : RoundGame
	{
		/// <summary>The wheel's slices in line bets; the empty one is the frog.</summary>
		static readonly long[][] Slices = { new[] { 50L }, new[] { 10L }, new[] { 20L }, new long[0], new[] { 15L }, new[] { 40L }, new[] { 25L }, new[] { 5L }, new[] { 30L }, new[] { 100L } };
		static readonly long[] FrogMultipliers = { 2, 3, 5 };
		const int Cards = 15, CardPicks = 3;

		public override string[] Games { get { return new[] { "excalibur" }; } }

		public override string[] Actions { get { return new[] { "pick", "wheeladvance" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "FreeSpinsTriggeredFromAccumulated", "WheelBonusTriggered", "PickBonusTriggered" }; } }

		protected override int Kinds { get { return 2; } }

		protected override Round Start(BonusSpin spin, int kind, Random random)
		{
			return kind == 0 ? Wheel(spin.LineBet, random) : CardPick(spin.LineBet, random);
		}

		/// <summary>
		/// Three cards ({chips, symbol value}: the value names the card's symbol), the twelve left unpicked, and the
		/// swords' multipliers, the one picked first: it pays the cards' chips times it.
		/// </summary>
		static Round CardPick(long lineBet, Random random)
		{
			Func<long[]> card = () => { int symbol = random.Next(6); return new[] { lineBet * (5 + 5 * symbol), new long[] { 5, 15, 25, 35, 50, 100 }[symbol] }; };
			var picks = Enumerable.Range(0, CardPicks).Select(_ => card()).ToArray();
			var multipliers = new long[] { 2, 3, 5 }.OrderBy(_ => random.Next()).ToArray();
			long won = picks.Sum(p => p[0]) * multipliers[0];
			var entry = new Dictionary<string, object>
			{
				{ "ChipsFuture", picks.Select(p => p[0]).ToArray() }, { "ChoiceAndChipsAmountHistory", new long[0][] },
				{ "ChipsPFuture", picks }, { "ChoiceChipsPHistory", new long[0][] }, { "ChipsUnpicked", Enumerable.Range(0, Cards - CardPicks).Select(_ => card()).ToArray() },
				{ "MultipliersFuture", multipliers }, { "ChoiceAndMultipliersHistory", new long[0][] }, { "MoneyLeft", won },
			};
			return New("PickBonusTriggered", "PickBonusInProgress", entry, won);
		}

		/// <summary>The wheel's spins ({SI, W, MOR}): a chip slice pays it; the frog gives its multiplier (MOR) and a spin for chips.</summary>
		static Round Wheel(long lineBet, Random random)
		{
			var future = new List<Dictionary<string, object>>();
			long multiplier = 1;
			int index = random.Next(Slices.Length);
			if (Slices[index].Length == 0)
			{
				multiplier = FrogMultipliers[random.Next(FrogMultipliers.Length)];
				future.Add(Spin(index, new long[0], new[] { multiplier }));
				do index = random.Next(Slices.Length); while (Slices[index].Length == 0);
			}
			long won = Slices[index][0] * lineBet * multiplier;
			future.Add(Spin(index, new[] { Slices[index][0] * lineBet }, new long[0]));
			var entry = new Dictionary<string, object>
			{
				{ "LineWagerBasis", lineBet }, { "Future", future }, { "Past", new List<Dictionary<string, object>>() },
				{ "PossibleFrogSlotMultiplier", FrogMultipliers }, { "MoneyLeft", won },
			};
			return New("WheelBonusTriggered", "WheelBonusInProgress", entry, won);
		}

		static Dictionary<string, object> Spin(int index, long[] won, long[] multiplier)
		{
			return new Dictionary<string, object> { { "SI", index }, { "W", won }, { "MOR", multiplier } };
		}

		protected override bool? Advance(Round round, Request r, string action, Random random)
		{
			if (action == "wheeladvance")
			{
				if (round.InProgress != "WheelBonusInProgress") return null;
				if (Flag(r, "Clear")) return true;
				// The frog's spin shown: it moves to the past, and a resumed wheel spins for chips.
				var future = (List<Dictionary<string, object>>)round.Entry["Future"];
				if (future.Count <= 1) return null;
				((List<Dictionary<string, object>>)round.Entry["Past"]).Add(future[0]);
				future.RemoveAt(0);
				return false;
			}
			if (action != "pick" || round.InProgress != "PickBonusInProgress") return null;
			// A card turned: its chips go to the history ({card, chips, symbol value}); the sword's pick ends the round.
			if (Flag(r, "Clear")) return true;
			var cards = ((long[][])round.Entry["ChipsPFuture"]).ToList();
			if (cards.Count == 0) return null;
			round.Entry["ChoiceChipsPHistory"] = ((long[][])round.Entry["ChoiceChipsPHistory"]).Concat(new[] { new[] { (long)First(r, "ChipPickIDs"), cards[0][0], cards[0][1] } }).ToArray();
			round.Entry["ChipsPFuture"] = cards.Skip(1).ToArray();
			return false;
		}

		/// <summary>The state carries the wheel's slices (WheelCosmeticSupport), which the wheel reads when a spin triggers it.</summary>
		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			base.State(state, a, g, play);
			state["WheelCosmeticSupport"] = new { IndexedPrimarySlices = Slices };
		}
	}
}
