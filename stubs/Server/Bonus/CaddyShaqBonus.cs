// Stands in for the game server's CaddyShaq rounds (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.CaddyShaq. The golf bonus: a paid spin with three or more BONUS on a line tees off
// the course's next hole (GolfBonusTriggered, a GolfBonusInPlayDTO), nine holes of par 3-5 whose length is four
// positions a par stroke (HoleToParAndLength). Each swing, GolfAdvance2 {MoveQuality: Best, Medium or Worst}, moves
// the ball by the move set drawn for it (ball and gopher, up to the hole) and pays the line bet times 2-6 at once;
// the answer carries the next move set, or the hole's game over once the ball is in (PossibleGolfGameOver: its free
// spins, 6 plus 2 a stroke under par, at least 3; the ninth hole adds the full course bonus and starts the course
// again). AckGolfGameOver awards those free spins (FreeSpinsTriggeredHere). The state sends the hole in play, its
// game over until acknowledged, and the course played so far (PlayToCourseCompletion). Its free spins come from the
// golf alone, not from scatters; its Shaq spins are not served (ShaqSpinsTriggered stays empty).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameServer
{
	public sealed class CaddyShaqBonus : BonusGame
	{
		static readonly int[] Pars = { 3, 4, 5, 3, 4, 5, 4, 3, 4 };
		const int PositionsPerStroke = 4, FullCourseWagers = 20;

		sealed class Course
		{
			/// <summary>Hole to swings, chips and free spins, for the holes played this course.</summary>
			public readonly Dictionary<int, int[]> Played = new Dictionary<int, int[]>();
			public int NextHole = 1;
		}

		sealed class Hole
		{
			public int Number, Position;
			public long LineBet, Total;
			public readonly List<long> Paid = new List<long>();
			public Dictionary<string, int[]> Moves;
			public object Over;
			public int FreeSpins;
		}

		static readonly ConditionalWeakTable<GamePlay, Course> Courses = new ConditionalWeakTable<GamePlay, Course>();

		public override string[] Games { get { return new[] { "caddyshaq" }; } }

		public override string[] Actions { get { return new[] { "GolfAdvance2", "AckGolfGameOver" }; } }

		public override string[] EventLists { get { return new[] { "ShaqSpinsTriggered", "GolfBonusTriggered" }; } }

		public override bool ScatterFreeSpins { get { return false; } }

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			if (spin.Free || spin.BonusLines == 0 || HeldRounds.Of<Hole>(spin.Play) != null || spin.Play.FreeSpinsRemaining > 0) return;
			var course = Courses.GetOrCreateValue(spin.Play);
			var hole = new Hole { Number = course.NextHole, LineBet = spin.LineBet, Total = spin.Total };
			hole.Moves = Moves(hole, spin.World.Random);
			HeldRounds.Start(spin.Play, hole);
			spin.Event["GolfBonusTriggered"] = new[] { InPlay(hole) };
		}

		static int Length(int hole) { return Pars[hole - 1] * PositionsPerStroke; }

		/// <summary>The next swing's moves ({swing, gopher} by quality): the best reaches the hole from up to six positions out.</summary>
		static Dictionary<string, int[]> Moves(Hole hole, Random random)
		{
			int left = Length(hole.Number) - hole.Position;
			int best = left <= 6 ? left : 4 + random.Next(3), medium = Math.Max(1, Math.Min(left, 2 + random.Next(3))), worst = 1;
			Func<int, int[]> move = swing => new[] { swing, swing < left && random.Next(3) == 0 ? 1 : 0 };
			return new Dictionary<string, int[]> { { "Best", move(best) }, { "Medium", move(medium) }, { "Worst", move(worst) } };
		}

		/// <summary>A move set in the client's ByQualityMoveBreakdownDTO.</summary>
		static Dictionary<string, object> MoveSet(Hole hole)
		{
			return hole.Moves.ToDictionary(m => m.Key, m => (object)new { Swing = m.Value[0], Gopher = m.Value[1] });
		}

		static object InPlay(Hole hole)
		{
			return new { GolfHole = hole.Number, PositionAlongLength = hole.Position, ChipPayHistoryAlreadyPaid = hole.Paid.ToArray(), NextMoveSet = MoveSet(hole) };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			if (Array.IndexOf(Actions, action) < 0) return null;
			var hole = HeldRounds.Of<Hole>(play);
			if (hole == null) return Response.Error(400, "No golf bonus in play for " + g.Id);
			var a = r.Account;
			var course = Courses.GetOrCreateValue(play);
			if (action == "AckGolfGameOver")
			{
				if (hole.Over == null) return Response.Error(400, "The hole is not over");
				HeldRounds.End(play);
				var spins = BonusGames.AwardFreeSpins(play, g, hole.Total, hole.FreeSpins);
				return Response.Json(new { Common = world.Common(a), FreeSpinsTriggeredHere = spins, PossibleChipGroupsSentToBalance = new int[0][] });
			}
			string quality = r.Field("MoveQuality") == null ? null : (string)r.Field("MoveQuality");
			if (hole.Over != null || quality == null || !hole.Moves.ContainsKey(quality)) return Response.Error(400, "No such swing in play");
			var move = hole.Moves[quality];
			int length = Length(hole.Number);
			hole.Position = Math.Min(length, hole.Position + move[0] + move[1]);
			long chips = hole.LineBet * (2 + world.Random.Next(5));
			hole.Paid.Add(chips);
			world.Change(a, Reason.SlotsGamePlay, chips);
			if (hole.Position < length)
			{
				hole.Moves = Moves(hole, world.Random);
				return Response.Json(new { Common = world.Common(a), ChipsWon = chips, PossibleChipGroupsSentToBalance = new int[0][], NextMoveSetOnContinue = new[] { MoveSet(hole) }, PossibleGolfGameOver = new object[0] });
			}
			int par = Pars[hole.Number - 1], swings = hole.Paid.Count;
			hole.FreeSpins = Math.Max(3, 6 + 2 * (par - swings));
			course.Played[hole.Number] = new[] { swings, (int)hole.Paid.Sum(), hole.FreeSpins };
			var fullCourse = new List<object>();
			if (hole.Number == Pars.Length)
			{
				long bonus = FullCourseWagers * hole.Total;
				world.Change(a, Reason.SlotsGamePlay, bonus);
				fullCourse.Add(new { PlayForFullCourse = new { HoleToSwingCountChipsFS = new Dictionary<int, int[]>(course.Played) }, ChipsWon = bonus });
				course.Played.Clear();
			}
			course.NextHole = hole.Number % Pars.Length + 1;
			hole.Over = new
			{
				FinishedGolfHole = hole.Number, NumFreeSpinsWon = hole.FreeSpins, ChipPayHistoryAlreadyPaid = hole.Paid.ToArray(), NumChipGroupsSentToBalance = swings,
				ParThisHole = par, PossibleFullCourseBonus = fullCourse.ToArray(), NextGolfHole = course.NextHole,
			};
			return Response.Json(new { Common = world.Common(a), ChipsWon = chips, PossibleChipGroupsSentToBalance = new int[0][], NextMoveSetOnContinue = new object[0], PossibleGolfGameOver = new[] { hole.Over } });
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var hole = HeldRounds.Of<Hole>(play);
			var course = Courses.GetOrCreateValue(play);
			state["HoleToParAndLength"] = Enumerable.Range(1, Pars.Length).ToDictionary(h => h, h => new[] { Pars[h - 1], Length(h) });
			state["PlayToCourseCompletion"] = new { HoleToSwingCountChipsFS = course.Played };
			if (hole != null && hole.Over == null) state["GolfBonus"] = new[] { InPlay(hole) };
			if (hole != null && hole.Over != null) state["PossibleGolfGameOver"] = new[] { hole.Over };
		}
	}
}
