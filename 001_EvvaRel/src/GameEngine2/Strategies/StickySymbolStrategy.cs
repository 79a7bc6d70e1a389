/*
 * Variant of the sticky bonus display that takes locked rows from the symbol-locks model instead
 * of the overlay model, and does nothing when that model is absent.
 */
namespace GameEngine2.Strategies
{
	using UnityEngine;
	using System.Collections.Generic;
	using ModelStrategies;

	public class StickySymbolStrategy : StickySymbolBonusStrategy
	{
		public override void ShowBonusSymbol()
		{
			SymbolLocksModelStrategy symbolLocksModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SymbolLocksModelStrategy>(string.Empty, string.Empty, true);

			if (symbolLocksModel == null)
			{
				return;
			}

			int[][] locks = symbolLocksModel.PossibleSymbolLocks;

			// One row array per reel: {{0, 2}, null} locks rows 0 and 2 on reel 0 and, since null
			// means all rows, all of reel 1.
			for (int reel = 0; reel < locks.Length; reel++)
			{
				ASlotSymbolStrategy[] toStickyLock = this.OverlayController.ActivateSymbols(reel, this.SymbolName, locks[reel], true);

				if (toStickyLock != null)
				{
					foreach (ASlotSymbolStrategy strategy in toStickyLock)
					{
						strategy.State = this.ActiveState;
						strategy.State2 = this.IdleState;
					}

					this.bonusSymbols.AddRange(toStickyLock);
				}
			}
		}
	}
}
