// Stands in for the game server's slot games (see Program.cs): each game's state and spin routes under the
// path the index gives for its key (Index.GetGamesPath, the EvvaRel.Games.* controllers and GE2 network
// strategies), in the typical DTO shapes (ReelSpinDTO, StateDTO: ReelIndex, ReelsBySymbolIndex, PLW,
// FreeSpinState, and the lists of rounds in play that each game's state readers take). The games go by the
// client's names; spins are played on the server's own reels and the game's line count: the line bet is
// checked against the level's line bets and the balance, paylines are evaluated, scatters give free spins,
// bonus symbols a bonus game that the game's bonus routes (pick, wheel, ...) pay out.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public sealed class GameDef
	{
		public string Id;
		public string[] Keys;
		public int UnlockLevel;
		/// <summary>Paylines the game pays (its controller's NumPayLines) and the rows its reels show.</summary>
		public int Lines, Rows;
		public int[][] Reels;
		/// <summary>Row per reel of each payline.</summary>
		public int[][] Paylines;
		/// <summary>The names the game's reels know its symbols by, in the server's symbol order (wild, scatter, bonus, the pays),
		/// then the game's symbols the server's reels never land on (its reels spin through every name they know).</summary>
		public string[] SymbolNames;
		public decimal Jackpot = 1000000m;
		public readonly List<object> Winners = new List<object>();
	}

	/// <summary>An account's play in one game: free spins and a bonus game waiting to be played.</summary>
	public sealed class GamePlay
	{
		public int FreeSpinsRemaining, FreeSpinsTotal;
		public long FreeSpinWager, WonInBatch;
		public long PendingBonus;
		/// <summary>The last spin's stops, whose view the state shows (the strips' first rows before any spin).</summary>
		public int[] Stops;
		/// <summary>What the last paid spin (or won gamble) left that a gamble may stake.</summary>
		public long Gambleable;
		public int Gambles;
	}

	public static class GameRoutes
	{
		const string Api = SessionRoutes.Api;
		public const int Wild = 0, Scatter = 1, Bonus = 2;
		public static readonly string[] Symbols = { "WILD", "SCATTER", "BONUS", "SEVEN", "BAR3", "BAR2", "BAR1", "BELL", "CHERRY", "LEMON" };
		/// <summary>Pay per line bet for 3, 4 and 5 of a symbol.</summary>
		static readonly int[][] Pays = { new[] { 125, 500, 2500 }, null, null, new[] { 60, 250, 1250 }, new[] { 40, 125, 500 }, new[] { 25, 75, 250 }, new[] { 12, 50, 150 }, new[] { 10, 40, 100 }, new[] { 8, 25, 75 }, new[] { 5, 12, 50 } };
		/// <summary>Stops of each symbol on every reel (48 a reel): the pays above return about 90% with the free spins.</summary>
		static readonly int[] Weights = { 2, 2, 2, 3, 4, 5, 6, 7, 8, 9 };
		/// <summary>Row (0 top, 1 middle, 2 bottom) per reel of the first paylines of every game.</summary>
		public static readonly int[][] Paylines =
		{
			new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 },
			new[] { 0, 0, 1, 2, 2 }, new[] { 2, 2, 1, 0, 0 }, new[] { 1, 0, 0, 0, 1 }, new[] { 1, 2, 2, 2, 1 }, new[] { 0, 1, 1, 1, 0 },
			new[] { 2, 1, 1, 1, 2 }, new[] { 1, 0, 1, 2, 1 }, new[] { 1, 2, 1, 0, 1 }, new[] { 0, 1, 0, 1, 0 }, new[] { 2, 1, 2, 1, 2 },
			new[] { 1, 1, 0, 1, 1 }, new[] { 1, 1, 2, 1, 1 }, new[] { 0, 2, 0, 2, 0 }, new[] { 2, 0, 2, 0, 2 }, new[] { 0, 2, 2, 2, 0 },
		};
		const int FreeSpinsAwarded = 10;
		/// <summary>
		/// The games that offer a side wager (SW, the Garvetra games' Xtra Reward) and its size: ten times the wager the
		/// request's CLP ends with (their SpinReel and FreeSpin requests; the ten lines their spin cost adds to the paylines).
		/// </summary>
		static readonly string[] SideWagerGames = { "chinamystery", "lionfestival", "maskedballnights" };
		const int SideLines = 10;
		/// <summary>Maskedballnights' reel-0 symbol list (its SetupAvailableSymbolsPerReel): its SymbolRemaps name symbols by position in it.</summary>
		static readonly string[] MaskedReel0 = { "NINE", "CARRIAGE", "J", "DIAMOND", "A", "K", "MASK", "LAMP", "TEN", "WOMAN", "Q", "FAN" };
		static readonly string Aim = Environment.GetEnvironmentVariable("GAME_SERVER_BONUS_AIM");
		/// <summary>The one game (its client's name) whose spins are redrawn where GAME_SERVER_BONUS_GAME names one.</summary>
		static readonly string AimGame = Environment.GetEnvironmentVariable("GAME_SERVER_BONUS_GAME");

		/// <summary>
		/// The games, by the client's names (SlotsConfig.GAME_*, DotNetMobileServer's keys), each with the endpoint
		/// key its controller asks the index for where that differs, its line count and rows; most open at level 1.
		/// </summary>
		public static readonly GameDef[] Games = new[]
		{
			// Each game's symbols go by the names its reels spin through (its SetupAvailableSymbolsPerReel): the server's wild, scatter
			// (the free-spin symbol) and bonus first, then the pays; where a game has no such symbol a plain one lands there and pays nothing.
			// CaddyShaq's free spins come from its golf, so a plain TEN takes the scatter's place; its STACKSHAQ (the Shaq spins, not served) never lands.
			// Maskedballnights: DIAMOND the wild, WOMAN the free-spin scatter; it has no bonus symbol, so NINE lands there and pays nothing.
			// Atw's reels and bonus checks know its symbols by their own names (AtwSlotsSubView.SetupAvailableSymbolsPerReel, "Bonus");
			// it has no scatter, so the server's lands as a minor that pays nothing, and two minors never land.
			Def("Atw", 30, 3, 1, "AroundTheWorld", new[] { "Wild", "Minor6", "Bonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "Minor5" }), Def("Beanstalk", 40), Def("Evmelor2", 40, 4, symbols: new[] { "Wild", "Minor6", "Bonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "Minor5" }), Def("CaddyShaq", 30, symbols: new[] { "WILD", "TEN", "GOLFBONUS", "SHAQ1", "SHAQ2", "SHAQ3", "ACE", "KING", "QUEEN", "JACK", "STACKSHAQ" }),
			Def("Chinamystery", 20, symbols: new[] { "WOMAN", "COIN", "NINE", "TURTLE", "MARK", "LANTERN", "POT", "A", "K", "Q", "J", "TEN" }), Def("CrystalPlanet", 30, symbols: new[] { "WILD", "RUBY", "DIGBONUS", "HAL", "CRYSTAL", "HELMET", "ROCKET", "RAYGUN", "FLINT", "AMETHYST", "JASPER" }), Def("Excalibur", 30, symbols: new[] { "Wild", "FreeSpinBonus", "Bonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "PickBonus", "WheelBonus" }), Def("Frontier", 30, symbols: new[] { "Wild", "FreeSpinBonus", "Bonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "PickBonus", "HiLoBonus" }),
			Def("Glee", 30, 3, 1, "GleeMusketeers", new[] { "Wild", "FreeSpinBonus", "PickBonus", "Athos", "Porthos", "Aramis", "Logo", "AceHeart", "KingHeart", "QueenHeart", "AceClub", "AceDiamond", "AceSpade", "KingClub", "KingDiamond", "KingSpade", "QueenClub", "QueenDiamond", "QueenSpade", "JackClub", "JackDiamond", "JackHeart", "JackSpade", "TenClub", "TenDiamond", "TenHeart", "TenSpade" }), Def("LionFestival", 20, symbols: new[] { "LIONHEAD", "PAGODA", "NINE", "DRUM", "FIRECRACKER", "GOLDCOIN", "LANTERN", "A", "K", "Q", "J", "TEN" }), Def("LuckyBirds2", 50), Def("Luxor", 30, symbols: new[] { "Wild", "FreeSpinBonus", "PickBonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "WheelBonus" }),
			Def("Valravex", 40, 4, symbols: new[] { "Wild", "FreeSpinBonus", "Minor6", "Major1__0", "Major2__0", "Major3__0", "Major4__0", "Minor1", "Minor2", "Minor3" }), Def("Maskedballnights", 20, symbols: new[] { "DIAMOND", "WOMAN", "NINE", "FAN", "LAMP", "MASK", "CARRIAGE", "A", "K", "Q", "J", "TEN" }), Def("Valralin", 40, 3, 1, "VALRALINGrand", new[] { "Wild", "Minor4", "Bonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "MegaBonus", "SuperBonus" }), Def("Mirage", 30, symbols: new[] { "Wild", "FreeSpinBonus", "Bonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "PickBonus", "WheelBonus" }),
			Def("MirageWildlife", 60, 4), Def("MonsterManiacs", 30, symbols: new[] { "Wild", "FreeSpinBonus", "PickBonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "WheelBonus" }), Def("Melribex", 30, 3, 1, "NewYork", new[] { "Wild", "FreeSpinBonus", "Bonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "PickBonus", "WheelBonus" }), Def("Panda", 30, 3, 1, "Pandarama", new[] { "Wild", "FreeSpinBonus", "Bonus", "GirlPanda", "BoyPanda", "BabyPanda", "Sheriff", "Mayor", "Cuffs", "Phone", "Cash", "Car", "MissileBonus" }),
			Def("Piratescove", 30, 3, 1, "Pirates", new[] { "Wild", "FreeSpinBonus", "PickBonus", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4", "WheelBonus" }), Def("Reelchef", 30, symbols: new[] { "Wild", "FreeSpinBonus", "Bonus", "Major1", "Major2", "Major3", "Mid1", "Mid2", "Mid3", "Minor1", "Minor2", "Minor3", "PickBonus", "WheelBonus" }), Def("Reelamigos", 50, 3, 2),
			// Its reels stop only on the symbols of its own (SheerluckHoundSlotsSubview.SetupAvailableSymbolsPerReel), and spin
			// through all of them, the two the server's reels never land on too.
			Def("SheerluckHound", 40, 3, 3, symbols: new[] { "WILD", "MEOWIARTY", "BONUS", "SHEERLUCK", "ADLER", "LARSON", "WHEATEN", "PISTOL", "PIPE", "HAT", "MAGNIFYINGGLASS", "JABBS" }),
			Def("Velnonex", 50, 3, 4),
		};

		static GameDef Def(string name, int lines, int rows = 3, int unlockLevel = 1, string endpointKey = null, string[] symbols = null)
		{
			return new GameDef
			{
				Id = name.ToLowerInvariant(), Keys = endpointKey == null ? new[] { name } : new[] { name, endpointKey },
				Lines = lines, Rows = rows, UnlockLevel = unlockLevel, Reels = MakeReels(name), Paylines = MakePaylines(lines, rows),
				SymbolNames = symbols ?? Symbols,
			};
		}

		/// <summary>
		/// The games' bundles beside each one's own: the art the Garvetra games share (GetBundleForGame("CommonGarvetra")),
		/// and the generic slot view the data-driven games (Luxor, Piratescove) open in (GetBundleForGame("Generic")).
		/// </summary>
		public static readonly string[] Bundles = { "_games/commongarvetra", "_games/generic" };

		/// <summary>The client's names of the games (the GE2 ones too) open at a level.</summary>
		public static List<string> Unlocked(int level)
		{
			return Games.Concat(GE2Routes.Games).Where(g => g.UnlockLevel <= level).Select(g => g.Keys[0]).ToList();
		}

		public static void Add(Router router, World world)
		{
			foreach (var method in new[] { "GET", "POST" })
				router.Add(method, Api + "games/{game}/state", r => WithGame(r, g => Response.Json(State(world, r.Account, g))));
			foreach (var action in new[] { "spin", "freespin", "free", "respin", "selectfreespins", "SpinTilWinSpin" })
				router.Add("POST", Api + "games/{game}/" + action, r => WithGame(r, g => Spin(world, r, g, action)));
			foreach (var action in new[] { "pick", "pickcomplete", "wheeladvance", "wheelshown", "wheelclaimcurrent", "wheelretryeager", "wheelretrylazy",
				"wheelcleargameover", "missileadvance", "DiceAdvance", "PickGameClaimToChips", "PickGameClaimToFreeSpins", "AckGameOver",
				"SongGameComplete", "SetInBScreen", "ClearInBScreen", "Rewind", "AckEndGame", "ChoosePlanet", "ClaimAndClearSectorPrize",
				"CreateBalanceOfFortune", "BalanceOfFortuneCashOutAndClear", "CriticsPrizeAcknowledge", "DigGameAdvance",
				"HiddenObjectGameComplete", "MusketeerAdvance" }.Union(BonusGames.Actions))
				router.Add("POST", Api + "games/{game}/" + action, r => WithGame(r, g => PlayBonus(world, r, g, action)));
		}

		internal static Response WithGame(Request r, Func<GameDef, Response> handle)
		{
			var game = Games.FirstOrDefault(g => g.Id == r.Arg("game").ToLowerInvariant());
			if (game == null) return Response.Error(404, "No game " + r.Arg("game"));
			if (r.Account.Level < game.UnlockLevel) return Response.Error(400, "Game locked until level " + game.UnlockLevel);
			return handle(game);
		}

		static int[][] MakeReels(string key)
		{
			var random = new Random(key.Aggregate(17, (h, c) => h * 31 + c));
			var bag = Weights.SelectMany((w, symbol) => Enumerable.Repeat(symbol, w)).ToArray();
			return Enumerable.Range(0, 5).Select(_ => bag.OrderBy(__ => random.Next()).ToArray()).ToArray();
		}

		/// <summary>The base paylines, then further lines that step at most one row a reel, in order, up to the game's count.</summary>
		static int[][] MakePaylines(int lines, int rows)
		{
			var all = Enumerable.Range(0, (int)Math.Pow(rows, 5)).Select(n => Enumerable.Range(0, 5).Select(reel => n / (int)Math.Pow(rows, 4 - reel) % rows).ToArray())
				.Where(line => Enumerable.Range(1, 4).All(reel => Math.Abs(line[reel] - line[reel - 1]) <= 1));
			return Paylines.Concat(all.Where(line => !Paylines.Any(b => b.SequenceEqual(line)))).Take(lines).ToArray();
		}

		internal static GamePlay Play(Account a, GameDef g)
		{
			GamePlay play;
			if (!a.Games.TryGetValue(g.Id, out play)) a.Games[g.Id] = play = new GamePlay();
			return play;
		}

		static object FreeSpinState(GamePlay play, int lines)
		{
			if (play.FreeSpinsRemaining <= 0) return new object[0];
			return new[] { new { OriginalTotalFreeSpins = new[] { play.FreeSpinsTotal }, NumRemainingFreeSpins = play.FreeSpinsRemaining, RequiredWager = play.FreeSpinWager, SampleCompliantFreeSpinWagers = new[] { play.FreeSpinWager / lines }, AmountWonInBatchSoFar = play.WonInBatch } };
		}

		/// <summary>
		/// The lists the games' state readers take their rounds in play from (bonus games, respins, picks, wheels,
		/// golf, dice, songs, ...): this server plays each bonus out at once, so none is in play between spins.
		/// </summary>
		static readonly string[] InPlayLists =
		{
			"HiddenObjectGameInPlay", "RewindAvailable", "GameOver", "RespinModeState", "ShaqSpinState", "GolfBonus", "PossibleGolfGameOver",
			"MidGame", "EndGame", "SectorBonus", "DiceGameInPlay", "WheelBonusInProgress", "PickBonusInProgress", "WheelBonusGameOver",
			"HiLoGameInProgress", "HiLoGameOver", "PickGameInProgress", "BalanceOfFortuneState", "MusketeerBonusInProgress",
			"PossibleRecentlyCompletedMusketeerBonus", "CriticsPrizeAvailable", "PossibleWildFeature", "FacingChoiceState",
			"FreeSpinChoiceAvailable", "MissileBonusInProgress", "RingBonusInProgress", "PickGameState", "SongGameInPlay", "SpinTilWinState",
		};

		static object State(World world, Account a, GameDef g)
		{
			long max = Unlockables.MaxLineBet(a.Level);
			var state = new Dictionary<string, object>
			{
				{ "Common", world.Common(a) },
				{ "SymbolsAtIndexPosition", g.SymbolNames },
				{ "ValidPaylineWagers", Unlockables.LineBets.Select(b => (long)b.Value).Where(v => v <= max).ToArray() },
				{ "FreeSpinState", FreeSpinState(Play(a, g), g.Lines) },
				// Wins in line bets, times the lines (SlotsSubView.ShowWinFlyoff): the last level takes every bigger win.
				// Their levels by the names the views' celebrations switch on (SlotsSubView.AllPaylineLevelCelebration).
				{ "WinCelebrationThresholds", new { Entries = new[] { Threshold(20 * g.Lines, "SMALL"), Threshold(100 * g.Lines, "MEDIUM"), Threshold(400 * g.Lines, "HUGE"),
					Threshold(int.MaxValue, "EPIC") } } },
			};
			foreach (var list in InPlayLists) state[list] = new object[0];
			// The reels at rest show the last spin's view (ReelsBySymbolIndex: the symbols in sight, as a spin's answer sends them).
			new BonusSpin { Game = g, Stops = Play(a, g).Stops ?? new int[g.Reels.Length], Answer = state }.SendView();
			GameState(state, g);
			var rounds = BonusGames.For(g);
			if (rounds != null) rounds.State(state, a, g, Play(a, g));
			return state;
		}

		/// <summary>What a game's own state readers take beyond empty lists: the stage its base game stands at.</summary>
		static void GameState(Dictionary<string, object> state, GameDef g)
		{
			switch (g.Id)
			{
				case "valravex":
					// Between surf bonuses the game is spinning toward the next one (MidGame's SpinningToSurfBonus).
					state["MidGame"] = new[] { new { CurrentOrTargetSurferNumber = 1, PastSurferNumberToStarCount = new Dictionary<int, int>(),
						SpinningToSurfBonus = new[] { new { BonusSymbolCount = 0, FreeSpinState = new object[0], JustCameOutOfWheelBonus = false } }, WheelGameInPlay = new object[0] } };
					break;
				case "chinamystery":
				case "lionfestival":
				case "maskedballnights":
					// The Garvetra games' celebrations (GarvetraWinCelebrations) go by levels Win_01 to Win_24: level k up to k * k line bets.
					state["WinCelebrationThresholds"] = new { Entries = Enumerable.Range(1, 24).Select(k => Threshold(k < 24 ? k * k * g.Lines : int.MaxValue, "Win_" + k.ToString("00"))).ToArray() };
					break;
			}
		}

		static object Threshold(long max, string level) { return new { Max = max, Level = level }; }

		/// <summary>The line bet of a spin request: CLP {total, lines, per line} or {per line}, else a Wager field.</summary>
		static long LineBet(Request r)
		{
			var clp = r.Field("CLP") as JArray;
			if (clp != null && clp.Count >= 3) return (long)clp[2];
			if (clp != null && clp.Count >= 1) return (long)clp[0];
			var wager = r.Field("WagerPerLine") ?? r.Field("Wager") ?? r.Field("LineBet");
			return wager == null ? 0L : (long)wager;
		}

		/// <summary>The side wager a spin request carries (SW): none where it sends none or the game offers none, -1 where it is not the one offered.</summary>
		static long SideWager(Request r, GameDef g)
		{
			var sw = r.Field("SW");
			var clp = r.Field("CLP") as JArray;
			if (sw == null || (long)sw == 0 || !SideWagerGames.Contains(g.Id)) return 0L;
			return clp != null && clp.Count > 0 && (long)sw == SideLines * (long)clp.Last ? (long)sw : -1L;
		}

		/// <summary>
		/// What Maskedballnights' side wager buys: each of its four pays (FAN, LAMP, MASK, CARRIAGE) turns wild for the spin, one
		/// time in four; the spin's lines pay with them as wilds.
		/// </summary>
		static int[] SideWilds(World world, GameDef g, long side)
		{
			if (side <= 0 || g.Id != "maskedballnights") return new int[0];
			return Enumerable.Range(3, 4).Where(_ => world.Random.Next(4) == 0).ToArray();
		}

		/// <summary>What the line wins (PLW: line, win, reel mask each) pay in all.</summary>
		internal static long Won(List<long> plw) { return Enumerable.Range(0, plw.Count / 3).Sum(i => plw[3 * i + 1]); }

		/// <summary>The spin's line wins (PLW: line, win, reel mask each) and the lines that show three or more bonus symbols.</summary>
		internal static List<long> Lines(GameDef g, Func<int, int, int> at, long lineBet, out int bonusLines)
		{
			var plw = new List<long>();
			bonusLines = 0;
			for (int line = 0; line < g.Paylines.Length; line++)
			{
				var symbols = Enumerable.Range(0, 5).Select(reel => at(reel, g.Paylines[line][reel])).ToArray();
				int pay = symbols.FirstOrDefault(s => s != Wild);
				if (symbols.All(s => s == Wild)) pay = Wild;
				int count = 0;
				while (count < 5 && (symbols[count] == pay || symbols[count] == Wild)) count++;
				if (count < 3) continue;
				if (pay == Bonus) { bonusLines++; continue; }
				if (Pays[pay] == null) continue;
				plw.Add(line);
				plw.Add(Pays[pay][count - 3] * lineBet);
				plw.Add((1 << count) - 1);
			}
			return plw;
		}

		static Response Spin(World world, Request r, GameDef g, string action)
		{
			var a = r.Account;
			var play = Play(a, g);
			var own = BonusGames.For(g).Step(world, r, g, play, action);
			if (own != null) return own;
			if (action == "selectfreespins") return FreeSpins.Select(world, r, g, play);
			// A paid spin is always paid; the free spins won are played through the game's free-spin requests.
			bool free = play.FreeSpinsRemaining > 0 && FreeSpins.Requested(r, action);
			long lineBet = free ? play.FreeSpinWager / g.Lines : LineBet(r);
			long total = lineBet * g.Lines;
			long side = SideWager(r, g);
			if (side < 0) return Response.Error(400, "Side wager not offered");
			if (!free)
			{
				if (!Unlockables.LineBets.Any(b => b.Value == lineBet && b.Key <= a.Level)) return Response.Error(400, "Line bet not allowed at this level");
				if (a.Credits < total + side) return Response.Error(400, "Insufficient credits");
				world.Change(a, Reason.ReelSpin, -(total + side), DoubleXp.SpinExperience(a, total + side), 0m);
				VipRoutes.CountSpin(a, total + side);
			}
			else play.FreeSpinsRemaining--;

			int[] stops = null;
			Func<int, int, int> at = (reel, row) => g.Reels[reel][(stops[reel] + row) % g.Reels[reel].Length];
			List<long> plw;
			int bonusLines, scatters;
			bool redraw = !free && (AimGame == null || AimGame == g.Keys[0]) && world.Random.Next(100) < BonusGames.Percent;
			// A redrawn spin aims at the game's own round (bonus symbols on a line) or at its free spins (scatters), by turns at
			// random, or at the one GAME_SERVER_BONUS_AIM names (round, freespins).
			bool aimRound = Aim == null ? world.Random.Next(2) == 0 : Aim == "round";
			var wilds = SideWilds(world, g, side);
			for (int draw = 0; ; draw++)
			{
				stops = g.Reels.Select(reel => world.Random.Next(reel.Length)).ToArray();
				plw = Lines(g, (reel, row) => wilds.Contains(at(reel, row)) ? Wild : at(reel, row), lineBet, out bonusLines);
				scatters = Enumerable.Range(0, 5).Sum(reel => Enumerable.Range(0, g.Rows).Count(row => at(reel, row) == Scatter));
				if (!redraw || (aimRound ? BonusGames.For(g).RoundLanded(g, stops, bonusLines) : scatters >= 3) || draw >= BonusGames.BonusRedraws) break;
			}
			long won = Won(plw);
			if (scatters >= 3 && BonusGames.For(g).ScatterFreeSpins)
			{
				if (play.FreeSpinsRemaining <= 0) { play.FreeSpinsTotal = 0; play.WonInBatch = 0; play.FreeSpinWager = total; }
				play.FreeSpinsRemaining += FreeSpinsAwarded;
				play.FreeSpinsTotal += FreeSpinsAwarded;
			}
			var rounds = BonusGames.For(g);
			if (bonusLines > 0 && rounds == null) play.PendingBonus += lineBet * (5 + world.Random.Next(16)) * bonusLines;
			var progressive = JackpotRoutes.Spin(world, a, g, lineBet, total, free);
			if (free) play.WonInBatch += won;
			play.Gambleable = won;
			play.Gambles = 0;
			if (won > 0) world.Change(a, Reason.ReelSpin, won);
			MetaRoutes.CountSpin(world, a, g, lineBet, total, won);
			var answer = new Dictionary<string, object>
			{
				{ "Common", GambleRoutes.Offer(world.Common(a), a, g, won, free) },
				{ "ReelIndex", stops },
				{ "PLW", plw },
				{ "SpinsEnd", true },
				{ "FreeSpinState", FreeSpinState(play, g.Lines) },
				{ "BonusTriggered", play.PendingBonus > 0 },
				{ "Progressive", progressive },
				// The symbols the side wager turned wild: {symbol, the wild it became}, each a position in the game's reel-0 list.
				{ "SymbolRemaps", wilds.Select(s => new[] { Array.IndexOf(MaskedReel0, g.SymbolNames[s]), Array.IndexOf(MaskedReel0, g.SymbolNames[Wild]) }).ToArray() },
			};
			play.Stops = stops;
			var spin = new BonusSpin { World = world, Account = a, Game = g, Play = play, LineBet = lineBet, Total = total, Free = free, Stops = stops,
				BonusLines = bonusLines, Scatters = scatters, Answer = answer };
			// The reels read the symbols in view (ReelsBySymbolIndex, top row first, with the paddings above and below).
			spin.SendView();
			rounds.Spin(spin);
			return Response.Json(answer);
		}

		/// <summary>A bonus game's step: the game's own round's step where it has one, else pays out the bonus the spin
		/// left waiting, or refuses when none is.</summary>
		static Response PlayBonus(World world, Request r, GameDef g, string action)
		{
			var a = r.Account;
			var play = Play(a, g);
			var rounds = BonusGames.For(g);
			var step = rounds == null ? null : rounds.Step(world, r, g, play, action);
			if (step != null) return step;
			if (play.PendingBonus <= 0) return Response.Error(400, "No bonus game in play for " + g.Id);
			long won = play.PendingBonus;
			play.PendingBonus = 0;
			world.Change(a, Reason.SlotsGamePlay, won);
			return Response.Json(new { Common = world.Common(a), Action = action, Won = true, AmountWon = won, TotalWon = won, GameOver = true });
		}
	}
}
