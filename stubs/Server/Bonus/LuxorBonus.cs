// Stands in for the game server's Luxor rounds (see Rounds.cs), in DorveRo.Network.Models.Games.Luxor's DTOs:
// the pyramid pick (PyramidBonusGameEntryDTO) and the wheel (WheelGameInPlayDTO, its retries answered in
// WheelRetryEagerResponseDTO / WheelRetryLazyResponseDTO).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class LuxorBonus : RoundGame
	{
		/// <summary>Tiles on the pyramid's four layers, bottom up (LuxorPickBonusSubView's rows 1-4), and the chip picks a round has.</summary>
		static readonly int[] LayerTiles = { 5, 4, 3, 2 };
		const int ChipPicks = 4, Slices = 10, Retries = 3;

		public override string[] Games { get { return new[] { "luxor" }; } }

		public override string[] Actions { get { return new[] { "pick", "wheelshown", "wheelclaimcurrent", "wheelretryeager", "wheelretrylazy", "wheelcleargameover" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "FreeSpinsTriggeredFromAccumulated", "WheelBonusTriggered", "PickBonusTriggered" }; } }

		protected override int Kinds { get { return 2; } }

		protected override Round Start(BonusSpin spin, int kind, Random random)
		{
			return kind == 0 ? Pyramid(spin.LineBet, random) : Wheel(spin.LineBet, random);
		}

		/// <summary>
		/// The pyramid: four chip picks ({chips, 0}); a level-up tile ({0, 1}) takes play one layer up and gives
		/// another pick. The unpicked tiles of each layer, and the top's prize, are revealed at the end.
		/// </summary>
		static Round Pyramid(long lineBet, Random random)
		{
			var future = new List<long[]>();
			var picked = new int[LayerTiles.Length];
			int layer = 0;
			// The top layer's tiles end the round when they run out before the chip picks do.
			for (int chips = 0; chips < ChipPicks && picked[layer] < LayerTiles[layer]; )
			{
				bool full = picked[layer] == LayerTiles[layer] - 1;
				if (layer < LayerTiles.Length - 1 && (full || random.Next(3) == 0))
				{
					future.Add(new[] { 0L, 1L });
					picked[layer++]++;
					continue;
				}
				future.Add(new[] { lineBet * (5 + 5 * random.Next(4) * (layer + 1)), 0L });
				picked[layer]++;
				chips++;
			}
			var unpicked = LayerTiles.Select((tiles, l) => Enumerable.Range(0, tiles - picked[l]).Select(_ => new[] { lineBet * 5 * (1 + random.Next(4)), 0L }).ToArray())
				.Concat(new[] { new[] { new[] { lineBet * 200, 0L } } }).ToArray();
			var entry = new Dictionary<string, object>
			{
				{ "PerceivedPicksRemaining", future.Count }, { "ChipPicksFuture", future }, { "ChipPicksWinHistory", new long[0][] },
				{ "BottomUpUnpicked", unpicked }, { "MoneyLeft", future.Sum(p => p[0]) },
			};
			return New("PickBonusTriggered", "PickBonusInProgress", entry, future.Sum(p => p[0]));
		}

		/// <summary>The wheel: ten slices, three of them empty (collect once the wheel has landed); the first spin lands on chips.</summary>
		static Round Wheel(long lineBet, Random random)
		{
			var wheel = Enumerable.Range(0, Slices).Select(i => i % 3 == 2 ? new long[0] : new[] { lineBet * (10 + 10 * random.Next(6)) }).ToArray();
			int first = ChipSlice(wheel, random);
			var entry = new Dictionary<string, object>
			{
				{ "Wheel", wheel }, { "SpunIndex", first }, { "SpunChips", wheel[first][0] }, { "ChipTotal", wheel[first][0] }, { "WheelShown", false },
			};
			return New("WheelBonusTriggered", "WheelBonusInProgress", entry, wheel[first][0]);
		}

		static int ChipSlice(long[][] wheel, Random random)
		{
			var chips = Enumerable.Range(0, wheel.Length).Where(i => wheel[i].Length > 0).ToArray();
			return chips[random.Next(chips.Length)];
		}

		protected override bool? Advance(Round round, Request r, string action, Random random)
		{
			var e = round.Entry;
			switch (action)
			{
				case "pick":
					if (round.InProgress != "PickBonusInProgress") return null;
					// Each pick reveals the next future tile (the client shows them in order); the clearing pick ends the round.
					var future = (List<long[]>)e["ChipPicksFuture"];
					if (Flag(r, "Clear")) return true;
					if (future.Count == 0) return null;
					var history = ((long[][])e["ChipPicksWinHistory"]).ToList();
					history.Add(new[] { First(r, "Picks"), future[0][0], future[0][1] });
					future.RemoveAt(0);
					e["ChipPicksWinHistory"] = history.ToArray();
					e["PerceivedPicksRemaining"] = future.Count;
					return false;
				case "wheelshown":
					if (round.InProgress != "WheelBonusInProgress" || (bool)e["WheelShown"]) return null;
					e["WheelShown"] = true;
					return false;
				case "wheelclaimcurrent":
					return round.InProgress == "WheelBonusInProgress" ? true : (bool?)null;
				case "wheelretryeager":
				case "wheelretrylazy":
					if (round.InProgress != "WheelBonusInProgress" || !(bool)e["WheelShown"]) return null;
					return Spin(round, random);
				case "wheelcleargameover":
					return round.InProgress == "WheelBonusInProgress" ? true : (bool?)null;
			}
			return null;
		}

		/// <summary>
		/// A retry spins again for the chips held: chips replace them; an empty slice ends the round with what was held
		/// (a force collect); the last retry's landing ends it with what it landed on. Its answer: the landing.
		/// </summary>
		static bool Spin(Round round, Random random)
		{
			var e = round.Entry;
			var wheel = (long[][])e["Wheel"];
			int index = random.Next(wheel.Length);
			bool force = wheel[index].Length == 0, last = force || round.Steps >= Retries;
			if (!force) e["ChipTotal"] = round.Won = wheel[index][0];
			e["SpunIndex"] = index;
			round.Reply = new Dictionary<string, object>
			{
				{ "SpunIndex", index }, { "PossibleSpunChips", wheel[index] }, { "RepresentsForceCollect", force },
				{ "ChipPayoutIfForceGameOver", last ? new[] { round.Won } : new long[0] },
			};
			return last;
		}
	}
}
