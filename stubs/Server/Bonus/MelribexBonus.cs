// Stands in for the game server's Melribex rounds (see Rounds.cs), in the BonusGameModels its controller reads:
// the card flip (PG_13_003: pick until three busts or a super collect) and the wheels (WG_13_003: up to four
// wheels spun in turn, each landing adding its chips, until one lands on COLLECT). The wheels' slices are the
// game's own (its state's WheelCosmeticSupport), in line bets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class MelribexBonus : RoundGame
	{
		/// <summary>The four wheels' slices in line bets; an empty slice is COLLECT (none on the first wheel).</summary>
		static readonly long[][][] Wheels = Enumerable.Range(0, 4).Select(w => Enumerable.Range(0, 10)
			.Select(i => w > 0 && i == 3 * w ? new long[0] : new[] { 5L * (1 + (i * 7 + w * 3) % 10) * (w + 1) }).ToArray()).ToArray();
		const int Cards = 15, Busts = 3;

		public override string[] Games { get { return new[] { "melribex" }; } }

		public override string[] Actions { get { return new[] { "pick", "wheeladvance" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "FreeSpinsTriggeredFromAccumulated", "WheelBonusTriggered", "PickBonusTriggered" }; } }

		protected override int Kinds { get { return 2; } }

		protected override Round Start(BonusSpin spin, int kind, Random random)
		{
			return kind == 0 ? Wheel(spin.LineBet, random) : Flip(spin.LineBet, random);
		}

		/// <summary>
		/// The cards turned in order ({CH: chips} a collect, {CO: false} a bust, {CO: true} a super collect), until the
		/// third bust or a super collect; a super collect also pays the cards left (SuperCollects), else they are only
		/// shown (PostJailReveals).
		/// </summary>
		static Round Flip(long lineBet, Random random)
		{
			var future = new List<Dictionary<string, object>>();
			long won = 0;
			int busts = 0;
			bool super = false;
			while (busts < Busts && !super && future.Count < Cards)
			{
				int draw = future.Count == Cards - 1 ? 9 : random.Next(10);
				if (draw < 6) { long chips = lineBet * (5 + 5 * random.Next(6)); won += chips; future.Add(Card(new[] { chips }, new bool[0])); }
				else if (draw < 9) { busts++; future.Add(Card(new long[0], new[] { false })); }
				else { super = true; future.Add(Card(new long[0], new[] { true })); }
			}
			var left = Chips(random, lineBet, Cards - future.Count, 5, 10, 15, 20).Select(chips => new[] { chips }).ToArray();
			if (super) won += left.Sum(c => c[0]);
			var entry = new Dictionary<string, object>
			{
				{ "LineWagerBasis", lineBet }, { "Future", future }, { "Past", new List<Dictionary<string, object>>() },
				{ "SuperCollects", super ? left : new long[0][] }, { "PostJailReveals", super ? new long[0][] : left }, { "MoneyLeft", won },
			};
			return New("PickBonusTriggered", "PickBonusInProgress", entry, won);
		}

		static Dictionary<string, object> Card(long[] chips, bool[] collect)
		{
			return new Dictionary<string, object> { { "CH", chips }, { "CO", collect } };
		}

		/// <summary>The wheels' landings in turn ({SI, WC: the chips won, empty on COLLECT}).</summary>
		static Round Wheel(long lineBet, Random random)
		{
			var future = new List<Dictionary<string, object>>();
			long won = 0;
			for (int w = 0; w < Wheels.Length; w++)
			{
				int index = random.Next(Wheels[w].Length);
				var chips = Wheels[w][index].Select(c => c * lineBet).ToArray();
				won += chips.Sum();
				future.Add(new Dictionary<string, object> { { "SI", index }, { "WC", chips } });
				if (chips.Length == 0) break;
			}
			var entry = new Dictionary<string, object>
			{
				{ "Future", future }, { "Past", new List<Dictionary<string, object>>() }, { "MoneyLeft", won }, { "WheelDisplayFactor", lineBet },
			};
			return New("WheelBonusTriggered", "WheelBonusInProgress", entry, won);
		}

		protected override bool? Advance(Round round, Request r, string action, Random random)
		{
			string list = action == "pick" ? "PickBonusInProgress" : action == "wheeladvance" ? "WheelBonusInProgress" : null;
			if (list != round.InProgress) return null;
			if (Flag(r, "Clear")) return true;
			// A card turned (its PID the card) or a wheel shown: it moves from the future to the past.
			var future = (List<Dictionary<string, object>>)round.Entry["Future"];
			if (future.Count <= 1) return null;
			var step = new Dictionary<string, object>(future[0]);
			if (action == "pick") step["PID"] = First(r, "Picks");
			((List<Dictionary<string, object>>)round.Entry["Past"]).Add(step);
			future.RemoveAt(0);
			return false;
		}

		/// <summary>The state carries the wheels' slices (WheelCosmeticSupport), which the wheel reads when a spin triggers it.</summary>
		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			base.State(state, a, g, play);
			state["WheelCosmeticSupport"] = new { IndexedWheelSlicesForOrderedWheels = Wheels };
		}
	}
}
