// Stands in for the game server's SheerluckHound and Reelamigos mystery pick (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.Nero: three or more BONUS symbols in view (paid or free spin) trigger the pick
// (PickGameTriggered: the award of the symbol the player taps, Primary, and those of the other BONUS symbols,
// Alternates, each chips or free spins); PickGameClaimToChips pays the chips, PickGameClaimToFreeSpins starts
// the free spins at the triggering wager (a FreeSpinPackageDTO), played as every game's (FreeSpins.cs). The games
// award their free spins only through the pick, not for scatters; the state carries a pick left open (PickGameState).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class SheerluckHoundBonus : BonusGame
	{
		static readonly int[] ChipMultiples = { 20, 40, 60, 100 };
		static readonly int[] FreeSpinCounts = { 5, 8, 10, 15 };

		public override string[] Games { get { return new[] { "sheerluckhound", "reelamigos" }; } }
		public override string[] Actions { get { return new[] { "PickGameClaimToChips", "PickGameClaimToFreeSpins" }; } }
		public override string[] EventLists { get { return new[] { "PickGameTriggered" }; } }
		public override bool ScatterFreeSpins { get { return false; } }

		sealed class Pick
		{
			public object Entry;
			public long Chips, Wager;
			public int FreeSpins;
		}

		/// <summary>The pick's trigger, three or more BONUS in view (a bonus line may hold wilds and fewer).</summary>
		public override bool RoundLanded(GameDef g, int[] stops, int bonusLines)
		{
			return Enumerable.Range(0, stops.Length).Sum(reel => Enumerable.Range(0, g.Rows).Count(row => BonusGames.At(g, stops, reel, row) == GameRoutes.Bonus)) >= 3;
		}

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			var positions = spin.Window().SelectMany((rows, reel) => rows.Select((symbol, row) => new { symbol, reel, row })).Where(p => p.symbol == GameRoutes.Bonus).ToList();
			if (positions.Count < 3 || HeldRounds.Of<object>(spin.Play) != null) return;
			var random = spin.World.Random;
			// Each BONUS symbol hides chips or free spins; the one tapped pays the first drawn.
			var choices = positions.Select(_ => random.Next(2) == 0
				? new Dictionary<string, object> { { "Chips", new[] { spin.LineBet * ChipMultiples[random.Next(ChipMultiples.Length)] } }, { "FreeSpins", new int[0] } }
				: new Dictionary<string, object> { { "Chips", new long[0] }, { "FreeSpins", new[] { FreeSpinCounts[random.Next(FreeSpinCounts.Length)] } } }).ToList();
			var entry = new { Primary = choices[0], Alternates = choices.Skip(1).ToArray(), PositionsAsReelRows = positions.Select(p => new[] { p.reel, p.row }).ToArray() };
			var primary = choices[0];
			HeldRounds.Start(spin.Play, new Pick
			{
				Entry = entry, Chips = ((long[])primary["Chips"]).Sum(), FreeSpins = ((int[])primary["FreeSpins"]).Sum(),
				Wager = spin.Free ? spin.Play.FreeSpinWager : spin.Total,
			});
			spin.Event["PickGameTriggered"] = new[] { entry };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			var pick = HeldRounds.Of<Pick>(play);
			switch (action)
			{
				case "PickGameClaimToChips":
					if (pick == null || pick.Chips == 0) return Response.Error(400, "No chips pick in play");
					HeldRounds.End(play);
					world.Change(r.Account, Reason.SlotsGamePlay, pick.Chips);
					return Response.Json(new { Common = world.Common(r.Account), Chips = pick.Chips });
				case "PickGameClaimToFreeSpins":
					if (pick == null || pick.FreeSpins == 0) return Response.Error(400, "No free-spin pick in play");
					HeldRounds.End(play);
					if (play.FreeSpinsRemaining <= 0) { play.FreeSpinsTotal = 0; play.WonInBatch = 0; play.FreeSpinWager = pick.Wager; }
					play.FreeSpinsRemaining += pick.FreeSpins;
					play.FreeSpinsTotal += pick.FreeSpins;
					return Response.Json(new { NumFreeSpins = pick.FreeSpins, SampleCompliantFreeSpinWagers = new[] { play.FreeSpinWager / g.Lines, g.Lines }, RequiredWager = play.FreeSpinWager });
			}
			return null;
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var pick = HeldRounds.Of<Pick>(play);
			state["PickGameState"] = pick == null ? new object[0] : new[] { pick.Entry };
		}
	}
}
