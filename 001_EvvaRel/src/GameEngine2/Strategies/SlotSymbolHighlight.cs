/*
 * Lights up the reel symbols behind each win, keeps them lit for a timed span, then turns them
 * off. Init copies the reels, the timings and the current stage's payline table. A win cycler then
 * calls CyclePaylineOutcome, CycleScatterPayOutcome or CycleWaysWinOutcome once per win, and each
 * starts a coroutine kept in coSymbolHighlight so that EndCycleOutcomes or CleanUp can stop it
 * early. Every highlighted symbol is collected in highlightingSlotSymbols, which
 * StopHighlightingSymbols unwinds. Payline wins also send an activation event for each reel and
 * row pair and record the pair in activePaylineCells, so a stopped cycle can still send the
 * matching deactivation events.
 */
using System.Collections;
using System.Collections.Generic;
using static GameEngine2.GameEvents;
using UnityEngine;

namespace GameEngine2.Strategies
{
    internal class SlotSymbolHighlight : AWinCyclerSubStrategy
    {
        #region Protected Methods

    
        #endregion

        #region Fields

        /// <summary>
        /// This value will hold the pre-processed payline Information
        /// </summary>
        protected List<List<int>> parsedPaylines;

        /// <summary>
        /// This is used to stop payline mask animation when payline show is called
        /// </summary>
        protected Coroutine  coSymbolHighlight;

        /// <summary>
        /// Symbols that are currently highlighted
        /// </summary>
        protected List<ASlotSymbolStrategy> highlightingSlotSymbols = new List<ASlotSymbolStrategy>();

        /// <summary>
        /// Reel and row pairs whose payline activation events are still active
        /// </summary>
        protected List<List<int>> activePaylineCells = new List<List<int>>();

        #endregion

        #region Inherited Methods

        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
        {
            SlotReelStrategies = slotReelStrategies;
            ResolveSpeed = resolveSpeed;
            WaitTime = waitTime;

            // Without stage payline data, parsedPaylines stays null, so only the scatter, ways and
            // bonus paths, which never read it, can be used.
            if (GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines != null)
            {
                parsedPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;
            }
            yield return null;
        }

        /// <summary>
        /// Highlights the payline's symbols one reel at a time, left to right, on reels whose bit
        /// is set in paylineMask. It spaces them by ResolveSpeed divided by the payline's reel
        /// count, then waits out the rest of ResolveSpeed plus WaitTime before sending deactivation
        /// events and unhighlighting.
        /// </summary>
        protected virtual IEnumerator HighlightPaylineSymbols(int paylineIndex, int paylineMask)
        {
            List<int> symbolIndecies = parsedPaylines[paylineIndex];
            float accumulatedResolveTime = 0f;
            // The new list is both stored in activePaylineCells and used locally, so
            // EndCycleOutcomes sees the pairs activated so far; a newer call replaces the field,
            // but this coroutine keeps its own reference.
            List<List<int>> cachedPaylineList = activePaylineCells = new List<List<int>>();
            
            for (int reelIndex = 0; reelIndex < symbolIndecies.Count; reelIndex++)
            {
                // (mask & (1 << i)) >> i is 1 exactly when bit i is set. Example: mask 7 (binary
                // 00111) on a five-reel payline lights reels 0, 1 and 2 and skips 3 and 4.
                if (((paylineMask & (1 << (reelIndex))) >> (reelIndex)) == 1)
                {
                    ASlotSymbolStrategy slotSymbol = SlotReelStrategies[reelIndex].GetSlotSymbol(symbolIndecies[reelIndex]);
                    highlightingSlotSymbols.Add(slotSymbol);
                    slotSymbol.ShowHighlight();
                    cachedPaylineList.Add(new List<int>() { slotSymbol.ReelIndex, slotSymbol.RowIndex });
                    // The event carries the pair just added, the same list object that is later
                    // sent with the deactivation event.
                    GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.PaylineSpinActivation, cachedPaylineList[cachedPaylineList.Count - 1]);
                    accumulatedResolveTime += ResolveSpeed / symbolIndecies.Count;
                    yield return new WaitForSeconds(ResolveSpeed / symbolIndecies.Count);
                }
            }

