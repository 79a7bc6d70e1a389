// Stands in for the game server's Valralin song (MGMDD) bonus (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.VALRALIN: a line of three or more BONUS symbols starts the song the game stands at
// (SongGameTriggered, its SongID of three). SongGameComplete takes the share of the song's top score the player
// reached (Score, 0-1) and grants a star a third of it and free spins (five, five more a star) at the triggering
// wager; the free spins (the free route) pay as they land, and the last of them names the next song (NextSongId);
// the third song's last free spin ends the run (GameOverEvent: the free spins' money of the three songs and the stars
// earned), which AckGameOver clears.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class ValralinBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "valralin" }; } }
		public override string[] Actions { get { return new[] { "SongGameComplete", "AckGameOver" }; } }
		public override string[] EventLists { get { return new[] { "SongGameTriggered" }; } }
		// Its free spins come from the song (its paid spin's event, ReelSpinEventDTO, carries no free-spin trigger).
		public override bool ScatterFreeSpins { get { return false; } }

		const int Songs = 3;

		sealed class Song
		{
			public int Id;
			public long Wager;
		}

		/// <summary>An account's run through the songs: the one it stands at, the stars and money earned, and its game over.</summary>
		sealed class Run
		{
			public int Song;
			public readonly List<int> Stars = new List<int>();
			public long Money;
			public bool InFreeSpins, Over;
		}
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GamePlay, Run> RunOf = new System.Runtime.CompilerServices.ConditionalWeakTable<GamePlay, Run>();

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			var run = RunOf.GetOrCreateValue(spin.Play);
			if (spin.Free && run.InFreeSpins)
			{
				run.Money += spin.Answer["PLW"] is List<long> plw ? GameRoutes.Won(plw) : 0;
				if (spin.Play.FreeSpinsRemaining > 0) return;
				run.InFreeSpins = false;
				run.Over = run.Song == Songs - 1;
				run.Song = (run.Song + 1) % Songs;
				spin.Answer["NextSongId"] = new[] { run.Song };
				spin.Answer["NewStars"] = run.Stars.ToArray();
				if (run.Over) spin.Answer["GameOverEvent"] = new[] { GameOver(run) };
				return;
			}
			if (spin.Free || spin.BonusLines == 0 || run.InFreeSpins || run.Over || HeldRounds.Of<object>(spin.Play) != null) return;
			var song = new Song { Id = run.Song, Wager = spin.Total };
			HeldRounds.Start(spin.Play, song);
			spin.Event["BonusAccumulatedSymbols"] = new[] { spin.BonusLines };
			spin.Event["SongGameTriggered"] = new[] { new { SongID = song.Id } };
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			var run = RunOf.GetOrCreateValue(play);
			switch (action)
			{
				case "SongGameComplete":
				{
					var song = HeldRounds.Of<Song>(play);
					decimal score = r.Field("Score") == null ? -1m : (decimal)r.Field("Score");
					if (song == null || score < 0 || score > 1) return Response.Error(400, "No song game in play");
					HeldRounds.End(play);
					int stars = (int)Math.Floor(score * 3);
					int spins = 5 + 5 * stars;
					if (run.Song == 0) { run.Stars.Clear(); run.Money = 0; }
					run.Stars.Add(stars);
					run.InFreeSpins = true;
					if (play.FreeSpinsRemaining <= 0) { play.FreeSpinsTotal = 0; play.WonInBatch = 0; play.FreeSpinWager = song.Wager; }
					play.FreeSpinsRemaining += spins;
					play.FreeSpinsTotal += spins;
					return Response.Json(new
					{
						FreeSpins = new { NumFreeSpins = spins, SampleCompliantFreeSpinWagers = new[] { song.Wager / g.Lines, g.Lines }, RequiredWager = song.Wager, IndicatorReels = new int[0] },
						StarEarned = stars,
					});
				}
				case "AckGameOver":
					if (!run.Over) return null;
					run.Over = false;
					return Response.Json(new { Common = world.Common(r.Account) });
			}
			return null;
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			var run = RunOf.GetOrCreateValue(play);
			var song = HeldRounds.Of<Song>(play);
			state["CurrentSong"] = run.Song;
			state["StarsEarned"] = run.Stars.ToArray();
			state["BonusSymbolCount"] = new int[0];
			if (song != null) state["SongGameInPlay"] = new[] { new { SongID = song.Id } };
			if (run.Over) state["GameOver"] = new[] { GameOver(run) };
		}

		static object GameOver(Run run) { return new { GameOverMoney = run.Money, NewSongID = run.Song, StarsEarned = run.Stars.ToArray() }; }
	}
}
