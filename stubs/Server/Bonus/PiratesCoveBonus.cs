// Stands in for the game server's Piratescove rounds (see Rounds.cs), in DorveRo.Network.Models.Games.PiratesCove's
// DTOs: the duel pick (PickMiniGameEntryDTO: won or lost before the side is picked) and the cannon ring
// (WheelMiniGameEntryDTO: twenty chests, the one it stops on).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed class PiratesCoveBonus : RoundGame
	{
		const int Chests = 20;

		public override string[] Games { get { return new[] { "piratescove" }; } }

		public override string[] Actions { get { return new[] { "pickcomplete", "wheeladvance" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "FreeSpinsTriggeredFromAccumulated", "RingBonusTriggered", "PickBonusTriggered" }; } }

		protected override int Kinds { get { return 2; } }

		protected override Round Start(BonusSpin spin, int kind, Random random)
		{
			if (kind == 0)
			{
				// The duel is won three times in four; a lost one pays nothing.
				bool won = random.Next(4) != 0;
				long prize = won ? spin.LineBet * (20 + 10 * random.Next(5)) : 0L;
				return New("PickBonusTriggered", "PickBonusInProgress", new Dictionary<string, object> { { "MoneyLeft", prize }, { "PlayerWon", won } }, prize);
			}
			var chests = Chips(random, spin.LineBet, Chests, 10, 15, 20, 25, 30, 50, 100);
			int index = random.Next(Chests);
			var entry = new Dictionary<string, object>
			{
				{ "ChipValues", chests }, { "ChipWheelFactor", spin.LineBet }, { "Index", index }, { "HasBeenShown", false }, { "MoneyLeft", chests[index] },
			};
			return New("RingBonusTriggered", "RingBonusInProgress", entry, chests[index]);
		}

		protected override bool? Advance(Round round, Request r, string action, Random random)
		{
			// The duel ends with its pick; the ring with the cannon's shot (a clearing wheeladvance).
			if (action == "pickcomplete") return round.InProgress == "PickBonusInProgress" ? true : (bool?)null;
			if (action != "wheeladvance" || round.InProgress != "RingBonusInProgress") return null;
			round.Entry["HasBeenShown"] = true;
			return Flag(r, "Clear");
		}
	}
}
