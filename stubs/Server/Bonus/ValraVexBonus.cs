// Stands in for the game server's ValraVex surf (wheel) bonus (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.ValraVex: a line of three or more BONUS symbols starts the surfer's wheel
// (WheelGameTriggered, a WheelGameInPlayDTO). Its twelve wedges (ScaledWheels, chips, multiplier, surf cup or
// wipe-out, as {chips, multiplier, cup}) are spun up to three times, drawn at the trigger: each landing short of a
// wipe-out is a pre-ending spin (its chips CH or multiplier MUL), a wipe-out halts the ride. The win
// (FullMonetaryValue) is the chips times the multipliers; WheelAdvance advances a spin at a time, and its claim and
// clear pay the win and end the ride with a star a spin landed, the next surfer (of three, then the first again)
// taking the wave.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class ValraVexBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "valravex" }; } }
		public override string[] Actions { get { return new[] { "WheelAdvance" }; } }
		public override string[] EventLists { get { return new[] { "WheelGameTriggered" }; } }

		const int Spins = 3, Surfers = 3;

		sealed class Ride
		{
			public long[] Wheel;
			public List<int> Stops = new List<int>();
			public int Halt = -1, Done;
			public long Value;
			public bool Claimed;
		}

		sealed class Surf
		{
			public int Surfer = 1;
			public readonly Dictionary<int, int> Stars = new Dictionary<int, int>();
		}
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GamePlay, Surf> SurfOf = new System.Runtime.CompilerServices.ConditionalWeakTable<GamePlay, Surf>();

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			// Its reels land on the symbols in sight (ValraVexSlotsSubView.StopSpin takes ReelsBySymbolIndex as them), without
			// the rows around them, as its state sends none: its reels, built unpadded, take the strip's symbols for those.
			spin.Answer["ReelsBySymbolIndex"] = spin.Window();
			if (spin.Free || spin.BonusLines == 0 || HeldRounds.Of<object>(spin.Play) != null) return;
			var random = spin.World.Random;
			long t = spin.Total;
			// {chips, multiplier, cup} a wedge: six chip prizes, three multipliers, a cup, two wipe-outs.
			var wedges = new[] { new[] { t, 0, 0 }, new[] { 0, 0, 0L }, new[] { 2 * t, 0, 0 }, new[] { 0, 2L, 0 }, new[] { 3 * t, 0, 0 }, new[] { 0, 0, 1L },
				new[] { 4 * t, 0, 0 }, new[] { 0, 3L, 0 }, new[] { 5 * t, 0, 0 }, new[] { 0, 0, 0L }, new[] { 8 * t, 0, 0 }, new[] { 0, 2L, 0 } }
				.OrderBy(_ => random.Next()).ToArray();
			var ride = new Ride { Wheel = wedges.SelectMany(w => w).ToArray() };
			for (int s = 0; s < Spins && ride.Halt < 0; s++)
			{
				int stop = random.Next(wedges.Length);
				if (wedges[stop].All(v => v == 0)) ride.Halt = stop;
				else ride.Stops.Add(stop);
			}
			long chips = ride.Stops.Sum(s => wedges[s][0]), multiplier = ride.Stops.Where(s => wedges[s][1] > 0).Aggregate(1L, (m, s) => m * wedges[s][1]);
			ride.Value = chips * multiplier;
			HeldRounds.Start(spin.Play, ride);
			spin.Event["NewBonusSymbols"] = spin.BonusLines;
			spin.Event["WheelGameTriggered"] = new[] { Dto(ride) };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			// Routes match without regard to case: the client's WheelAdvance comes in under wheeladvance, which is registered first.
			if (!string.Equals(action, "WheelAdvance", StringComparison.OrdinalIgnoreCase)) return null;
			var ride = HeldRounds.Of<Ride>(play);
			if (ride == null) return Response.Error(400, "No wheel game in play");
			int advance = r.Field("AdvanceWheel") == null ? 0 : (int)r.Field("AdvanceWheel");
			bool claim = r.Field("ClaimMoney") != null && (bool)r.Field("ClaimMoney"), clear = r.Field("Clear") != null && (bool)r.Field("Clear");
			bool acknowledge = r.Field("AcknowledgeGameEndingSpin") != null && (bool)r.Field("AcknowledgeGameEndingSpin");
			// The ride's last spin is advanced by its claim: the last landing, or the wipe-out acknowledged.
			int last = ride.Halt >= 0 ? ride.Stops.Count : ride.Stops.Count - 1;
			if (advance < 0 || ride.Done + advance > last || (claim && ride.Done + advance != last) || (acknowledge && ride.Halt < 0))
				return Response.Error(400, "No such wheel advance");
			ride.Done += advance;
			var ending = new List<object>();
			if (claim && !ride.Claimed)
			{
				ride.Claimed = true;
				world.Change(r.Account, Reason.SlotsGamePlay, ride.Value);
			}
			if (clear)
			{
				if (!ride.Claimed) return Response.Error(400, "Clear before the claim");
				HeldRounds.End(play);
				var surf = SurfOf.GetOrCreateValue(play);
				surf.Stars[surf.Surfer] = ride.Stops.Count;
				surf.Surfer = surf.Surfer % Surfers + 1;
				ending.Add(new { StarsGranted = ride.Stops.Count, ShowingSummary = new object[0] });
			}
			return Response.Json(new { Common = world.Common(r.Account), WheelGameEnding = ending });
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var ride = HeldRounds.Of<Ride>(play);
			var surf = SurfOf.GetOrCreateValue(play);
			state["MidGame"] = new[]
			{
				new
				{
					CurrentOrTargetSurferNumber = surf.Surfer, PastSurferNumberToStarCount = surf.Stars,
					SpinningToSurfBonus = ride == null ? new[] { new { BonusSymbolCount = 0, FreeSpinState = new object[0], JustCameOutOfWheelBonus = false } } : new object[0],
					WheelGameInPlay = ride == null ? new object[0] : new[] { Dto(ride) },
				},
			};
		}

		static object Dto(Ride ride)
		{
			Func<int, object> landing = stop => new
			{
				SI = stop, CH = ride.Wheel[3 * stop] > 0 ? new[] { ride.Wheel[3 * stop] } : new long[0],
				MUL = ride.Wheel[3 * stop + 1] > 0 ? new[] { (int)ride.Wheel[3 * stop + 1] } : new int[0],
			};
			int past = Math.Min(ride.Done, ride.Stops.Count);
			return new
			{
				FuturePreEndingSpins = ride.Stops.Skip(past).Select(landing), PastPreEndingSpins = ride.Stops.Take(past).Select(landing),
				PossibleGameHalting = ride.Halt < 0 ? new object[0] : new[] { new { SI = ride.Halt, BigWin = new long[0], Acknowledged = false } },
				FullMonetaryValue = ride.Value, MoneyHasBeenClaimed = ride.Claimed,
				// A wheel a spin, past and to come: the same wedges each time.
				ScaledWheels = new { ComponentTriNumWheels = Enumerable.Repeat(ride.Wheel, Spins + 1) },
			};
		}
	}
}
