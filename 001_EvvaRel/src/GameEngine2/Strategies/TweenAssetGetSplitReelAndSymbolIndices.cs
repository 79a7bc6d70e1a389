/*
 * Builds the list of (reel, row + 1) positions to tween through. The positions come from the
 * overlay rows of the reveal outcome's first possible wild feature, split at a starting symbol. By
 * default it keeps overlay cells on reels up to the start reel that lie before the start.
 * AfterStartingSymbol keeps the cells from the start reel onward that lie after it. Other flags
 * add the starting symbol itself, return only it, or reverse the result.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class TweenAssetGetSplitReelAndSymbolIndices : AReelAndSymbolIndicesGetter
    {
        public TweenAssetGetSplitReelAndSymbolIndices ()
        {
        }

        #region Properties

        public bool AfterStartingSymbol { get; set; }

        public bool IncludeStartingSymbol { get; set; }

        public bool OnlyStartingSymbol { get; set; }

        public bool ReverseIndices { get; set; }

        #endregion
        public override List<Vector2> GetReelAndSymbolIndices (ASlotSymbolStrategy startingSymbol, RevealOutcomesModelStrategy result)
        {
            List<Vector2> newList = new List<Vector2>();
            // No wild feature gives an empty list, even when OnlyStartingSymbol is set.
            if(result == null || result.PossibleWildFeature == null || result.PossibleWildFeature.Length == 0)
            {
                return newList;
            }
            
            if(OnlyStartingSymbol)
            {
                newList.Add(new Vector2(startingSymbol.ReelIndex, startingSymbol.RowIndex + 1));
                return newList;
            }
            
            // Rows are stored 0-based and turned into 1-based values here and in every Vector2
            // added below.
            int[][] PerReelRowIndicesForOverlay =  result.PossibleWildFeature[0].PerReelRowIndicesForOverlay;
            int startingIndex = 0;
            int endingIndex = startingSymbol.ReelIndex + 1;
            
            Func<int, int, ASlotSymbolStrategy, bool> indexCondition = BeforeStartingSymbolCondition;
            
            if(AfterStartingSymbol)
            {
                startingIndex = startingSymbol.ReelIndex;
                endingIndex = PerReelRowIndicesForOverlay.Length;
                indexCondition = AfterStartingSymbolCondition;
            }
            
            if(IncludeStartingSymbol)
            {
                newList.Add(new Vector2(startingSymbol.ReelIndex, startingSymbol.RowIndex + 1));
            }
            
            // Example: start at reel 2, row 1 (value 2), overlay [[0], [], [0, 1, 2], [1]]. Before
            // mode yields (0,1) and (2,1). After mode yields (2,3) and (3,2).
            // IncludeStartingSymbol puts (2,2) first.
            for(int reelIndex = startingIndex; reelIndex < endingIndex; reelIndex++)
            {
                if(PerReelRowIndicesForOverlay[reelIndex].Length != 0)
                {
                    for(int symbolIndex = 0; symbolIndex < PerReelRowIndicesForOverlay[reelIndex].Length; symbolIndex++)
                    {
                        int symIndex = PerReelRowIndicesForOverlay[reelIndex][symbolIndex] + 1;
                        if(indexCondition(reelIndex, symIndex, startingSymbol))
                        {   
                            newList.Add(new Vector2(reelIndex, symIndex));
                        }
                    }
                }  
            }
            // Reversal also moves an included starting symbol from first to last.
            if(ReverseIndices)
            {
                newList.Reverse();
            }
            return newList;
            
        }
        
        protected bool BeforeStartingSymbolCondition(int reelIndex, int symbolIndex, ASlotSymbolStrategy startinSymbol)
        {
            // On earlier reels every overlay cell qualifies; on the start reel only cells with a
            // smaller row value do.
            return reelIndex < startinSymbol.ReelIndex || symbolIndex < startinSymbol.RowIndex + 1;
        }
        protected bool AfterStartingSymbolCondition(int reelIndex, int symbolIndex, ASlotSymbolStrategy startingSymbol)
        {
            return reelIndex > startingSymbol.ReelIndex || symbolIndex > startingSymbol.RowIndex + 1;
        }
    }
        
    
}
