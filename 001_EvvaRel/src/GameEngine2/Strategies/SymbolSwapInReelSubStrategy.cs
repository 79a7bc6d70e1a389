/*
 * On reel stop, checks ReelColumnLockModelStrategy. If this reel's index is among its overlay
 * reels, every symbol on the reel is passed to SwapSymbolStrategy, one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class SymbolSwapInReelSubStrategy : ASlotReelSubStrategy
    {
        protected ASwapSymbolStrategy swapSymbolStrategy;

        #region ASlotReelSubStrategy properties
        public ASwapSymbolStrategy SwapSymbolStrategy
        {
			get{ return swapSymbolStrategy; } 
			set{ swapSymbolStrategy = value; } 
		}
		#endregion
		
		#region protected methods

		protected IEnumerator SwapSymbolFromReelColumnLockOutcome()
		{
			ReelColumnLockModelStrategy outcome = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true);

			// With no lock model or no swap strategy set, nothing is swapped.
			if ( outcome == null || this.SwapSymbolStrategy == null )
				yield break;

			List<int> lockedColumns = outcome.GetOverlayReels();
				
			if ( lockedColumns.Contains( SlotReelStgy.ReelIndex ) )
			{
				foreach (ASlotSymbolStrategy symbol in SlotReelStgy.SlotSymbolStrategies)
				{
					// Each swap finishes before the next symbol starts, so the total time grows
					// with the reel's symbol count.
					yield return StartCoroutine( this.SwapSymbolStrategy.SwapSymbolAsset( symbol, false ) );
				}
			}

			yield return null;
		}
        #endregion

        public override void Init (ASlotReelStrategy slotReelStrategy)
        {
            SlotReelStgy = slotReelStrategy;
        }

        public override IEnumerator OnReelStart ()
        {
            yield return null;
        }
        
        public override IEnumerator OnReelStop ()
        {
            // OnReelStop completes only after every swap for this reel has finished.
            yield return StartCoroutine( SwapSymbolFromReelColumnLockOutcome() );
        }
        
    }
}
