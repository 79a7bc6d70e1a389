/*
 * Adds outcome-driven behaviour to the base Animator controller. The reveal outcome model is
 * fetched from the game manager. Its first possible wild feature decides which numbered animation
 * PlayAnimationAtOutcomeReelPosition passes to Play. Cue points forwarded by the base listener can
 * trigger a symbol asset swap through SwapSymbolStrategy. Separately, they can trigger a symbol
 * animation through AnimateSymbolSubStrategy on the matching symbol of a reel in ReelSet.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GameEngine2;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class OutcomeAnimationControllerStrategy : AnimationControllerStrategy
    {
        #region Private Methods
        protected RevealOutcomesModelStrategy GetRevealOutcomeResult()
        {
            // Returns null both when the model is missing and when it has no PossibleWildFeature,
            // so callers need only a null check.
            RevealOutcomesModelStrategy result = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
            if(result != null && result.PossibleWildFeature!= null)
            {
                return result;
            }
            return null;
        }
        /// <summary>
        /// Finds the first reel whose overlay row list is not empty and returns that list's first
        /// row plus one. Example: overlay [[], [2, 3]] gives 3. Returns -1 without a ReelSet,
        /// without a wild feature, or when every reel's list is empty.
        /// </summary>
        protected int ReelIndexToPlayAnimation(RevealOutcomesModelStrategy result)
        {
            if(ReelSet == null)
            {
                Trace.TraceError("[ReelIndexToPlayAnimation] Reel Set reference does not exist.");
                return -1;
            }
            
            if(result != null && result.PossibleWildFeature!= null && result.PossibleWildFeature.Length > 0)
            {
                int[][] PerReelRowIndicesForOverlay = result.PossibleWildFeature[0].PerReelRowIndicesForOverlay;
                for(int iter = 0; iter < PerReelRowIndicesForOverlay.Length; iter++)
                {
                    if(PerReelRowIndicesForOverlay[iter].Length != 0)
                    {
                        return PerReelRowIndicesForOverlay[iter][0] + 1;
                    }
                }
            }
            return -1;
        }
        protected ASlotSymbolStrategy SlotSymbolDisplayed(string symbolName, int reelIndex)
        {
            if(ReelSet == null)
            {
                Trace.TraceError("[SlotSymbolDisplayed] Reel Set reference does not exist.");
                return null;
            }
            // Only the upper bound is checked.
            if(ReelSet.SlotReelStrategies.Count <= reelIndex)
            {
                Trace.TraceError("[SlotSymbolDisplayed] Reel Index is invalid.");
                return null;
            }
            //get all reel 
            ASlotReelStrategy reel = ReelSet.SlotReelStrategies[reelIndex];
            foreach(ASlotSymbolStrategy slotSymbol in reel.SlotSymbolStrategies)
            {
                // Returns the first symbol on the reel showing that name; null if none matches.
                if(slotSymbol.CurrentSymbolName == symbolName)
                {
                    return slotSymbol;
                }
            }
            return null;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Either of the next two may be null; HandleCuePointStrategies runs only the branches
        /// whose strategy is set.
        /// </summary>
        public SwapSymbolStrategy SwapSymbolStrategy{ get; set; }
        public AnimateSymbolSubStrategy AnimateSymbolSubStrategy{ get; set; }
        public AReelSetStrategy ReelSet{ get; set; }
        #endregion
        public OutcomeAnimationControllerStrategy ()
        {
        }
        public IEnumerator PlayAnimationAtOutcomeReelPosition (string[] param)
        {
            RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
            if(result == null)
            {
                Trace.TraceError("[PlayAnimationAtOutcomeReelPosition] Reveal Outcome doesn't exist.");
                yield break;
            }
            // param is [prefix, suffix], each optional.
            string preAnimName = string.Empty;
            if(param.Length > 0)
            {
                preAnimName = param[0];
            }
            string postAnimName = string.Empty;
            if(param.Length > 1)
            {
                postAnimName = param[1];
            }
            int index = ReelIndexToPlayAnimation (result);
            if(index == -1)
            {
                Trace.TraceError("[PlayAnimationAtOutcomeReelPosition] Reel Index is invalid.");
                yield break;
            }
            // Example: prefix "Wild", suffix "_Drop" and index 3 give "Wild3_Drop", which is
            // played through the base Play and awaited.
            string[] animationName = new string[]{preAnimName + index.ToString() + postAnimName};
            yield return StartCoroutine(Play(animationName) );
        }
        public override void HandleCuePointStrategies(string value)
        {
            if(SwapSymbolStrategy != null)
            {
                // Removes the cue suffix wherever it occurs, so "Reel2_CuePoint" becomes "Reel2"
                // and is passed as the swap parameter. The swap runs as its own coroutine and is
                // not awaited.
                string newValue = value.Replace(CuePointEventName, string.Empty);
                string[] parameters = new string[]{newValue};
                StartCoroutine( SwapSymbolStrategy.SwapSymbolAssetOnReelFromRevealOutcomeResult(parameters) );
            }
            if(AnimateSymbolSubStrategy != null)
            {
                //split string into ReelIndex, SymbolName, and Animation name
                string[] parameters = value.Split('_');
                // Example: "Reel2_Wild_Expand_CuePoint" gives reel 2 from the fifth character of
                // the first part, symbol "Wild" and animation "Expand". Substring needs that first
                // part to be at least five characters long, and only one digit is read.
                int reelIndex = -1;
                if(parameters.Length > 0)
                {
                    int.TryParse(parameters[0].Substring(4, 1), out reelIndex);
                }
                string symbolName = string.Empty;
                if(parameters.Length > 1)
                {
                    symbolName = parameters[1];
                }
                string animationName = string.Empty;
                if(parameters.Length > 2)
                {
                    animationName = parameters[2];
                }
                
                if(reelIndex == -1 || symbolName == string.Empty || animationName == string.Empty)
                {
                    Trace.TraceError("[HandleCuePointStrategies] Animation name doesn't exist from animation event [ReelIndex_SymbolName_AnimationName_CuePoint].");
                    return;
                }
                ASlotSymbolStrategy slotSymbol = SlotSymbolDisplayed(symbolName, reelIndex);
                if(slotSymbol == null)
                {
                    Trace.TraceError("[HandleCuePointStrategies] Slot Symbol has no reference for cue point animation.");
                    return;
                }
                // The symbol's own Animator is disabled before the sub-strategy animates it.
                Animator anim = slotSymbol.SlotSymbolObject.GetComponent<Animator>();
                if(anim != null)
                {
                    anim.enabled = false;
                }
                // Init binds the sub-strategy to this symbol before Animate is called.
                AnimateSymbolSubStrategy.Init(slotSymbol);
                AnimateSymbolSubStrategy.Animate(symbolName, animationName);
            }
        }
    }

}
