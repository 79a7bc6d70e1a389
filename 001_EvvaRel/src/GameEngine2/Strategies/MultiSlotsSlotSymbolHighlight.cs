/*
 * Highlights symbols for a layout where several games share one reel list, each game a run of
 * consecutive reels. A reel-set utility maps a payline index to its game and to that game's
 * single-game payline, so a reel offset and a row pattern can be combined. Bonus highlighting
 * collects symbols whose names contain the bonus name from each reel's outcome rows. It highlights
 * them per game only when that game's count reaches the trigger minimum.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	internal class MultiSlotsSlotSymbolHighlight : SlotSymbolHighlight
	{
        //=================================================
        // FIELDS
        //=================================================
        protected int totalReelsPerGame;
        protected int totalGamesDisplayed;
        /// <summary>
        /// A game's bonus symbols are highlighted only when at least this many were found; the
        /// default is 3.
        /// </summary>
        protected int minimumBonusSymbolTriggerCount = 3;

        //=================================================
        // PROPERTIES
        //=================================================
        public AMultiSlotsReelSetUtilityStrategy MultiSlotsReelSetUtilityStrategy { get; set; }
        public int MinimumBonusSymbolTriggerCount
        {
            get
            {
                return minimumBonusSymbolTriggerCount;
            }
            set
            {
                minimumBonusSymbolTriggerCount = value;
            }
        }

		//============================================
		// METHODS
		//============================================
		public MultiSlotsSlotSymbolHighlight() {}

        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
        {
            yield return StartCoroutine(base.Init(slotReelStrategies, resolveSpeed, waitTime));

            // Without a utility the method ends here and both game counts stay 0, so payline and
            // bonus highlighting below depend on a utility being set.
            if(MultiSlotsReelSetUtilityStrategy == null)
            {
                yield break;
            }

            // The utility is initialised with the total reel count, then asked how many games, and
            // how many reels per game, that splits into.
            yield return StartCoroutine(MultiSlotsReelSetUtilityStrategy.Init(SlotReelStrategies.Count));
            totalGamesDisplayed = MultiSlotsReelSetUtilityStrategy.TotalReelSets();
            totalReelsPerGame = MultiSlotsReelSetUtilityStrategy.TotalReelsPerReelSet();
        }




        /// <summary>
        /// Makes the appropriate symbols on each reel to be highlighted.
        /// </summary>
        /// <param name="paylineIndex">Payline identifier</param>
        /// <param name="paylineMask">Payline mask, to decide if symbols are contributing to the payout</param>
		protected override IEnumerator HighlightPaylineSymbols(int paylineIndex, int paylineMask)
        {
            // With 5 reels per game, a payline in the third game (index 2) starts at reel 10.
            int reelValueOffset = MultiSlotsReelSetUtilityStrategy.ActivePlayfieldIndexFromPaylineIndex(paylineIndex) * totalReelsPerGame;
            int index = MultiSlotsReelSetUtilityStrategy.GetSinglePaylineIndex(paylineIndex);
            // Each parsed payline gives one row index per reel of a single game.
            List<int> symbolIndecies = parsedPaylines[index];

            float accumulatedResolveTime = 0f;

            for (int reelValue = 0; reelValue < symbolIndecies.Count; reelValue++)
            {
                int reelIndex = reelValue + reelValueOffset;

                // Bit reelValue of the mask marks whether that reel contributes: mask 0b00111
                // highlights reels 0 to 2 of the game.
                if (((paylineMask & (1 << reelValue)) >> reelValue) == 1)
                {
                    ASlotSymbolStrategy slotSymbol = SlotReelStrategies[reelIndex].GetSlotSymbol(symbolIndecies[reelValue]);

                    // Saving for future use.
                    highlightingSlotSymbols.Add(slotSymbol);

                    slotSymbol.ShowHighlight();
                    
                    // Each contributing reel waits ResolveSpeed divided by the reel count, and the
                    // later wait subtracts the total. With 3 of 5 reels contributing and
                    // ResolveSpeed 1.0, 0.6 seconds pass here and 0.4 plus WaitTime after, so each
                    // payline takes WaitTime plus ResolveSpeed.
                    accumulatedResolveTime += ResolveSpeed / symbolIndecies.Count;
                    yield return new WaitForSeconds(ResolveSpeed / symbolIndecies.Count);
                }
            }

            // We're done editing our current payline.  Wait a while until going onto the next payline.
            yield return new WaitForSeconds(WaitTime + ResolveSpeed - accumulatedResolveTime);

            // We're done with our current payline.  Stop editing them.
            StopHighlightingSymbols();
        }

        /// <summary>
        /// Called after each reel is scanned, but acts only on a game's last reel, e.g. reels 4 and
        /// 9 with 5 reels per game. It highlights the collected bonus symbols if there are enough,
        /// then clears the list so the next game counts from zero.
        /// </summary>
        protected void ShowBonusHighlightsForReelSet(int reelIndex, List<ASlotSymbolStrategy> symbolList)
        {
            // The goal is to end up in each reel set's last reel.
            // Note that (reelIndex == SlotReelStrategies.Count - 1) is an
            // overlapping condition, but it is just a safe guard to ensure the
            // last reel is evaluated for scatters. Just in case some configuration that I haven't thought of yet
            // comes along.
            if ((reelIndex > 0 && (reelIndex + 1) % totalReelsPerGame == 0) || reelIndex == SlotReelStrategies.Count - 1)
            {
                if (symbolList.Count >= MinimumBonusSymbolTriggerCount)
                {
                    foreach (ASlotSymbolStrategy slotSymbol in symbolList)
                    {
                        // Saving for future use.
                        highlightingSlotSymbols.Add(slotSymbol);
                        slotSymbol.ShowHighlight();
                    }
                }

                symbolList.Clear();
            }
        }

        //============================================
        // ABSTRACT METHODS
        //============================================
        public override IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            // winParameters[0] is the payline index and [2] its contributing-reel mask; the
            // coroutine handle is kept in coSymbolHighlight before being awaited.
            coSymbolHighlight = StartCoroutine(HighlightPaylineSymbols((int)winParameters[0], (int)winParameters[2]));
            yield return coSymbolHighlight;
        }

        public override IEnumerator ShowBonusHighlight()
        {
            List<ASlotSymbolStrategy> symbolList = new List<ASlotSymbolStrategy>();

            for (int reelIndex = 0; reelIndex < SlotReelStrategies.Count; reelIndex++)
            {
                ASlotReelStrategy slotReel = SlotReelStrategies[reelIndex];

                for (int outcomeSymbolIndex = 0; outcomeSymbolIndex < slotReel.OutcomeSymbolsCount; outcomeSymbolIndex++)
                {
                    // Outcome rows sit after BeforeOutcomeSymbolsCount leading entries in the
                    // reel's symbol list, so only those rows are checked.
                    ASlotSymbolStrategy slotSymbol = slotReel.SlotSymbolStrategies[slotReel.BeforeOutcomeSymbolsCount + outcomeSymbolIndex];
                    string symbolName = slotSymbol.CurrentSymbolName;
                    // Contains rather than equality, so any symbol name that includes the bonus
                    // name counts.
                    if (symbolName.Contains(BonusSymbolName))
                    {
                        symbolList.Add(slotSymbol);
                    }
                }

                ShowBonusHighlightsForReelSet(reelIndex, symbolList);
            }

            // One WaitTime after all games are scanned; unlike the payline path, the highlights
            // are not stopped here.
            yield return new WaitForSeconds(WaitTime);
        }
        
        public override IEnumerator HighlightSymbols(int[][] reelRowsContributing)
        {
            foreach(int[] reelRow in reelRowsContributing)
            {

                // Each pair is a reel index followed by a row index. Reel indexes are absolute
                // across all games, with no per-game offset added.
                ASlotSymbolStrategy slotSymbol = SlotReelStrategies[reelRow[0]].GetSlotSymbol(reelRow[1]);

                // Saving for future use.
                highlightingSlotSymbols.Add(slotSymbol);

                slotSymbol.ShowHighlight();

            }
            // Keeps all highlights for WaitTime plus ResolveSpeed, the same length as a full
            // payline pass, then stops them.
            yield return new WaitForSeconds(WaitTime + ResolveSpeed);
            StopHighlightingSymbols();
        }
	}
}
