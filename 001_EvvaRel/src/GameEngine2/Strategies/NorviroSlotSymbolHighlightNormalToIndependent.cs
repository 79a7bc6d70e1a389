/*
 * Highlights the symbols of a payline on a layout where every grid cell is its own reel holding a
 * single symbol. The reel for a column is found at ReelsStrategiesOffset + column + row *
 * NormalReelsCount, and symbols are highlighted one at a time across the resolve time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
    class NorviroSlotSymbolHighlightNormalToIndependent : SlotSymbolHighlight
    {
        private int normalReelsCount = 5;

        public NorviroSlotSymbolHighlightNormalToIndependent()
        {
            
        }

        public int ReelsStrategiesOffset { get; set; }
        public int NormalReelsCount { get { return normalReelsCount; } set { normalReelsCount = value; } }

        protected override IEnumerator HighlightPaylineSymbols(int paylineIndex, int paylineMask)
        {
            List<int> symbolIndecies = this.parsedPaylines[paylineIndex];
            float accumulatedResolveTime = 0.0f;

            for (int reelIndex = 0; reelIndex < symbolIndecies.Count; reelIndex++)
            {
                // Bit n of paylineMask selects reel column n; with mask 0b00111, only the first
                // three columns are highlighted.
                if (((paylineMask & (1 << reelIndex)) >> reelIndex) == 1)
                {
                    // With an offset of 0, 5 normal reels, column 2 and row 1, the cell reel is 0
                    // + 2 + 1 * 5 = 7.
                    ASlotReelStrategy slotReel = this.SlotReelStrategies[ReelsStrategiesOffset + (reelIndex + (symbolIndecies[reelIndex] * this.NormalReelsCount))];
                    ASlotSymbolStrategy slotSymbol = slotReel.GetSlotSymbol(0);

                    this.highlightingSlotSymbols.Add(slotSymbol);
                    slotSymbol.ShowHighlight();
                    accumulatedResolveTime += this.ResolveSpeed / symbolIndecies.Count;

                    yield return new UnityEngine.WaitForSeconds(this.ResolveSpeed / symbolIndecies.Count);
                }
            }

            // Waits out the rest of WaitTime + ResolveSpeed, so masked-out columns still take up
            // their share of the total time.
            yield return new WaitForSeconds(this.WaitTime + this.ResolveSpeed - accumulatedResolveTime);

            StopHighlightingSymbols();
        }
    }
}