            // Subtracting the accumulated delay makes the whole run last ResolveSpeed plus
            // WaitTime whatever the mask. Example: ResolveSpeed 1, five reels and mask 7 give
            // three 0.2 s steps, 0.6 accumulated, then a final wait of WaitTime + 0.4.
            yield return new WaitForSeconds(WaitTime + ResolveSpeed - accumulatedResolveTime);

            DeactivatePaylineCells(cachedPaylineList);
            StopHighlightingSymbols();
        }

        /// <summary>
        /// Sends the payline deactivation event for each reel and row pair, then empties the list
        /// </summary>
        private void DeactivatePaylineCells(List<List<int>> paylineCells)
        {
            foreach (List<int> value in paylineCells)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.PaylineSpinDeactivation, value);
            }
            // Clearing the shared list keeps EndCycleOutcomes from sending a second deactivation
            // for pairs already released when the coroutine finished normally.
            paylineCells.Clear();
        }
        /// <summary>
        /// Evaluation Type that will be used on the current stage
        /// </summary>
        protected string evalType { get; set; }
        public override string EvalType
        {
            get { return evalType; }
            set
            {
                evalType = value;
            }
        }

        /// <summary>
        /// ResolveSpeed that will be used to animate the processed symbols
        /// </summary>
        protected float resolveSpeed { get; set; }
        public override float ResolveSpeed
        {
            get { return resolveSpeed; }
            set
            {
                resolveSpeed = value;
            }
        }

        /// <summary>
        /// WaitTime that will be used between each payline cycles
        /// </summary>
        protected float waitTime { get; set; }
        public override float WaitTime
        {
            get { return waitTime; }
            set
            {
                waitTime = value;
            }
        }

        /// <summary>
        /// Thi Vale will hold the order of the bonus symbole order needed to hightlight most appropriate symbol
        /// </summary>
        protected List<int> bonusTriggerReelIndexOrder { get; set; }
        /// <summary>
        /// When null or empty, ShowBonusHighlight highlights every bonus symbol; otherwise entry n
        /// names the reel that the nth highlighted bonus symbol must lie on.
        /// </summary>
        public List<int> BonusTriggerReelIndexOrder
        {
            get { return bonusTriggerReelIndexOrder; }
            set
            {
                bonusTriggerReelIndexOrder = value;
            }
        }

        public override IEnumerator ShowOutcomes()
        {
            yield return null;
        }

        public override IEnumerator HideOutcomes()
        {
            yield return null;
        }

        public override IEnumerator EndCycleOutcomes()
        {
            // Stopping the coroutine skips its deactivation events and StopHighlightingSymbols.
            // Pending deactivation events are therefore sent and every symbol is unhighlighted directly instead.
            if (coSymbolHighlight != null)
            {
                StopCoroutine(coSymbolHighlight);
            }
            DeactivatePaylineCells(activePaylineCells);
            foreach (ASlotReelStrategy reel in SlotReelStrategies)
            {
                foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies)
                {
                    symbol.HideHighlight();
                }
            }

            yield return null;
        }

        public override IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            // winParameters[0] is the payline index and winParameters[2] the reel mask;
            // winParameters[1] is not read here.
            coSymbolHighlight = StartCoroutine(HighlightPaylineSymbols((int)winParameters[0], (int)winParameters[2]));
            yield return coSymbolHighlight;
        }

        public override IEnumerator CycleScatterPayOutcome(ModelStrategies.SingleScatterPayModelStrategy dto)
        {
            // Scatter and ways wins have no payline, so their contributing reel and row pairs are
            // highlighted all at once, with no activation events.
            coSymbolHighlight = StartCoroutine(HighlightSymbols(dto.ReelRowsContributing));
            yield return coSymbolHighlight;
        }

        public override IEnumerator CycleWaysWinOutcome(ModelStrategies.SingleWaysModelStrategy dto)
        {
            coSymbolHighlight = StartCoroutine(HighlightSymbols(dto.ReelRowsContributing));
            yield return coSymbolHighlight;
        }

        #region Highlight Bonus Symbols

        public override IEnumerator ShowBonusHighlight()
        {
            int symbolIndex = 0;
            for (int i = 0; i < SlotReelStrategies.Count; i++)
            {
                ASlotReelStrategy slotReel = SlotReelStrategies[i];
                for (int j = 0; j < slotReel.OutcomeSymbolsCount; j++)
                {
                    // Outcome symbols come after BeforeOutcomeSymbolsCount leading entries in
                    // SlotSymbolStrategies, and only those outcome symbols are checked.
                    ASlotSymbolStrategy slotSymbol = slotReel.SlotSymbolStrategies[slotReel.BeforeOutcomeSymbolsCount + j];
                    string symbolName = slotSymbol.CurrentSymbolName;
                    // Contains matches any name that includes BonusSymbolName, not only an exact
                    // match.
                    if (symbolName.Contains(BonusSymbolName))
                    {
                        if (BonusTriggerReelIndexOrder != null && BonusTriggerReelIndexOrder.Count > 0)
                        {
                            // Continue if the symbol index is wrong for animating bonus symbols
                            if (symbolIndex >= BonusTriggerReelIndexOrder.Count || BonusTriggerReelIndexOrder[symbolIndex] != i)
                            {
                                continue;
                            }
                            symbolIndex++;
                        }
                        highlightingSlotSymbols.Add(slotSymbol);
                        slotSymbol.ShowHighlight();
                    }
                }
            }
            // The symbols stay lit after this wait until HideBonusHighlight turns them off.
            yield return new WaitForSeconds(WaitTime);
        }

        public override IEnumerator HideBonusHighlight()
        {
            StopHighlightingSymbols();

            yield return null;
        }
        #endregion

        #region Common Highlight Methods

        public override IEnumerator HighlightSymbols(int[][] reelRowsContributing)
        {
            foreach (int[] reelRow in reelRowsContributing)
            {
                // reelRow[0] selects the reel, and reelRow[1] is passed to that reel's
                // GetSlotSymbol.
                ASlotSymbolStrategy slotSymbol = SlotReelStrategies[reelRow[0]].GetSlotSymbol(reelRow[1]);
                highlightingSlotSymbols.Add(slotSymbol);
                slotSymbol.ShowHighlight();
            
            }
            // Every symbol stays lit for WaitTime plus ResolveSpeed, the same total span as a
            // payline highlight.
            yield return new WaitForSeconds((WaitTime + ResolveSpeed));

            StopHighlightingSymbols();
        }

        public void StopHighlightingSymbols()
        {
            if (highlightingSlotSymbols != null)
            {
                foreach (ASlotSymbolStrategy slotSymbol in highlightingSlotSymbols)
                {
                    if (slotSymbol != null)
                    {
                        slotSymbol.HideHighlight();
                    }
                }
                highlightingSlotSymbols = new List<ASlotSymbolStrategy>();
            }
        }
        #endregion

        /// <summary>
        /// Stops any running highlight and calls CleanUp on every symbol of every reel; unlike
        /// EndCycleOutcomes, it sends no deactivation events.
        /// </summary>
        public override IEnumerator CleanUp()
        {
            if (coSymbolHighlight != null)
            {
                StopCoroutine(coSymbolHighlight);
            }
            foreach (ASlotReelStrategy reel in SlotReelStrategies)
            {
                foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies)
                {
                    symbol.CleanUp();
                }
            }
            yield return null;
        }

        #endregion
    }
}
