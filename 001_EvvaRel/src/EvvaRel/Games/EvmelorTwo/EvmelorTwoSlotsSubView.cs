/*
 * Runs the five-reel, four-row slot view for one game on top of the shared SlotsSubView base.
 * PrepareView sets up the saved state and the spin controllers. It then builds the MPF background,
 * the reels and game view under it, and the spin button, in that order, before signalling
 * completion. StopSpin stops the reels one at a time and counts reels showing Bonus or DiceBonus
 * symbols to drive anticipation effects and progress sounds. OnIndexedReelStopped adds
 * stacked-wild effects during free spins. After a spin, the highlight and celebration coroutines
 * add particle effects and sounds, then hand off to the base class versions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using EvvaRel.Games.EvmelorTwo;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.EvmelorTwo
{
    /// <summary>
    /// Slot view for the Evmelor2 game: five reels of four visible symbols, 40 paylines, and
    /// separate base and free-spin controllers.
    /// </summary>
    public class EvmelorTwoSlotsSubView : SlotsSubView
    {


        #region Constants

        /// <summary>
        /// Seconds waited after the MPF finishes scaling in PlayOpeningAnimation, before the base
        /// opening animation runs.
        /// </summary>
        const float OPENING_ANIMATION_DELAY = 0.25f;
        const int NUMBER_OF_REELS = 5;
        /// <summary>
        /// Height of one symbol in world units. Effect positions are multiples of it, e.g. 2.5 ×
        /// 250 = 625 units up from a reel.
        /// </summary>
        const float SYMBOL_HEIGHT = 250f;
        #endregion

        #region Private Properties
        #endregion

        /// <summary>
        /// Set by BuildMPF to the MPF's FreeSpinMsg child, so it is null until that has run.
        /// </summary>
        public GameObject freeSpinMsg;
        /// <summary>
        /// Root object of the game's background, created in BuildMPF. BuildGameView parents the
        /// game view under it, PlayOpeningAnimation scales it, and TurnFreeSpinEffects looks up
        /// children in it, so all of them need BuildMPF to have run first.
        /// </summary>
        public GameObject mpf;
        public bool freeSpinBGCreated = false;
        /// <summary>
        /// Read and cleared by SpinResultHelper. While true, the next spin result skips base
        /// handling, and the flag then goes back to false.
        /// </summary>
        public bool wasInFreeSpinMode = false;

        public int freeSpinsCount;

        #region Public methods
        public EvmelorTwoSlotsSubView() {}
        /// <summary>
        /// Adds the shared "main" bundle, which holds the spin button and gradient material used
        /// here, and this game's own bundle to whatever the base class needs.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> bundleDependencies = base.GetBundleDependencies();
            bundleDependencies.AddRange(new List<string> { 
                "main", 
                ConfigManager.Config.GetBundleForGame("Evmelor2")
            });
            return bundleDependencies;
        }

        #region Spin Related Functions
        protected override void SetupAvailableSymbolsPerReel()
        {
            // One row per reel, indexed by reel number. All five reels offer the same twelve
            // symbol names.
            AvailableSymbolsPerReel = new string[][] {
                new string [] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
                new string [] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
                new string [] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
                new string [] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
                new string [] {"Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"},
            };
        }

        public override string GameName() {
            return "Evmelor2";
        }
        protected override int NumReels()
        {
            return NUMBER_OF_REELS;
        }
        public override float SymbolHeight()
        {
            return SYMBOL_HEIGHT;
        }
        public override int getVisibleSymbolsPerReel()
        {
            return 4;
        }

        public override void OnSpinStart()
        {

        }

        /// <summary>
        /// Caches the eight reel-stop sounds (suffixes 1 to 8) so OnIndexedReelStopped can play
        /// them without a load delay.
        /// </summary>
        protected override void preloadSoundFiles() {
            for (int i = 1; i < 9; i++) {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), "Audio/SFX_evmelor2_ReelIndex" + i, null);
            }
        }

        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            // Random.Range with int arguments excludes the upper bound, so this yields 0 to 7.
            // That is an offset onto the eight consecutive reel-stop sounds starting at
            // ReelIndex1.
            int soundIndex = UnityEngine.Random.Range(0, 8);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_ReelIndex1 + soundIndex, volume: 0.5f);

            // In free spins, a reel whose stopped symbols are all "Wild" gets a stacked-wilds
            // effect. The loop stops at the first non-Wild symbol, and an empty list leaves stack
            // true.
            if (this.CurrentSpinController.IsFreeSpinMode())
            {
                bool stack = true;
                for (int i = 0; i < symbols.Count; ++i)
                {
                    stack = symbols[i] == "Wild";
                    if (!stack) break;
                }

                if (stack)
                {
                    // The prefab loads asynchronously. Once ready, it is parented to the stopped
                    // reel and raised 2.5 symbol heights (625 units) in the reel's local space.
                    AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor2"), "FX/StackedWilds", (prefab) =>
                    {
                        GameObject obj = GameObject.Instantiate(prefab);
                        obj.transform.parent = this.slotReels[index].transform;
                        obj.transform.localPosition = new Vector3(0, this.SymbolHeight() * 2.5f, 0);
                    });
                }
            }
        }
        

        public override void OnSpinComplete()
        {
            
        }

        /// <summary>
        /// Extra messages shown alongside the base class's generic ones.
        /// </summary>
        protected override List<string> GetAdditionalGenericMessages()
        {
            return new List<string>
            {
                "40 PAYLINES!",
                "STACKED WILDS!",
                "3 or more Free Spin Symbols gets Bonus",
            };
        }	

        public override void handleFreeSpinInstantSound()
        {
        }
        public override void handleFreeSpinAccumulatedSound()
        {
        }

        /// <summary>
        /// Stops the reels left to right, one per VariableReelStopTime. freeSymbols and diceSymbols
        /// count how many earlier reels showed a Bonus or DiceBonus symbol. The per-reel values are
        /// flags (0 or 1), so several Bonus symbols on one reel still count once. Symbols are
        /// counted from spinResult.ReelsBySymbolIndex, while the stop positions passed to each reel
        /// come from the reelsBySymbolIndex argument.
        /// </summary>
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            int freeSymbols = 0;
            int diceSymbols = 0;

            int diceSymbolsInReel = 0;
            int freeSymbolsInReel = 0;

            for (int i = 0; i < this.slotReels.Length; ++i)
            {
                SlotReel currentReel = this.slotReels[i];

                // Trigger anticipation after which scatter symbol it needs
                for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                {
                    // isBonusSymbolInReel returns 0 for Bonus, 1 for DiceBonus and -1 for anything
                    // else, which matches neither case.
                    switch (this.isBonusSymbolInReel(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        case 0:
                            {
                                freeSymbolsInReel = 1;
                            }
                            break;
                        case 1:
                            {
                                diceSymbolsInReel = 1;
                            }
                            break;
                    }
                }

                // The totals here still exclude the current reel. Anticipation fires once two
                // earlier reels showed Bonus, or, for the fifth reel (index 4) only, once two
                // earlier reels showed DiceBonus. Example: Bonus on reels 0 and 2 gives
                // freeSymbols = 2 when reel 3 comes up, so reel 3 gets anticipation.
                if ((diceSymbols > 1 && i > 3) ||
                    (freeSymbols > 1)
                   )
                {
                    Vector3 posNearOfReel = currentReel.transform.position + (Vector3.up * (this.SymbolHeight() * 2.5f));
                    // HIT when the current reel shows a symbol whose earlier count is already
                    // above one, FAIL otherwise. Either way the stop is held back two seconds for
                    // the effect.
                    if ((diceSymbolsInReel > 0 && diceSymbols > 1) || (freeSymbolsInReel > 0 && freeSymbols > 1))
                    {
                        currentReel.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GameName(), posNearOfReel);
                    }
                    else
                    {
                        currentReel.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GameName(), posNearOfReel);
                    }
                    yield return new WaitForSeconds(2f);
                }

                // Sound Handler
                if (freeSymbolsInReel > 0)
                {
                    // Picks the progress sound by the number of Bonus reels including this one:
                    // the first Bonus reel plays freespinProgress1, the third plays
                    // freespinProgress1 + 2. The dice sound below is clamped so it never goes past
                    // its third step.
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Evmelor2"),
                        SoundList.SFX_evmelor2_freespinProgress1 + ((freeSymbols + freeSymbolsInReel) - 1)
                        , 1f);
                }
                if (diceSymbolsInReel > 0)
                {
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Evmelor2"),
                        SoundList.SFX_evmelor2_diceBonusProgress1 + ((Mathf.Clamp((diceSymbols + diceSymbolsInReel), 1, 3)) - 1)
                        , 1f);
                }

                // logic
                diceSymbols += diceSymbolsInReel;
                // Totals are updated only after the anticipation check and sounds, so those see
                // counts from earlier reels. The flags are then reset for the next reel.
                freeSymbols += freeSymbolsInReel;

                diceSymbolsInReel = 0;
                freeSymbolsInReel = 0;

                // The reel's own stop runs as a separate coroutine and is not awaited, so the wait
                // before the next reel starts while this one is still settling.
                this.StartCoroutine(currentReel.StopSpin(reelsBySymbolIndex[i]));

                SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(this.CurrentSpinController.VariableReelStopTime);
            }
        }

        #endregion

        public override void generatePayline(IPayLine target, int payline)
        {
            // Builds each payline from the visible row count and this view's x offset and payline
            // material, plus fixed numeric arguments.
            target.BuildPayLine(-53, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, 0, -30);
        }
            
        /// <summary>
        /// Plays one level-dependent sound, then waits for the base celebration. SMALL picks one of
        /// six consecutive counter sounds and MEDIUM one of two. HUGE and EPIC share awardLarge,
        /// and any other level string plays nothing extra.
        /// </summary>
        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings) 
        {
            switch(level)
            {
                case "SMALL":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Evmelor2"), 
                        SoundList.SFX_evmelor2_counterTicoSmall1 + UnityEngine.Random.Range(0, 6), 
                        0.5f);
                break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Evmelor2"), 
                        SoundList.SFX_evmelor2_counterTicoMedium1 + UnityEngine.Random.Range(0, 2),
                        0.5f);
                break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Evmelor2"),
                         SoundList.SFX_evmelor2_awardLarge,
                        0.5f);
                break;
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(
                        ConfigManager.Config.GetBundleForGame("Evmelor2"),
                        SoundList.SFX_evmelor2_awardLarge,
                        0.5f);
                break;
            }
            yield return StartCoroutine(base.Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }
        #region Load/Init
        /// <summary>
        /// Prepares the view for the Evmelor slot game
        /// </summary>
        /// <returns>The view.</returns>
        public override IEnumerator PrepareView()
        {
            // Order matters. The spin controllers exist before the base prepare runs, and BuildMPF
            // creates mpf before BuildGameView uses its transform as the parent. The spin button
            // is made before the controllers are activated and completion is signalled.
            NUMBER_OF_PAYLINES = 40;

            MetaData data = (MetaData)GameManager.GetInstance().GetMetaData();
            SetInitialState(data.SlotsState);

            InitializeSpinControllers(data.SlotsState);

            yield return StartCoroutine(base.Base_SlotsSubView_PrepareView());

            yield return StartCoroutine(BuildMPF());

            // build common slots game view stuff
            yield return StartCoroutine(BuildGameView(mpf.transform,
                                                      this.reelsXOffset,
                                                      this.reelsYOffset,
                                                      this.reelSpacing));


            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

            ActivateSpinControllers();

            this.InitializationHasCompleted();
        }

        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SpinControllers = new List<ISpinController>();

            // Both controllers are always added; CurrentSpinController alone decides which one is
            // live.
            EvmelorTwoSlotsSpinController baseSpinController = this.AddSpinController<EvmelorTwoSlotsSpinController>(slotsState);
            EvmelorTwoFreeSpinController freeSpinController = this.AddSpinController<EvmelorTwoFreeSpinController>(slotsState);

            this.CurrentSpinController = baseSpinController;

            // Resuming with free spins left (the first FreeSpinState entry has a positive
            // NumRemainingFreeSpins) starts on the free-spin controller. A null or empty
            // FreeSpinState keeps the base one. BuildSlotReels and BuildGameView repeat the same
            // test.
            if (slotsState.FreeSpinState != null &&
                slotsState.FreeSpinState.Length > 0 &&
                slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                this.CurrentSpinController = freeSpinController;
            }

            // The handler is added as a component on this object and given this view before being
            // stored as SpinCompleteHandler.
            EvmelorTwoSpinCompleteHandler SpinCompleteHandler = this.gameObject.AddComponent<EvmelorTwoSpinCompleteHandler>();
            SpinCompleteHandler.Initialize(this);
            this.SpinCompleteHandler = SpinCompleteHandler;
        }
      
        #endregion

        #region Animations


        public override IEnumerator PlayOpeningAnimation()
        {
            var slotsState = (State)metaData.GetState("SlotsState");
            // A fresh session with no last spin result, not returning from a bonus, gets the intro
            // theme. A resumed session or a bonus return gets the transition-out track.
            if ((slotsState == null || slotsState.LastSpinResult == null) && !(metaData as MetaData).transitionOutOfBonus)
            {
                SoundManager.GetInstance().SwitchMusic
                (ConfigManager.Config.GetBundleForGame("Evmelor2"),
                SoundList.SFX_evmelor2_introTheme, 0.5f);
            }
            else
            {
                SoundManager.GetInstance().SwitchMusic
                (ConfigManager.Config.GetBundleForGame("Evmelor2"),
                SoundList.SFX_evmelor2_TranstionOut, 0.5f);
            }

            // MPF scaling finishes first, then a 0.25 second pause, then the base opening
            // animation.
            yield return StartCoroutine(this.AnimateMPFToProperScale(mpf));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);

            // let the base controller do its animation thang
            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
        }

        public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
        {
            //Call the base class
            yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));
        }

        #endregion

        #region Clickhandler

        public override void ShowPaytable()
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle(
                ConfigManager.Config.GetBundleForGame("Evmelor2"),
            "prefabs/Paytable/PaytableDialogEvmelorTwo",

            (d) => {
                PaytableDialog dlg = d.GetComponent<PaytableDialog>();
                dlg.SetSpriteCollection("Evmelor2", this);
                dlg.gameName = "Evmelor2";
            });
        }

        #endregion

        #region Effects
        protected override IEnumerator coCreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320, float height = 340)
        {
            // Shifts the effect 10 units left and 75 up from the symbol, on top of the base
            // subview-to-main offset. coHandleBonusHighlights uses the same offset.
            Vector3 offset = SlotsSubView.subviewToMainOffset + (Vector3.left * 10) + (Vector3.up * 75);
            if (isWildCard)
            {
                // Wild String Effect
                ParticleSystem parSystem = null;
                // parSystem is set in the creation callback, and the material load waits for that
                // coroutine, so the material callback can use it. Wilds get the wild particle
                // effect with its "Boxes" particle system switched to the gradient material.
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateWildParticleEffect(symbolObj.transform.position + offset, (wildParticleEffectGO) =>
                {
                    parSystem = wildParticleEffectGO.transform.Find("Boxes").GetComponent<ParticleSystem>();
                }));

                // Change Wild Sign 
                yield return AssetBundleManager.GetAssetFromBundle<Material>("main", "Materials/Effects/Rectangle_Gradient",
                    (material) =>
                    {
                        parSystem.GetComponent<Renderer>().material = material;
                    });
            }
            else
            {
                // Other symbols get a box effect created at 320 by 340, then resized to
                // SymbolHeight() tall (250) and 350 wide.
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateBoxParticleEffect(
                    symbolObj.transform.position + offset,
                    320, 340,
                    (boxParticles) =>
                    {
                        boxParticles.boxHeight = SymbolHeight();
                        boxParticles.boxWidth = 350;
                    }));
            }
        }

        /// <summary>
        /// Waits one frame, then highlights every visible cell holding the symbol that triggered
        /// the bonus: DiceBonus when a dice bonus fired, Bonus otherwise. Each match gets the wild
        /// particle effect with the gradient material, a white highlight and a bounce. Each step is
        /// awaited, so cells are handled one after another.
        /// </summary>
        public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
        {
            yield return null;
            
            var diceBonusTriggered = isDiceBonusTriggered(spinResult);
            CalculateOffset();
            for (int reelId = 0; reelId < this.slotReels.Length; reelId++)
            {
                for (int posId = 0; posId < getVisibleSymbolsPerReel(); posId++)
                {
			    	if (isBonusTriggered(diceBonusTriggered, spinResult.ReelsBySymbolIndex[reelId][posId]))
					{
						GameObject symbolObj = this.SlotReels[reelId].getSymbolByLocation(posId);
						Vector3 offset = SlotsSubView.subviewToMainOffset + (Vector3.left * 10) + (Vector3.up * 75);
                        // Wild String Effect
                        ParticleSystem parSystem = null;
                        yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateWildParticleEffect(symbolObj.transform.position + offset, (wildParticleEffectGO) =>
                        {
                            parSystem = wildParticleEffectGO.transform.Find("Boxes").GetComponent<ParticleSystem>();
                        }));

						// Change Wild Sign 
						yield return AssetBundleManager.GetAssetFromBundle<Material>("main", "Materials/Effects/Rectangle_Gradient",
							(material) =>
							{
								parSystem.GetComponent<Renderer>().material = material;
							});

						yield return StartCoroutine(
						SlotsEffectsManager.GetInstance().coHighLightSymbol(
							symbolObj,
							reelId,
							posId,
							Color.white,
							GameID,
							string.Empty));

						SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 9, 5f);
					}
                }
            }

            // The free-spin trigger sound plays only when no dice bonus triggered.
            if(!isDiceBonusTriggered(spinResult))
            { 
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Evmelor2"),
                    SoundList.SFX_evmelor2_freespinTriggered,
                    0.5f);
            }
        }

		/// <summary>
		/// True when any bonus component of the result is a DiceBonusTriggeredComponent reporting
		/// HasTriggered(); false for an empty list.
		/// </summary>
		private bool isDiceBonusTriggered(ISpinResult spinResult)
        {
            foreach (var v in spinResult.BonusComponents)
            {
                if (v is DiceBonusTriggeredComponent && ((DiceBonusTriggeredComponent)v).HasTriggered())
                {
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// Maps a symbol index through symbolsAtIndexPosition to 1 for DiceBonus, 0 for Bonus and
		/// -1 for other symbols. StopSpin switches on these codes.
		/// </summary>
		private int isBonusSymbolInReel(int index)
		{
            switch (symbolsAtIndexPosition[index])
            {
                case "DiceBonus": return 1;
                case "Bonus": return 0;
                default: return -1;
            }
		}

        /// <summary>
        /// Tells whether the symbol at this index is the one to highlight for the kind of bonus
        /// that fired.
        /// </summary>
        private bool isBonusTriggered(bool isDiceBonus, int index)
        {
            string symbol = symbolsAtIndexPosition[index];

            if (isDiceBonus)
            {
                return symbol == "DiceBonus";
            }
            else
            {
                return symbol == "Bonus";
            }
        }

        #endregion

        #region Build UI Functions

        protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
        {
            // When resuming in free spins, the reels use the default symbol prefab path whatever
            // slotSymbolPrefab was passed. Otherwise the argument is passed through.
            if (slotsState.FreeSpinState != null &&
                slotsState.FreeSpinState.Length > 0 &&
                slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                yield return StartCoroutine(Base_SlotsSubView_BuildSlotReels(numberOfReels,
                                                                             xOffset,
                                                                             yOffset,
                                                                             slotsState,
                                                                             "prefabs/Slots/Reels/SlotSymbol",
                                                                             recoveredReelsBySymbolIndex));
            }
            else
            {
                yield return StartCoroutine(Base_SlotsSubView_BuildSlotReels(numberOfReels,
                                                                             xOffset,
                                                                             yOffset,
                                                                             slotsState,
                                                                             slotSymbolPrefab,
                                                                             recoveredReelsBySymbolIndex));
            }
        }
        protected IEnumerator BuildMPF()
        {
            // Loads the MPF background from this game's bundle. The callback sets mpf before
            // PrepareView moves on.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor2"), "prefabs/Slots/MPF/EvmelorTwoMPFBG", (prefab) =>
            {
                // Anchored at the middle centre with a fixed offset, then given its starting
                // scale, which PlayOpeningAnimation later animates to its proper scale.
                this.mpf = this.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-7f, 94f, -50f));
                this.SetInitialMPFScale(this.mpf);

                // Registered in viewObjects, which GetViewObjects hands out.
                this.viewObjects.Add(this.mpf);
                //get all the fs elements
                this.freeSpinMsg = this.mpf.transform.Find("FreeSpinMsg").gameObject;
            });
        }

        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset,
                                                     float reelSpacing)
        {
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            // Reads the saved state again so the popsicle object can be hidden when resuming with
            // free spins left.
            var slotsState = (State)metaData.GetState("SlotsState");

            if (slotsState.FreeSpinState != null &&
                slotsState.FreeSpinState.Length > 0 &&
                slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                this.popsicle.gameObject.SetActive(false);
            }

            // Once created, the loyalty accumulator is set up from the player's current balance
            // and availability.
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate(GameObject accumulator)
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance,
                                         PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }, true));

            // Sets this game's own payline material, which generatePayline passes to each payline.
            yield return AssetBundleManager.GetAssetFromBundle<Material>(
                ConfigManager.Config.GetBundleForGame("Evmelor2"),
                "Materials/EvmelorTwoPayLineMaterial",
                (plMaterial) => {
                    this.paylineMaterial = plMaterial;
                });
        }

        #endregion

        /// <summary>
        /// Skips base result handling for exactly one call after wasInFreeSpinMode was set,
        /// clearing the flag and waiting one frame instead.
        /// </summary>
        protected override IEnumerator SpinResultHelper(ISpinResult spinResult)
        {

            if (this.wasInFreeSpinMode)
            {
                this.wasInFreeSpinMode = false;
                yield return null;
            }
            else
            {
                yield return StartCoroutine(Base_SlotsSubView_SpinResultHelper(spinResult));
            }
            
        }

        /// <summary>
        /// When active, shows the nighttime ambient objects and hides the daytime lava beetle; when
        /// not, the reverse. Needs mpf to exist.
        /// </summary>
        public void TurnFreeSpinEffects(bool active)
        {
            this.mpf.transform.Find("EvmeLorTwoNighttimeAmbient").gameObject.SetActive(active);
            this.mpf.transform.Find("EvmeLorTwoDaytimeAmbient/LavaBeetle").gameObject.SetActive(!active);
        }

        /// <summary>
        /// Only waits two seconds, so callers get a timed pause.
        /// </summary>
        public IEnumerator CreateBurstingFreeSpinMessage()
        {
            yield return new WaitForSeconds(2f);
        }

        /// <summary>
        /// Returns the view's own list, not a copy, so any change by the caller changes
        /// viewObjects.
        /// </summary>
        public List<GameObject> GetViewObjects()
        {
            return this.viewObjects;
        }
        #endregion
    }
}
