// Stands in for the game server's Atw rounds (see BonusGames.cs), in the DTOs of DorveRo.Network.Models.Games.Atw.
// The journey: five stops (Africa, India, Japan, Spain, England) in 80 days. Every paid spin sends the bonus symbols in
// view (BonusAccumulatedSymbols), counted toward the stop; one with three or more BONUS on a line starts the hidden-object
// game at the target stop (HiddenObjectGameTriggered) with the journey's days left, a day lasting HOGSecondsPerDay.
// HiddenObjectGameComplete {ObjectsFound, DaysRemaining} keeps the days left (never more than it had) and awards free
// spins, 10 for all six objects, else one an object (at least one), at the wager that started it. The batch's last
// free spin ends the stop: with days left and stops to go, NonGameOver moves the journey on (the stop left can be
// rewound to: Rewind takes the journey back to it with the days it had); at England with days left, or out of days,
// GameOver ends the journey with its prize (GameOverMoney: 100 total bets when won, 5 a stop reached when lost), paid
// by AckGameOver, which starts a new journey at Africa. The state sends the journey and what is in play.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameServer
{
	public sealed class AtwBonus : BonusGame
	{
		static readonly string[] Stops = { "Africa", "India", "Japan", "Spain", "England" };
		const int JourneyDays = 80, Objects = 6, AllFoundSpins = 10, WonWagers = 100, StopWagers = 5;
		const decimal SecondsPerDay = 2m;

		sealed class Journey
		{
			public int Stop, Days = JourneyDays, BonusSymbols, TimesAround;
			/// <summary>The stop just left and the days it had, while the journey may go back to it.</summary>
			public object Rewind;
			public int RewindStop, RewindDays;
			/// <summary>The wager of the free spins a hidden-object game won, while they play.</summary>
			public long FreeSpinsWager;
			public object GameOver;
			public long GameOverMoney;
			public bool Won;
		}

		sealed class Hog { public string Location; public decimal Days; public long Total; }

		static readonly ConditionalWeakTable<GamePlay, Journey> Journeys = new ConditionalWeakTable<GamePlay, Journey>();

		public override string[] Games { get { return new[] { "atw" }; } }

		public override string[] Actions { get { return new[] { "HiddenObjectGameComplete", "AckGameOver", "Rewind" }; } }

		public override string[] EventLists { get { return new[] { "BonusAccumulatedSymbols", "HiddenObjectGameTriggered", "GameOver", "NonGameOver" }; } }

		public override bool ScatterFreeSpins { get { return false; } }

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			var journey = Journeys.GetOrCreateValue(spin.Play);
			if (spin.Free)
			{
				if (spin.Play.FreeSpinsRemaining == 0 && journey.FreeSpinsWager > 0) EndStop(spin, journey);
				return;
			}
			journey.Rewind = null;
			int symbols = spin.Window().Sum(reel => reel.Count(s => s == GameRoutes.Bonus));
			journey.BonusSymbols += symbols;
			spin.Event["BonusAccumulatedSymbols"] = new[] { symbols };
			if (spin.BonusLines == 0 || HeldRounds.Of<Hog>(spin.Play) != null || spin.Play.FreeSpinsRemaining > 0 || journey.GameOver != null) return;
			var hog = new Hog { Location = Stops[journey.Stop], Days = journey.Days, Total = spin.Total };
			HeldRounds.Start(spin.Play, hog);
			spin.Event["HiddenObjectGameTriggered"] = new[] { InPlay(hog) };
		}

		/// <summary>The last free spin of a stop: the journey moves on (NonGameOver) or ends (GameOver).</summary>
		static void EndStop(BonusSpin spin, Journey journey)
		{
			long total = journey.FreeSpinsWager;
			journey.FreeSpinsWager = 0;
			journey.BonusSymbols = 0;
			if (journey.Days > 0 && journey.Stop < Stops.Length - 1)
			{
				journey.Rewind = new { LocationName = Stops[journey.Stop], DaysRemaining = journey.RewindDays };
				journey.RewindStop = journey.Stop++;
				spin.Event["NonGameOver"] = new[] { new { AvailableRewind = journey.Rewind, NewTargetLocationName = Stops[journey.Stop], NewBonusSymbolCount = 0 } };
				return;
			}
			journey.Won = journey.Days > 0;
			journey.GameOverMoney = journey.Won ? WonWagers * total : StopWagers * (journey.Stop + 1) * total;
			journey.GameOver = new
			{
				journey.GameOverMoney,
				DaysRemainingIfWon = journey.Won ? new[] { journey.Days } : new int[0],
				DaysRemainingPriorOnLoss = journey.Won ? new int[0] : new[] { journey.RewindDays },
				LocationNameOnLoss = journey.Won ? new string[0] : new[] { Stops[journey.Stop] },
			};
			spin.Event["GameOver"] = new[] { journey.GameOver };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			if (Array.IndexOf(Actions, action) < 0) return null;
			var a = r.Account;
			var journey = Journeys.GetOrCreateValue(play);
			switch (action)
			{
				case "HiddenObjectGameComplete":
				{
					var hog = HeldRounds.Of<Hog>(play);
					if (hog == null) return Response.Error(400, "No hidden-object game in play");
					int found = r.Field("ObjectsFound") == null ? 0 : Math.Max(0, Math.Min(Objects, (int)r.Field("ObjectsFound")));
					decimal days = r.Field("DaysRemaining") == null ? 0m : (decimal)r.Field("DaysRemaining");
					HeldRounds.End(play);
					journey.RewindDays = journey.Days;
					journey.Days = (int)Math.Max(0m, Math.Min(hog.Days, days));
					journey.FreeSpinsWager = hog.Total;
					int spins = found == Objects ? AllFoundSpins : Math.Max(1, found);
					return Response.Json(new { Common = world.Common(a), FreeSpins = BonusGames.AwardFreeSpins(play, g, hog.Total, spins) });
				}
				case "AckGameOver":
				{
					if (journey.GameOver == null) return Response.Error(400, "No journey over to acknowledge");
					world.Change(a, Reason.SlotsGamePlay, journey.GameOverMoney);
					int times = journey.TimesAround + (journey.Won ? 1 : 0);
					Journeys.AddOrUpdate(play, new Journey { TimesAround = times });
					return Response.Json(new { Common = world.Common(a), NewTargetLocationName = Stops[0], NewBonusSymbolCount = 0 });
				}
				default:
					if (journey.Rewind == null) return Response.Error(400, "No stop to go back to");
					journey.Stop = journey.RewindStop;
					journey.Days = journey.RewindDays;
					journey.Rewind = null;
					return Response.Json(new { Common = world.Common(a) });
			}
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var journey = Journeys.GetOrCreateValue(play);
			var hog = HeldRounds.Of<Hog>(play);
			state["BonusSymbolCount"] = new[] { journey.BonusSymbols };
			state["CurrentTargetLocationName"] = new[] { Stops[journey.Stop] };
			state["DaysRemainingIfRelevant"] = new[] { journey.Days };
			state["NumTimesAroundTheWorld"] = journey.TimesAround;
			state["HOGSecondsPerDay"] = SecondsPerDay;
			if (hog != null) state["HiddenObjectGameInPlay"] = new[] { InPlay(hog) };
			if (journey.Rewind != null) state["RewindAvailable"] = new[] { journey.Rewind };
			if (journey.GameOver != null) state["GameOver"] = new[] { journey.GameOver };
		}

		static object InPlay(Hog hog) { return new { LocationName = hog.Location, ItemCount = Objects, DaysRemaining = hog.Days, FoundItems = new int[0] }; }
	}
}
