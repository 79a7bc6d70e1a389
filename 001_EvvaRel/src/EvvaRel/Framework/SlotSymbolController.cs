/*
 * Drives one symbol cell of a slot reel. Initialize collects the child objects named in a symbol
 * list, and each later switch makes one of them active, tracked by an index into that name list.
 * While spinning, SetFakeSymbol shows a random name from the caller's array; when a result is
 * known, SetSymbol shows a given index and records its row. Both paths first hide the quest,
 * treasure and progressive overlays, then may show them again, either because a meta controller
 * places one at this reel and row or because a random roll succeeds. Initialize must run first,
 * since every other method indexes the dictionary and list it builds.
 */
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvvaRel.Framework
{
    public class SlotSymbolController:MonoBehaviour
    {
        public float startY;
        /// <summary>
        /// Maps a child's name to that child; filled together with symbolIndecies, so both hold the
        /// same names.
        /// </summary>
        Dictionary<string,GameObject> symbolSprites;
        /// <summary>
        /// Names in the order of the list given to Initialize; a symbol index passed to SetSymbol
        /// is a position in this list.
        /// </summary>
        List<string> symbolIndecies;
        /// <summary>
        /// -1 means no symbol is shown. Each switch deactivates the symbol at the old index before
        /// activating the new one.
        /// </summary>
        public int currentSymbolIndex;
        /// <summary>
        /// Last value blurSymbol wrote to _SpinFactor, used as the starting point of the next
        /// blend.
        /// </summary>
        public float currentBlurVal;

        //on the game object that our shader also gets added to add this script component
        //define the list of symbols that this reel has

        //set the static index initially to -1
        //on the Initialize assign the index of the scaled and blurred symbol


        //blurring the symbols has to be 100% handled on a shader level
        public int yPosition = -1;
        public int ReelHeight = -1;

        //QUEST: start
        public bool shouldShowQuestSymbol = true;
        /// <summary>
        /// Quest overlay supplied through a callback. It stays inactive except while shown, and is
        /// replaced through UpdateInsertSymbol.
        /// </summary>
        GameObject insertQuestSymbol;

        //TREASURE: start
        protected bool shouldShowTreasure = true;
        /// <summary>
        /// Treasure overlay, created only when a treasure hunt is active at Initialize.
        /// </summary>
        GameObject insertTreasureSymbol;
        /// <summary>
        /// Odds for the fake quest and treasure overlays: Random.Range(0, 10) on ints excludes 10,
        /// so a roll of 0 comes up 1 time in 10. A range of 1 makes every roll 0.
        /// </summary>
        protected int FakeRandomRange = 10;

        //PROGRESSIVE: start
        SlotsProgressiveController progressiveController;
        /// <summary>
        /// Filled by coInitilizeProgressiveSymbol once level data arrives; stays null if it never
        /// does.
        /// </summary>
        GameObject progressiveSymbol;

        /// <summary>
        /// Object parented by AttachObject; the next SetSymbol hides it and drops the reference.
        /// </summary>
        GameObject attachedObject;
        /// <summary>
        /// True after SetSymbol, false after SetFakeSymbol, so callers can tell a result symbol
        /// from a spinning one.
        /// </summary>
        public bool usingRealIndex
        {
            get;
            private set;
        }
        /// <summary>
        /// Resets state, then finds each named child with transform.Find. The loop stops at the
        /// first missing name, so later names get no entry and their indices are out of range. A
        /// duplicate name makes Dictionary.Add throw.
        /// </summary>
        public void Initialize(List<string> indexedSymbols, int reelHeight)
        {
            ReelHeight = reelHeight;
            currentSymbolIndex = -1;
            symbolSprites = new Dictionary<string, GameObject>();
            symbolIndecies = new List<string>();
            SlotReel slotReel = gameObject.GetComponentInParent<SlotReel>();
            if (null != slotReel)
            {
                // Treasure rolls are allowed only on reels 0 to 3. Without a SlotReel parent the
                // flag keeps its current value.
                shouldShowTreasure = slotReel.reelIndex < 4;
            }
            for (int i = 0; i <indexedSymbols.Count; i++)
            {
                Transform trans = gameObject.transform.Find(indexedSymbols[i]);
                if (null==trans)
                {
                    PSLog.LogError(this,"Symbol "+indexedSymbols[i]+" Not Found!");
                    break;
                }
                symbolSprites.Add(trans.gameObject.name, trans.gameObject);
                symbolIndecies.Add(trans.gameObject.name);
            }
            // Shows the first symbol with row -1. currentSymbolIndex was just set to -1, so no
            // earlier symbol is deactivated.
            SetSymbol(0, -1);
            //QUEST: start
            InitializeQuestSymbol();
            //QUEST: end
            //TREASURE: start
            InitilizeProgressiveSymbol();
            // The treasure overlay is requested only while the current hunt is active; otherwise
            // insertTreasureSymbol stays as it was.
            if (MetaControllers.GetInstance().TreasureHuntController != null && MetaControllers.GetInstance().TreasureHuntController.IsCurrentTreasureHuntActive())
            {
                InitializeTreasureSymbol();
            }
            //TREASURE: end
        }

        public GameObject GetActiveSymbol()
        {
            // Needs a symbol to be shown; with currentSymbolIndex at -1 the list lookup throws.
            return symbolSprites[symbolIndecies[currentSymbolIndex]];
        }

        /// <summary>
        /// Picks a uniformly random name from availableReelSymbols; the array itself is not
        /// changed. An empty array makes Range(0, 0) return 0, and that index throws. reelFinished
        /// skips only the progressive roll.
        /// </summary>
        public void SetFakeSymbol(ref string[] availableReelSymbols, bool reelFinished = false)
        {
            //QUEST: start
            hideInsertSymbol();
            //QUEST: end
            //TREASURE: start
            hideTreasureSymbol();
            //TREASURE: end
            //PROGRESSIVE: start
            hideProgressiveSymbol();
            //PROGRESSIVE:end
            usingRealIndex = false;
            // Row -1 marks the cell as not tied to a result position.
            yPosition = -1;
            if (currentSymbolIndex != -1)
            {
                // Hides the old symbol before the random one is shown.
                symbolSprites[symbolIndecies[currentSymbolIndex]].SetActive(false);
            }
            // Range(0, Length) on ints never returns Length, so every element can be chosen.
            string randSymbol = availableReelSymbols[UnityEngine.Random.Range(0, availableReelSymbols.Length)];
            // A name with no matching child throws KeyNotFoundException; it is caught and traced,
            // and nothing new is shown.
            try
            {
                symbolSprites[randSymbol].SetActive(true);
            }
            catch
            {
                System.Diagnostics.Trace.TraceError("randSymbol "+randSymbol+" is missing!");
            }
            // For a missing name IndexOf gives -1, so the next switch skips deactivation.
            currentSymbolIndex = symbolIndecies.IndexOf(randSymbol);
            //QUEST: start
            addQuestSymbolsToFakeReel();
            //QUEST: end
            //TREASURE: start
            addTreasureSymbolsToFakeReel();
            //TREASURE: end
            //PROGRESSIVE: start
            if (!reelFinished)
            {
                // Once the reel has finished, no progressive overlay is rolled onto a fake symbol.
                addProgressiveSymbolsToFakeReel();
            }
            //PROGRESSIVE: end
        }

        /// <summary>
        /// Used as the exclusive upper bound of the quest and treasure rolls.
        /// </summary>
        public void SetFakeRandomRange(int range)
        {
            FakeRandomRange = range;
        }

        //set yPosition to y index from controller
        public virtual void SetSymbol(int symbolIndex, int yPosition, int reelIndex = -1, bool fake = false)
        {
            // Hides every overlay and the attached object, shows the symbol at symbolIndex, then
            // checks the overlays for reelIndex and yPosition. With fake set it also rolls the
            // treasure overlay and, unless a progressive was placed, the progressive one.
            bool showingProgressive = false;
            //QUEST: start
            hideInsertSymbol();
            //QUEST: end
            //TREASURE: start
            hideTreasureSymbol();
            //TREASURE: end
            //PROGRESSIVE: start
            hideProgressiveSymbol();
            //PROGRESSIVE: end
            if (attachedObject != null)
            {
                // An attached object is therefore visible only until the next result symbol is
                // set.
                attachedObject.SetActive(false);
                attachedObject = null;
            }
            this.yPosition = yPosition;
            usingRealIndex = true;
            if (currentSymbolIndex != -1)
            {
                symbolSprites[symbolIndecies[currentSymbolIndex]].SetActive(false);
            }
            currentSymbolIndex = symbolIndex;
            // symbolIndex is not range-checked; a value outside the list throws.
            symbolSprites[symbolIndecies[symbolIndex]].SetActive(true);
            //QUEST: start
            addQuestSymbolsToReel(reelIndex, yPosition);
            //QUEST: end
            //TREASURE: start
            addTreasureSymbolsToReel(reelIndex, yPosition);
            // Rolls can only turn the treasure overlay on, so a real placement made just above
            // stays visible.
            if (fake)
            {
                addTreasureSymbolsToFakeReel();
            }
            //TREASURE: end
            //PROGRESSIVE: start
            showingProgressive = addProgressiveSymbolsToReel(reelIndex, yPosition);
            // addProgressiveSymbolsToReel returns true when it placed the overlay, so the random
            // roll is skipped in that case.
            if (fake && !showingProgressive)
            {
                addProgressiveSymbolsToFakeReel();
            }
            //PROGRESSIVE/FEATURE ORDER: end

        }

        /// <summary>
        /// Swaps only the visible symbol. Overlays, yPosition and usingRealIndex are left as they
        /// are.
        /// </summary>
        public virtual void ChangeSymbolByName(string symbolName)
        {
            int index=symbolIndecies.IndexOf(symbolName);
            // An unknown name is traced and the current symbol stays shown.
            if (index==-1)
            {
                System.Diagnostics.Trace.TraceError("SYMBOL: "+symbolName+" DOES NOT EXIST IN CONTROLLER");
                return;
            }
            if (currentSymbolIndex != -1)
            {
                symbolSprites[symbolIndecies[currentSymbolIndex]].SetActive(false);
            }
            currentSymbolIndex = index;
            symbolSprites[symbolIndecies[currentSymbolIndex]].SetActive(true);
        }

        /// <summary>
        /// Returns the tk2dSprite of the symbol at index, or null for an index outside 0 to
        /// Count-1. With unique names the dictionary count equals the list length.
        /// </summary>
        public tk2dSprite GetSpriteByIndex(int index)
        {
            if (index < symbolSprites.Count && index > -1)
            {
                return symbolSprites[symbolIndecies[index]].GetComponent<tk2dSprite>();
            }
            return null;
        }

        /// <summary>
        /// Coroutine that eases _SpinFactor on the active symbol's material from currentBlurVal to
        /// blurVal over time seconds. Nothing happens if the target equals the current value, and a
        /// time of 0 or less skips the loop and sets the target at once.
        /// </summary>
        public IEnumerator blurSymbol(float blurVal, float time = 0.15f)
        {
            float fTime = 0;
            if (blurVal != currentBlurVal)
            {
                while (fTime < time)
                {
                    fTime += Time.deltaTime;
                    // Linear blend by elapsed fraction: from 0 to 1 over 0.15 s, after a 0.05 s
                    // frame the value is 1/3.
                    float cBlurVal = (1 - fTime / time) * currentBlurVal + (fTime / time) * blurVal;
                    // Renderer.material gives this renderer its own material instance, so only
                    // this cell's shader value changes.
                    symbolSprites[symbolIndecies[currentSymbolIndex]].GetComponent<Renderer>().material.SetFloat("_SpinFactor", cBlurVal);
                    yield return null;
                }
                // Writes the exact target after the loop so the stored currentBlurVal matches the
                // shader.
                symbolSprites[symbolIndecies[currentSymbolIndex]].GetComponent<Renderer>().material.SetFloat("_SpinFactor", blurVal);
                currentBlurVal = blurVal;                
            }
            yield break;
        }

        //QUEST:
        public void UpdateInsertSymbol(GameObject newInsertSymbol)
        {
            // The overlay sits under a parent object, and that parent is destroyed immediately
            // along with it.
            if(insertQuestSymbol!=null)
            {
                DestroyImmediate(insertQuestSymbol.transform.parent.gameObject);
            }
            insertQuestSymbol=newInsertSymbol;
            if (insertQuestSymbol != null)
            {
                // The new overlay starts hidden until a placement or a roll shows it.
                insertQuestSymbol.SetActive(false);
            }
        }
        /// <summary>
        /// Reparents obj under this cell; a null obj throws on obj.transform.
        /// </summary>
        public void AttachObject(GameObject obj)
        {
            attachedObject = obj;
            obj.transform.parent = this.transform;
        }
        /// <summary>
        /// The callback may run later; the overlay it gives is stored and hidden.
        /// </summary>
        private void InitializeQuestSymbol()
        {
            if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController != null)
            {
                SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController.CreateSymbol(this,
                    (insertSymbol) =>
                    {
                        insertQuestSymbol = insertSymbol;
                        if (insertQuestSymbol != null)
                        {
                            insertQuestSymbol.SetActive(false);
                        }
                    });
            }
        }
        /// <summary>
        /// Shows the quest overlay with the current milestone's sprite, then passes its frame and
        /// text to fadeSymbol with 1.0 and 0.0.
        /// </summary>
        public void showInsertSymbol()
        {
            if (insertQuestSymbol)
            {
                var slotsQuestController = SlotsMetaControllers.GetInstance().SlotsQuestController;
                
                var activeQuest = slotsQuestController.GetCurrentQuest(string.Empty);
                // Indexes the milestone config with the accumulator's current milestone; an
                // out-of-range milestone throws.
                var milestoneIndex = activeQuest.SymbolAccumulator.CurrentMilestone;
                var mpfSymbol = activeQuest.UIConfig.MilestoneConfig[milestoneIndex].MPFSymbol;
                Sprite uncollectedSprite = mpfSymbol.Image.Image;
                
                insertQuestSymbol.SetActive(true);

                GameObject symbolFrame = GameObjectUtils.GetChildGameObjectByName(insertQuestSymbol, "prePlacedGameObject/symbol");
                Sprite currSprite = symbolFrame != null && symbolFrame.GetComponent<SpriteRenderer>() != null ? symbolFrame.GetComponent<SpriteRenderer>().sprite : null;

                if (symbolFrame != null)
                {
                    // Replaces the frame's sprite only when both sprites are known and differ.
                    if (uncollectedSprite != null && currSprite != null && uncollectedSprite != currSprite)
                    {
                        symbolFrame.GetComponent<SpriteRenderer>().sprite = uncollectedSprite;
                    }

                    slotsQuestController.QuestReelController.fadeSymbol(symbolFrame, 1.0f, 0.0f);
                }

                GameObject symbolText = GameObjectUtils.GetChildGameObjectByName(insertQuestSymbol, "prePlacedGameObject/text");
                if (symbolText != null)
                {
                    slotsQuestController.QuestReelController.fadeSymbol(symbolText, 1.0f, 0.0f);
                }
            }
        }
        private void hideInsertSymbol()
        {
            // Unity's bool conversion also treats a destroyed overlay as absent.
            if (insertQuestSymbol)
            {
                insertQuestSymbol.SetActive(false);
            }
        }
        /// <summary>
        /// Asks the quest reel controller how many quest symbols fall on this reel and row. For 0
        /// nothing is shown; for more than 1 the label shows the count; for exactly 1 the label is
        /// cleared. prepareSymbolsAtIndex then receives the overlay.
        /// </summary>
        private void addQuestSymbolsToReel(int reelIndex, int index)
        {
            if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController != null && insertQuestSymbol != null)
            {
                int numSymbols = SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController.SymbolsToShowAtIndex(reelIndex, index);
                if(numSymbols!=0)
                {
                    showInsertSymbol();
                    if (numSymbols > 1)
                    {
                        tk2dTextMesh symbolText= insertQuestSymbol.transform.GetComponentInChildren<tk2dTextMesh>();
                        if (symbolText)
                        {
                            symbolText.gameObject.SetActive(true);
                            // A count of 3 gives the label "x3".
                            tk2dTextMeshUtils.SetText(symbolText, "x"+numSymbols.ToString());
                        }
                    }
                    else
                    {
                        tk2dTextMesh symbolText = insertQuestSymbol.transform.GetComponentInChildren<tk2dTextMesh>();
                        if (symbolText)
                        {
                            tk2dTextMeshUtils.SetText(symbolText,string.Empty);
                        }
                    }
                    SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController.prepareSymbolsAtIndex(reelIndex, index, insertQuestSymbol);
                }
            }
        }

        /// <summary>
        /// Gated by shouldShowQuestSymbol, a controller being present and a roll of 0 out of
        /// FakeRandomRange. The label is cleared, so fake quest symbols never show a count.
        /// </summary>
        private void addQuestSymbolsToFakeReel()
        {
            if (shouldShowQuestSymbol)
            {
                if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestReelController != null)
                {
                    int rand=UnityEngine.Random.Range(0, FakeRandomRange);
                    if (0 == rand)
                    {
                        showInsertSymbol();
                        if (insertQuestSymbol)
                        {
                            tk2dTextMesh symbolText = insertQuestSymbol.transform.GetComponentInChildren<tk2dTextMesh>();
                            if (symbolText)
                            {
                                tk2dTextMeshUtils.SetText(symbolText, string.Empty);
                            }
                        }
                    }
                }
            }
        }

        //TREASURE:
        public void UpdateTreasureSymbol(GameObject newInsertSymbol)
        {
            // The replacement takes over the old overlay's visibility before the old one's parent
            // is destroyed.
            bool shown = insertTreasureSymbol != null && insertTreasureSymbol.activeSelf;
            if (insertTreasureSymbol != null)
            {
                DestroyImmediate(insertTreasureSymbol.transform.parent.gameObject);
            }
            insertTreasureSymbol = newInsertSymbol;
            if (insertTreasureSymbol != null)
            {
                insertTreasureSymbol.SetActive(shown);
            }
        }
        private void InitializeTreasureSymbol()
        {
            // As with the quest overlay, the callback stores the overlay and keeps it hidden.
            if (SlotsMetaControllers.GetInstance().TreasureHuntController.SymbolController != null)
            {
                SlotsMetaControllers.GetInstance().TreasureHuntController.SymbolController.CreateSymbol(this,
                    (insertSymbol) =>
                    {
                        insertTreasureSymbol = insertSymbol;
                        if (insertTreasureSymbol != null)
                        {
                            insertTreasureSymbol.SetActive(false);
                        }
                    });
            }
        }
        private void addTreasureSymbolsToReel(int reelIndex, int index)
        {
            TreasureSymbolOnReelController treasureController = SlotsMetaControllers.GetInstance().TreasureHuntController.SymbolController;
            // Shown only when this cell matches the controller's triggered reel and row.
            if (treasureController != null && reelIndex == treasureController.TriggeredReel && index == treasureController.TriggeredYPos)
            {
                showTreasureSymbol();
            }
        }

        private void addTreasureSymbolsToFakeReel()
        {
            if (shouldShowTreasure)
            {
                TreasureSymbolOnReelController treasureController = SlotsMetaControllers.GetInstance().TreasureHuntController.SymbolController;
                // Fake treasure needs this reel's flag, CanShowFakeSymbol and a roll of 0 out of
                // FakeRandomRange.
                if (treasureController != null && treasureController.CanShowFakeSymbol())
                {
                    int rand = UnityEngine.Random.Range(0, FakeRandomRange);
                    if (0 == rand)
                    {
                        if (insertTreasureSymbol!= null)
                        {
                            insertTreasureSymbol.SetActive(true);
                        }
                    }
                }
            }
        }

        private void showTreasureSymbol()
        {
            if (insertTreasureSymbol)
            {
                // Updates the texture for the current multiplier before the overlay becomes
                // visible.
                TreasureSymbolOnReelController treasureController = MetaControllers.GetInstance().TreasureHuntController.SymbolController;
                treasureController.UpdateSymbolTextureForMultiplier(this);
                insertTreasureSymbol.SetActive(true);
            }
        }

        private void hideTreasureSymbol()
        {
            if (insertTreasureSymbol)
            {
                insertTreasureSymbol.SetActive(false);
            }
        }

        //TREASURE: end
        //PROGRESSIVE:

        private void InitilizeProgressiveSymbol()
        {
            // Starts the coroutine by method name.
            StartCoroutine("coInitilizeProgressiveSymbol");
        }

        /// <summary>
        /// Waits up to 10 seconds of unscaled time for progressive level data, so the time scale
        /// does not stretch the wait. It then runs coCreateSymbol and hides the symbol it returns;
        /// on timeout no symbol is created.
        /// </summary>
        private IEnumerator coInitilizeProgressiveSymbol()
        {
            progressiveController = SlotsMetaControllers.GetInstance().SlotsProgressiveController;
            if (progressiveController != null && progressiveController.getProgressiveActiveOnGame())
            {
                float progressiveSymbolTimer = 0f;
                while (progressiveController.currentProgressiveLevelData == null)
                {
                    progressiveSymbolTimer += Time.unscaledDeltaTime;
                    if(progressiveSymbolTimer > 10f)
                    {
                        yield break;
                    }
                    yield return null;
                }

                // Waiting on the nested coroutine ensures the callback has set progressiveSymbol
                // before it is hidden below.
                yield return StartCoroutine(progressiveController.coCreateSymbol(base.gameObject, 
                    (symbol) =>
                    {
                        progressiveSymbol = symbol;
                    }));

                if (progressiveSymbol)
                {
                    progressiveSymbol.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A reelEffectsIndex of -1 shows the overlay without an effect; real placements pass the
        /// reel index.
        /// </summary>
        private void showProgressiveSymbol(int reelEffectsIndex = -1)
        {
            if (progressiveSymbol)
            {
                progressiveSymbol.SetActive(true);
                if (reelEffectsIndex > -1)
                {
                    progressiveController.ShowSymbolEffect(progressiveSymbol, reelEffectsIndex);
                }
            }
        }

        private void hideProgressiveSymbol()
        {
            if (progressiveSymbol != null)
            {
                progressiveSymbol.SetActive(false);
            }
        }

        private bool addProgressiveSymbolsToReel(int reelIndex, int symbolIndex)
        {
            // The controller decides per reel and row whether the progressive overlay belongs
            // here.
            if (progressiveController != null && progressiveController.getProgressiveActiveOnGame() && progressiveController.shouldShowSymbolAtIndex(reelIndex, symbolIndex))
            {
                showProgressiveSymbol(reelIndex);
                return true;
            }
            return false;
        }

        private void addProgressiveSymbolsToFakeReel()
        {
            if (progressiveController != null && progressiveController.getProgressiveActiveOnGame() && progressiveController.shouldShowProgressiveSymbols)
            {
                // Fixed 1 in 25 odds, independent of FakeRandomRange.
                int rand = UnityEngine.Random.Range(0, 25);
                if (0 == rand)
                {
                    showProgressiveSymbol();
                }
            }
        }
        //PROGRESSIVE: end
    }

}
