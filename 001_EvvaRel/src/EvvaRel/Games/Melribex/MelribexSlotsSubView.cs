/*
 * Drives the Melribex five-reel slot screen on top of SlotsSubView, supplying its symbol layout
 * per reel, asset bundles, paytable and sound cues, and building its backgrounds, reels and
 * sidebar accumulators. PrepareView fixes the order: state and spin controllers first, then the
 * base view, the background frame kept in mpf, then the reels and accumulators, then the spin
 * button, and activation last. The mpf field set while building is later scaled by
 * PlayOpeningAnimation, which also pays out a bonus left unfinished earlier. Reel-stop callbacks
 * share two flags that track Bonus symbols on reels 1 and 2, so the bell sounds rise as a bonus
 * builds up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network.Models.Games.Tiberius;
using EvvaRel.Audio;

using EaseType = global::GoEaseType;

namespace EvvaRel.Games.Melribex
{
    /**
     * MelribexSlotsSubView
     * 
     * This is the default MELRIBEX game.
     */
    public class MelribexSlotsSubView : SlotsSubView
    {
        /// <summary>
        /// Pause in seconds between scaling the background frame and running the base opening
        /// animation.
        /// </summary>
        private const float OPENING_ANIMATION_DELAY = 0.25f;

        private const float MELRIBEX_REELS_Y_OFFSET = 630f;
        /// <summary>
        /// Five reels, matching the five rows of AvailableSymbolsPerReel; NumReels returns it, and
        /// OnIndexedReelStopped uses it to bound its random reel-stop sound.
        /// </summary>
        private const int NUMBER_OF_REELS = 5;
        private const int SYMBOLS_PER_REEL = 13;
        /// <summary>
        /// Returned by SymbolHeight as the height of one reel symbol.
        /// </summary>
        private const float SYMBOL_HEIGHT = 350f;

        /* The slot MPF*/
        private GameObject mpf;

        // for sounds
        private bool bonus1SymbolDisplayed = false;
        private bool bonus2SymbolDisplayed = false;

        public MelribexSlotsSubView()
        {

        }

        /// <summary>
        /// Appends the shared "main" bundle, which this class loads the spin button and the
        /// recovery dialog from, and the Melribex game bundle to whatever the base view already
        /// lists.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> bundles = base.GetBundleDependencies();
            bundles.AddRange(new List<string> { "main", ConfigManager.Config.GetBundleForGame("Melribex") });
            return bundles;
        }

        /// <summary>
        /// One row per reel index 0 to 4: the plain Bonus symbol can only land on reels 1 and 2,
        /// and WheelBonus, PickBonus and FreeSpinBonus only on reel 3, which matches the reel
        /// checks in OnIndexedReelStopped.
        /// </summary>
        protected override void SetupAvailableSymbolsPerReel()
        {
            // Give available symbols per reel, and show which reels should display them
            AvailableSymbolsPerReel = new string[][]
            {
                new string[] {"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4", "Wild"},
                new string[] {"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4", "Wild", "Bonus"},
                new string[] {"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4", "Wild", "Bonus"},
                new string[] {"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4","Wild","WheelBonus", "PickBonus", "FreeSpinBonus"},
                new string[] {"Minor1","Minor2","Minor3","Minor4","Major1","Major2","Major3","Major4", "Wild"},
            };
        }

        public override string GameName()
        {
            // The same literal is passed to GetBundleForGame and CreateFreeSpinAccumulator
            // throughout this class.
            return "Melribex";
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
            // Starts the reel-spin engine sound when the reels begin; OnIndexedReelStopped stops
            // this loop once reel index 4 halts.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_ny_reelspin_engine02, 0.5f, 0, true, true);
        }

        protected override void preloadSoundFiles()
        {
            // Caches the eight consecutive SoundList values 155 to 162, the same range
            // OnIndexedReelStopped picks its reel-stop sound from, and then the three bonus bells.
            for (int i = 0; i < 8; i++)
            {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),(SoundList)(155 + i));
            }
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_01);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_02);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_03);
        }
        /// <summary>
        /// Called as each reel halts; reel 0 clears both flags for the new spin. A Bonus on reel 1
        /// sets the first flag and plays bell 01; a Bonus on reel 2 sets the second flag and plays
        /// bell 02 only if the first is set. Once both are set, a PickBonus or WheelBonus plays
        /// bell 03, while FreeSpinBonus plays bell 03 on its own and skips the other checks.
        /// Example: Bonus on reels 1 and 2, then PickBonus on reel 3 gives bells 01, 02, 03;
        /// without a Bonus on reel 1, reel 2 stays silent.
        /// </summary>
        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            if (index == 0)
            {
                bonus1SymbolDisplayed = false;
                bonus2SymbolDisplayed = false;
            }
            // Integer Random.Range excludes its upper bound, so with five reels this picks 0 to 7
            // and plays one of SoundList 155 to 162, all cached in preloadSoundFiles.
            int reelSound = UnityEngine.Random.Range(0, NumReels() + 3);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), (SoundList)(155 + reelSound), 1f);

            if (symbols.Contains("FreeSpinBonus"))
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_03, 0.5f);
            }
            else if (bonus1SymbolDisplayed && bonus2SymbolDisplayed)
            {
                if (symbols.Contains("PickBonus"))
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_03, 0.5f);
                }
                else if (symbols.Contains("WheelBonus"))
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_03, 0.5f);
                }
            }
            else if (symbols.Contains("Bonus"))
            {
                if (index == 1)
                {
                    this.bonus1SymbolDisplayed = true;
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_01, 0.5f);
                }
                else if (index == 2 && this.bonus1SymbolDisplayed)
                {
                    this.bonus2SymbolDisplayed = true;
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_bonusreel_bell_02, 0.5f);
                }
            }
            if (index == 4)
            {
                // Reel index 4 is the last of the five, so the engine loop started in OnSpinStart
                // ends here.
                SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_ny_reelspin_engine02);
            }
        }
        public override void OnSpinComplete()
        {

        }

        protected override List<string> GetAdditionalGenericMessages()
        {
            // Requires a MelribexFreeSpinController to have been added in InitializeSpinControllers;
            // the fixed text advertises the wild multiplier in the rotating messages.
            return new List<string> { (GetSpinController<MelribexFreeSpinController>()).GetFreeSpinMessage(), "Win Big with 2X Wild Multiplier" };
        }

        public override IEnumerator PrepareView()
        {
            // Initial state and spin controllers are set up before anything is built, so that
            // BuildGameView can look up the free-spin controller it needs for the accumulator.
            MetaData myMetaData = (MetaData)(GameManager.GetInstance()).GetMetaData();
            SetInitialState(myMetaData.SlotsState);
            InitializeSpinControllers(myMetaData.SlotsState);

            // Do base class prepare first
            yield return StartCoroutine(Base_SlotsSubView_PrepareView());

            // Build the MPF which certain elements (like the reels) might need to get positions from
            yield return StartCoroutine(BuildMPF());

            //  Build the game objects (definied in SlotsSubView)
            yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, reelsXOffset, reelsYOffset, reelSpacing));

            // Create spin button
            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

            // Activiate the current SpinController so the Coroutine gets started.
            ActivateSpinControllers();

            // Call this to broadcast to listeners that initialization has been completed.
            InitializationHasCompleted();
        }
        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            // Rebuilds the list on each call. Both controllers are added; the normal one is
            // current unless the saved state carries a non-empty FreeSpinState, in which case play
            // resumes with the free-spin controller.
            SpinControllers = new List<ISpinController>();

            SlotsSpinController normalSpinController = this.AddSpinController<SlotsSpinController>(slotsState);
            MelribexFreeSpinController freeSpinController = this.AddSpinController<MelribexFreeSpinController>(slotsState);
            CurrentSpinController = normalSpinController;
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                CurrentSpinController = freeSpinController;
            }

            // Each call adds a new DefaultSpinCompleteHandler component to this object,
            // initialised with this view, and makes it the SpinCompleteHandler.
            DefaultSpinCompleteHandler sch = gameObject.AddComponent<DefaultSpinCompleteHandler>();
            sch.Initialize(this);
            SpinCompleteHandler = sch;
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_melribex_music_intro, 0.5f, 0f, 0f, false);

            // mpf is set by BuildMPF during PrepareView, so this has to run after PrepareView has
            // finished.
            yield return StartCoroutine(AnimateMPFToProperScale(mpf));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());

            var metaData = (MetaData)this.metaData;
            // Recovery path: the leftover amount is redeemed from metadata before the dialog
            // appears, and that captured value is reused for the message, the win effect, the chip
            // claim and the server clear.
            if (metaData.HasRemainingBonus())
            {
                int remaining = metaData.RedeemRemainingBonus();
                DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/dialogs/GenericError", delegate (Dialog dialog)
                {
                    dialog.SetOkText(false, "Collect");
                    dialog.SetTitle(false, "BONUS WIN");
                    dialog.SetMessage(false, string.Format("It appears your bonus was unexpectedly interrupted.\nYou WON {0}", remaining), null);
                    // With the close button hidden, the dialog offers only the OK path, which
                    // leads to the payout and the clear call.
                    dialog.closeButton.SetActive(false);
                    dialog.SetOkCallback(delegate (Dialog d)
                    {
                        StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinMedium(remaining, false, ViewManager.GetInstance().GetMainView().AddChipClaim(remaining)));
                        // Reports the paid amount to the server; on success the returned common
                        // data fires its events, and the failure callback does nothing.
                        DotNetMobileServer.GetInstance().MELRIBEX_WheelBonus_Clear(remaining, delegate (BonusGameResultDTO x)
                        {
                            TriggerCommonDtoEvents.TriggerAllEvents(x.Common);
                        }, delegate
                        {
                        });
                    });
                }, DialogManager.DialogTagEnum.None, null, false);
            }
        }

        public override void ShowPaytable()
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Melribex"), "prefabs/Paytable/PaytableDialogMELRIBEX", delegate (Dialog dialog)
            {

            }, DialogManager.DialogTagEnum.None, null, false);
        }

        public override void PlayBonusGame(SlotsBonusComponent bonusGame)
        {
            base.PlayBonusGame(bonusGame);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_melribex_bonus_message, 0.5f, 1f);
        }
        public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
        {
            // Picks one of SoundList 151 to 154 at random, then runs the base payline
            // presentation.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), (SoundList)(151 + UnityEngine.Random.Range(0, 4)), 0.5f);
            yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));
        }
        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            // Only MEDIUM and HUGE get a Melribex sound; every level, those two included, then
            // runs the base celebration.
            switch (level)
            {
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_melribex_award_med, 0.5f);
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_melribex_award_large, 0.5f);
                    break;
                default:
                    break;
            }
            yield return StartCoroutine(base.Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }
        public override void handleFreeSpinInstantSound()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_freespin_accum_instant, 0.5f);
        }
        public override void handleFreeSpinAccumulatedSound()
        {
            // A non-null FreeSpinsTriggerFromAccumulated on the last spin's accumulation component
            // selects the fifth-accumulation sound; otherwise the single-accumulation sound plays.
            State slotsState = (State)this.metaData.GetState("SlotsState");
            AccumulatedFreeSpinsSpinResult res = slotsState.LastSpinResult.getComponent<AccumulatedFreeSpinsSpinResult>();

            if (res.FreeSpinsTriggerFromAccumulated != null)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_freespin_5th_accum, 0.5f);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"),SoundList.SFX_ny_freespin_accum_single, 0.5f);
            }
        }
        protected IEnumerator BuildMPF()
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "prefabs/Slots/MPF/MELRIBEXSlotsBG", delegate (GameObject prefab)
            {
                // The background frame is anchored at the middle centre with a fixed offset, given
                // its starting scale for the opening animation, and tracked both in mpf and in
                // viewObjects.
                this.mpf = this.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-12f, 17f, -50f));
                this.SetInitialMPFScale(this.mpf);
                this.viewObjects.Add(this.mpf);
            }, false, false, false, true);
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "prefabs/Slots/MPF/MELRIBEXReelsBG", delegate (GameObject prefab)
            {
                // The reel backdrop is anchored the same way but is kept in no field.
                this.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, -44f, 10f));
            }, false, false, false, true);
        }

        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // Build a basic game view, including reels, ppoint shine and specialty planes.
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            // Loads the payline material once the base view is built and stores it in
            // paylineMaterial.
            yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("Melribex"), "Materials/MELRIBEXPayLineMaterial", delegate (Material plMaterial)
            {
                this.paylineMaterial = plMaterial;
            }, false, false, false, true);
            // Fetched before the accumulator is built so its callback can seed the display with
            // the controller's freeSpinSymbolsAccumulated count.
            AccumulatedFreeSpinController fsc = GetSpinController<AccumulatedFreeSpinController>();
            yield return StartCoroutine(SlotsAccumulatorFactory.CreateFreeSpinAccumulator("Melribex", this.sidebarController, delegate (GameObject accumulator)
            {
                var textIconAccumulator = accumulator.GetComponent<TextIconAccumulator>();
                // Sets two green tones and an offset for the accumulator's text icon.
                textIconAccumulator.SetColor(new Color(0.32156864f, 0.78039217f, 0f, 1), new Color(0.41960785f, 0.92156863f, 0.03137255f, 1));
                textIconAccumulator.SetOffset(new Vector3(-25, 25, 0));
                textIconAccumulator.SetAccumulation(fsc.freeSpinSymbolsAccumulated);
            }));
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate (GameObject accumulator)
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                // Seeds the loyalty bar with the player's current balance and availability from
                // PlayerProgressManager.
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }, true));
        }

    }
}
