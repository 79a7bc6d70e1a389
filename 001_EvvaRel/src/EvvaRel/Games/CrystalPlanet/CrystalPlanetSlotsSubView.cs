/*
 * A five-reel slot view that adds a bonus-symbol counter, a planet-choice map and a sector-prize
 * ending on top of SlotsSubView. PrepareView reads the game metadata and builds the spin
 * controllers, background, reels, accumulators and spin button. OnViewWillAppear and
 * PlayOpeningAnimation then use that metadata to resume a pending planet choice, show the
 * game-over dialog, or unlock normal play. During a spin, OnIndexedReelStopped counts DIGBONUS
 * landings, and OnSpinComplete reads the server's last spin result to start TransitionToMap when a
 * planet choice is triggered. A planet tap or a game-over tap sends a server request, with the
 * popsicle lock held while these transitions run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using DorveRo.Network.Models.Games.CrystalPlanet;
using EvvaRel.Audio;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CrystalPlanetSlotsSubView : SlotsSubView
    {
        const int NUMBER_OF_REELS = 5;
        const int SYMBOLS_PER_REEL = 13;
        /// <summary>
        /// Returned by SymbolHeight and handed to every reel in BuildSlotReels as the height of one
        /// symbol.
        /// </summary>
        const float SYMBOL_HEIGHT = 330f;
        /// <summary>
        /// Used twice in PlayOpeningAnimation, before and after the background scale animation, so
        /// the opening spends 0.5 seconds in these waits alone.
        /// </summary>
        const float OPENING_ANIMATION_DELAY = 0.25f;

        /// <summary>
        /// Assigned by the CreateCPAccumulator callback inside BuildGameView, so it stays null
        /// until PrepareView has reached that step; Accumulate depends on it being set.
        /// </summary>
        protected CPAccumulator m_CPAccumulator;
        /// <summary>
        /// Set by OnIndexedReelStopped when a reel shows DIGBONUS and cleared by Accumulate once it
        /// starts the count animation, so each batch of landings is animated at most once.
        /// </summary>
        bool accumulateDigBonus = false;
        private bool ONLYWINFLAG = false;

        private GameObject symbolPrefab;
        private GameObject BG;
        private GameObject Map;

        /// <summary>
        /// Filled by TransitionToMap with the planets that may be chosen; OnButtonClicked walks it
        /// to disable every planet button.
        /// </summary>
        private List<Transform> Planets = new List<Transform>();
        /// <summary>
        /// Read from GameManager in PrepareView and consulted later by OnViewWillAppear and
        /// GameOverCelebration, so PrepareView must run first.
        /// </summary>
        public MetaData CPMetaData;

        /// <summary>
        /// Starts at the saved BonusSymbolCount and grows by one per stopped reel that contains
        /// DIGBONUS, not per symbol: a reel showing two DIGBONUS symbols adds one.
        /// </summary>
        public int DigBonusSymbols;
        /// <summary>
        /// Set in OnViewWillAppear when a sector bonus is pending; it keeps the spin button
        /// disabled and makes PlayOpeningAnimation show the game-over dialog instead of unlocking.
        /// </summary>
        private bool m_willDisplayDialogue = false;
        /// <summary>
        /// Set when a saved planet choice is being resumed; it keeps the spin button disabled and
        /// stops PlayOpeningAnimation from unlocking the view.
        /// </summary>
        private bool m_isInBonusGame = false;
        /// <summary>
        /// Set by any reel stop that shows DIGBONUS during the current spin; OnSpinComplete reads
        /// it once and resets it for the next spin.
        /// </summary>
        private bool BonusSymbolHit;

        public CrystalPlanetSlotsSubView()
        {
        }

        public override List<string> GetBundleDependencies()
        {
            // Appends the shared bundle and this game's bundle to whatever the base class needs;
            // the same game bundle name is used for every asset and sound lookup in this class.
            List<string> bundleNames = base.GetBundleDependencies();
            bundleNames.AddRange(new List<string>
            {
                "main",
                ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
            });

            return bundleNames;
        }

        protected override void SetupAvailableSymbolsPerReel()
        {
            // One row per reel, and BuildSlotReels passes row reelIndex to reel reelIndex, so
            // there must be at least NumReels rows.
            this.AvailableSymbolsPerReel = new[]
            {
                new[] { "HAL", "CRYSTAL", "HELMET", "FLINT", "AMETHYST", "RAYGUN", "JASPER", "RUBY", "ROCKET", "DIGBONUS", "WILD" },
                new[] { "HAL", "CRYSTAL", "HELMET", "FLINT", "AMETHYST", "RAYGUN", "JASPER", "RUBY", "ROCKET", "DIGBONUS", "WILD" },
                new[] { "HAL", "CRYSTAL", "HELMET", "FLINT", "AMETHYST", "RAYGUN", "JASPER", "RUBY", "ROCKET", "DIGBONUS", "WILD" },
                new[] { "HAL", "CRYSTAL", "HELMET", "FLINT", "AMETHYST", "RAYGUN", "JASPER", "RUBY", "ROCKET", "DIGBONUS", "WILD" },
                new[] { "HAL", "CRYSTAL", "HELMET", "FLINT", "AMETHYST", "RAYGUN", "JASPER", "RUBY", "ROCKET", "DIGBONUS", "WILD" },
            };
        }

        public override string GameName()
        {
            return "CrystalPlanet";
        }

        protected override int NumReels()
        {
            return NUMBER_OF_REELS;
        }

        public override float SymbolHeight()
        {
            return SYMBOL_HEIGHT;
        }

        public override void OnSpinStart()
        {
            // The final true makes the sound loop; OnIndexedReelStopped stops it when reel index 4
            // reports stopped.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_Reelspin, 1f, 0f, true);
        }

        protected override void preloadSoundFiles()
        {
            // Caches the eight consecutive SoundList values starting at 848, the same range
            // OnIndexedReelStopped picks a random entry from.
            for (int i = 0; i < 8; i++)
            {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), (SoundList) (848 + i));
            }
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusDoober);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusSymbol1);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusSymbol2);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusSymbol3);
        }

        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            // Random.Range with int arguments excludes the upper bound, so reelSound is 0 to 7 and the
            // cast stays inside the eight entries cached in preloadSoundFiles.
            var reelSound = UnityEngine.Random.Range(0, 8);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), (SoundList) (848 + reelSound));

            // Contains checks the reel's symbol list once, so the flags and counter change at most
            // once per reel, whatever the number of DIGBONUS symbols it shows.
            if (symbols.Contains("DIGBONUS"))
            {
                BonusSymbolHit = true;

                DigBonusSymbols++;
                // Range(0, 3) yields 0, 1 or 2, choosing evenly among the three bonus-symbol
                // sounds cached in preloadSoundFiles.
                var anum = UnityEngine.Random.Range(0, 3);
                if (anum == 0)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusSymbol1);
                }
                else if (anum == 1)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusSymbol2);
                }
                else
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusSymbol3);
                }     
                accumulateDigBonus = true;
            }
            // Reels are indexed from zero, so index 4 is the fifth and last reel of
            // NUMBER_OF_REELS; its stop ends the looping spin sound.
            if (index == 4)
            {
                SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.crystal_planet_Reelspin);
            }
        }

        public override void handleFreeSpinAccumulatedSound()
        {

        }

        public override void OnSpinComplete()
        {
            // Plays the bonus sound once per spin if any reel showed DIGBONUS, however many did,
            // then clears the flag.
            if (BonusSymbolHit)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_bonusDoober);
            }
            BonusSymbolHit = false;
            // The result comes from the shared SlotsState; RSE and its planet-choice list may each
            // be null or empty, so all three checks pass before the first choice set is read.
            SpinResult spinResult = (SpinResult) ((State) metaData.GetState("SlotsState")).LastSpinResult;
            if (spinResult.RSE != null && spinResult.RSE.DigBonusPlanetChoiceTriggered != null && spinResult.RSE.DigBonusPlanetChoiceTriggered.Count > 0)
            {
                // Locks input, stops autospin, greys the spin button and stops payline cycling
                // before the map coroutine starts, so no new spin can begin during the transition.
                popsicle.Lock();
                CurrentSpinController.StopAutoSpin(true);
                spinButton.SetButtonEnabledWithColor(false, Color.grey);
                cyclePayLines = false;
                // Only the first triggered choice set is used; its planet numbers decide which map
                // planets become buttons.
                StartCoroutine(TransitionToMap(spinResult.RSE.DigBonusPlanetChoiceTriggered[0].ToArray()));
            }
        }

        public void Accumulate()
        {
            // Animates the accumulator up to the current DigBonusSymbols total; because the flag
            // is cleared afterwards, repeated calls do nothing until another DIGBONUS lands.
            if (accumulateDigBonus)
            {
                StartCoroutine(m_CPAccumulator.coAccumulateTo(DigBonusSymbols, true));
                accumulateDigBonus = false;
            }
        }

        protected override List<string> GetAdditionalGenericMessages()
        {
            // Relies on a CPFreeSpinController being registered, which InitializeSpinControllers
            // does on every call.
            return new List<string>{ this.GetSpinController<CPFreeSpinController>().GetFreeSpinMessage() };
        }

        public override void ShowPaytable()
        {
            // The callback runs once the paytable dialog is created and gives it this game's name
            // and view so it can pick its sprites.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "Prefabs/Paytable/PaytableDialogCP", (Dialog d) =>
            {
                var paytableDialog = d.GetComponent<PaytableDialog>();

                paytableDialog.SetSpriteCollection(GameName(), this);
            });
        }

        public override IEnumerator PrepareView()
        {
            // Metadata is read first because SetInitialState, InitializeSpinControllers and the
            // accumulator Setup in BuildGameView all use it.
            CPMetaData = (MetaData) GameManager.GetInstance().GetMetaData();
            DigBonusSymbols = CPMetaData.BonusSymbolCount;

            SetInitialState(CPMetaData.SlotsState);
            InitializeSpinControllers(CPMetaData.SlotsState);

            yield return StartCoroutine(Base_SlotsSubView_PrepareView());
            // BuildMPF sets BG and Map, which the opening animation, FadeReels, TransitionToMap
            // and GameOverCelebration later search for children.
            yield return StartCoroutine(BuildMPF());
            yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, reelsXOffset, reelsYOffset, reelSpacing));
            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

            GenericLoopingMessages.Add("Travel to all 5 planets!");
            // Controllers are activated only after the reels, accumulators and spin button exist,
            // and initialization is reported last.
            ActivateSpinControllers();

            InitializationHasCompleted();
        }

        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            // Replaces any earlier list; both controllers are registered, the normal one is the
            // default, and a non-empty saved FreeSpinState (for example, reopening mid free spins)
            // selects the free-spin controller instead.
            SpinControllers = new List<ISpinController>();
            SlotsSpinController normalSpinController = AddSpinController<CPSlotsSpinController>(slotsState);
            CPFreeSpinController freespinSpinController = AddSpinController<CPFreeSpinController>(slotsState);

            CurrentSpinController = normalSpinController;

            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                CurrentSpinController = freespinSpinController;
            }

            // Adds a new CPSpinCompleteHandler component to this GameObject each time this runs
            // and makes it the active spin-complete handler.
            var completeHandler = gameObject.AddComponent<CPSpinCompleteHandler>();
            completeHandler.Initialize(this);
            SpinCompleteHandler = completeHandler;
        }

        public override void OnViewWillAppear()
        {
            base.OnViewWillAppear();

            // MidGame is checked first; only when it is empty is SectorBonus considered, so a
            // MidGame entry without pending planet choices leaves both flags false.
            if(CPMetaData.MidGame.Count > 0)
            {
                if (CPMetaData.MidGame[0].InBonus.Length > 0 && CPMetaData.MidGame[0].InBonus[0].PossiblePlanetChoices.Length > 0)
                {
                    spinButton.SetButtonEnabledWithColor(false, Color.grey);
                    // Resumes the map with the first saved set of planet choices.
                    StartCoroutine(TransitionToMap(CPMetaData.MidGame[0].InBonus[0].PossiblePlanetChoices[0]));
                    m_isInBonusGame = true;
                }
            }
            else if (CPMetaData.SectorBonus.Count > 0)
            {
                m_willDisplayDialogue = true;
            }
           
            // Always locks here; PlayOpeningAnimation decides whether to release it.
            popsicle.Lock();

            // The spin button is usable only when no free-spin recovery, pending dialog or resumed
            // bonus is in progress.
            spinButton.SetButtonEnabled(!recoveringFreeSpinMode && !m_willDisplayDialogue && !m_isInBonusGame);
            // The back button leaves to the Games menu instead of the default back behaviour.
            ViewManager.GetInstance().GetMainView().SetBackButtonOverride(delegate {EventManager.OnTransitionToMenu("Games", true); }, null, Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));
        }

        public override void OnViewDidAppear()
        {
            base.OnViewDidAppear();
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // The intro music, background scale-up and base opening run strictly in sequence, each
            // awaited before the next.
            SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_introTheme_shrt, 0.5f);
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            yield return StartCoroutine(AnimateMPFToProperScale(BG));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            yield return base.StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
            // Relocks after the base opening. A pending dialog keeps the lock until
            // GameOverCelebration releases it, a resumed bonus keeps it, and otherwise it is
            // released, with OnUnlockView raised only outside free-spin recovery.
            popsicle.Lock();
            if (m_willDisplayDialogue)
            {
                StartCoroutine(ShowGameOverDialog());
            }
            else if(!m_isInBonusGame)
            {
                if (!recoveringFreeSpinMode)
                {
                    popsicle.Unlock();
                    EventManager.OnUnlockView();
                }
                else
                {
                    popsicle.Unlock();
                }
            }
        }

        protected IEnumerator BuildMPF()
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "prefabs/Slots/MPF/CrystalPlanetSlotsBG", prefab =>
            {
                // The background is anchored at the middle centre, 100 units down and 5 along z.
                BG = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, -100f, 5f));
            }, false, false, false, true);
            // Map is a child of the background and is switched on by TransitionToMap; the initial
            // scale set next is animated up by PlayOpeningAnimation.
            Map = BG.transform.Find("Map").gameObject;
            SetInitialMPFScale(BG);
        }

        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // The base reels are built first, then the payline material used by generatePayline
            // and by the highlight colour, then the game accumulator and the loyalty accumulator
            // are added to the sidebar in that order.
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "Materials/CrystalPlanetPayLineMaterial", plMaterial => paylineMaterial = plMaterial, false, false, false, true);
            yield return StartCoroutine(CreateCPAccumulator(sidebarController, accumulator =>
            {
                m_CPAccumulator = accumulator.GetComponent<CPAccumulator>();
                m_CPAccumulator.Setup(CPMetaData);
            }));
            
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, accumulator =>
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }));
        }

        protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320, float height = 340)
        {
            //Do Nothing, no highlight for this game.          
        }

        protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
        {
            // Cleared so the loop below uses the prefab loaded by this call.
            symbolPrefab = null;
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), slotSymbolPrefab, go =>
            {
                symbolPrefab = go;
            }, false, false, false, true);

            for (int reelIndex = 0; reelIndex < numberOfReels; reelIndex++)
            {
                GameObject swGo = new GameObject("SlotReel-" + reelIndex);
                swGo.transform.parent = viewAnchors.middleCenter.transform;
                // Reels are laid out left to right: with reelSpacing 340, reel 2 sits at xOffset +
                // 680.
                swGo.transform.localPosition = new Vector3(xOffset + (reelIndex * reelSpacing), yOffset, 0);
                SlotReel sr = swGo.AddComponent<SlotReel>();

                slotReels[reelIndex] = sr;

                // Each reel receives its own copy of the symbol-index list.
                var symbols = new List<string>(symbolsAtIndexPosition);

                // When saved reel positions are supplied, each reel is rebuilt on its own row of
                // recovered symbol indexes.
                if (recoveredReelsBySymbolIndex != null)
                {
                    sr.CreateReel(this, symbolPrefab, symbols, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex], recoveredReelsBySymbolIndex[reelIndex]);
                }
                else
                {
                    sr.CreateReel(this, symbolPrefab, symbols, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex]);
                }

                // Tracked in viewObjects together with the rest of the view's objects.
                viewObjects.Add(swGo);
            }
        }

        public IEnumerator CreateDoober(GameObject doober, GameObject roundelBurst, Transform parent, Vector3 target)
        {
            doober.transform.parent = parent;
            // Placed at the shared subview-to-main offset that getBonusSymbol computes.
            doober.transform.localPosition = SlotsSubView.subviewToMainOffset;

            // The as cast yields null for any other fly script type, in which case the doober is
            // parented but never started; the coroutine ends at once either way.
            CPDooberFlyScript freeSpinDooberFlyScript = doober.GetComponent<DooberFlyScript>() as CPDooberFlyScript;

            if (freeSpinDooberFlyScript != null)
            {
                StartDoober(freeSpinDooberFlyScript, doober, roundelBurst, target);
            }
            yield break;
        }

        private void StartDoober(DooberFlyScript flyScript, GameObject doober, GameObject roundelBurst, Vector3 target)
        {
            // The flight starts at the doober's world position and ends at the target moved 10
            // units along negative z; the popsicle is passed in with the other parameters.
            flyScript.InitParams(doober.transform.position, target + Vector3.back * 10, Vector3.left * 120f, roundelBurst, popsicle);
        }

        public IEnumerator ShowGameOverDialog()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_MessageAppear);
            // Both dialog buttons get this view's GameObject as their ScalingButton target.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "Prefabs/Slots/MPF/GameOverScreen",
                (Dialog d) =>
                {
                    d.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                    d.okButton.GetComponent<ScalingButton>().targetObject = gameObject;
                });
            yield return new WaitForSeconds(0f);
        }
        
        public void GameOver()
        {
            StartCoroutine(GameOverCelebration());
        }
        
        public IEnumerator GameOverCelebration()
        {
            // Stays 0 when there is no sector bonus; the total is cast to int for both the
            // celebration and the chip claim.
            long totalWinnings = 0;
            if (CPMetaData.SlotsState.SectorBonus != null)
            {
                totalWinnings = CPMetaData.SlotsState.SectorBonus.SectorBonusRoundedUpTotal;
            }
            
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp((int)totalWinnings, 0, "EXPLORATION\nBONUS", false, ViewManager.GetInstance().GetMainView().AddChipClaim((int)totalWinnings)));
            // Two fixed 8-second waits, around the light-speed overlay and sound, follow the
            // celebration, so the claim request goes out at least 16 seconds after the win
            // display.
            yield return new WaitForSeconds(8);
            GameObject ScreenOverlay = BG.transform.Find("AmbientCP/ScreenOverlay").gameObject;
            var Effects = ScreenOverlay.GetComponent<Animator>();
            Effects.Play("MainScreenOverlayLightSpeed");
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_LightSpeedReset);
            yield return new WaitForSeconds(8);
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            // On success the view restores the normal spin button unless autospin is running,
            // re-enables spinning, releases and resets the lock, unlocks the view and clears the
            // local sector bonus.
            DotNetMobileServer.GetInstance().CrystalPlanet_ClaimAndClearSectorPrize((response) =>
            {
                TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
                if (!CurrentSpinController.IsAutoSpinMode())
                {
                    SetNormalSpinButton();
                }
                spinButton.SetButtonEnabled(true);
                popsicle.Unlock();
                popsicle.Reset();
                EventManager.OnUnlockView();
                CPMetaData.SlotsState.SectorBonus = null;
            }, () =>
            {
                //Fail
            });
            // Runs right after the claim request is sent, not when its response arrives.
            if (CurrentSpinController is CPFreeSpinController)
            {
                this.GetSpinController<CPFreeSpinController>().GameOverTapped();
            }
        }
        
        IEnumerator FadeReels()
        {
            
            // Hides the static overlay, waits 5.5 seconds, then turns on the MapTransition child
            // of every symbol on every reel.
            GameObject ScreenFuzz = BG.transform.Find("AmbientCP/ScreenOverlay/Static01").gameObject;
            ScreenFuzz.GetComponent<MeshRenderer>().enabled = false;
            yield return new WaitForSeconds(5.5f);
            foreach (SlotReel _reel in slotReels)
            {
                foreach (SlotSymbolController SSC in _reel.symbolControllers)
                {
                    SSC.transform.FindChild("MapTransition").gameObject.SetActive(true);
                }
            }
        }

        public IEnumerator CreateCPAccumulator(GameSidebarController sidebar, Action<GameObject> accumCallback)
        {
            GameObject accumulatorPrefab = null;
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "Prefabs/Slots/Accumulators/CPAccumulator", prefab =>
            {
                accumulatorPrefab = prefab;
            }, false, false, false, true);
            // Adds the accumulator to the sidebar with an empty label and hands the created object
            // to the caller's callback.
            GameObject accumulatorGO = sidebar.AddSideItem(accumulatorPrefab, string.Empty);
            accumCallback(accumulatorGO);
        }

        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            if (ONLYWINFLAG)
            {
                level = "EPIC";
            }
            // Picks a win sound by level; an unrecognised level plays none but still runs the base
            // celebration. SMALL chooses one of the five consecutive SoundList values from 826,
            // and HUGE and EPIC share one sound.
            switch (level)
            {
                case "SMALL":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), (SoundList) (826 + UnityEngine.Random.Range(0, 5)));
                    break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), (SoundList) (824 + UnityEngine.Random.Range(0, 1)));
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_awardLarge);
                    break;
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_awardLarge);
                    break;
            }
            yield return StartCoroutine(base.Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        public override void generatePayline(IPayLine target, int payline)
        {
            //FLOATING AT THE BOTTOM:
            target.BuildPayLine(-53, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, 20f,-30f, false);
        }

        public List<GameObject> getBonusSymbol(ISpinResult result)
        {
            // Collects the GameObjects of every visible DIGBONUS symbol in the given result; if
            // any step throws, the list gathered so far is returned.
            List<GameObject> pickSymbols = new List<GameObject>();
            try
            {
                // The offset is static on SlotsSubView, so it is measured once, from the symbol at
                // row 1 of reel 2 to the dialog anchor, and then shared with CreateDoober and
                // coHandleBonusHighlights.
                if (SlotsSubView.subviewToMainOffset == Vector3.zero)
                {
                    var SlotsUIItemPrefab = SlotReels[2].getSymbolByLocation(1);
                    var mainViewUIAnchor = ViewManager.GetInstance().GetDialogAnchor();
                    if (mainViewUIAnchor != null)
                    {
                        SlotsSubView.subviewToMainOffset = mainViewUIAnchor.transform.position - SlotsUIItemPrefab.transform.position;
                    }
                }
                for (int i = 0; i < NUMBER_OF_REELS; i++)
                {
                    for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                    {
                        // Result cells hold indexes into symbolsAtIndexPosition; the index is
                        // turned back into a symbol name before it is compared.
                        var symbolName = this.symbolsAtIndexPosition[result.ReelsBySymbolIndex[i][j]];
                        if (symbolName == "DIGBONUS")
                        {
                            pickSymbols.Add(SlotReels[i].getSymbolByLocation(j));
                        }
                    }
                }
            }
            catch
            {

            }
            return pickSymbols;
        }

        /// <summary>
        /// Transitions to the map.
        /// </summary>
        /// <param name="availablePlanets">Available planets.</param>
        private IEnumerator TransitionToMap(int[] availablePlanets)
        {
            // FadeReels runs to completion, about 5.5 seconds, before the view is locked and
            // popups are suppressed.
            spinButton.SetButtonEnabled(false);
            yield return StartCoroutine(this.FadeReels());
            popsicle.Lock();
            EventManager.OnLockView();
            EventManager.OnSuppressPopup(true);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_transitionToBonus_01);
            yield return new WaitForSeconds(1.5f);
            Map.SetActive(true);
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), "prefabs/Slots/MPF/CP_TelevisionFlash", prefab =>
            {
                viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, -100f, 5f));
            }, false, false, false, true);
            // Planet children are named by their number. With availablePlanets {2, 4}, children
            // "2" and "4" are collected and later play Available, and every other child plays
            // Deactivated.
            foreach (Transform t in Map.transform.Find("BG/Planets"))
            {
                bool isAvailable = false;
                foreach (int p in availablePlanets)
                {
                    // Convert.ToInt32 throws on a child name that is not a number.
                    if (Convert.ToInt32(t.gameObject.name) == p)
                    {
                        Planets.Add(t);
                        isAvailable = true;
                    }
                }
                if (!isAvailable)
                {
                    t.Find("PlanetEffects").gameObject.GetComponent<Animator>().Play("Deactivated");
                }
            }
            foreach (Transform t in Planets)
            {
                t.Find("PlanetEffects").gameObject.GetComponent<Animator>().Play("Available");
                // Each available planet gets a BaseButton wired to OnButtonClicked.
                BaseButton newButton = t.gameObject.AddComponent<BaseButton>();
                newButton.ButtonPressedEvent += OnButtonClicked;
            }
            yield return new WaitForSeconds(2f);
            // After two seconds the win effects and paylines from the triggering spin are cleared
            // from behind the map.
            yield return StartCoroutine(EffectsManager.GetInstance().coClearAllEffects());
            ClearPayLines();
        }
        
        public void OnButtonClicked(BaseButton baseButton)
        {
            //Disable buttons right away
            foreach (Transform t in Planets)
            {
                t.GetComponent<BaseButton>().SetButtonEnabled(false);
            }

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_uiClick);
            
            baseButton.gameObject.transform.Find("PlanetEffects").GetComponent<Animator>().Play("PlanetSelected");
            Debug.Log(baseButton.gameObject.name);
            // The chosen planet number is parsed from the tapped object's name; only a successful
            // response moves the view into the bonus game.
            DotNetMobileServer.GetInstance().CP_ChoosePlanet(Convert.ToInt32(baseButton.gameObject.name),  (response) =>
            {
                EventManager.OnTransitionToGame("CrystalPlanet", null, ViewTransition.Type.BONUSGAME_IN);
            }, () =>
            {
                //Fail
            });
        }
        
        public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
        {
            // Waits one frame, then recalculates the shared offset before placing any effect.
            yield return null;
            CalculateOffset();
            for (int i = 0; i < NUMBER_OF_REELS; i++)
            {
                for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                {
                    // Each matching visible cell gets a particle burst, a highlight in the payline
                    // colour and a bounce; the first two are awaited, so cells are handled one
                    // after another.
                    if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        // The particle sits at the symbol's position plus the shared offset,
                        // shifted 5 units left and 50 units down.
                        var offset = SlotsSubView.subviewToMainOffset + Vector3.left * 5f + Vector3.down * 50f;
                        var symbolObj = SlotReels[i].getSymbolByLocation(j);
                        yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coCreateWildParticleEffect(symbolObj.transform.position + offset));
                        yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, i, j, paylineMaterial.color, GameID));
                        EvvaRel.Framework.SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 9, 5f);
                    }
                }
            }
        }
    }
}
