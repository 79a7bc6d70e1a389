// Stands in for the game server's bonus rounds (see Program.cs): each game's own rounds, in the DTOs its
// controllers read. A spin that lands a game's bonus asks that game's rounds what it triggers (its
// ReelSpinEvents); the game's bonus routes (pick, wheeladvance, ...) play the round a step at a time; its
// state answer lists the rounds in play. Every game has free spins (FreeSpins.cs): a game without rounds of its
// own gets those alone, and a game's own rounds send them too (their Spin calls the base first).
// GAME_SERVER_BONUS_PERCENT (0-100, default 0): the share of paid spins whose stops are drawn again, up to
// BonusRedraws times, until they land a bonus, so that a try reaches each round within a few spins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>What a spin landed, and its answer before it is sent.</summary>
	public sealed class BonusSpin
	{
		public World World;
		public Account Account;
		public GameDef Game;
		public GamePlay Play;
		public long LineBet, Total;
		public bool Free;
		public int[] Stops;
		/// <summary>Lines that show three or more bonus symbols, and the scatters in view.</summary>
		public int BonusLines, Scatters;
		public Dictionary<string, object> Answer;
		Dictionary<string, object> spinEvent;

		/// <summary>The symbol at a reel's row of the spin's view (row -1 the one above it, Rows the one below).</summary>
		public int At(int reel, int row) { return BonusGames.At(Game, Stops, reel, row); }

		/// <summary>The symbols in view, reel by reel (top row first).</summary>
		public int[][] Window() { return Enumerable.Range(0, Stops.Length).Select(reel => Enumerable.Range(0, Game.Rows).Select(row => At(reel, row)).ToArray()).ToArray(); }

		/// <summary>Sends the view (ReelsBySymbolIndex) as the symbols in sight, top row first, with the symbol above and below each reel's (the paddings).</summary>
		public void SendView()
		{
			Answer["ReelsBySymbolIndex"] = Window();
			Answer["SpinResultPaddingBefore"] = Stops.Select((_, reel) => new[] { At(reel, -1) }).ToArray();
			Answer["SpinResultPaddingAfter"] = Stops.Select((_, reel) => new[] { At(reel, Game.Rows) }).ToArray();
		}

		/// <summary>Pays a further win of the spin's (a feature's wilds): into the balance, and into the answer's Common with its deltas.</summary>
		public void Pay(long won)
		{
			if (won <= 0) return;
			World.Change(Account, Reason.ReelSpin, won);
			var common = (Dictionary<string, object>)Answer["Common"];
			var before = (IEnumerable<object>)common["Balances"].GetType().GetProperty("Deltas").GetValue(common["Balances"]);
			var now = World.Balances(Account);
			var deltas = before.Concat((IEnumerable<object>)now.GetType().GetProperty("Deltas").GetValue(now)).ToList();
			common["Balances"] = new { Account.Credits, Account.Experience, Account.Loyalty, Deltas = deltas };
		}

		/// <summary>
		/// The spin's reel-spin event (the one entry of its ReelSpinEvents), sent once something fills it: every list
		/// the game's results read is there, empty unless filled (BonusGame.EventLists, the free-spin triggers).
		/// </summary>
		public Dictionary<string, object> Event
		{
			get
			{
				if (spinEvent == null)
				{
					spinEvent = BonusGames.For(Game).EventLists.Concat(FreeSpins.TriggerKeys).Concat(BonusGames.TriggerLists).Distinct().ToDictionary(list => list, list => (object)new object[0]);
					Answer["ReelSpinEvents"] = new[] { spinEvent };
				}
				return spinEvent;
			}
		}
	}

	/// <summary>A game's bonus rounds; each class is found by reflection and serves the games it names.</summary>
	public abstract class BonusGame
	{
		/// <summary>The games (GameDef.Id) whose rounds these are.</summary>
		public abstract string[] Games { get; }

		/// <summary>Bonus routes of the game's own beside GameRoutes' (games/{game}/ACTION).</summary>
		public virtual string[] Actions { get { return new string[0]; } }

		/// <summary>The lists the game's reel-spin event always carries (its results read each), empty unless filled.</summary>
		public virtual string[] EventLists { get { return new string[0]; } }

		/// <summary>Whether three or more scatters award free spins (false where the game's own rounds award them).</summary>
		public virtual bool ScatterFreeSpins { get { return true; } }

		/// <summary>Whether the stops land the game's own round, as a spin redrawn for it (GAME_SERVER_BONUS_PERCENT) asks: a bonus line.</summary>
		public virtual bool RoundLanded(GameDef g, int[] stops, int bonusLines) { return bonusLines > 0; }

		/// <summary>Adds to the spin's answer what it triggers: here its free spins; a game's own rounds call this first.</summary>
		public virtual void Spin(BonusSpin spin) { FreeSpins.Trigger(spin); }

		/// <summary>A step of a round (a bonus route, or a spin route the round takes over), or null where the game has no such step.</summary>
		public virtual Response Step(World world, Request r, GameDef g, GamePlay play, string action) { return null; }

		/// <summary>Adds to the game's state answer the rounds in play.</summary>
		public virtual void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play) { }
	}

	public static class BonusGames
	{
		public const int BonusRedraws = 2000;

		/// <summary>
		/// The trigger lists of the games' reel-spin event DTOs, which every event carries (empty unless filled), also
		/// where a game has no rounds of its own here: a game's spin result reads its event back through its DTO, which
		/// turns a list left out into null, and its components then read that null as a list.
		/// </summary>
		public static readonly string[] TriggerLists =
		{
			"AccumulatedSymbols", "BonusAccumulatedSymbols", "ChoiceTriggered", "DiceGameTriggered", "DigBonusPlanetChoiceTriggered",
			"FreeSpinChoiceTriggered", "FreeSpinsTriggeredFromAccumulated", "GolfBonusTriggered", "HiLoGameTriggered",
			"HiddenObjectGameTriggered", "MissileBonusTriggered", "MusketeerBonusTriggered", "PickBonusTriggered", "PickGameTriggered",
			"RespinTriggerInstant", "RingBonusTriggered", "SectorBonusTriggered", "ShaqSpinsTriggered", "SongGameTriggered",
			"SpinTilWinTriggered", "WheelBonusTriggered", "WheelGameTriggered",
		};

		static readonly Dictionary<string, BonusGame> ById = typeof(BonusGame).Assembly.GetTypes()
			.Where(t => !t.IsAbstract && typeof(BonusGame).IsAssignableFrom(t)).Select(t => (BonusGame)Activator.CreateInstance(t))
			.SelectMany(b => b.Games.Select(id => new KeyValuePair<string, BonusGame>(id, b))).ToDictionary(p => p.Key, p => p.Value);

		/// <summary>The share of spins (0-100) redrawn until they land a bonus: GAME_SERVER_BONUS_PERCENT.</summary>
		public static readonly int Percent = Math.Max(0, Math.Min(100, int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_BONUS_PERCENT"), out var p) ? p : 0));

		/// <summary>Every game's own bonus routes.</summary>
		public static IEnumerable<string> Actions { get { return ById.Values.SelectMany(b => b.Actions); } }

		/// <summary>The symbol at a reel's row of a view whose top row stands at the stop (rows wrap round the strip).</summary>
		public static int At(GameDef g, int[] stops, int reel, int row)
		{
			int length = g.Reels[reel].Length;
			return g.Reels[reel][((stops[reel] + row) % length + length) % length];
		}

		/// <summary>
		/// Adds free spins a round awards to the game's batch (a new batch at the wager given) and answers them in the
		/// games' FreeSpinPackageDTO.
		/// </summary>
		public static object AwardFreeSpins(GamePlay play, GameDef g, long wager, int spins)
		{
			if (play.FreeSpinsRemaining <= 0) { play.FreeSpinsTotal = 0; play.WonInBatch = 0; play.FreeSpinWager = wager; }
			play.FreeSpinsRemaining += spins;
			play.FreeSpinsTotal += spins;
			return new { NumFreeSpins = spins, SampleCompliantFreeSpinWagers = new[] { play.FreeSpinWager / g.Lines, g.Lines }, RequiredWager = play.FreeSpinWager, IndicatorReels = new int[0], PaylineIndexToNumFreeSpins = new int[0][] };
		}

		/// <summary>Fresh stops, one a reel.</summary>
		public static int[] Draw(World world, GameDef g) { return g.Reels.Select(reel => world.Random.Next(reel.Length)).ToArray(); }

		/// <summary>The game's rounds: its own, else the free spins alone.</summary>
		public static BonusGame For(GameDef g)
		{
			BonusGame rounds;
			return ById.TryGetValue(g.Id, out rounds) ? rounds : FreeSpins.Only;
		}
	}
}
