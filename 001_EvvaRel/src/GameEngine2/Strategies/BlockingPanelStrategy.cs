/*
 * Dims the reels behind a panel and moves winning symbols to a separate depth while outcomes
 * cycle. Init loads the panel prefab under PaylineObject, records the starting z of every symbol
 * per reel, and caches the stage's payline table. Payline wins are traced reel by reel from a bit
 * mask, while scatter and ways wins raise all contributing cells at once and fire tracer events.
 * The bonus highlight raises every visible symbol whose name contains BonusSymbolName.
 * EndCycleOutcomes stops the running coroutine, ends any open tracers, and puts every symbol back
 * at its recorded z.
 */
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameEngine2.Strategies
{
    class BlockingPanelStrategy : AWinCyclerSubStrategy
    {
        #region [Private Members]

        /// <summary>
        /// Panel instance created when the prefab loads in Init; every show and hide path
        /// dereferences it, so those need Init to have completed.
        /// </summary>
        protected GameObject blockingPanelInstance;
        protected GameObject paylineObject;
        /// <summary>
        /// Payline table from the stage metadata: one list per line giving the row index passed to
        /// GetSlotSymbol on each reel.
        /// </summary>
        protected List<List<int>> parsedPaylines;
        /// <summary>
        /// Starting local z of each symbol, indexed [reel][symbol], filled by Init and read back by
        /// EndCycleOutcomes.
        /// </summary>
        protected List<List<float>> symbolZOrders = new List<List<float>>();
        /// <summary>
        /// Symbols currently raised by the bonus or cell highlight; the restore steps move these
        /// back to preZPos.
        /// </summary>
        protected List<GameObject> slotSymbolObjects = new List<GameObject>();
        /// <summary>
        /// Last coroutine started for an outcome, kept so EndCycleOutcomes can stop it mid-wait.
        /// </summary>
        protected Coroutine coroutine = null;
        /// <summary>
        /// Cells whose tracers have started but not yet ended; a non-null value tells
        /// EndCycleOutcomes it must send the end events itself.
        /// </summary>
        protected int[][] tracingReelRows = null;
        /// <summary>
        /// Z that raised symbols return to; each highlight pass overwrites it with the z of the
        /// last symbol it raised, and the restore moves every listed symbol to this one value.
        /// </summary>
        protected float preZPos = 0;

        protected string bonusSymbolName = "Bonus";
        protected string bundleName = "main";
        protected string blockingPanelPath = "Prefabs/Effects/BlockingPanel";
        /// <summary>
        /// Default local z of the panel (45) and of raised symbols (25); these two values decide
        /// which side of the panel a symbol ends up on.
        /// </summary>
        protected float blockingPanelZ = 45;
        protected float highlightingSymbolZ = 25;
        /// <summary>
        /// Layer applied to the panel and all its children in Init.
        /// </summary>
        protected int blockingPanelLayerIndex = 9;

        #endregion [Private Members]

        public BlockingPanelStrategy() : base() { }

        /// <summary>
        /// Init function, load blocking panel, store the symbols' z order and the parsed paylines
        /// </summary>
        public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies,
            float resolveSpeed, float waitTime)
        {
            // The inputs are stored first because the loops below and every later coroutine read
            // SlotReelStrategies.
            SlotReelStrategies = slotReelStrategies;
            ResolveSpeed = resolveSpeed;
            WaitTime = waitTime;

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(BundleName, BlockingPanelPath, (prefab) =>
            {
                // Instantiate the GameObjectPrefab
                blockingPanelInstance = UnityEngine.Object.Instantiate(prefab);
                // PaylineObject must be assigned before Init runs, because the panel is parented
                // to its transform here.
                blockingPanelInstance.transform.parent = this.PaylineObject.transform;
                blockingPanelInstance.transform.localPosition = new Vector3(0, 0, this.BlockingPanelZ);
                // The panel starts hidden, and the highlight paths activate it.
                blockingPanelInstance.SetActive(false);

                // Change blockingPanelInstance Layer
                GameObjectUtils.SetLayerRecursively(blockingPanelInstance, this.BlockingPanelLayerIndex);
            }, false, false, false, true);

            // store the initial z order of all the symbols in reels
            symbolZOrders.Clear();
            // EndCycleOutcomes applies these indices to the live reels, so each reel must keep the
            // same symbol count after Init.
            foreach (ASlotReelStrategy reel in SlotReelStrategies)
            {
                List<float> singleReelZOrders = new List<float>();
                foreach (ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies)
                {
                    singleReelZOrders.Add(symbol.SlotSymbolObject.transform.localPosition.z);
                }
                symbolZOrders.Add(singleReelZOrders);
            }

            // get the parsed payline
            if (GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines != null)
            {
                // With no paylines in the metadata, this field keeps its earlier value (null on a
                // first Init), leaving TraceSinglePayline with no table to index.
                parsedPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;
            }

            yield return null;
        }

        /// <summary>
        /// Sets the local z of each given object to zValue while keeping x and y; an empty list
        /// moves nothing.
        /// </summary>
        protected void adjustSymbolsDepth(List<GameObject> slotSymbolObjects, float zValue)
        {
            foreach (GameObject symbol in slotSymbolObjects)
            {
                symbol.transform.localPosition = new Vector3(symbol.transform.localPosition.x,
                    symbol.transform.localPosition.y, zValue);
            }
        }

        #region [Public Properties]

        /// <summary>
        /// Parent for the panel; it must be assigned before Init.
        /// </summary>
        public GameObject PaylineObject
        {
            get
            {
                return paylineObject;
            }

            set
            {
                paylineObject = value;
            }
        }

        protected string evalType
        {
            get;
            set;
        }

        public override string EvalType
        {
            get
            {
                return evalType;
            }

            set
            {
                evalType = value;
            }
        }

        protected float resolveSpeed
        {
            get;
            set;
        }

        public override float ResolveSpeed
        {
            get
            {
                return resolveSpeed;
            }

            set
            {
                resolveSpeed = value;
            }
        }

        protected float waitTime
        {
            get;
            set;
        }

        public override float WaitTime
        {
            get
            {
                return waitTime;
            }

            set
            {
                waitTime = value;
            }
        }

        public override string BonusSymbolName
        {
            get
            {
                return bonusSymbolName;
            }
            set
            {
                bonusSymbolName = value;
            }
        }

        public string BundleName
        {
            get
            {
                return bundleName;
            }
            set
            {
                bundleName = value;
            }
        }

        public string BlockingPanelPath
        {
            get
            {
                return blockingPanelPath;
            }
            set
            {
                blockingPanelPath = value;
            }
        }

        public float BlockingPanelZ
        {
            get
            {
                return blockingPanelZ;
            }
            set
            {
                blockingPanelZ = value;
            }
        }

        public float HighlightingSymbolZ
        {
            get
            {
                return highlightingSymbolZ;
            }
            set
            {
                highlightingSymbolZ = value;
            }
        }

        public int BlockingPanelLayerIndex
        {
            get
            {
                return blockingPanelLayerIndex;
            }
            set
            {
                blockingPanelLayerIndex = value;
            }
        }
        #endregion [Public Properties]

        #region [Public Functions]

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
            // Stops a payline trace or cell highlight that is still waiting, so its own restore
            // step never runs; the steps below perform that restore instead.
            if (null != coroutine)
                StopCoroutine(coroutine);
            // A cell highlight cut off before its end step leaves tracers running, so they are
            // ended here and the raised list is dropped.
            if (null != tracingReelRows)
            {
                EndTracers(tracingReelRows);
                tracingReelRows = null;
                slotSymbolObjects = new List<GameObject>();
            }
            blockingPanelInstance.SetActive(false);

            // Restores every symbol to the z recorded in Init, which also undoes any raise left by
            // the bonus highlight or a stopped trace; symbolZOrders[i][j] must exist for every
            // live symbol.
            for (int i = 0; i < SlotReelStrategies.Count; i++)
            {
                ASlotReelStrategy reel = SlotReelStrategies[i];
                for (int j = 0; j < reel.SlotSymbolStrategies.Count; j++)
                {
                    ASlotSymbolStrategy symbol = reel.SlotSymbolStrategies[j];
                    symbol.SlotSymbolObject.transform.localPosition = new Vector3(symbol.SlotSymbolObject.transform.localPosition.x,
                        symbol.SlotSymbolObject.transform.localPosition.y, symbolZOrders[i][j]);
                }
            }
            yield return null;
        }

        public override IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            blockingPanelInstance.SetActive(true);
            // winParameters[0] is the payline index and [2] is its reel mask; the coroutine is
            // kept so EndCycleOutcomes can stop it, and the panel stays on after the trace ends.
            coroutine = StartCoroutine(TraceSinglePayline((int)winParameters[0], (int)winParameters[2]));
            yield return coroutine;
        }

        /// <summary>
        /// Raises the masked symbols of one payline reel by reel, holds them, then lowers them all
        /// to a single z.
        /// </summary>
        protected virtual IEnumerator TraceSinglePayline(int paylineIndex, int paylineMask)
        {
            float preZPos = 0;
            List<GameObject> slotSymbolObjects = new List<GameObject>();

            // get the line and highlight them
            List<int> symbolIndecies = parsedPaylines[paylineIndex];
            for (int reelValue = 0; reelValue < symbolIndecies.Count; reelValue++)
            {
                // Bit reelValue of the mask selects the reel: mask 7 (binary 00111) on five reels
                // raises reels 0, 1 and 2 and skips reels 3 and 4.
                int reelSymbolMask = (paylineMask & (1 << reelValue)) >> reelValue;
                if (reelSymbolMask == 1)
                {
                    // The payline supplies the row index for this reel, and GetSlotSymbol maps
                    // that row to a symbol.
                    ASlotSymbolStrategy slotSymbol = SlotReelStrategies[reelValue].GetSlotSymbol(symbolIndecies[reelValue]);
                    slotSymbolObjects.Add(slotSymbol.SlotSymbolObject);

                    // The original z is read before the symbol moves, so preZPos holds the last
                    // raised symbol's starting depth, and all raised symbols return to that value
                    // at the end.
                    preZPos = slotSymbol.SlotSymbolObject.transform.localPosition.z;
                    adjustSymbolsDepth(slotSymbolObjects, HighlightingSymbolZ);
                }
                // Every reel, raised or not, waits resolveSpeed divided by the payline length:
                // resolveSpeed 1.0 over five reels gives 0.2 s per reel, 1.0 s in all.
                yield return new WaitForSeconds(resolveSpeed / symbolIndecies.Count * 1);
            }
            // resolveSpeed * 1 - resolveSpeed is zero, so this waits exactly WaitTime; for
            // example, WaitTime 2 gives a 2 s hold after the last reel.
            yield return new WaitForSeconds(WaitTime - (resolveSpeed * 1 - resolveSpeed));

            // reset the z order
            adjustSymbolsDepth(slotSymbolObjects, preZPos);
        }

        public override IEnumerator ShowBonusHighlight()
        {
            blockingPanelInstance.SetActive(true);
            preZPos = 0;
            slotSymbolObjects = new List<GameObject>();
            for (int reelIndex = 0; reelIndex < SlotReelStrategies.Count; reelIndex++)
            {
                ASlotReelStrategy slotReel = SlotReelStrategies[reelIndex];
                // Only the visible outcome rows are checked: with BeforeOutcomeSymbolsCount 1 and
                // OutcomeSymbolsCount 3, symbol indices 1 to 3 of each reel are examined.
                for (int symbolIndex = 0; symbolIndex < slotReel.OutcomeSymbolsCount; symbolIndex++)
                {
                    ASlotSymbolStrategy slotSymbol = slotReel.SlotSymbolStrategies[symbolIndex + slotReel.BeforeOutcomeSymbolsCount];
                    string symobleName = slotSymbol.CurrentSymbolName;
                    // This is a substring test, so any symbol name that contains BonusSymbolName
                    // (default "Bonus") is raised.
                    if (symobleName.Contains(BonusSymbolName))
                    {
                        slotSymbolObjects.Add(slotSymbol.SlotSymbolObject);
                        // preZPos ends as the original z of the last bonus symbol found; if none
                        // match, it stays 0 and the list stays empty.
                        preZPos = slotSymbol.SlotSymbolObject.transform.localPosition.z;
                        adjustSymbolsDepth(slotSymbolObjects, HighlightingSymbolZ);
                    }
                }
            }
            yield return null;
        }

        public override IEnumerator HideBonusHighlight()
        {
            blockingPanelInstance.SetActive(false);
            // Moves every raised bonus symbol to preZPos; with no matches the list is empty and
            // nothing moves.
            adjustSymbolsDepth(slotSymbolObjects, preZPos);
            yield return null;
        }

        public override IEnumerator CycleScatterPayOutcome(SingleScatterPayModelStrategy dto)
        {
            // Scatter and ways wins share the cell highlight, and the coroutine is kept for
            // EndCycleOutcomes.
            coroutine = StartCoroutine(HighlightSymbols(dto.ReelRowsContributing));
            yield return coroutine;
        }

        public override IEnumerator CycleWaysWinOutcome(SingleWaysModelStrategy dto)
        {
            coroutine = StartCoroutine(HighlightSymbols(dto.ReelRowsContributing));
            yield return coroutine;
        }

        /// <summary>
        /// Each entry is a {reel, row} pair: {2, 1} raises row 1 of reel 2 and starts that cell's
        /// tracer.
        /// </summary>
        public override IEnumerator HighlightSymbols(int[][] reelRowsContributing)
        {
            blockingPanelInstance.SetActive(true);
            preZPos = 0;
            slotSymbolObjects = new List<GameObject>();
            // Recorded before any tracer starts, so EndCycleOutcomes can end them if this
            // coroutine is stopped during the wait.
            tracingReelRows = reelRowsContributing;
            foreach (int[] reelRow in reelRowsContributing)
            {
                ASlotSymbolStrategy slotSymbol = SlotReelStrategies[reelRow[0]].GetSlotSymbol(reelRow[1]);
                slotSymbolObjects.Add(slotSymbol.SlotSymbolObject);
                this.preZPos = slotSymbol.SlotSymbolObject.transform.localPosition.z;
                adjustSymbolsDepth(slotSymbolObjects, HighlightingSymbolZ);
                GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.GAMESKIN_START_TRACERS_FROMCENTERTOSYMBOL_ONE, new List<int>() { reelRow[0], reelRow[1] });
            }

            // Holds for WaitTime plus ResolveSpeed, for example 2 + 1 = 3 s, before ending tracers
            // and lowering the symbols; the panel stays active.
            yield return new WaitForSeconds(WaitTime + ResolveSpeed);

            EndTracers(reelRowsContributing);
            // Cleared only after the end events are sent, so a later EndCycleOutcomes does not end
            // them again.
            tracingReelRows = null;
            StopHighlightingSymbols();
        }

        /// <summary>
        /// Sends the end-tracer event for each {reel, row} cell.
        /// </summary>
        private void EndTracers(int[][] reelRows)
        {
            foreach (int[] reelRow in reelRows)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.GAMESKIN_END_TRACERSFROMCENTERTOSYMBOL_ONE, new List<int>() { reelRow[0], reelRow[1] });
            }
        }

        /// <summary>
        /// Lowers the raised symbols to preZPos and forgets them; panel visibility is left
        /// unchanged.
        /// </summary>
        public void StopHighlightingSymbols()
        {
            adjustSymbolsDepth(slotSymbolObjects, preZPos);
            slotSymbolObjects = new List<GameObject>();
        }

        public void ShowBlockingPanel()
        {
            blockingPanelInstance.SetActive(true);
        }

        public void HideBlockingPanel()
        {
            blockingPanelInstance.SetActive(false);
        }
        #endregion	[Public Functions]
    }
}
