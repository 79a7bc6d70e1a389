/*
 * At the start of a spin, hides overlays on the symbols of this reel that the reveal-outcome model
 * marks. HideMysterySymbolOverlays gets RevealOutcomesModelStrategy from the game manager's
 * component model and reads only the first entry of PossibleWildFeature. For each row index listed
 * under this reel's column, it calls HideSymbolOverlay on every sub strategy of that symbol.
 * StartSpin waits for this to finish, and all other phases only yield one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class MysterySymbolOverlaySubStrategy : AReelSpinSubStrategy
	{

		public MysterySymbolOverlaySubStrategy()
		{
		}

		protected IEnumerator HideMysterySymbolOverlays(ASlotReelStrategy reel)
		{

			// If the model is missing or PossibleWildFeature is null or empty, the coroutine ends
			// with no overlays touched.
			RevealOutcomesModelStrategy comp = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true) as RevealOutcomesModelStrategy;
			if (comp == null || comp.PossibleWildFeature == null || comp.PossibleWildFeature.Length == 0)
			{
				yield break;
			}
			
			// Only the first outcome is consulted, and any later entries are ignored.
			RevealOutcome theOutcome = comp.PossibleWildFeature[0];
			
			// If the Mystery Symbol didn't land, then don't display
			if (theOutcome == null)
			{
				yield break;
			}	
		
			// Outer index is the reel column and the inner entries are the marked row indices. Row indices
			// are relative to the outcome rows through GetSlotSymbol.
			int[][] outcomeResult = theOutcome.PerReelRowIndicesForOverlay;
			
			for (int c = 0; c < outcomeResult.Length; c++)
			{
				for (int r = 0; r < outcomeResult[c].Length; r++)
				{
				    // All columns are visited, but symbols are touched only in the column equal to
				    // this reel's ReelIndex. Example: reel 2 with [[0],[],[1,2]] hides the
				    // overlays on rows 1 and 2.
				    if (reel.ReelIndex == c)
                    {
                        ASlotSymbolStrategy symbol = reel.GetSlotSymbol(outcomeResult[c][r]);
                        // Each sub strategy of the symbol is asked to hide its own overlay, in
                        // list order.
                        foreach (ASlotSymbolSubStrategy subStrat in symbol.SubStrategies)
                        {
                            subStrat.HideSymbolOverlay(symbol);
                        }
                    }
				}
			}
		}

		public override IEnumerator StartSpin(AReelSpinStrategy baseStrategy)
        {
			// Runs the hide as a nested coroutine, so StartSpin finishes only after every marked
			// overlay has been hidden.
			yield return StartCoroutine(HideMysterySymbolOverlays(baseStrategy.SlotReelStrategy));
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
            yield return null;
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
