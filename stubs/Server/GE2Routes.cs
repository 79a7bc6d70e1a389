// Stands in for the game server's GameEngine2 games (see Program.cs): FeatureVille and Goose, which the
// client runs from a data-driven config (001_EvvaRel/Resources/Bundles/definitions/<game>.json) through
// the GE2 network strategies: the state (MetaDataNetworkStrategy), the spin (SpinNetworkStrategy: CLP
// {total, lines, per line}) answered with the reel window, PLW and TotalPayout computed on the server's own
// reels and paylines (the same strips and lines as the configs), Goose's egg hunt (the pick game a spin
// with three BONUS symbols starts, in GoosePickGameModelStrategy's shape under "EggHunt", played through
// GoosePickGameNetworkStrategy's PickAdvance and PickGameClear), and the strip state MetaDataNetworkStrategy
// asks for through ChallengesController("challenges/journey"). GAME_SERVER_GE2_BONUS_PERCENT (default 0)
// starts the egg hunt on that share of Goose's spins besides, for tries.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class GE2Routes
	{
		const string Api = SessionRoutes.Api;
		public static readonly string[] Symbols = { "SEVEN", "BAR3", "BAR2", "BAR1", "BELL", "CHERRY", "LEMON", "ORANGE", "PLUM", "SCATTER", "BONUS", "WILD" };
		/// <summary>WILD is symbol 11, the symbol FeatureVille's AddWildsReelSpinSubStrategy runs into its reel strips.</summary>
		const int Scatter = 9, Bonus = 10, Wild = 11;
		/// <summary>Pay per line bet for 3, 4 and 5 of a symbol on a line; SCATTER pays the total bet times its entry anywhere.</summary>
		static readonly int[][] Pays =
		{
			new[] { 50, 200, 1000 }, new[] { 30, 100, 500 }, new[] { 20, 75, 250 }, new[] { 15, 50, 150 }, new[] { 10, 40, 100 }, new[] { 8, 25, 75 },
			new[] { 5, 15, 50 }, new[] { 5, 12, 40 }, new[] { 4, 10, 30 }, new[] { 2, 10, 50 }, null, new[] { 100, 500, 2500 },
		};
		static readonly string[] Strips =
		{
			"ORANGE,WILD,BAR1,BAR1,ORANGE,BAR3,CHERRY,PLUM,BAR2,LEMON,BAR2,LEMON,CHERRY,BAR3,BONUS,BELL,LEMON,SCATTER,PLUM,ORANGE,PLUM,BELL,ORANGE,SCATTER,SEVEN,CHERRY,BAR1,CHERRY,BELL,BONUS,LEMON,PLUM",
			"PLUM,BELL,BAR1,BAR2,ORANGE,PLUM,CHERRY,BONUS,BAR2,ORANGE,PLUM,SEVEN,CHERRY,ORANGE,ORANGE,LEMON,BAR3,SCATTER,WILD,BAR1,LEMON,BONUS,LEMON,SCATTER,BAR3,CHERRY,BELL,CHERRY,BELL,PLUM,BAR1,LEMON",
			"ORANGE,BAR3,BAR1,BELL,CHERRY,LEMON,LEMON,CHERRY,BELL,BELL,LEMON,BONUS,BAR1,ORANGE,CHERRY,WILD,SCATTER,BONUS,BAR3,ORANGE,PLUM,BAR2,PLUM,PLUM,SCATTER,CHERRY,SEVEN,PLUM,LEMON,ORANGE,BAR1,BAR2",
			"LEMON,WILD,CHERRY,CHERRY,LEMON,BELL,LEMON,BONUS,CHERRY,PLUM,ORANGE,SCATTER,ORANGE,PLUM,BELL,BAR1,PLUM,BELL,BAR2,PLUM,BONUS,SCATTER,BAR3,ORANGE,CHERRY,SEVEN,BAR1,BAR2,LEMON,BAR3,ORANGE,BAR1",
			"PLUM,PLUM,ORANGE,ORANGE,BAR1,BONUS,CHERRY,BELL,BAR3,LEMON,BAR1,LEMON,BAR2,SCATTER,BELL,PLUM,LEMON,PLUM,BAR2,CHERRY,LEMON,WILD,ORANGE,CHERRY,BAR1,ORANGE,SEVEN,SCATTER,BAR3,BELL,CHERRY,BONUS",
		};
		/// <summary>Row (0 top) per reel of each payline, as the configs' Paylines write them.</summary>
		static readonly int[][] Lines = new[]
		{
			"1,1,1,1,1", "0,0,0,0,0", "2,2,2,2,2", "0,1,2,1,0", "2,1,0,1,2", "0,0,1,2,2", "2,2,1,0,0", "1,0,0,0,1", "1,2,2,2,1", "0,1,1,1,0",
			"2,1,1,1,2", "1,0,1,2,1", "1,2,1,0,1", "0,1,0,1,0", "2,1,2,1,2", "1,1,0,1,1", "1,1,2,1,1", "0,2,0,2,0", "2,0,2,0,2", "0,2,2,2,0",
		}.Select(line => line.Split(',').Select(int.Parse).ToArray()).ToArray();
		const int Rows = 3, Eggs = 12;
		static readonly int BonusPercent = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_GE2_BONUS_PERCENT"), out int percent) ? percent : 0;

		public static readonly GameDef[] Games = new[] { "FeatureVille", "Goose" }.Select(key => new GameDef
		{
			Id = key.ToLowerInvariant(), Keys = new[] { key }, UnlockLevel = 1,
			Reels = Strips.Select(strip => strip.Split(',').Select(name => Array.IndexOf(Symbols, name)).ToArray()).ToArray(),
		}).ToArray();

		/// <summary>An egg hunt in play: the awards the picks will reveal in order (the last is the collect egg), what the eggs left unpicked hold, and the eggs picked.</summary>
		sealed class EggHunt
		{
			public List<JObject> PlayerPicks = new List<JObject>(), PostStopPicks = new List<JObject>();
			public List<int> Picked = new List<int>();
			public long Award;
			public bool Over { get { return Picked.Count == PlayerPicks.Count; } }
		}

		static readonly Dictionary<Account, EggHunt> Hunts = new Dictionary<Account, EggHunt>();

		public static void Add(Router router, World world)
		{
			foreach (var game in Games)
			{
				string path = Api + "games/" + game.Id + "/";
				var g = game;
				foreach (var method in new[] { "GET", "POST" })
					router.Add(method, path + "state", r => Response.Json(Answer(world, r.Account, State(r.Account, g))));
				router.Add("POST", path + "spin", r => Spin(world, r, g));
			}
			router.Add("POST", Api + "games/goose/PickAdvance", r => PickAdvance(world, r));
			router.Add("POST", Api + "games/goose/PickGameClear", r => PickGameClear(world, r.Account));
			router.Add("GET", Api + "challenges/journey/strip", r => Response.Json(new
			{
				r.Account.ActiveChallengeId,
				Challenges = Enumerable.Range(1, MetaRoutes.ChallengesPerJourney).Select(id => MetaRoutes.Challenge(r.Account, id)).ToList(),
				ChallengeTotal = MetaRoutes.ChallengesPerJourney,
			}));
		}

		/// <summary>An answer's fields, with the Common block and the egg hunt in play (if any) added.</summary>
		static JObject Answer(World world, Account a, object fields)
		{
			var answer = JObject.FromObject(fields);
			answer["Common"] = JObject.FromObject(world.Common(a));
			EggHunt hunt;
			if (Hunts.TryGetValue(a, out hunt)) answer["EggHunt"] = HuntModel(hunt);
			return answer;
		}

		static object State(Account a, GameDef g)
		{
			long max = Unlockables.MaxLineBet(a.Level);
			int[] stops = g.Reels.Select(_ => 0).ToArray();
			return new
			{
				SymbolsAtIndexPosition = Symbols,
				ReelIndex = stops,
				ReelsBySymbolIndex = Window(g, stops),
				ValidPaylineWagers = Unlockables.LineBets.Select(b => (long)b.Value).Where(v => v <= max).ToArray(),
				WinCelebrationThresholds = new { Entries = new[] { new { Max = 20L, Level = "SMALL" }, new { Max = 100L, Level = "MEDIUM" }, new { Max = 1000L, Level = "HUGE" }, new { Max = long.MaxValue, Level = "EPIC" } } },
			};
		}

		/// <summary>The symbols each reel shows, top row first.</summary>
		static int[][] Window(GameDef g, int[] stops)
		{
			return g.Reels.Select((reel, i) => Enumerable.Range(0, Rows).Select(row => reel[(stops[i] + row) % reel.Length]).ToArray()).ToArray();
		}

		static Response Spin(World world, Request r, GameDef g)
		{
			var a = r.Account;
			var clp = r.Field("CLP") as JArray;
			long lineBet = clp != null && clp.Count >= 3 ? (long)clp[2] : 0L, total = lineBet * Lines.Length;
			if (clp == null || clp.Count < 3 || (long)clp[1] != Lines.Length || lineBet <= 0 || lineBet > Unlockables.MaxLineBet(a.Level))
				return Response.Error(400, "Wager not allowed at this level");
			if (a.Credits < total) return Response.Error(400, "Insufficient credits");
			if (Hunts.ContainsKey(a)) return Response.Error(400, "An egg hunt is in play");
			world.Change(a, Reason.ReelSpin, -total, DoubleXp.SpinExperience(a, total), 0m);
			VipRoutes.CountSpin(a, total);

			var stops = g.Reels.Select(reel => world.Random.Next(reel.Length)).ToArray();
			var window = Window(g, stops);
			var plw = new List<long>();
			for (int line = 0; line < Lines.Length; line++)
			{
				var symbols = Enumerable.Range(0, 5).Select(reel => window[reel][Lines[line][reel]]).ToArray();
				int pay = symbols.All(s => s == Wild) ? Wild : symbols.First(s => s != Wild);
				int count = 0;
				while (count < 5 && (symbols[count] == pay || symbols[count] == Wild)) count++;
				if (count < 3 || pay == Scatter || Pays[pay] == null) continue;
				plw.Add(line);
				plw.Add(Pays[pay][count - 3] * lineBet);
				plw.Add((1 << count) - 1);
			}
			Func<int, int> anywhere = symbol => window.Sum(reel => reel.Count(s => s == symbol));
			int scatters = Math.Min(anywhere(Scatter), 5);
			long won = GameRoutes.Won(plw) + (scatters >= 3 ? Pays[Scatter][scatters - 3] * total : 0L);
			if (won > 0) world.Change(a, Reason.ReelSpin, won);
			if (g.Id == "goose" && (anywhere(Bonus) >= 3 || world.Random.Next(100) < BonusPercent))
				Hunts[a] = NewHunt(world.Random, lineBet);
			MetaRoutes.CountSpin(world, a, g, lineBet, total, won);
			return Response.Json(Answer(world, a, new { ReelIndex = stops, ReelsBySymbolIndex = window, PLW = plw, TotalPayout = won }));
		}

		/// <summary>3 to 8 awards (chips of 5 to 50 line bets, or a x2/x3 multiplier of what is won so far) and then the collect egg; the other eggs hold awards too.</summary>
		static EggHunt NewHunt(Random random, long lineBet)
		{
			var hunt = new EggHunt();
			Func<JObject> award = () => random.Next(5) == 0
				? new JObject { ["Multiplier"] = new JArray(2 + random.Next(2)) }
				: new JObject { ["Chips"] = new JArray(lineBet * new[] { 5, 10, 15, 20, 25, 50 }[random.Next(6)]) };
			int awards = 3 + random.Next(6);
			long accum = 0;
			for (int i = 0; i <= awards; i++)
			{
				var egg = i < awards ? award() : new JObject();
				if (egg["Chips"] != null) accum += (long)egg["Chips"][0];
				if (egg["Multiplier"] != null) accum *= (int)egg["Multiplier"][0];
				egg["Accum"] = accum;
				hunt.PlayerPicks.Add(egg);
			}
			for (int i = awards + 1; i < Eggs; i++) hunt.PostStopPicks.Add(award());
			hunt.Award = accum;
			return hunt;
		}

		/// <summary>GoosePickGameModelStrategy: the hunt's outcome, which the client reveals pick by pick, and the eggs picked so far.</summary>
		static JObject HuntModel(EggHunt hunt)
		{
			return new JObject
			{
				["PlayerPicks"] = new JArray(hunt.PlayerPicks), ["PostStopPicks"] = new JArray(hunt.PostStopPicks),
				["PickDisplayIDs"] = new JArray(hunt.Picked), ["SymbolAward"] = hunt.Award,
			};
		}

		/// <summary>GoosePickGamePickRequestDTO: the eggs picked so far, in order, then the new one.</summary>
		static Response PickAdvance(World world, Request r)
		{
			EggHunt hunt;
			if (!Hunts.TryGetValue(r.Account, out hunt) || hunt.Over) return Response.Error(400, "No egg hunt waiting for a pick");
			var picks = (r.Field("Picks") as JArray ?? new JArray()).Select(p => (int)p).ToList();
			int egg = picks.LastOrDefault();
			if (picks.Count != hunt.Picked.Count + 1 || !picks.Take(hunt.Picked.Count).SequenceEqual(hunt.Picked) || egg < 0 || egg >= Eggs || hunt.Picked.Contains(egg))
				return Response.Error(400, "Not the next pick of the egg hunt");
			hunt.Picked.Add(egg);
			return Response.Json(Answer(world, r.Account, new { }));
		}

		/// <summary>Ends an egg hunt whose collect egg is found, paying what it won.</summary>
		static Response PickGameClear(World world, Account a)
		{
			EggHunt hunt;
			if (!Hunts.TryGetValue(a, out hunt) || !hunt.Over) return Response.Error(400, "No finished egg hunt to clear");
			Hunts.Remove(a);
			if (hunt.Award > 0) world.Change(a, Reason.SlotsGamePlay, hunt.Award);
			return Response.Json(Answer(world, a, new { AmountWon = hunt.Award }));
		}
	}
}
