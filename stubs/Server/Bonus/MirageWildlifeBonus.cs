// Stands in for the game server's MirageWildlife wild choice (see BonusGames.cs), in the DTOs of
// DorveRo.Network.Models.Games.MirageWildlife: a paid spin that lands three or more scatters awards the batch
// (FreeSpins.cs) and offers it as a choice of the symbol that plays wild (ChoiceTriggered, a FacingChoiceDTO);
// the state always names the choices (KnownSelections, in the order the game's dialog shows them), and
// selectfreespins {Selection} takes one and answers the batch in the game's FreeSpinPackageDTO with its
// SymbolConsideredWild, which each free spin of the batch sends back; a free spin's lines count that symbol wild where
// that pays more (the further win paid as it lands).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameServer
{
	public sealed class MirageWildlifeBonus : BonusGame
	{
		/// <summary>The choices (the dialog's dolphin, tiger and macaw), each the stand-in symbol it makes wild.</summary>
		static readonly Dictionary<string, string> Wilds = new Dictionary<string, string> { { "A", "SEVEN" }, { "B", "BAR3" }, { "C", "BAR2" } };

		sealed class Chosen { public string Wild; }
		static readonly ConditionalWeakTable<GamePlay, Chosen> ChosenOf = new ConditionalWeakTable<GamePlay, Chosen>();

		public override string[] Games { get { return new[] { "miragewildlife" }; } }

		static object Selections { get { return Wilds.ToDictionary(w => w.Key, w => new { InitialFreeSpinCount = FreeSpins.PerTrigger, SymbolToSubstituteForWild = w.Value }); } }

		public override void Spin(BonusSpin spin)
		{
			base.Spin(spin);
			if (spin.Free) PlayWild(spin, ChosenOf.GetOrCreateValue(spin.Play).Wild);
			else if (spin.Scatters >= 3) spin.Event["ChoiceTriggered"] = new[] { new { SelectionToPerChoice = Selections } };
		}

		/// <summary>A free spin's lines with the chosen symbol wild, where they pay more than without: the further win paid and sent.</summary>
		static void PlayWild(BonusSpin spin, string wild)
		{
			spin.Answer["SymbolConsideredWild"] = wild;
			int symbol = System.Array.IndexOf(spin.Game.SymbolNames, wild);
			int bonusLines;
			var plw = GameRoutes.Lines(spin.Game, (reel, row) => spin.At(reel, row) == symbol ? GameRoutes.Wild : spin.At(reel, row), spin.LineBet, out bonusLines);
			long extra = GameRoutes.Won(plw) - GameRoutes.Won((List<long>)spin.Answer["PLW"]);
			if (extra <= 0) return;
			spin.Answer["PLW"] = plw;
			spin.Play.WonInBatch += extra;
			spin.Pay(extra);
		}

		public override Response Step(World world, Request r, GameDef g, GamePlay play, string action)
		{
			if (action != "selectfreespins") return null;
			var selection = (string)r.Field("Selection");
			if (play.FreeSpinsRemaining <= 0 || selection == null || !Wilds.ContainsKey(selection)) return Response.Error(400, "No wild choice for " + g.Id);
			ChosenOf.GetOrCreateValue(play).Wild = Wilds[selection];
			return Response.Json(new { NumFreeSpins = play.FreeSpinsRemaining, SampleCompliantFreeSpinWagers = new[] { play.FreeSpinWager / g.Lines, g.Lines }, RequiredWager = play.FreeSpinWager, SymbolConsideredWild = Wilds[selection] });
		}

		public override void State(Dictionary<string, object> state, Account a, GameDef g, GamePlay play) { state["KnownSelections"] = Selections; }
	}
}
