/*
 * Hides symbol overlays on reels that the column-lock model reports, during the middle phase of a
 * spin. HideLockedOverlays gets ReelColumnLockModelStrategy from the game manager's component
 * model and asks it for the list of overlay reels. If this reel's index is in that list, it calls
 * HideSymbolOverlay on every sub strategy of every symbol on the reel. Only DoSpinMiddle does this
 * work. Every other phase yields one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class ReelColumnLockSpinSubStrategy : AReelSpinSubStrategy
    {

        public ReelColumnLockSpinSubStrategy()
        {
        }


        protected IEnumerator HideLockedOverlays(ASlotReelStrategy reel)
        {
            ReelColumnLockModelStrategy comp = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true) as ReelColumnLockModelStrategy;
            // With no column-lock model registered, the coroutine ends and no overlays change.
            if (comp == null)
            {
                yield break;
            }

            // The membership check uses this reel's ReelIndex, so each reel decides for itself
            // whether to clear its overlays.
            List<int> overlayReels = comp.GetOverlayReels();

            if (overlayReels.Contains(reel.ReelIndex))
            {
                // The whole SlotSymbolStrategies list is walked, so the padding symbols above and
                // below the outcome rows are cleared as well.
                for (int k = 0; k < reel.SlotSymbolStrategies.Count; ++k)
                {
                    ASlotSymbolStrategy symbol = reel.SlotSymbolStrategies[k];
                    for (int s = 0; s < symbol.SubStrategies.Count; ++s)
                    {
                        ASlotSymbolSubStrategy symbolSub = symbol.SubStrategies[s];
                        symbolSub.HideSymbolOverlay(symbol);
                    }
                }
            }
        }


        public override IEnumerator StartSpin(AReelSpinStrategy baseStrategy)
        {
            yield return null;
        }

        public override IEnumerator ContinueSpin(AReelSpinStrategy baseStrategy)
        {
            yield return null;
        }

        public override IEnumerator StopSpin(AReelSpinStrategy baseStrategy, int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
        {
            yield return null;
        }

        public override IEnumerator DoSpinBeginning(AReelSpinStrategy baseStrategy)
        {
            yield return null;
        }

        public override IEnumerator DoSpinMiddle(AReelSpinStrategy baseStrategy)
        {
            // The hide runs as a nested coroutine, so DoSpinMiddle finishes only after all
            // overlays on a locked reel are hidden.
            yield return StartCoroutine(HideLockedOverlays(baseStrategy.SlotReelStrategy));
        }

        public override IEnumerator DoSpinEnding(AReelSpinStrategy baseStrategy)
        {
            yield return null;
        }

		public override IEnumerator DoEndingDelay(AReelSpinStrategy baseStrategy)
		{
            yield return null;
		}

		public override IEnumerator PlayIntro(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}
    }
}
