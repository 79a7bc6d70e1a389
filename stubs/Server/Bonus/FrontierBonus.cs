// Stands in for the game server's Frontier bonus rounds (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.Frontier: a line of three or more BONUS symbols starts the hi-lo (HiLoGameTriggered)
// or the match-two pick (PickGameTriggered), one of the two at random.
// Hi-lo: six cards valued 1-13, the first dealt; each hiloadvance {High} flips the next one (never the shown value):
// a right call pays the total bet times half the flip's number (AwardedForSuccessfulFlip) and the fifth ends it won
// with three total bets more; a wrong call ends it lost with one total bet back (GameOver, its prize). Paid as played;
// hiloackgameover clears it.
// Match two: fifteen doors hide seven pairs of the game's symbols and a Wild (which matches any); pickgamepicka
// {Index} opens a first door, pickgamepickb {Index} a second: a match pays the chip series at the pairs tried so far
// times the chip factor (the total bet) and ends the round, a miss closes both.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class FrontierBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "frontier" }; } }
		public override string[] Actions { get { return new[] { "hiloadvance", "hiloackgameover", "pickgamepicka", "pickgamepickb" }; } }
		public override string[] EventLists { get { return new[] { "HiLoGameTriggered", "PickGameTriggered", "AccumulatedSymbols", "FreeSpinsTriggeredFromAccumulated" }; } }

		const int Cards = 6, Tiles = 15;
		static readonly string[] Bottles = { "Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4" };
		/// <summary>The match's prize in chip factors by the pairs tried before it (NaturalChipWinProgressionSeries).</summary>
		static readonly int[][] ChipSeries = { new[] { 10, 8, 6, 5, 4, 3, 2, 2, 1 } };

		sealed class HiLo
		{
			public long Total;
			public int Shown;
			public readonly List<int[]> Past = new List<int[]>();
			public bool Over, Won;
			public int Prize;
		}

		sealed class Match
		{
			public long ChipFactor;
			public string[] Doors;
			public int First = -1, Tries;
		}

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			if (spin.BonusLines == 0 || HeldRounds.Of<object>(spin.Play) != null) return;
			var random = spin.World.Random;
			if (random.Next(2) == 0)
			{
				var hilo = new HiLo { Total = spin.Total, Shown = 1 + random.Next(13) };
				HeldRounds.Start(spin.Play, hilo);
				spin.Event["HiLoGameTriggered"] = new[] { InPlay(hilo) };
			}
			else
			{
				var pairs = Bottles.OrderBy(_ => random.Next()).Take((Tiles - 1) / 2);
				var match = new Match { ChipFactor = spin.Total, Doors = pairs.Concat(pairs).Concat(new[] { "Wild" }).OrderBy(_ => random.Next()).ToArray() };
				HeldRounds.Start(spin.Play, match);
				spin.Event["PickGameTriggered"] = new[] { InPlay(match) };
			}
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			var a = r.Account;
			var hilo = HeldRounds.Of<HiLo>(play);
			var match = HeldRounds.Of<Match>(play);
			switch (action)
			{
				case "hiloadvance":
				{
					if (hilo == null || hilo.Over) return Response.Error(400, "No hi-lo game in play");
					bool high = r.Field("High") != null && (bool)r.Field("High");
					int actual = Enumerable.Range(1, 13).Where(v => v != hilo.Shown).ElementAt(world.Random.Next(12));
					bool right = high ? actual > hilo.Shown : actual < hilo.Shown;
					int award = right ? (int)(hilo.Total * (hilo.Past.Count + 1) / 2) : 0;
					hilo.Past.Add(new[] { hilo.Shown, actual, high ? 1 : 0, award });
					hilo.Shown = actual;
					if (!right || hilo.Past.Count == Cards - 1)
					{
						hilo.Over = true;
						hilo.Won = right;
						hilo.Prize = (int)(right ? 3 * hilo.Total : hilo.Total);
					}
					world.Change(a, Reason.SlotsGamePlay, award + hilo.Prize);
					return Response.Json(new
					{
						Common = world.Common(a), ActualValueFlipped = actual, AwardedForSuccessfulFlip = right ? new[] { award } : new int[0],
						GameOver = hilo.Over ? new[] { GameOver(hilo) } : new object[0],
					});
				}
				case "hiloackgameover":
					if (hilo == null || !hilo.Over) return Response.Error(400, "No hi-lo game over to acknowledge");
					HeldRounds.End(play);
					return Response.Json(new { Common = world.Common(a) });
				case "pickgamepicka":
				case "pickgamepickb":
				{
					int index = r.Field("Index") == null ? -1 : (int)r.Field("Index");
					bool second = action == "pickgamepickb";
					if (match == null || index < 0 || index >= Tiles || second != (match.First >= 0) || index == match.First)
						return Response.Error(400, "No such pick in play");
					string door = match.Doors[index];
					if (!second)
					{
						match.First = index;
						return Response.Json(new { Common = world.Common(a), Flipped = new[] { door } });
					}
					string first = match.Doors[match.First];
					match.First = -1;
					int tries = match.Tries++;
					if (door != first && door != "Wild" && first != "Wild")
						return Response.Json(new { Common = world.Common(a), Flipped = new[] { door }, ChipsAwardedIfWin = new int[0] });
					int chips = (int)(ChipSeries[0][Math.Min(tries, ChipSeries[0].Length - 1)] * match.ChipFactor);
					HeldRounds.End(play);
					world.Change(a, Reason.SlotsGamePlay, chips);
					return Response.Json(new { Common = world.Common(a), Flipped = new[] { door }, ChipsAwardedIfWin = new[] { chips } });
				}
			}
			return null;
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			state["NaturalChipWinProgressionSeries"] = ChipSeries;
			var hilo = HeldRounds.Of<HiLo>(play);
			var match = HeldRounds.Of<Match>(play);
			if (hilo != null && !hilo.Over) state["HiLoGameInProgress"] = new[] { InPlay(hilo) };
			if (hilo != null && hilo.Over) state["HiLoGameOver"] = new[] { GameOver(hilo) };
			if (match != null) state["PickGameInProgress"] = new[] { InPlay(match) };
		}

		static object InPlay(HiLo hilo) { return new { CurrentShown = hilo.Shown, PastShownActualHighPaid = hilo.Past }; }

		static object GameOver(HiLo hilo) { return new { Won = hilo.Won, PossibleGameOverPrize = new[] { hilo.Prize }, PastShownActualHighPaid = hilo.Past }; }

		static object InPlay(Match match)
		{
			return new
			{
				NumTiles = Tiles, ChipFactor = match.ChipFactor, ChipPrizeSeriesIndex = 0, ProgressThroughChipPrizeSeries = match.Tries,
				FirstPick = match.First < 0 ? new string[0][] : new[] { new[] { match.Doors[match.First] } },
				FirstPickIndex = match.First < 0 ? new int[0] : new[] { match.First },
			};
		}
	}
}
