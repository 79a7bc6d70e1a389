/*
 * Swaps symbol assets on a reel set to the symbol named by SwapSymbolName, which is "Wild" unless
 * changed, and switches named effect children on or off. Positions come from the first entry of
 * PossibleWildFeature in the reveal outcomes model; ReelSetSymbolsToReveal maps its per-reel row
 * lists onto ReelSet reels and rows. The entry points swap one reel, all listed positions or one
 * given location, and ResetEffectsFromRevealOutcomeResult turns the effects off again. Each of
 * them goes through SwapSymbolAsset or ToggleEffectParents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class SwapSymbolStrategy : ASwapSymbolStrategy
	{
		protected bool useRevealOutcomeSwapSymbolName;
		protected string swapSymbolName = "Wild";
		public SwapSymbolStrategy()
		{
		}

		protected RevealOutcomesModelStrategy GetRevealOutcomeResult()
		{
			// Returns the model only when it has a PossibleWildFeature array, so callers can index
			// that array once they have checked its length.
			RevealOutcomesModelStrategy model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
			if (model != null && model.PossibleWildFeature != null)
			{
				return model;
			}
			return null;
		}

		public override string SwapSymbolName
		{
			get
			{
				return swapSymbolName;
			}
			set
			{
				swapSymbolName = value;
			}
		}

        protected void ToggleEffectParents(ASlotSymbolStrategy symbol, List<string> effectParentNames, bool state)
        {
			if (effectParentNames != null)
			{
				// The symbol's Animator is turned off before any child is toggled, whether the
				// effects are being shown or hidden.
				Animator animator = symbol.SlotSymbolObject.GetComponent<Animator>();
				if (animator != null)
				{
					animator.enabled = false;
				}

				// Hiding turns off every named child, while showing, below, turns on just one.
				if (state == false)
                {
                    foreach (string effectParentName in effectParentNames)
                    {
                        Transform effectParent = symbol.SymbolDictionary[SwapSymbolName].transform.Find(effectParentName);
                        if (effectParent != null)
						{
							effectParent.gameObject.SetActive(state);
						}
                    }
                    return;
				}

                // The random choice also applies to the pre effect list, since both lists come
                // through here; with DoRandomPostEffect off, the first name is always used.
                string effect = DoRandomPostEffect ? effectParentNames[Random.Range(0, effectParentNames.Count)] : effectParentNames[0];
                // Children are looked up under the object for SwapSymbolName, so that name must be
                // a key of SymbolDictionary when this runs.
                Transform effectTransform = symbol.SymbolDictionary[SwapSymbolName].transform.Find(effect);

                if (effectTransform != null)
				{
					effectTransform.gameObject.SetActive(state);
				}
			}
        }
        protected List<string> preEffectsParentName;
        public override List<string> PreEffectsParentName
        {
            get
            {
                return preEffectsParentName;
            }
            set
            {
                preEffectsParentName = value;
            }
        }

        protected List<string> postEffectsParentName;
        public override List<string> PostEffectsParentName
        {
            get
            {
                return postEffectsParentName;
            }
            set
            {
                postEffectsParentName = value;
            }
        }

        public bool DoRandomPostEffect { get; set; }
		public bool UseRevealOutcomeSwapSymbolName { get { return useRevealOutcomeSwapSymbolName; } set { useRevealOutcomeSwapSymbolName = value; } }

        public List<ASlotSymbolStrategy> ReelSetSymbolsToReveal(RevealOutcomesModelStrategy result)
        {
            if (result == null || 
                result.PossibleWildFeature == null || 
                result.PossibleWildFeature.Length == 0)
            {
                return null;
            }

            if (ReelSet == null)
            {
                Trace.TraceError("[ReelSetSymbolsToReveal] Reel Set has no reference.");
                return null;
            }

			List<ASlotSymbolStrategy> symbols = null;
			// Array index i is taken as reel i of ReelSet; with [[0,2],[],[1]] the result is reel
			// 0 rows 0 and 2, then reel 2 row 1, giving three symbols in that order.
			int[][] reelRowIndices = result.PossibleWildFeature[0].PerReelRowIndicesForOverlay;
            if (result.PossibleWildFeature[0].PerReelRowIndicesForOverlay != null)
            {
				symbols = new List<ASlotSymbolStrategy>();
				for (int reelIndex = 0; reelIndex < reelRowIndices.Length; ++reelIndex)
				{
			        ASlotReelStrategy reel = ReelSet.SlotReelStrategies[reelIndex];
					foreach (int rowIndex in reelRowIndices[reelIndex])
					{
						ASlotSymbolStrategy wildSymbol = reel.GetSlotSymbol(rowIndex);
						symbols.Add(wildSymbol);
					}
				}
            }

			return symbols;
        }

		public override IEnumerator SwapSymbolAssetOnReelFromRevealOutcomeResult(string[] param)
		{
			RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
            if (result == null)
            {
                Trace.TraceError("[SwapSymbolAssetFromRevealOutcomeResult] RevealOutcomeResult does not exist.");
                yield break;
            }
            if (ReelSet == null)
            {
                Trace.TraceError("[SwapSymbolAssetFromRevealOutcomeResult] Reel Set has no reference.");
                yield break;
            }

			int reelIndex = -1;
			if (param.Length > 0)
			{
				// The fifth character of the first parameter is the reel index, so "Reel3" selects
				// reel 3 and only reels 0 to 9 can be named. int.TryParse writes 0 on failure, so
				// a non-digit selects reel 0; only an empty array keeps -1, which matches no
				// symbol.
				string index = param[0].Substring(4, 1);
				int.TryParse(index, out reelIndex);
			}

            List<ASlotSymbolStrategy> symbolsToSwap = ReelSetSymbolsToReveal(result);
            if (symbolsToSwap == null)
            {
                yield break;
            }

            foreach (ASlotSymbolStrategy symbol in symbolsToSwap)
            {
				if (symbol.ReelIndex == reelIndex)
				{
					yield return StartCoroutine(SwapSymbolAsset(symbol));
				}
                // One frame passes for every listed symbol, whether it matched or not.
                yield return null;
            }
		}

        public override IEnumerator SwapAllSymbolAssetsFromRevealOutcomeResult(string[] param)
        {
            RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
            if (result == null)
            {
                yield break;
            }
            if (ReelSet == null)
            {
                yield break;
            }

            // The outcome's first Aux entry replaces SwapSymbolName for this call and every later
            // one, including resets and location swaps.
            if (UseRevealOutcomeSwapSymbolName && result.PossibleWildFeature.Length > 0)
            {
                RevealOutcome outcome = result.PossibleWildFeature[0];
                if (outcome.Aux.Length > 0)
                {
                    SwapSymbolName = result.PossibleWildFeature[0].Aux[0];
                }
            }

            List<ASlotSymbolStrategy> symbolsToSwap = ReelSetSymbolsToReveal(result);
            if (symbolsToSwap == null)
            {
                yield break;
            }

            foreach (ASlotSymbolStrategy symbol in symbolsToSwap)
            {
                // Symbols are swapped one after another, and each swap is awaited.
                yield return StartCoroutine(SwapSymbolAsset(symbol));
            }
        }


        public void SwapSymbolAtLocation(int reel, int row)
        {
            // Started without waiting; reel and row must be valid indices of ReelSet and of that
            // reel.
            StartCoroutine(SwapSymbolAsset(ReelSet.SlotReelStrategies[reel].GetSlotSymbol(row)));
        }

		public override IEnumerator SwapSymbolAsset(ASlotSymbolStrategy symbol, bool showOverlay = false)
		{   
            // Pre effects are shown before the display change and post effects after it; when the
            // name is missing, the symbol stays as it is and an error is traced.
            if (symbol.SymbolDictionary.ContainsKey(SwapSymbolName))
            {
				ToggleEffectParents(symbol, PreEffectsParentName, true);
				symbol.DisplaySymbol(SwapSymbolName, -1, -1, showOverlay);
                ToggleEffectParents(symbol, PostEffectsParentName, true);
			}
            else
            {
                Trace.TraceError("[SwapSymbolAsset] Swap Symbol Name [ " + SwapSymbolName + " ] does not exist within Symbol Dictionary.");
            }           

			yield return null;
		}

        public override IEnumerator ResetEffectsFromRevealOutcomeResult()
        {
			RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
            if (result == null || 
                result.PossibleWildFeature == null || 
                result.PossibleWildFeature.Length == 0)
            {
                yield break;
            }

            if (ReelSet == null)
            {
                Trace.TraceError("[ResetEffects] Reel Set has no reference.");
                yield break;
            }

			List<ASlotSymbolStrategy> symbolsToSwap = ReelSetSymbolsToReveal(result);
			if (symbolsToSwap == null)
			{
				yield break;
			}

			foreach (ASlotSymbolStrategy symbol in symbolsToSwap)
			{
				// Only symbols that hold the current SwapSymbolName are reset, so the name must
				// match the one used for the swap.
				if (symbol.SymbolDictionary.ContainsKey(SwapSymbolName))
				{
					ToggleEffectParents(symbol, PreEffectsParentName, false);
					ToggleEffectParents(symbol, PostEffectsParentName, false);
				}
			}
            yield return null;
        }
	}
}
