// Stands in for the game server's Beanstalk rounds (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.Beanstalk. Respins: a paid spin with three or more BONUS on a line sends a jack
// for each reel that shows a BONUS (RespinTriggerInstant: the leftmost, the others), each worth its row + 1
// respins. Each respin (the respin route, ReelSpinDTO_Respin) the rising jack (the leftmost still on the reels)
// climbs a row and leaves above the top; the reels are drawn again and every jack's cell is wild; a BONUS on a
// reel without a jack adds a jack there. The respins end when the jacks have all climbed out. Free spins
// (ReelSpinDTO_Free): four cells of each free spin are overlaid with wilds (PerReelRowIndicesForOverlay).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class BeanstalkBonus : BonusGame
	{
		const int OverlayWilds = 4;

		/// <summary>The respins in play: each reel's jack row (-1 none), the rising jack's reel, the line bet they play at.</summary>
		sealed class Respins { public int[] Jacks; public int Rising; public long LineBet; }

		static readonly Dictionary<GamePlay, Respins> InPlay = new Dictionary<GamePlay, Respins>();

		public override string[] Games { get { return new[] { "beanstalk" }; } }

		public override string[] EventLists { get { return new[] { "RespinTriggerInstant" }; } }

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			spin.SendView();
			if (spin.Free) { FreeSpin(spin); return; }
			if (spin.BonusLines == 0 || spin.Scatters >= 3 || InPlay.ContainsKey(spin.Play)) return;
			var jacks = NewJacks(spin.Window(), new int[spin.Stops.Length].Select(_ => -1).ToArray());
			var respins = new Respins { Jacks = jacks, Rising = System.Array.FindIndex(jacks, row => row >= 0), LineBet = spin.LineBet };
			InPlay[spin.Play] = respins;
			spin.Event["RespinTriggerInstant"] = Trigger(jacks);
		}

		/// <summary>A free spin: its view with the rows around it, and four wild cells whose further win is paid.</summary>
		static void FreeSpin(BonusSpin spin)
		{
			var cells = Enumerable.Range(0, spin.Stops.Length).SelectMany(reel => Enumerable.Range(0, spin.Game.Rows).Select(row => new[] { reel, row }))
				.OrderBy(_ => spin.World.Random.Next()).Take(OverlayWilds).ToList();
			var overlay = Enumerable.Range(0, spin.Stops.Length).Select(reel => cells.Where(c => c[0] == reel).Select(c => c[1]).OrderBy(row => row).ToArray()).ToArray();
			int bonusLines;
			var plw = GameRoutes.Lines(spin.Game, (reel, row) => overlay[reel].Contains(row) ? GameRoutes.Wild : spin.At(reel, row), spin.LineBet, out bonusLines);
			long won = GameRoutes.Won(plw) - GameRoutes.Won((List<long>)spin.Answer["PLW"]);
			spin.Pay(won);
			spin.Play.WonInBatch += won;
			spin.Answer["PLW"] = plw;
			spin.Answer["ReelsBySymbolIndexUnderlying"] = spin.Window();
			spin.Answer["PerReelRowIndicesForOverlay"] = overlay;
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			if (action != "respin") return null;
			Respins respins;
			if (!InPlay.TryGetValue(play, out respins)) return Response.Error(400, "No respins in play for " + g.Id);
			var a = r.Account;
			var jacks = respins.Jacks;
			jacks[respins.Rising]--;
			if (jacks[respins.Rising] < 0 && jacks.Any(row => row >= 0)) respins.Rising = System.Array.FindIndex(jacks, row => row >= 0);
			var stops = BonusGames.Draw(world, g);
			var window = stops.Select((_, reel) => Enumerable.Range(0, g.Rows).Select(row => BonusGames.At(g, stops, reel, row)).ToArray()).ToArray();
			int bonusLines;
			var plw = GameRoutes.Lines(g, (reel, row) => jacks[reel] == row ? GameRoutes.Wild : window[reel][row], respins.LineBet, out bonusLines);
			var extra = NewJacks(window, jacks);
			for (int reel = 0; reel < jacks.Length; reel++) if (extra[reel] >= 0) jacks[reel] = extra[reel];
			if (extra.Any(row => row >= 0) && jacks[respins.Rising] < 0) respins.Rising = System.Array.FindIndex(jacks, row => row >= 0);
			long won = GameRoutes.Won(plw);
			if (won > 0) world.Change(a, Reason.ReelSpin, won);
			if (!jacks.Any(row => row >= 0)) InPlay.Remove(play);
			return Response.Json(new
			{
				Common = world.Common(a),
				PReelIndex = stops.Select(stop => new[] { stop }).ToArray(),
				PSpinResultPaddingBefore = stops.Select((_, reel) => new[] { new[] { BonusGames.At(g, stops, reel, -1) } }).ToArray(),
				PReelsBySymbolIndex = window.Select(rows => new[] { rows }).ToArray(),
				PSpinResultPaddingAfter = stops.Select((_, reel) => new[] { new[] { BonusGames.At(g, stops, reel, g.Rows) } }).ToArray(),
				ReelIndexOfRisingJack = respins.Rising,
				PLW = plw,
				ReelSpinEvents = new[] { new { RespinTriggerInstant = extra.Any(row => row >= 0) ? Trigger(extra) : new object[0] } },
				Progressive = new object[0],
			});
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play)
		{
			Respins respins;
			if (!InPlay.TryGetValue(play, out respins)) return;
			var jacks = Jack(respins.Jacks).ToList();
			state["RespinModeState"] = new[] { new { EmptyLocked = new int[0], LeftMost = jacks.First(), Others = jacks.Skip(1).ToArray() } };
		}

		/// <summary>The row of a BONUS on each reel that has no jack yet (its lowest), else -1.</summary>
		static int[] NewJacks(int[][] window, int[] jacks)
		{
			return window.Select((rows, reel) => jacks[reel] >= 0 ? -1 : System.Array.LastIndexOf(rows, GameRoutes.Bonus)).ToArray();
		}

		/// <summary>The jacks' positions (JackStatusDTO), leftmost first.</summary>
		static IEnumerable<object> Jack(int[] jacks)
		{
			return jacks.Select((row, reel) => new { ReelIndex = reel, RowIndex = row }).Where(j => j.RowIndex >= 0);
		}

		/// <summary>A respin trigger (RespinModeTriggerDTO): the leftmost jack and the others.</summary>
		static object[] Trigger(int[] jacks)
		{
			var list = Jack(jacks).ToList();
			return new object[] { new { LeftMost = list.First(), Others = list.Skip(1).ToArray() } };
		}
	}
}
