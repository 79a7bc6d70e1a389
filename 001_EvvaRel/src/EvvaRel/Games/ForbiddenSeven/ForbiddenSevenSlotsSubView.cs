/*
 * Runs the view for a 5-reel, 4-row, 40-payline slot game. It loads a background with base and
 * free-spin variants and day and night ambient effects, lays out the reels, and adds game-specific
 * audio, particles and blur overlays to the base spin flow. PrepareView sets things up in a fixed
 * order: state from metadata, reel strips, spin controllers, base preparation, background, game
 * view, spin button, then activation. Free-spin mode is read from the first FreeSpinState entry's
 * NumRemainingFreeSpins in three places: background choice, controller choice and popsicle
 * visibility. Most later lookups go through the mpf background object, so it must exist before the
 * effect and toggle helpers run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.ForbiddenSeven
{
    /// <summary>
    /// Slot sub-view overriding the base hooks for layout, spin stopping, reel-stop audio,
    /// celebrations and free-spin visuals; it holds the background and effect objects it finds or
    /// creates under mpf.
    /// </summary>
    public class ForbiddenSevenSlotsSubView : SlotsSubViewBase
    {
        /// <summary>
        /// Seconds waited in PlayOpeningAnimation between scaling mpf up and running the base
        /// opening animation.
        /// </summary>
        private const float OPENING_ANIMATION_DELAY = 0.25f;
        /// <summary>
        /// Returned by NumReels; it also matches the five BlurredSymbols overlays addressed as 1 to
        /// 5 and the five symbol lists in SetupAvailableSymbolsPerReel.
        /// </summary>
        private const int NUMBER_OF_REELS = 5;
        /// <summary>
        /// Equals the number of entries in GameSymbols (13).
        /// </summary>
        private const int SYMBOLS_PER_REEL = 13;
        /// <summary>
        /// Visible rows per reel, returned by getVisibleSymbolsPerReel. StopSpin and
        /// coHandleBonusHighlights scan this many rows per reel, and four wilds in one stopped reel
        /// is what triggers the stacked-wild burst.
        /// </summary>
        private const int NUMBER_SYMBOLS_PER_REEL = 4;
        /// <summary>
        /// Shown by CreateFreeSpinsMsgs; the \n puts it on two lines.
        /// </summary>
        private const string FREESPIN_MESSAGE = "5X WILDS ADDED\nAFTER EVERY SPIN!";

        // Symbol Height helps make sure we are centering the symbols
        protected const float SYMBOL_HEIGHT = 250;

        // Extra wilds text gameobject references
        // Text that gets displayed in free spins mode
        private GameObject extraWildsPrefabText;
        /// <summary>
        /// Created by CreateFreeSpinsMsgs under the lower-center anchor; hideFreeSpinText slides it
        /// to local y -400 while keeping x and z.
        /// </summary>
        public GameObject extraWildsTextInstance;

        //this token keep track of how many free spins we have/have displayed
        private int freeSpinSymbolsDisplayed;

        /// <summary>
        /// Background root. It is null until BuildMPF loads it, and it serves as the parent for the
        /// game view, the ambient effects and the blur overlay lookups, so BuildMPF must run before
        /// those.
        /// </summary>
        public GameObject mpf;

        //This tracks if FreeSpin has been setup
        public bool freeSpinBGCreated = false;

        //This tracks if we were in free spin mode
        public bool wasInFreeSpinMode = false;

        //Count of the total freeSpins bonus spins
        public int freeSpinsCount;

        //Parents for our environment effects and gameplay elements
        private GameObject baseGameParent;
        /// <summary>
        /// Set from the mpf child named "FreeSpin", paired with baseGameParent from "Standard";
        /// BaseGameActive dereferences both.
        /// </summary>
        private GameObject bonusGameParent;
        /// <summary>
        /// Daytime ambient effect instance; BaseGameActive shows it together with the base
        /// background.
        /// </summary>
        private GameObject daytimeEffectsParent;
        /// <summary>
        /// Nighttime ambient effect instance; BaseGameActive shows it together with the free-spin
        /// background.
        /// </summary>
        private GameObject nighttimeEffectsParent;

        //Used for playing reel sounds
        private string[] ReelIndexSoundArray = { "Forbidden_ReelIndex1", "Forbidden_ReelIndex2", "Forbidden_ReelIndex3", "Forbidden_ReelIndex4", "Forbidden_ReelIndex5", "Forbidden_ReelIndex6", "Forbidden_ReelIndex7", "Forbidden_ReelIndex8" };
        /// <summary>
        /// Indexed by wildSymbolCount - 1, so a reel stopping with n wilds (1 to 4) plays entry n.
        /// </summary>
        private string[] StackedWildSoundArray = { "Forbidden_bonusStack01", "Forbidden_bonusStack02", "Forbidden_bonusStack03", "Forbidden_bonusStack04" };

        // Different awards sound effects
        private string[] AwardSmallSoundArray = { "Forbidden_awardSm01", "Forbidden_awardSm02", "Forbidden_awardSm03", "Forbidden_awardSm04", "Forbidden_awardSm05", "Forbidden_awardSm06" };
        /// <summary>
        /// Picked by AllPaylineLevelCelebration for MEDIUM wins and stopped again by OnSpinStart,
        /// as is AwardSmallSoundArray.
        /// </summary>
        private string[] AwardMediumSoundArray = { "Forbidden_awardMed01", "Forbidden_awardMed02" };

        // won't override PostCreateSetup, so no need to keep track of ElementMaps
        private string[] GameSymbols = {
            "LEMON", "PLUM", "ORANGESEVEN", "FREESPINS", "WATERMELON", "CHERRY", "GREENSEVEN", "ORANGE", "BLUESEVEN", "REDSEVEN", "PURPLESEVEN", "WILD2X", "WILD5X"
        };

        public ForbiddenSevenSlotsSubView() : base()
        {
        }

        /// <summary>
        /// Adds the shared "main" bundle and this game's configured bundle to the base list; the
        /// spin button prefab comes from "main", and the background, effects and sounds come from
        /// the game bundle.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> bundles = base.GetBundleDependencies();
            bundles.AddRange(new List<string> { "main", ConfigManager.Config.GetBundleForGame("ForbiddenSeven") });
            return bundles;
        }

        /// <summary>
        /// Also used to place effects: the anticipation effect and the stacked-wild burst sit 2.5
        /// heights up, which is 625 units with a height of 250.
        /// </summary>
        public override float SymbolHeight()
        {
            return SYMBOL_HEIGHT;
        }

        public override string GameName()
        {
            return "ForbiddenSeven";
        }

        public override int getVisibleSymbolsPerReel()
        {
            return NUMBER_SYMBOLS_PER_REEL;
        }

        protected override int NumReels()
        {
            return NUMBER_OF_REELS;
        }
        protected override void SetupAvailableSymbolsPerReel()
        {
            // Every reel draws from the same 13-symbol list, and SingularSymbols uses that list as
            // well.
            AvailableSymbolsPerReel = new string[][] { GameSymbols, GameSymbols, GameSymbols, GameSymbols, GameSymbols };
            SingularSymbols = GameSymbols;
        }

        public override IEnumerator PrepareView()
        {
            // Forty lines, matching the "Play 40 lines" generic message. The reel x offset and
            // spacing are passed on to BuildGameView.
            NUMBER_OF_PAYLINES = 40;
            reelsXOffset = -700;
            reelSpacing = 350;

            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();

            // Initial state is applied from the metadata's SlotsState before the reel strip config
            // is loaded and the controllers are built from the same state.
            SetInitialState(metaData.SlotsState);

            yield return StartCoroutine(LoadReelStripJsonConfig());

            InitializeSpinControllers(metaData.SlotsState);

            yield return StartCoroutine(Base_SlotsSubView_PrepareView());

            // BuildMPF must complete before BuildGameView because mpf.transform becomes the parent
            // of the game view.
            yield return StartCoroutine(BuildMPF());

            yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));

            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

            // Controllers are activated only after the spin button exists, and
            // InitializationHasCompleted comes last.
            ActivateSpinControllers();

            InitializationHasCompleted();
        }

        //Builds Base or FreeSpin background
        protected IEnumerator BuildMPF()
        {
            // Reads the state through the metaData member rather than the local variable in
            // PrepareView.
            State slotsState = (State)metaData.GetState("SlotsState");

            //Check if we've made the MPF yet
            if (mpf == null)
            {
                // Load-once branch: on later calls mpf is already set, so only the mode toggle
                // below runs. The callback anchors mpf at middle center with zero offset and
                // applies the initial scale that PlayOpeningAnimation later animates.
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "prefabs/Slots/MPF/ForbiddenSevenMPFBG", (prefab) =>
                {
                    mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
                    SetInitialMPFScale(mpf);

                    //Set the parents for the free spin and base game BGs
                    viewObjects.Add(mpf);
                    // Only direct children are scanned; a child with any name other than
                    // "Standard" or "FreeSpin" is ignored.
                    foreach (Transform child in mpf.transform)
                    {
                        if (child.gameObject.name == "Standard")
                        {
                            baseGameParent = child.gameObject;
                        }
                        else if (child.gameObject.name == "FreeSpin")
                        {
                            bonusGameParent = child.gameObject;
                        }
                    }
                }, false, false, false);

                //Create environmental effects
                yield return StartCoroutine(createDaytimeAmbientEffect());
                // Both ambient effects parent themselves to mpf, so they are created only after
                // the load callback has set it.
                yield return StartCoroutine(createNightTimeAmbientEffect());
            }
            //Check if we are in free spins mode
            if ((slotsState.FreeSpinState != null) && (slotsState.FreeSpinState.Length > 0) && (slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0))
            {
                freeSpinBGCreated = true;
                // Shows the FreeSpin background and night effect, hides the blur overlays, resets
                // freeSpinsCount and creates the extra-wilds text.
                BaseGameActive(false);
                stopReflectionSymbols();

                freeSpinsCount = 0;

                CreateFreeSpinsMsgs();
            }
            else
            {
                BaseGameActive(true);
            }
        }

        /// <summary>
        /// Builds both controllers on every call, so SpinControllers always holds a base and a free
        /// controller. The base controller is current unless the same free-spin test as BuildMPF
        /// passes.
        /// </summary>
        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SpinControllers = new List<ISpinController>();

            ForbiddenSevenSlotsSpinController baseController = AddSpinController<ForbiddenSevenSlotsSpinController>(slotsState);
            ForbiddenSevenFreeSpinController freeController = AddSpinController<ForbiddenSevenFreeSpinController>(slotsState);

            CurrentSpinController = baseController;

            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                CurrentSpinController = freeController;
            }

            // setup the spin complete handler
            ForbiddenSevenSpinCompleteHandler spinCompHandler = gameObject.AddComponent<ForbiddenSevenSpinCompleteHandler>();
            // The handler is added as a component on this GameObject and receives this view
            // through Initialize.
            spinCompHandler.Initialize(this);
            SpinCompleteHandler = spinCompHandler;
        }

        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // Runs the base build first; the popsicle, accumulator and payline material steps all
            // come after it.
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            State slotsState = (State)metaData.GetState("SlotsState");

            //Check if popsicle needs to be disabled
            if ((slotsState.FreeSpinState != null) && (slotsState.FreeSpinState.Length > 0) && (slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0))
            {
                // Hidden when the session resumes inside free spins, using the same three-part
                // test.
                popsicle.gameObject.SetActive(false);
            }

            // Create loyalty accumulator
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, (GameObject accumulator) =>
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);

                // Puts the accumulator and all of its children on layer 16.
                Util.SetLayerRecursively(accumulator, 16);
            }, true));

            //Create paylines
            yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "Materials/ForbiddenSevenPayLineMaterial", (plMaterial) =>
            {
                // Stored for generatePayline, which passes it to BuildPayLine.
                paylineMaterial = plMaterial;
            }, false, false, false);
        }

        /// <summary>
        /// Stops reels left to right. bonusSymbols counts earlier reels that showed at least one
        /// FREESPINS symbol; the inner break limits this to one per reel. Once two earlier reels
        /// qualified, each later reel gets a HIT or FAIL anticipation effect and a 2-second wait
        /// before it stops. For example, with bonus on reels 0 and 1, reel 2 is the first to get
        /// one. Bonus detection reads spinResult, while the stop positions come from
        /// reelsBySymbolIndex.
        /// </summary>
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            int bonusSymbols = 0;
            int bonusInReel = 0;

            for (int i = 0; i < slotReels.Length; i++)
            {
                SlotReel sr = slotReels[i];

                for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                {
                    if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel = 1;
                        break;
                    }
                }

                if (bonusSymbols > 1)
                {
                    // 2.5 symbol heights, or 625 units, above the reel's position.
                    Vector3 pos = sr.transform.position + Vector3.up * SymbolHeight() * 2.5f;

                    if (bonusInReel > 0)
                    {
                        // We have a hit!
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GameName(), pos);
                    }
                    else
                    {
                        // We have a fail!
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GameName(), pos);
                    }
                    yield return new WaitForSeconds(2);
                }

                // A reel's own bonus is added only after its anticipation check, so the test
                // covers earlier reels only.
                bonusSymbols += bonusInReel;
                bonusInReel = 0;

                // The reel stop is started but not awaited; the 0.3-second wait staggers
                // successive reels.
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));

                SendStopAlert(i, reelsBySymbolIndex);

                yield return new WaitForSeconds(0.3f);

            }
        }

        /// <summary>
        /// Maps a symbol index to its name and matches it by substring, so any name containing
        /// FREESPINS counts as a bonus.
        /// </summary>
        public override bool IsCardBonus(int index)
        {
            string symbol = symbolsAtIndexPosition[index];

            if (symbol.Contains("FREESPINS"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Used at the end of a freespins set to hide the extra wilds text
        public IEnumerator hideFreeSpinText()
        {
            // Waits 2 seconds, then tweens the text over 0.3 seconds.
            yield return new WaitForSeconds(2f);
            extraWildsTextInstance.transform.localPositionTo((0.3f), new Vector3(extraWildsTextInstance.transform.localPosition.x, -400, extraWildsTextInstance.transform.localPosition.z));
        }

        //Generates a pay line
        public override void generatePayline(IPayLine target, int payline)
        {
            // Passes fixed layout offsets together with the visible row count, the view x offset
            // and the payline material loaded in BuildGameView.
            target.BuildPayLine(-53, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, 0.0f, -30.0f);
        }

        public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
        {
            // Waits one frame before CalculateOffset sets subviewToMainOffset, which positions the
            // effects below.
            yield return null;

            CalculateOffset();

            for (int r = 0; r < slotReels.Length; ++r)
            {
                for (int s = 0; s < getVisibleSymbolsPerReel(); ++s)
                {
                    if (IsCardBonus(spinResult.ReelsBySymbolIndex[r][s]))
                    {
                        GameObject symbolObj = SlotReels[r].getSymbolByLocation(s);

                        // Shifts each particle effect 10 units left and 75 up from the symbol's
                        // converted position.
                        Vector3 offset = subviewToMainOffset + Vector3.left * 10.0f + Vector3.up * 75.0f;

                        if (symbolObj != null)
                        {
                            //Freespins particle effects
                            GameObject wild = SlotsEffectsManager.GetInstance().CreateWildParticleEffect(symbolObj.transform.position + offset);

                            // Expects the wild effect to have a child named "Boxes" with a
                            // ParticleSystem, and replaces its renderer material with the gradient
                            // from Resources.
                            var parSystem = wild.transform.Find("Boxes").GetComponent<ParticleSystem>();
                            parSystem.GetComponent<Renderer>().material = Resources.Load("Materials/Rectangle_Gradient") as Material;

                            // Enables the symbol's first child Animator;
                            // ResetFreeSpinSymbolAnimation disables it again.
                            Animator anim = symbolObj.GetComponentInChildren<Animator>();

                            //Enable animation components of the symbol
                            if (anim != null)
                                anim.enabled = true;

                            // Highlights run one at a time because each is awaited before the next
                            // bonus symbol.
                            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, r, s, new Color(1f, 1f, 1f, 1f), GameID));
                        }
                    }
                }
            }
        }

        public override void OnSpinStart()
        {
            // Silences every win sound that a previous spin's celebration may have started before
            // the spin loops begin.
            SoundManager.GetInstance().StopSoundEffect(SoundList.SFX_xcal_chipwin_big);
            SoundManager.GetInstance().StopSoundEffect(SoundList.SFX_xcal_chipwin_epic);
            SoundManager.GetInstance().StopSoundEffect(SoundList.SFX_xcal_chipwin_med);
            SoundManager.GetInstance().StopSoundEffect(SoundList.SFX_xcal_chipwin_small);

            for (int i = 0; i < AwardMediumSoundArray.Length; i++)
            {
                SoundManager.GetInstance().StopSoundEffect(AwardMediumSoundArray[i]);
            }
            for (int i = 0; i < AwardSmallSoundArray.Length; i++)
            {
                SoundManager.GetInstance().StopSoundEffect(AwardSmallSoundArray[i]);
            }
            SoundManager.GetInstance().StopSoundEffect(SoundList.Forbidden_awardLarge);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_Reelspin_spinButton_only);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_Reelspin_Sequence_noButton);

            // Only in free-spin mode: blur overlays return 0.4 seconds after spin start, and
            // OnIndexedReelStopped hides them reel by reel when wilds land.
            if (CurrentSpinController.IsFreeSpinMode())
            {
                StartCoroutine(delayReflectionSymbolStart());
            }
        }

        //On reel stop play a sound if there's a freespins icon, wild icon, or for each new regular reel
        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            //reinitializing freeSpinSymbolsDisplayed var to zero at the start of evalution
            if (index == 0)
                freeSpinSymbolsDisplayed = 0;

            //checking if the reel has any freespins icons on it; if some, playing the sounds
            if (symbols.Contains("FREESPINS"))
            {
                // freeSpinSymbolsDisplayed counts reels containing FREESPINS and is reset on reel
                // 0. The first two such reels play the symbol sound, and later ones play the
                // flare. For example, bonus on reels 0, 2 and 4 gives sound, sound, flare.
                if (freeSpinSymbolsDisplayed < 2)
                {
                    freeSpinSymbolsDisplayed++;
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_freespinSymbol);
                }
                else if (freeSpinSymbolsDisplayed >= 2)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_freespinSymbolFlare);
                }
            }

            //for every new reel, play a random reel stop sound
            int soundArrayItem = UnityEngine.Random.Range(0, 7);
            // A random reel-stop sound plays for every reel; names are prefixed with "Audio/" to
            // form the bundle path.
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "Audio/" + ReelIndexSoundArray[soundArrayItem]);

            //check if the reel has any wilds; if it does, play a random reel stop audio for each new wild
            //also, if 4 wilds in a reel, create bonus color burst effect
            int wildSymbolCount = 0;
            // Substring match, so WILD2X and WILD5X both count.
            for (int j = 0; j < symbols.Count; j++)
            {
                if (symbols[j].Contains("WILD"))
                    wildSymbolCount++;
            }
            if (wildSymbolCount > 0)
            {
                // For example, 3 wilds play index 2, "Forbidden_bonusStack03". The blur overlay
                // for this reel is then hidden, using numbering from 1.
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "Audio/" + StackedWildSoundArray[wildSymbolCount - 1]);

                //Stop blur effect per reel
                stopReflectionSymbol(index + 1);

                // A reel filled with four wilds gets a burst parented to that reel at local height
                // 625.
                if (wildSymbolCount == 4)
                {
                    // The load is not awaited here, so the burst appears whenever the callback
                    // runs.
                    AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "FX/StackedWilds", (prefab) =>
                    {
                        GameObject burst = GameObject.Instantiate(prefab);
                        burst.transform.parent = slotReels[index].transform;
                        burst.transform.localPosition = new Vector3(0, SymbolHeight() * 2.5f, 0);

                    }, false, false, false);
                }
            }
        }

        public override void OnSpinComplete()
        {
            SoundManager.GetInstance().StopSoundEffect(SoundList.Forbidden_Reelspin_spinButton_only);
            // Ends the two spin loops started in OnSpinStart.
            SoundManager.GetInstance().StopSoundEffect(SoundList.Forbidden_Reelspin_Sequence_noButton);
        }

        // pre-cache custom reel sounds
        protected override void preloadSoundFiles()
        {
            // Caches all eight reel-stop sounds plus the two free-spin symbol sounds from the game
            // bundle.
            for (int i = 0; i < 8; i++)
            {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "Audio/" + ReelIndexSoundArray[i]);
            }
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_freespinSymbol);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_freespinSymbolFlare);
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_introTheme);

            // Intro theme first, then mpf grows from its initial scale, then a 0.25-second pause
            // before the base animation.
            yield return StartCoroutine(AnimateMPFToProperScale(mpf));

            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);

            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
        }

        protected override List<string> GetAdditionalGenericMessages()
        {
            // Game-specific lines added to the base generic message rotation.
            return new List<string> { "Play 40 lines. Press Spin to Play.", "Bet MAX to Win More!", "3 or more Free Spin Symbols Wins Bonus" };
        }

        public override void ShowPaytable()
        {
            // The dialog loads asynchronously; its sprites and game name are set in the callback
            // once it exists.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "prefabs/Paytable/PaytableDialogForbiddenSeven", (d) =>
            {
                PaytableDialog paytableDialog = d.GetComponent<PaytableDialog>();
                paytableDialog.SetSpriteCollection("ForbiddenSeven", this);
                paytableDialog.gameName = "ForbiddenSeven";
            });
        }

        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            // SMALL and MEDIUM pick a random sound from their arrays, and HUGE and EPIC share the
            // large award sound. Any other level string adds no sound, and the base celebration
            // runs in every case.
            switch (level)
            {
                case "SMALL":
                    // The random index is drawn from the array's bounds.
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "Audio/" + AwardSmallSoundArray[UnityEngine.Random.Range(0, AwardSmallSoundArray.Length - 1)]);
                    break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "Audio/" + AwardMediumSoundArray[UnityEngine.Random.Range(0, AwardMediumSoundArray.Length - 1)]);
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_awardLarge);
                    break;
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_awardLarge);
                    break;
            }

            yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        //Remove screen flashes after each spin
        protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320, float height = 340)
        {

        }

        //Create all the messages that display up on screen for information
        public void CreateFreeSpinsMsgs()
        {
            // Each call loads the prefab and creates a new text instance, replacing the stored
            // reference.
            extraWildsPrefabText = Resources.Load("Prefabs/System/CoopText-Orange") as GameObject;

            extraWildsTextInstance = GameObjectUtils.AddAndPosition(extraWildsPrefabText, viewAnchors.lowerCenter.gameObject);
            extraWildsTextInstance.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            // Starts at local y -400 and z -225 under the lower-center anchor.
            extraWildsTextInstance.transform.localPosition = new Vector3(0f, -400, -225);

            tk2dTextMesh extraWildsTextTextMesh = extraWildsTextInstance.GetComponent<tk2dTextMesh>();
            // Text mesh scale is set separately from the transform scale applied above.
            extraWildsTextTextMesh.scale = new Vector3(0.50f, 0.50f, 1f);

            tk2dTextMeshUtils.SetText(extraWildsTextTextMesh, FREESPIN_MESSAGE);
        }

        //disable blur effect on all target symbols
        public void stopReflectionSymbols()
        {
            // Hides overlays 1 through 5, one per reel, named BlurredSymbols1 to BlurredSymbols5
            // under mpf.
            stopReflectionSymbol(1);
            stopReflectionSymbol(2);
            stopReflectionSymbol(3);
            stopReflectionSymbol(4);
            stopReflectionSymbol(5);
        }

        //delayed target symbols with blur effect
        private IEnumerator delayReflectionSymbolStart()
        {
            // 0.4 seconds after spin start in free-spin mode.
            yield return new WaitForSeconds(0.4f);
            startReflectionSymbols();
        }

        //disable target symbols blur v2 effect
        private void stopReflectionSymbol(int symbol)
        {
            // A missing overlay child is skipped without error.
            Transform BlurEffectTarget = mpf.transform.FindChild("BlurredSymbols/BlurredSymbols" + symbol);

            if (BlurEffectTarget != null)
            {
                BlurEffectTarget.gameObject.SetActive(false);
            }
        }

        //enable target symbols blur v2 effect
        private void startReflectionSymbols()
        {
            // Same path lookup as stopReflectionSymbol, but it activates the overlay.
            Action<int> startReflection = x =>
            {
                Transform BlurEffectTarget = mpf.transform.FindChild("BlurredSymbols/BlurredSymbols" + x);

                if (BlurEffectTarget != null)
                {
                    BlurEffectTarget.gameObject.SetActive(true);
                }
            };

            startReflection(1);
            startReflection(2);
            startReflection(3);
            startReflection(4);
            startReflection(5);
        }

        //Create a nighttime ambient effect
        private IEnumerator createNightTimeAmbientEffect()
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "FX/ForbiddenSevenNighttimeAmbient", (prefab) =>
            {
                // Placed under mpf at local origin with unit scale; only this root object is moved
                // to the "SubView" layer.
                prefab = GameObject.Instantiate(prefab);
                prefab.transform.parent = mpf.transform;
                prefab.transform.localPosition = Vector3.zero;
                prefab.transform.localScale = Vector3.one;
                prefab.layer = LayerMask.NameToLayer("SubView");
                nighttimeEffectsParent = prefab;
            }, false, false, false);
        }

        //Create a daytime ambient effect
        private IEnumerator createDaytimeAmbientEffect()
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), "FX/ForbiddenSevenDaytimeAmbient", (prefab) =>
            {
                // Same placement as the night effect, but the layer is left as the prefab has it.
                prefab = GameObject.Instantiate(prefab);
                prefab.transform.parent = mpf.transform;
                prefab.transform.localPosition = Vector3.zero;
                prefab.transform.localScale = Vector3.one;
                daytimeEffectsParent = prefab;
            }, false, false, false);
        }

        //toggles base game version of BG
        public void BaseGameActive(bool active)
        {
            // true shows Standard and the day effect and hides FreeSpin and the night effect;
            // false does the reverse, so each pair is always in the opposite state to the other.
            baseGameParent.SetActive(active);
            daytimeEffectsParent.SetActive(active);
            bonusGameParent.SetActive(!active);
            nighttimeEffectsParent.SetActive(!active);
        }

        private static Dictionary<string, int> symbolLookup = null;

        //used to stop an embedded animator controller on a game symbol
        //useful for killing the animations that get triggered in freespins mode games
        public void ResetFreeSpinSymbolAnimation()
        {
            // Disables the first child Animator of every symbol on every reel, undoing the
            // enabling done in coHandleBonusHighlights.
            foreach (SlotReel reel in slotReels)
            {
                foreach (SlotSymbolController symbolController in reel.symbolControllers)
                {
                    GameObject symbolObject = symbolController.gameObject;
                    Animator symbolAnimator = symbolObject.GetComponentInChildren<Animator>();
                    if (symbolAnimator != null)
                    {
                        symbolAnimator.enabled = false;
                    }
                }
            }
        }
    }
}
