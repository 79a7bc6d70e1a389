// Stands in for the game server's free spins (see BonusGames.cs), the part every game's free spins rest on:
// a spin that lands three or more scatters (GameRoutes.Spin counts them into the play) triggers a batch,
// sent in its reel-spin event as the games' free-spin components read it (FreeSpinsTriggeredInstant, or
// FreeSpinsTriggerInstant as some games' DTOs name it: one FreeSpinPackage), a free spin retriggering adds to
// the batch the same way. The batch is played through the game's free-spin requests (its free-spin route, or
// the spin route with the spins remaining in FSRT), each at the wager that triggered it and free of charge,
// each win paid as it lands and added to the batch's AmountWonInBatchSoFar.
// Panda's and ReelChef's paid spins offer the batch as a choice of multipliers instead (FreeSpinChoiceTriggered, their
// ChoiceBasedAccumFreeSpinResult's Choices), taken by selectfreespins {Selection} (answered with the batch's
// FreeSpinPackageDTO); each of its free spins then pays its wins times the multiplier chosen. Panda's spins also
// send their line wins as PLWA, the form its spin DTOs read.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public sealed class FreeSpins : BonusGame
	{
		/// <summary>Free spins a trigger awards (GameRoutes.Spin's award).</summary>
		public const int PerTrigger = 10;

		/// <summary>The names the games' free-spin components read a trigger under.</summary>
		public static readonly string[] TriggerKeys = { "FreeSpinsTriggeredInstant", "FreeSpinsTriggerInstant" };

		/// <summary>The rounds of a game that has none of its own: its free spins.</summary>
		public static readonly FreeSpins Only = new FreeSpins();

		public override string[] Games { get { return new string[0]; } }

		/// <summary>A free spin's request: a free-spin route, or a spin whose FSRT names the spins remaining (the paid spin sends it empty).</summary>
		public static bool Requested(Request r, string action)
		{
			var fsrt = r.Field("FSRT") as JArray;
			return action != "spin" || (fsrt != null && fsrt.Count > 0);
		}

		/// <summary>The batch a trigger awards, in the games' FreeSpinPackageDTO: its spins, the wager they play at, the reels showing scatters.</summary>
		public static object Package(BonusSpin spin, int count)
		{
			var window = spin.Window();
			return new
			{
				NumFreeSpins = count,
				SampleCompliantFreeSpinWagers = new[] { spin.Play.FreeSpinWager / spin.Game.Lines, spin.Game.Lines },
				RequiredWager = spin.Play.FreeSpinWager,
				// A flag a reel (BitMask<int>(int[])): 1 where the reel shows a scatter.
				IndicatorReels = window.Select(reel => reel.Contains(GameRoutes.Scatter) ? 1 : 0).ToArray(),
				// The spins paylines add (none here), a list the package DTOs that carry it always send.
				PaylineIndexToNumFreeSpins = new int[0][],
			};
		}

		/// <summary>The games whose paid spins offer the batch as a choice of multipliers.</summary>
		static readonly string[] ChoiceGames = { "panda", "reelchef" };

		/// <summary>The choices, in the order the games show them (2X, 3X, 4X): the multiplier is the index plus two.</summary>
		static readonly string[] Selections = { "A", "B", "C" };

		sealed class Chosen { public int Multiplier = 1; }
		/// <summary>The multiplier an account's batch in a choice game was taken at.</summary>
		static readonly ConditionalWeakTable<GamePlay, Chosen> ChosenOf = new ConditionalWeakTable<GamePlay, Chosen>();

		/// <summary>selectfreespins {Selection}: takes the choice the trigger offered and answers the batch (FreeSpinPackageDTO).</summary>
		public static Response Select(World world, Request r, GameDef g, GamePlay play)
		{
			var selection = r.Field("Selection");
			int choice = selection == null ? -1 : Array.IndexOf(Selections, (string)selection);
			if (play.FreeSpinsRemaining <= 0 || choice < 0) return Response.Error(400, "No free spin choice for " + g.Id);
			ChosenOf.GetOrCreateValue(play).Multiplier = choice + 2;
			return Response.Json(new { NumFreeSpins = play.FreeSpinsRemaining, SampleCompliantFreeSpinWagers = new[] { play.FreeSpinWager / g.Lines, g.Lines }, RequiredWager = play.FreeSpinWager });
		}

		/// <summary>The line wins (PLW: line, win, reel mask each) as PLWA entries, one a line, with no aux entries.</summary>
		static object[] PLWA(List<long> plw) { return Enumerable.Range(0, plw.Count / 3).Select(i => (object)new { PLW = plw.Skip(3 * i).Take(3).ToArray(), AEs = new object[0] }).ToArray(); }

		/// <summary>Puts the batch the spin triggered (three or more scatters, where the game awards free spins for them) in its event.</summary>
		public static void Trigger(BonusSpin spin)
		{
			bool choiceGame = ChoiceGames.Contains(spin.Game.Id);
			// Panda's spin DTOs read the line wins as PLWA entries (FixedReel.PLWAEntry: a PLW triple each), not as PLW.
			if (spin.Game.Id == "panda") spin.Answer["PLWA"] = PLWA((List<long>)spin.Answer["PLW"]);
			if (choiceGame && spin.Free)
			{
				var plw = (List<long>)spin.Answer["PLW"];
				long extra = GameRoutes.Won(plw) * (ChosenOf.GetOrCreateValue(spin.Play).Multiplier - 1);
				spin.Play.WonInBatch += extra;
				spin.Pay(extra);
			}
			if (spin.Scatters < 3 || !BonusGames.For(spin.Game).ScatterFreeSpins) return;
			var package = new[] { Package(spin, PerTrigger) };
			if (choiceGame && !spin.Free)
			{
				ChosenOf.GetOrCreateValue(spin.Play).Multiplier = 1;
				spin.Event["FreeSpinChoiceTriggered"] = new[] { new { Choices = Selections.Select((selection, i) => new { Selection = selection, Multiplier = i + 2, SpinCount = PerTrigger }).ToArray() } };
			}
			else foreach (var key in TriggerKeys) spin.Event[key] = package;
			// The scatters that triggered it, as the games that show them read them (MaskedBallNights' PossibleScatterPayWin:
			// each scatter's reel and row; no chips, the stand-in's scatters pay nothing of their own).
			var cells = spin.Window().SelectMany((reel, r) => reel.Select((symbol, row) => new { symbol, r, row }));
			spin.Answer["PossibleScatterPayWin"] = new[] { new { Chips = 0L, ReelRowsContributing = cells.Where(c => c.symbol == GameRoutes.Scatter).Select(c => new[] { c.r, c.row }).ToArray() } };
		}
	}
}
