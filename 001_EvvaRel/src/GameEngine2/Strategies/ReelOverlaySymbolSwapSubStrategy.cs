/*
 * Replaces the symbols on overlay reels with a fixed or random symbol, either when Run is called
 * or, by default, when Hide is called. Run records the model and sets hasRun. Hide clears hasRun
 * so the next Init goes through Run again. Resolve does nothing. The actual asset change is
 * delegated to SwapSymbolStrategy, whose swap name is set before each symbol.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class ReelOverlaySymbolSwapSubStrategy : AReelOverlaySubStrategy
    {
        protected string symbolName = string.Empty;
        protected bool swapOnHide = true;
        /// <summary>
        /// Set by Run and cleared at the start of Hide; Init reads it to decide whether to call
        /// Run.
        /// </summary>
        protected bool hasRun = false;

        public ReelOverlaySymbolSwapSubStrategy()
        {
            
        }

        public override IEnumerator Init(ReelColumnLockModelStrategy model)
        {
            // The owner calls Init again before each Resolve; once Run has swapped this spin,
            // swapping again would re-randomise the symbols after the reels stopped, so only the
            // model is kept.
            if (hasRun)
            {
                PreviousReelLockModel = model;
                yield break;
            }
            yield return StartCoroutine(Run(model));
        }

        protected IEnumerator SwapSymbolsInReel(ASlotReelStrategy reel)
        {
            List<List<string>> reelStrip = null;
            // Only the first strip under the "Reels" key of the current stage's metadata serves as
            // the pool for random picks; without that entry nothing is swapped.
            GE2GameManager.GetInstance().getCurrentStage().MetaData.ReelStrips.ReelStripsDictionary.TryGetValue("Reels", out reelStrip);
            if (reelStrip == null)
            {
                yield break;
            }
            string symbolToDisplay = SymbolName;
            foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies)
            {
                // An empty SymbolName means a new random pick for each symbol; the integer form of
                // Random.Range excludes its upper bound, so any index of the strip can come out.
                if (SymbolName == string.Empty)
                {
                    int index = Random.Range(0, reelStrip[0].Count);
                    symbolToDisplay = reelStrip[0][index];
                }
                SwapSymbolStrategy.SwapSymbolName = symbolToDisplay;
                // Swaps are started without waiting for them, and the shared name is overwritten
                // before each start.
                StartCoroutine(SwapSymbolStrategy.SwapSymbolAsset(symbol));
            }
            yield return null;
        }

        public AReelSetStrategy ReelSetStrategy { get; set; }
        public ASwapSymbolStrategy SwapSymbolStrategy { get; set; }
        public string SymbolName { get { return symbolName; } set { symbolName = value; } }
        public bool SwapOnHide { get { return swapOnHide; } set { swapOnHide = value; } }
        public override IEnumerator Run(ReelColumnLockModelStrategy model)
        {
            PreviousReelLockModel = model;
            hasRun = true;

            // With the default SwapOnHide, the swap is left to Hide and Run only records the
            // model.
            if (SwapOnHide)
            {
                yield break;
            }

            List<int> overlayReels = PreviousReelLockModel.GetOverlayReels();
            foreach (ASlotReelStrategy reel in ReelSetStrategy.SlotReelStrategies)
            {
                if (overlayReels.Contains(reel.ReelIndex))
                {
                    yield return StartCoroutine(SwapSymbolsInReel(reel));
                }
            }
            yield return null;
        }

        public override IEnumerator Resolve(ReelColumnLockModelStrategy model)
        {
            yield return null;
        }

        public override IEnumerator Hide()
        {
            // Cleared before the checks so that the next Init performs Run even when this Hide
            // swaps nothing.
            hasRun = false;
            if (!SwapOnHide ||
                PreviousReelLockModel == null ||
                SwapSymbolStrategy == null ||
                ReelSetStrategy == null)
            {
                yield break;
            }

            List<int> overlayReels = PreviousReelLockModel.GetOverlayReels();
            foreach (ASlotReelStrategy reel in ReelSetStrategy.SlotReelStrategies
            )
            {
                if (overlayReels.Contains(reel.ReelIndex))
                {
                    yield return StartCoroutine(SwapSymbolsInReel(reel));
                }
            }
            yield return null;
        }
    }
}
