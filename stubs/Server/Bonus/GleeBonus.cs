// Stands in for the game server's Glee swipe (musketeer) bonus (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.Glee: a line of three or more BONUS symbols starts it (MusketeerBonusTriggered, a
// MusketeerBonusDTO): three waves of four drops thrown at the act's three musketeers, each worth a share of the total
// bet when swiped away, a consolation of one total bet, and a full win by the musketeers left standing (one to three:
// two, four and eight total bets). MusketeerAdvance (MusketeerGameRequestDTO) checks the claim against the round (each
// swiped drop's chips at its wave and drop, the full win of the survivors, the consolation), pays it, and ends the
// round; an act won (a musketeer standing) moves the game on to the next act, the third staying.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public sealed class GleeBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "glee" }; } }
		public override string[] Actions { get { return new[] { "MusketeerAdvance" }; } }
		public override string[] EventLists { get { return new[] { "MusketeerBonusTriggered" }; } }

		const int Waves = 3, Drops = 4, Acts = 3;
		static readonly string[] Kinds = { "Tomato", "Watermelon", "Cabbage" };

		sealed class Show
		{
			public int Act;
			public long Total;
			public long[][] Chips;
			public string[][] Kind;
		}

		/// <summary>The act each account's game stands at, and how the last bonus went.</summary>
		sealed class Acted
		{
			public int Act = 1, LastAct;
			public bool LastWon;
		}
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GamePlay, Acted> ActOf = new System.Runtime.CompilerServices.ConditionalWeakTable<GamePlay, Acted>();

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			// A free spin's event (ReelSpinEventDTO_Free) carries no bonus round.
			if (spin.Free || spin.BonusLines == 0 || HeldRounds.Of<object>(spin.Play) != null) return;
			var random = spin.World.Random;
			var kinds = Enumerable.Range(0, Waves).Select(_ => Enumerable.Range(0, Drops).Select(__ => random.Next(Kinds.Length)).ToArray()).ToArray();
			var show = new Show
			{
				Act = ActOf.GetOrCreateValue(spin.Play).Act, Total = spin.Total,
				Kind = kinds.Select(wave => wave.Select(k => Kinds[k]).ToArray()).ToArray(),
				Chips = kinds.Select(wave => wave.Select(k => spin.Total * (k + 1) / 4).ToArray()).ToArray(),
			};
			HeldRounds.Start(spin.Play, show);
			spin.Event["MusketeerBonusTriggered"] = new[] { Dto(show) };
		}

		static long FullWin(Show show, int survivors) { return survivors <= 0 ? 0 : show.Total << survivors; }

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			if (action != "MusketeerAdvance") return null;
			var show = HeldRounds.Of<Show>(play);
			if (show == null) return Response.Error(400, "No swipe bonus in play");
			var claim = (r.Field("Claim") as JArray ?? new JArray()).FirstOrDefault();
			decimal paid = 0;
			var seen = new HashSet<long>();
			foreach (var hit in (claim == null ? null : claim["CreditsWaveAndDropClaimed"] as JArray) ?? new JArray())
			{
				int wave = (int)hit[1], drop = (int)hit[2];
				if (wave < 0 || wave >= Waves || drop < 0 || drop >= Drops || (decimal)hit[0] != show.Chips[wave][drop] || !seen.Add(wave * Drops + drop))
					return Response.Error(400, "No such drop to claim");
				paid += show.Chips[wave][drop];
			}
			int survivors = 0;
			foreach (var full in (claim == null ? null : claim["FullWinClaim"] as JArray) ?? new JArray())
			{
				survivors = (int)full["SurvivorCount"];
				if (survivors < 1 || survivors > 3 || (decimal)full["Money"] != FullWin(show, survivors)) return Response.Error(400, "No such full win");
				paid += FullWin(show, survivors);
			}
			foreach (var consolation in (claim == null ? null : claim["ClaimConsolation"] as JArray) ?? new JArray())
			{
				if (survivors > 0 || (decimal)consolation > show.Total) return Response.Error(400, "No such consolation");
				paid += (decimal)consolation;
			}
			HeldRounds.End(play);
			var acted = ActOf.GetOrCreateValue(play);
			acted.LastAct = show.Act;
			acted.LastWon = survivors > 0;
			if (acted.LastWon) acted.Act = Math.Min(Acts, acted.Act + 1);
			world.Change(r.Account, Reason.SlotsGamePlay, paid);
			return Response.Json(new { Common = world.Common(r.Account), CriticsPrizeTriggered = new object[0] });
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var acted = ActOf.GetOrCreateValue(play);
			state["PossibleCurrentActNumber"] = new[] { acted.Act };
			if (acted.LastAct > 0) state["PossibleRecentlyCompletedMusketeerBonus"] = new[] { new { ActIDOfBonusGame = acted.LastAct, PlayerWon = acted.LastWon } };
			var show = HeldRounds.Of<Show>(play);
			if (show != null) state["MusketeerBonusInProgress"] = new[] { Dto(show) };
		}

		static object Dto(Show show)
		{
			return new
			{
				ActNumber = show.Act,
				Futures = Enumerable.Range(0, Waves).Select(wave => new
				{
					Drops = Enumerable.Range(0, Drops).Select(drop => new { Type = show.Kind[wave][drop], Chips = show.Chips[wave][drop], ConsolationAfterPresentation = show.Total }),
				}),
				Priors = new object[0],
				RemainingUnclaimedWaveDropCoords = Enumerable.Range(0, Waves * Drops).Select(i => new[] { i / Drops, i % Drops }),
				ConsolationRemainingMax = new[] { show.Total },
				MusketeersRemainingToStars = Enumerable.Range(0, 4).ToDictionary(n => n, n => new[] { n }),
				UnclaimedFullWinMusketeersRemainingToWinAmount = new[] { Enumerable.Range(1, 3).ToDictionary(n => n, n => FullWin(show, n)) },
				PossiblePriorClientSpecifiedSurvivorCount = new int[0],
			};
		}
	}
}
