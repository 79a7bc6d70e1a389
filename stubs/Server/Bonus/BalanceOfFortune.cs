// Stands in for the game server's balance of fortune (see BonusGames.cs), the Garvetra games' (ChinaMystery,
// LionFestival) choice between a batch of free spins and a prize, in the DTOs of
// DorveRo.Network.Models.Games.Garvetra: while free spins remain, each spin's answer offers the balance
// (BalanceOfFortuneAvailable: the prize's range, at one to four free-spin wagers a spin left). SetInBScreen puts the
// player on the balance screen, ClearInBScreen takes the free spins back to the reels; CreateBalanceOfFortune draws
// the prize in that range (BalanceOfFortuneState's MoneyLeft) and BalanceOfFortuneCashOutAndClear pays it, the free
// spins given up for it.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class BalanceOfFortune : BonusGame
	{
		public override string[] Games { get { return new[] { "chinamystery", "lionfestival" }; } }
		public override string[] Actions { get { return new[] { "SetInBScreen", "ClearInBScreen", "CreateBalanceOfFortune", "BalanceOfFortuneCashOutAndClear" }; } }

		/// <summary>The prize's range in free-spin wagers a spin left.</summary>
		const int MinWagers = 1, MaxWagers = 4;

		sealed class Screen
		{
			public int Basis;
			public long MoneyLeft;
		}

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			HalfRows(spin.Answer, spin.Game);
			if (spin.Play.FreeSpinsRemaining <= 0) return;
			var offer = new[] { Offer(spin.Play, HeldRounds.Of<Screen>(spin.Play) != null) };
			spin.Answer["BalanceOfFortuneAvailable"] = offer;
			// These games' free-spin package counts its spins by payline (PaylineIndexToNumFreeSpins) and carries the offer.
			if (spin.Scatters < 3) return;
			spin.Event["FreeSpinsTriggeredInstant"] = new[] { new
			{
				PaylineIndexToNumFreeSpins = new[] { new[] { 0, FreeSpins.PerTrigger } }, SampleCompliantFreeSpinWagers = new[] { spin.Play.FreeSpinWager / spin.Game.Lines, spin.Game.Lines },
				RequiredWager = spin.Play.FreeSpinWager, BalanceOfFortuneAvailable = offer,
			} };
			// The games show the trigger from the first PLW entry (its reel mask, lowest bit the leftmost reel): the package's line, no win, the reels showing scatters.
			((List<long>)spin.Answer["PLW"]).InsertRange(0, new long[] { 0, 0, spin.Window().Select((reel, i) => reel.Contains(GameRoutes.Scatter) ? 1L << i : 0).Sum() });
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			var a = r.Account;
			var screen = HeldRounds.Of<Screen>(play);
			switch (action)
			{
				case "SetInBScreen":
					if (play.FreeSpinsRemaining <= 0) return Response.Error(400, "No free spins to balance");
					if (screen == null) HeldRounds.Start(play, new Screen { Basis = play.FreeSpinsRemaining });
					return Response.Json(new { Common = world.Common(a) });
				case "ClearInBScreen":
					HeldRounds.End(play);
					return Response.Json(new { Common = world.Common(a) });
				case "CreateBalanceOfFortune":
					if (screen == null) return Response.Error(400, "Not on the balance screen");
					if (screen.MoneyLeft == 0)
					{
						screen.Basis = play.FreeSpinsRemaining;
						var offer = Offer(play, true);
						screen.MoneyLeft = offer.MinChips + (long)(world.Random.NextDouble() * (offer.MaxChips - offer.MinChips));
					}
					return Response.Json(new { BasisFreeSpinCount = screen.Basis, MoneyLeft = screen.MoneyLeft });
				case "BalanceOfFortuneCashOutAndClear":
					if (screen == null || screen.MoneyLeft == 0) return Response.Error(400, "No balance prize drawn");
					HeldRounds.End(play);
					play.FreeSpinsRemaining = 0;
					world.Change(a, Reason.SlotsGamePlay, screen.MoneyLeft);
					return Response.Json(new { Common = world.Common(a), Amount = screen.MoneyLeft });
			}
			return null;
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			state["BalanceOfFortuneFreeSpinMinimum"] = FreeSpins.PerTrigger;
			HalfRows(state, g);
			var screen = HeldRounds.Of<Screen>(play);
			if (screen != null) state["BalanceOfFortuneState"] = new[] { new { BasisFreeSpinCount = screen.Basis, MoneyLeft = screen.MoneyLeft } };
		}

		/// <summary>
		/// LionFestival's middle reel shows each row as two half-height symbols (LionFestivalSlotReel.CreateReel: twice the
		/// rows; paylines 0-19 read the upper, 20-39 the lower): the view sends each of its symbols twice there.
		/// </summary>
		static void HalfRows(Dictionary<string, object> answer, GameDef g)
		{
			if (g.Id != "lionfestival") return;
			var view = (int[][])answer["ReelsBySymbolIndex"];
			view[2] = view[2].SelectMany(symbol => new[] { symbol, symbol }).ToArray();
		}

		sealed class BalanceOffer
		{
			public bool BScreen;
			public long MinChips, MaxChips;
		}

		static BalanceOffer Offer(GamePlay play, bool inScreen)
		{
			long perSpin = play.FreeSpinWager * play.FreeSpinsRemaining;
			return new BalanceOffer { BScreen = inScreen, MinChips = MinWagers * perSpin, MaxChips = MaxWagers * perSpin };
		}
	}
}
