// Stands in for the game server's pick and wheel rounds (see BonusGames.cs) of the games that play them out on
// the client from an outcome the server draws when the round starts: a paid spin whose bonus symbols line up
// (three or more BONUS from the left on a payline) starts one of the game's rounds, each trigger the next of its
// kinds in turn. The round's entry (its outcome, in the game's own DTO) goes out in the spin's reel-spin event
// under the game's trigger list and stays in the state answer's in-progress list until the round is over; each
// step the client reports (a pick, a wheel shown or advanced) moves it on, and the step that ends it (a claim,
// a clear, the last pick) pays what the server drew, whatever the client claims.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>A round in play: its entry as the client reads it, the trigger and in-progress lists it goes out in, what it pays.</summary>
	public sealed class Round
	{
		public string Trigger, InProgress;
		public Dictionary<string, object> Entry;
		public long Won;
		/// <summary>Steps taken so far (picks made, wheels shown).</summary>
		public int Steps;
		/// <summary>What the last step answers beside Common (a wheel's landing), where the game's answer DTO has more.</summary>
		public Dictionary<string, object> Reply;
	}

	/// <summary>The rounds of a game that plays them from a drawn outcome.</summary>
	public abstract class RoundGame : BonusGame
	{
		static readonly Dictionary<GamePlay, int> started = new Dictionary<GamePlay, int>();

		/// <summary>The round the account is playing in the game, or null.</summary>
		public static Round InPlay(GamePlay play) { return HeldRounds.Of<Round>(play); }

		/// <summary>How many kinds of round the game has (its triggers start each in turn).</summary>
		protected abstract int Kinds { get; }

		/// <summary>Draws a round of the kind chosen: its entry and what it pays.</summary>
		protected abstract Round Start(BonusSpin spin, int kind, Random random);

		/// <summary>
		/// Moves the round on by a step the client reports (its Reply set where the answer carries more than Common);
		/// true when that step ends it, null when the round has no such step.
		/// </summary>
		protected abstract bool? Advance(Round round, Request r, string action, Random random);

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			if (spin.Free || spin.BonusLines == 0 || InPlay(spin.Play) != null) return;
			int count;
			started.TryGetValue(spin.Play, out count);
			started[spin.Play] = count + 1;
			var round = Start(spin, count % Kinds, spin.World.Random);
			HeldRounds.Start(spin.Play, round);
			spin.Event[round.Trigger] = new[] { round.Entry };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			// Not a step of these rounds (the spin route asks every game's rounds first): no answer of theirs.
			if (Array.IndexOf(Actions, action) < 0) return null;
			var round = InPlay(play);
			if (round == null) return Response.Error(400, "No bonus game in play for " + g.Id);
			round.Reply = null;
			var over = Advance(round, r, action, world.Random);
			if (over == null) return Response.Error(400, "No " + action + " in " + g.Id + "'s " + round.InProgress);
			round.Steps++;
			var answer = round.Reply ?? new Dictionary<string, object>();
			if (over.Value)
			{
				HeldRounds.End(play);
				if (round.Won > 0) world.Change(r.Account, Reason.SlotsGamePlay, round.Won);
			}
			answer["Common"] = world.Common(r.Account);
			return Response.Json(answer);
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var round = InPlay(play);
			if (round != null) state[round.InProgress] = new[] { round.Entry };
		}

		/// <summary>A new round whose entry lists go out under the game's trigger and in-progress names.</summary>
		protected static Round New(string trigger, string inProgress, Dictionary<string, object> entry, long won)
		{
			return new Round { Trigger = trigger, InProgress = inProgress, Entry = entry, Won = won };
		}

		/// <summary>The first id of a request's list field (Picks, ChipPickIDs, ...), or -1.</summary>
		protected static int First(Request r, string name)
		{
			var list = r.Field(name) as Newtonsoft.Json.Linq.JArray;
			return list == null || list.Count == 0 ? -1 : (int)list[0];
		}

		/// <summary>A request's boolean field (false when it is missing).</summary>
		protected static bool Flag(Request r, string name)
		{
			var field = r.Field(name);
			return field != null && (bool)field;
		}

		/// <summary>
		/// A chip wheel and a multiplier wheel of ten slices each (the WG_13_002 shape MonsterManiacs and Mirage read:
		/// ChipWheel and MultWheel landings {SI, N, SH}): it pays the chips landed on times the multiplier.
		/// </summary>
		protected static Round TwoWheels(long lineBet, Random random)
		{
			var chips = Chips(random, lineBet, 10, 10, 15, 20, 25, 40, 50, 75, 100);
			var multipliers = Enumerable.Range(0, 10).Select(_ => (long)(2 + random.Next(4))).ToArray();
			int chip = random.Next(10), mult = random.Next(10);
			var entry = new Dictionary<string, object>
			{
				{ "ChipWheelFactor", lineBet }, { "ChipWheelSlices", chips }, { "MultiplierWheelSlices", multipliers },
				{ "ChipWheel", new Dictionary<string, object> { { "SI", chip }, { "N", chips[chip] }, { "SH", false } } },
				{ "MultWheel", new Dictionary<string, object> { { "SI", mult }, { "N", multipliers[mult] }, { "SH", false } } },
				{ "MoneyLeft", chips[chip] * multipliers[mult] },
			};
			return New("WheelBonusTriggered", "WheelBonusInProgress", entry, chips[chip] * multipliers[mult]);
		}

		/// <summary>A two-wheel round's wheeladvance: the wheel just shown is marked shown (SH); a clear ends it.</summary>
		protected static bool? AdvanceTwoWheels(Round round, Request r, string action)
		{
			if (action != "wheeladvance" || round.InProgress != "WheelBonusInProgress") return null;
			if (Flag(r, "JustShowedChip")) ((Dictionary<string, object>)round.Entry["ChipWheel"])["SH"] = true;
			if (Flag(r, "JustShowedMultiplier")) ((Dictionary<string, object>)round.Entry["MultWheel"])["SH"] = true;
			return Flag(r, "Clear");
		}

		/// <summary>Chip amounts: the line bet times multiples drawn from the given ones.</summary>
		protected static long[] Chips(Random random, long lineBet, int count, params int[] multiples)
		{
			return Enumerable.Range(0, count).Select(_ => lineBet * multiples[random.Next(multiples.Length)]).ToArray();
		}
	}
}
