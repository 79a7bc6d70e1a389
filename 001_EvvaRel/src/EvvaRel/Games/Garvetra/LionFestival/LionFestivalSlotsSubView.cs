/*
 * Runs a five-reel slot game whose middle reel holds half-height symbols, adding its own reel
 * layout, win presentation, free-spin visuals, a gong side bar that opens and closes, and a
 * bonus-entry button on top of the framework's SlotsSubView. PrepareView builds everything in a
 * fixed order: background, reels and side items, spin button, then spin controllers. The
 * controllers and the spin-complete handler then call the public coroutines here to show wins and
 * free-spin awards. Win data arrives as a flat PLW array of (payline index, payout, reel mask)
 * triples, and every display path maps payline rows to reel rows through ReelRow. The presentation
 * coroutines share the Skip flag, the symbolsFading list and the coroutainer component: setting
 * Skip ends their loops, and coKillPaylineCycle stops everything running on coroutainer and
 * restores faded symbols.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.LionFestival
{
    /// <summary>
    /// Most members use objects that PrepareView builds (mpf, gong, coroutainer, spinButton, the
    /// side-bar buttons), so they must not be called before PrepareView has finished.
    /// </summary>
    public class LionFestivalSlotsSubView : EvvaRel.Framework.SlotsSubView
    {
        /// <summary>
        /// Root of the instantiated background prefab. The Normal and FreeSpins backgrounds,
        /// FreeSpinsDialogue and WinDialogue are all found under it by name.
        /// </summary>
        public UnityEngine.GameObject mpf;
        public bool freeSpinBGCreated;
        public bool wasInFreeSpinMode;
        public int freeSpinsCount;
        /// <summary>
        /// Side-bar button that leads to the bonus. It is hidden at build time unless the saved
        /// free-spin state has at least 20 spins left, and ToggleBalanceButton shows or hides it
        /// later.
        /// </summary>
        public UnityEngine.GameObject balanceOfFortuneButton;
        /// <summary>
        /// Within this class only ReturnToTheBalance writes this flag, and it sets it to true.
        /// </summary>
        public bool GoToTheBalance;
        /// <summary>
        /// Gong side item created in BuildGameView. Several methods look up its Bar, Bar/Text,
        /// Bar/FrameFill, Edge and SpinsAwarded children by name, so renaming them in the prefab
        /// breaks those lookups.
        /// </summary>
        public UnityEngine.GameObject gong;
        private UnityEngine.GameObject FreeSpinsDialogue;
        private UnityEngine.GameObject FreeSpinsText;
        /// <summary>
        /// True only while AllPaylineLevelCelebration waits on its FX. ShowAllPaylineWin waits for
        /// it to clear, and CyclePaylines keeps wrapping around while it is set.
        /// </summary>
        private bool celebrationsPlaying;
        /// <summary>
        /// FX helper attached to mpf in BuildMPF. Fades, payline drawing and the doober run on it
        /// instead of on this component. That way coKillPaylineCycle and PlayClosingAnimation can
        /// stop all of them with one StopAllCoroutines call without ending this view's own
        /// coroutines.
        /// </summary>
        public FxCoroutainer coroutainer;
        public bool Retriggering;
        /// <summary>
        /// Cleared at each spin start and set by the skip button or after an auto-spin celebration.
        /// CycleBonusSymbols, ShowAllPaylineWin, CyclePaylines and ShowFSPlaque check it to stop
        /// early.
        /// </summary>
        public bool Skip;
        /// <summary>
        /// Set by CreateDoober and cleared either by the skip button or by CleanUpGongEffect two
        /// seconds later, whichever comes first. Both paths test the Unity object before using it,
        /// so the later one does nothing.
        /// </summary>
        private UnityEngine.GameObject doober;
        private LionFestivalDooberFlyScript flyScript;
        /// <summary>
        /// Kept as a prefab only and handed to each five-of-a-kind celebration that
        /// ShowAllPaylineWin spawns.
        /// </summary>
        private UnityEngine.GameObject m_fiveOfAKindFXPrefab;
        /// <summary>
        /// Whether the gong bar is expanded. It changes only at the end of scaleBar, so during the
        /// one-second animation it still holds the previous state.
        /// </summary>
        private bool m_barOpen;
        /// <summary>
        /// Makes a scaleBar call that arrives while another is animating return at once.
        /// </summary>
        private bool m_barIsMoving;
        /// <summary>
        /// Open-state local positions of the bar text and edge, read from the prefab before the
        /// first collapse. GongDong offsets them to get the closed positions.
        /// </summary>
        private UnityEngine.Vector3 m_gongTextPosition;
        private UnityEngine.Vector3 m_edgePosition;
        /// <summary>
        /// Used as the opening delay, as the duration of the gong bar tweens, and as the show/hide
        /// time of the balance button.
        /// </summary>
        private const float OPENING_ANIMATION_DELAY = 0.25f;
        private const int NUMBER_OF_REELS = 5;
        private const int SYMBOLS_PER_REEL = 13;
        private const float SYMBOL_HEIGHT = 328f;
        public const string SYM_FREESPIN = "PAGODA";
        public const string SYM_WILDCARD = "LIONHEAD";
        /// <summary>
        /// Active symbol objects faded for payline or bonus display. The cycle coroutines fill it,
        /// coHandleBonusHighlights uses it to choose which bonus symbols to animate, and
        /// coKillPaylineCycle restores their alpha and empties it.
        /// </summary>
        private List<UnityEngine.GameObject> symbolsFading = new List<UnityEngine.GameObject>();
        /// <summary>
        /// Set when reel 0 stops and cleared by any plain reel-stop sound. Bonus symbols therefore
        /// keep their orchestral hit only while no earlier reel in the same spin has played the
        /// plain stop sound.
        /// </summary>
        private bool playBonusSymbolSound;
        /// <summary>
        /// Latch for PlayBonusGame: once it is true, later calls return immediately.
        /// </summary>
        private bool willGoIntoBonus;
        /// <summary>
        /// Symbol names passed to the five-of-a-kind celebration in ShowAllPaylineWin.
        /// </summary>
        private IList<string> majors = new List<string>(new string[] { "GOLDCOIN", "FIRECRACKER", "LANTERN", "DRUM" });
        protected const string MyRaisedUpMessage = "Play 20 Lines + Xtra Reward. Press Spin";
        /// <summary>
        /// The two formatted entries read "Play 20 Lines. 10 Credit Xtra Reward" and "3 or more
        /// PAGODA wins trigger the Feature". GetAdditionalGenericMessages returns the whole list.
        /// </summary>
        protected List<string> MyLoopingMessages = new List<string>() {
                                string.Format(
                                "Play {0} Lines. 10 Credit Xtra Reward", 20),
                                string.Format(
                                "3 or more {0} wins trigger the Feature",
                                SYM_FREESPIN),
                                "Bet MAX to Win More!"
                                };
        /// <summary>
        /// Symbols that coHandleBonusHighlights highlighted and animated. coKillPaylineCycle
        /// switches their highlight off through the payline effects controller and empties the
        /// list.
        /// </summary>
        private List<UnityEngine.GameObject> animatedSymbols = new List<UnityEngine.GameObject>();

        public LionFestivalSlotsSubView()
        {
        }

        /// <summary>
        /// Adds the shared "main" bundle and the CommonGarvetra and LionFestival game bundles to
        /// the base list, because assets below are loaded from all three.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> list = base.GetBundleDependencies();
            list.AddRange(new List<string>(new string[] { "main", ConfigManager.Config.GetBundleForGame("CommonGarvetra"), ConfigManager.Config.GetBundleForGame("LionFestival") }));
            return list;
        }

        /// <summary>
        /// Payline drawing is done by the game's own LionFestivalPayLine component on this object.
        /// </summary>
        protected override IPayLine AddPaylineComponent()
        {
            return gameObject.AddComponent<LionFestivalPayLine>();
        }

        protected override void SetupAvailableSymbolsPerReel()
        {
            // Reel 0's strip has no LIONHEAD, so the wildcard can only land on reels 1 to 4.
            // OnIndexedReelStopped matches this by ignoring the wildcard when reel 0 stops.
            AvailableSymbolsPerReel = new string[][] {
              new string[] {"J", "Q", "K", "A", "TEN", "NINE", "LANTERN", "GOLDCOIN", SYM_FREESPIN, "FIRECRACKER", "DRUM"},
              new string[] {"J", "Q", "K", "A", "TEN", "NINE", "LANTERN", "GOLDCOIN", SYM_FREESPIN, "FIRECRACKER", "DRUM", SYM_WILDCARD},
              new string[] {"J", "Q", "K", "A", "TEN", "NINE", "LANTERN", "GOLDCOIN", SYM_FREESPIN, "FIRECRACKER", "DRUM", SYM_WILDCARD},
              new string[] {"J", "Q", "K", "A", "TEN", "NINE", "LANTERN", "GOLDCOIN", SYM_FREESPIN, "FIRECRACKER", "DRUM", SYM_WILDCARD},
              new string[] {"J", "Q", "K", "A", "TEN", "NINE", "LANTERN", "GOLDCOIN", SYM_FREESPIN, "FIRECRACKER", "DRUM", SYM_WILDCARD}
            };
        }

        public override string GameName()
        {
            return "LionFestival";
        }

        protected override int NumReels()
        {
            return NUMBER_OF_REELS;
        }

        public override float SymbolWidth()
        {
            // Same value as SYMBOL_HEIGHT, so full-size symbols are square. BuildSlotReels
            // squashes the middle reel's symbols to half height instead.
            return 328f;
        }

        public override float SymbolHeight()
        {
            return SYMBOL_HEIGHT;
        }

        /// <summary>
        /// Closes the gong bar if it is open, switches off the first child of any faded wildcard or
        /// free-spin symbol, and clears Skip so the next spin's presentation runs in full.
        /// </summary>
        public override void OnSpinStart()
        {
            if (m_barOpen)
            {
                GongDong();
            }

            foreach (UnityEngine.GameObject symbol in symbolsFading)
            {
                if (symbol.name.Contains(SYM_WILDCARD) || symbol.name.Contains(SYM_FREESPIN))
                {
                    UnityEngine.Transform bonus = symbol.transform.GetChild(0);

                    if (bonus != null)
                    {
                        bonus.gameObject.SetActive(false);
                    }
                }
            }

            Skip = false;
        }

        protected override void preloadSoundFiles()
        {
            string garvetraBundle = ConfigManager.Config.GetBundleForGame("CommonGarvetra");

            // Caches audio/garvetra_Win_01 through audio/garvetra_Win_24. The loop runs i from 1
            // to 24, and {0:D2} pads to two digits, so i = 7 gives "audio/garvetra_Win_07".
            for (int i = 1; i < 25; i++)
            {
                string winClip = string.Format("audio/garvetra_Win_{0:D2}", i);
                SoundManager.GetInstance().CacheSoundEffect(garvetraBundle, winClip, null);
            }

            SoundManager.GetInstance().CacheSoundEffect(garvetraBundle, SoundList.garvetra_hitP1, null);
            SoundManager.GetInstance().CacheSoundEffect(garvetraBundle, SoundList.garvetra_hitP2, null);
        }

        public override void OnSpinComplete()
        {
        }

        protected override List<string> GetAdditionalGenericMessages()
        {
            return MyLoopingMessages;
        }

        public override void OnPopsicleOpened()
        {
            // Replaces the raised popsicle text with this game's fixed prompt.
            popsicle.SetMessage(MyRaisedUpMessage);
        }

        public override void handleFreeSpinInstantSound()
        {
        }

        public override void handleFreeSpinAccumulatedSound()
        {
        }

        /// <summary>
        /// Order matters. mpf must exist before BuildGameView, which uses it as the render parent
        /// and finds FreeSpinsDialogue under it. CreateSpinButton must run before
        /// InitializeSpinControllers, which writes free-spin text onto spinButton. Controllers are
        /// activated, and initialization is reported, only once the whole view exists.
        /// </summary>
        public override IEnumerator PrepareView()
        {
            reelsXOffset = -709f;
            reelsYOffset = 700f;
            reelSpacing = 359f;
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            SetInitialState(metaData.SlotsState);
            yield return StartCoroutine(Base_SlotsSubView_PrepareView());
            yield return StartCoroutine(BuildMPF());
            yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
            InitializeSpinControllers(metaData.SlotsState);
            ActivateSpinControllers();
            InitializationHasCompleted();
        }

        /// <summary>
        /// Registers the base and free-spin controllers. The base one is current unless the saved
        /// state has a FreeSpinState entry; then the free-spin one takes over and the button shows
        /// "FREE SPINS" with the remaining count of the first entry. The spin-complete handler is
        /// created last and given this view.
        /// </summary>
        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SpinControllers = new List<ISpinController>();
            LionFestivalSlotsSpinController baseSpinController = AddSpinController<LionFestivalSlotsSpinController>(slotsState);
            LionFestivalFreeSpinController freeSpinsController = AddSpinController<LionFestivalFreeSpinController>(slotsState);
            CurrentSpinController = baseSpinController;

            // Tests only for a non-empty FreeSpinState. BuildGameView additionally needs
            // NumRemainingFreeSpins > 0 before switching the background, so an entry with zero
            // spins left still selects the free-spin controller here.
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length != 0)
            {
                CurrentSpinController = freeSpinsController;
                spinButton.SetTypeText("FREE");
                spinButton.SetSpinText("SPINS");
                spinButton.SetAmount(slotsState.FreeSpinState[0].NumRemainingFreeSpins);
            }

            LionFestivalSpinCompleteHandler spinCompleteHandler = gameObject.AddComponent<LionFestivalSpinCompleteHandler>();
            spinCompleteHandler.Initialize(this);
            SpinCompleteHandler = spinCompleteHandler;
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // Waits 0.25 s before the base opening animation.
            yield return new UnityEngine.WaitForSeconds(OPENING_ANIMATION_DELAY);
            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
        }

        public override void ShowPaytable()
        {
            // Opens the paytable dialog from the LionFestival bundle with an empty callback.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("LionFestival"), "prefabs/Paytable/PaytableDialog", (Dialog d) => { }, DialogManager.DialogTagEnum.None, null, false);
        }

        /// <summary>
        /// Turns the spin button into a skip button. It then sends CMSkipButtonPressed, shows only
        /// "SKIP" with no amount, and its label drops to y = -20. DisableSkip restores the message
        /// and moves the label back to y = 20.
        /// </summary>
        public void EnableSkip()
        {
            spinButton.messageName = "CMSkipButtonPressed";
            spinButton.SetTypeText(string.Empty);
            spinButton.SetSpinText("SKIP");
            spinButton.spinText.transform.localPosition = new UnityEngine.Vector3(-8f, -20f, -2f);
            spinButton.amountText.text = string.Empty;
            spinButton.SetButtonEnabled(true);
        }

        public void DisableSkip()
        {
            spinButton.messageName = "SpinButtonPressed";

            // In free-spin mode the button stays disabled and takes the free-spin colour.
            if (CurrentSpinController.IsFreeSpinMode())
            {
                (CurrentSpinController as LionFestivalFreeSpinController).DisableSpinButton();
                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
            }

            spinButton.spinText.transform.localPosition = new UnityEngine.Vector3(-8f, 20f, -2f);
        }

        public override IEnumerator PlayClosingAnimation()
        {
            // The cast depends on the mode, so each controller type's own coroutines are the ones
            // stopped.
            if (!CurrentSpinController.IsFreeSpinMode())
            {
                (CurrentSpinController as LionFestivalSlotsSpinController).StopAllCoroutines();
            }
            else
            {
                (CurrentSpinController as LionFestivalFreeSpinController).StopAllCoroutines();
            }

            // Both FX groups are allowed to finish stopping before the coroutainer is cleared. The
            // extra frame lets the stops settle before the base closing animation.
            yield return coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("WinCelebrations"));
            yield return coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("ReelsFX"));
            coroutainer.StopAllCoroutines();
            yield return null;
            yield return Base_SubViewController_PlayClosingAnimation();
        }

        /// <summary>
        /// Order matters. The button is restored first, then Skip is set so loops exit at their
        /// next check. Chips are refreshed only when the spin paid, the plaque and gong spin count
        /// are hidden, the controller skips its choreography, and the payline cycle is killed last.
        /// </summary>
        public void CMSkipButtonPressed()
        {
            DisableSkip();
            Skip = true;

            if (mostRecentResult.TotalPayout > 0)
            {
                EventManager.OnUpdateChipDisplay(true, true);
            }

            HideFSPlaque();
            gong.transform.Find("SpinsAwarded").gameObject.SetActive(false);

            if (CurrentSpinController.IsFreeSpinMode())
            {
                StartCoroutine((CurrentSpinController as LionFestivalFreeSpinController).SkipCoreography());
            }
            else
            {
                StartCoroutine((CurrentSpinController as LionFestivalSlotsSpinController).SkipCoreography());
                // In base mode a pending bonus game is started right here through the handler.
                if (SpinCompleteHandler.willEnterBonusGame)
                {
                    (SpinCompleteHandler as LionFestivalSpinCompleteHandler).PlayBonusGame();
                }
            }

            // Removes the doober now rather than two seconds later; CleanUpGongEffect then finds
            // nothing to remove.
            if (doober)
            {
                UnityEngine.Object.Destroy(doober);
                doober = null;
            }

            if (flyScript)
            {
                flyScript.CleanUp();
                flyScript = null;
            }

            // Started without waiting, so this handler returns in the same frame.
            StartCoroutine(coKillPaylineCycle());
        }

        protected IEnumerator BuildMPF()
        {
            // Instantiates the background at middle centre with a fixed offset, registers it in
            // viewObjects so it belongs to the view, and attaches the FxCoroutainer that later
            // presentation coroutines run on.
            yield return AssetBundleManager.GetAssetFromBundle<UnityEngine.GameObject>(ConfigManager.Config.GetBundleForGame("LionFestival"), "prefabs/Slots/MPF/LionFestivalSlotsBG",
            (prefab) =>
            {
                mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new UnityEngine.Vector3(-24f, -134f, -50f));
                viewObjects.Add(mpf);
                coroutainer = mpf.AddComponent<FxCoroutainer>();
            });
        }

        protected override IEnumerator BuildGameView(UnityEngine.Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // Runs the base build, then adjusts the reels and adds the gong, loyalty accumulator,
            // balance button, five-of-a-kind FX prefab and payline material. Every side item gets
            // layer 16, the same layer set on the strip button and quest accumulator.
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            if (stripButton != null)
            {
                stripButton.gameObject.SetLayerRecursively(16);
            }

            if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator != null)
            {
                UnityEngine.GameObject questAccumulator = SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator.gameObject;

                if (questAccumulator)
                {
                    questAccumulator.SetLayerRecursively(16);
                }
            }

            // Overrides the even spacing from BuildSlotReels, which with spacing 359 would give x
            // = -709, -350, 9, 368, 727. The last two reels are placed at 362 and 722 instead.
            slotReels[0].transform.localPosition = new UnityEngine.Vector3(-709f, yOffset, 0f);
            slotReels[1].transform.localPosition = new UnityEngine.Vector3(-350f, yOffset, 0f);
            slotReels[2].transform.localPosition = new UnityEngine.Vector3(9f, yOffset, 0f);
            slotReels[3].transform.localPosition = new UnityEngine.Vector3(362f, yOffset, 0f);
            slotReels[4].transform.localPosition = new UnityEngine.Vector3(722f, yOffset, 0f);

            foreach (SlotReel reel in slotReels)
            {
                reel.ReelSpeed = 5000f;
            }

            DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsMetaData = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)metaData.GetState("SlotsState");

            // Only a saved free-spin state with spins left hides the popsicle and shows the
            // free-spin background.
            if (slotsMetaData.FreeSpinState != null && slotsMetaData.FreeSpinState.Length > 0 && slotsMetaData.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                popsicle.gameObject.SetActive(false);
                ToggleFreeSpins(true);
            }

            // ShowFSPlaque, DisplayDigit and HideFSPlaque all depend on these two objects, so the
            // background prefab must contain them.
            FreeSpinsDialogue = mpf.transform.Find("FreeSpinsDialogue").gameObject;
            FreeSpinsText = FreeSpinsDialogue.transform.Find("FreeSpinsNum").gameObject;
            yield return AssetBundleManager.GetAssetFromBundle<UnityEngine.GameObject>(ConfigManager.Config.GetBundleForGame("LionFestival"), "Prefabs/Slots/MPF/LionFestivalGong",
            (prefab) =>
            {
                // The gong's visible x is set to 150 while y and z are kept. Its open text and
                // edge positions are stored first. Then scaleBar with playFX false collapses it
                // without sound or effect: x scale 0, text 370 and edge 498 to the left.
                gong = sidebarController.AddSideItem(prefab, string.Empty);
                gong.GetComponent<HUDItem>().visiblePosition = new UnityEngine.Vector3(150f, gong.transform.localPosition.y, gong.transform.localPosition.z);
                gong.transform.GetComponent<ScalingButton>().targetObject = gameObject;
                gong.name = "Gong";
                m_gongTextPosition = gong.transform.Find("Bar/Text").transform.localPosition;
                m_edgePosition = gong.transform.Find("Edge").transform.localPosition;
                StartCoroutine(scaleBar(new UnityEngine.Vector3(0f, 0.1f, 0.1f), m_gongTextPosition - new UnityEngine.Vector3(370f, 0f, 0f), m_edgePosition - new UnityEngine.Vector3(498f, 0f, 0f), 0f, false));
                gong.SetLayerRecursively(16);
            });
            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, (accumulator) =>
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
                accumulator.SetLayerRecursively(16);
            }, true));

            yield return AssetBundleManager.GetAssetFromBundle<UnityEngine.GameObject>(ConfigManager.Config.GetBundleForGame("LionFestival"), "prefabs/Slots/MPF/LionFestivalBalanceButton",
            (prefab) =>
            {
                // The button and all three of its HUD positions move one unit forward in z, so its
                // show/hide tweens keep the same depth.
                balanceOfFortuneButton = metaSideBarController.AddSideItem(prefab, "CMBalanceButton", null, true);
                balanceOfFortuneButton.transform.localPosition += UnityEngine.Vector3.forward;
                balanceOfFortuneButton.GetComponent<ScalingButton>().targetObject = gameObject;
                HUDItem balanceButton = balanceOfFortuneButton.GetComponent<HUDItem>();
                balanceButton.hidingPosition += UnityEngine.Vector3.forward;
                balanceButton.showingPosition += UnityEngine.Vector3.forward;
                balanceButton.visiblePosition += UnityEngine.Vector3.forward;
                State slotsStateBase = ((MetaData)metaData).SlotsState;

                // Example: 25 spins left keeps the button. A value of 12, or no FreeSpinState at
                // all, removes it from subViewHUDItems and deactivates it until
                // ToggleBalanceButton adds it back.
                if (slotsStateBase.FreeSpinState == null || slotsStateBase.FreeSpinState.Length < 1 ||
                    slotsStateBase.FreeSpinState[0].NumRemainingFreeSpins < 20)
                {
                    if (subViewHUDItems.Contains(balanceButton))
                    {
                        subViewHUDItems.Remove(balanceButton);
                        balanceOfFortuneButton.SetActive(false);
                    }
                }
            });
            // Stored for later use: the five-of-a-kind FX prefab and the payline material, both
            // from the shared CommonGarvetra bundle.
            yield return AssetBundleManager.GetAssetFromBundle<UnityEngine.GameObject>(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "FX/FiveOfAKindEffect",
            (prefab) =>
            {
                m_fiveOfAKindFXPrefab = prefab;
            });
            yield return AssetBundleManager.GetAssetFromBundle<UnityEngine.Material>(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "Materials/GarvetraPayLineMaterial",
            (plMaterial) =>
            {
                paylineMaterial = plMaterial;
            });
        }

        protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
        {
            // Loads the symbol prefab and makes a half-height clone of it for reel 2. Each reel
            // gets its own object under the middle-centre anchor, placed at xOffset + index ·
            // reelSpacing. Symbols come from the recovered indices when given, otherwise from the
            // saved state. The clone is destroyed once every reel is built.
            UnityEngine.GameObject symbolPrefab = null;
            yield return AssetBundleManager.GetAssetFromBundle<UnityEngine.GameObject>(ConfigManager.Config.GetBundleForGame("LionFestival"), slotSymbolPrefab,
            (go) =>
            {
                symbolPrefab = go;
            });
            UnityEngine.GameObject symbolPrefab3x1 = UnityEngine.Object.Instantiate(symbolPrefab);
            // Halving the y scale matches ReelRow, which gives reel 2 twice as many rows.
            symbolPrefab3x1.transform.localScale = new UnityEngine.Vector3(1f, 0.5f, 1f);

            for (int reelIndex = 0; reelIndex < numberOfReels; reelIndex++)
            {
                var swGo = new UnityEngine.GameObject("SlotReel-" + reelIndex);
                var prefabPtr = (reelIndex == 2) ?
                                    symbolPrefab3x1 :
                                    symbolPrefab;

                swGo.transform.parent = viewAnchors.middleCenter.transform;
                swGo.transform.localPosition = new UnityEngine.Vector3(xOffset + (reelIndex * reelSpacing), yOffset, 0f);

                // The LionFestivalSlotReel is stored in slotReels by index, which BuildGameView
                // later repositions.
                SlotReel sr = swGo.AddComponent<LionFestivalSlotReel>();
                slotReels[reelIndex] = sr;

                if (recoveredReelsBySymbolIndex != null)
                {
                    sr.CreateReel(this, prefabPtr,
                        symbolsAtIndexPosition as List<string>,
                        getVisibleSymbolsPerReel(),
                        reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex],
                        recoveredReelsBySymbolIndex[reelIndex]);
                }
                else
                {
                    sr.CreateReel(this, prefabPtr,
                        symbolsAtIndexPosition as List<string>,
                        getVisibleSymbolsPerReel(),
                        reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex],
                        slotsState.ReelsBySymbolIndex[reelIndex]);
                }

                viewObjects.Add(swGo);
            }

            UnityEngine.Object.Destroy(symbolPrefab3x1);
        }


        /// <summary>
        /// The symbol row on reel `reel` for payline row `row`. Reel 2 has twice as many rows:
        /// paylines 0 to 19 use the even row and 20 to 39 the odd row. For example, row 1 maps to row
        /// 2 on payline 5 and to row 3 on payline 25.
        /// </summary>
        public static int ReelRow(int reel, int row, int paylineIndex)
        {
            return reel == 2 ? (paylineIndex < 20 ? row * 2 : (row * 2) + 1) : row;
        }

        public IEnumerator CycleBonusSymbols(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // For each (payline, spins) pair in the first bonus component, walks that payline from
            // reel 0 while the symbols are bonus symbols and fades them. It then flies the doober,
            // shows the spin count on the gong, draws the payline for 2 s and hides it.
            CalculateOffset();
            UnityEngine.GameObject fx = null;

            if (mostRecentResult.BonusComponents.Count == 0)
            {
                yield break;
            }

            // Only the first bonus component is read, and it is cast to
            // InstantFreeSpinsSpinResult.
            InstantFreeSpinsSpinResult instantComponent = mostRecentResult.BonusComponents[0] as InstantFreeSpinsSpinResult;
            int[][] bonusPaylines = instantComponent.FreeSpinsTriggerInstant.PayLineIndexToNumFreeSpins;

            foreach (int[] paylines in bonusPaylines)
            {
                if (Skip)
                {
                    symbolsFading.Clear();
                    yield break;
                }

                // Each entry holds the payline index at [0] and the number of spins awarded at
                // [1].
                int paylineIndex = paylines[0];
                // The trigger's mask is built from its own bonus run below: bit i marks reel i.
                int mask = 0;
                List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineIndex];

                if (mostRecentResult == spinResult)
                {
                    for (int i = 0; i < payLineYValues.Count; i++)
                    {
                        int yy = ReelRow(i, payLineYValues[i], paylineIndex);

                        // The run ends at the first non-bonus symbol. Bonus symbols on reels 0, 1
                        // and 2 followed by a plain one on reel 3 give mask 0b111 = 7 and three
                        // faded symbols.
                        if (!IsBonus(spinResult.ReelsBySymbolIndex[i][yy]))
                        {
                            break;
                        }

                        UnityEngine.GameObject symbolObj = SlotReels[i].getSymbolByLocation(yy).GetComponent<SlotSymbolController>().GetActiveSymbol();
                        symbolsFading.Add(symbolObj);
                        coroutainer.StartCoroutine(FadeSymbol(symbolObj));
                        mask |= 1 << i;
                    }

                    yield return coroutainer.StartCoroutine(CreateDoober());
                    UnityEngine.GameObject spinsText = gong.transform.Find("SpinsAwarded").gameObject;
                    string spriteName = string.Empty;

                    // Only 8, 10 and 15 have number sprites; any other count leaves spriteName
                    // empty.
                    switch (paylines[1])
                    {
                        case 8:
                            spriteName = "Number8";
                            break;
                        case 10:
                            spriteName = "Number10";
                            break;
                        case 15:
                            spriteName = "Number15";
                            break;
                    }

                    spinsText.SetActive(true);

                    tk2dSprite numberSprite =spinsText.transform.Find("Spins").GetComponent<tk2dSprite>();
                    numberSprite.SetSprite(spriteName);

                    yield return coroutainer.StartCoroutine(DrawPayline(paylineIndex, mask, spinResult, true, 0L));
                    yield return new UnityEngine.WaitForSeconds(2f);
                    spinsText.SetActive(false);
                    UnityEngine.Object.Destroy(fx);
                }

                if (mostRecentResult == spinResult)
                {
                    HidePayline(paylineIndex);
                }
            }

            // Waits one more second after the last trigger, then empties symbolsFading.
            yield return new UnityEngine.WaitForSeconds(1f);
            symbolsFading.Clear();
        }

        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            // Claims the total on the main view. A claim ID of int.MinValue is handled by
            // refreshing the chip display directly; any other ID is claimed through the event.
            long claimID = ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings);
            // The celebration is told it is automatic when free spins or auto spin are active.
            LionFestivalWinCelebrations celeb = new LionFestivalWinCelebrations(level, totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode(), claimID, true);
            celeb.winDialoguePrefab = mpf.transform.Find("WinDialogue").gameObject;
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, 0.5f, 0f, true, true, null, null);

            if (claimID == int.MinValue)
            {
                EventManager.OnUpdateChipDisplay(true, true);
            }
            else
            {
                EventManager.OnClaimChips(claimID, false);
            }

            // Raised around the FX so ShowAllPaylineWin and CyclePaylines can wait for the
            // celebration.
            celebrationsPlaying = true;
            yield return FxManager.Instance.SpawnFX(celeb, "WinCelebrations");
            celebrationsPlaying = false;

            // In auto spin that is not about to end, Skip cuts the rest of this spin's
            // presentation short.
            if (CurrentSpinController.IsAutoSpinMode() && !CurrentSpinController.WillExitAutoSpinMode())
            {
                Skip = true;
            }
        }

        public override IEnumerator ShowAllPaylineWin(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // Plays the five-of-a-kind effect first. Then each winning symbol on every paying line
            // is faded, bonus symbols are highlighted, and the win fly-off starts. The method
            // returns after at least 2.5 s and no earlier than the end of any running celebration.
            LionFestivalFiveOfAKindCelebration fx = new LionFestivalFiveOfAKindCelebration(mostRecentResult, m_fiveOfAKindFXPrefab, majors, symbolsAtIndexPosition, slotReels);
            yield return FxManager.Instance.SpawnFX(fx, "ReelsFX");
            int plwIndex = 0;

            while (plwIndex < spinResult.PLW.Length && !Skip)
            {
                int paylineIndex = (int)spinResult.PLW[plwIndex];
                int mask = (int)spinResult.PLW[plwIndex + 2];
                List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineIndex];

                if (mostRecentResult == spinResult)
                {
                    for (int i = 0; i < payLineYValues.Count; i++)
                    {
                        // The lowest mask bit belongs to the current reel. Mask 19 (0b10011) fades
                        // reels 0, 1 and 4, halving to 9, 4, 2, 1 along the way. A symbol already
                        // in symbolsFading, shared by two lines, is faded only once.
                        if (mask % 2 == 1)
                        {
                            int yy = ReelRow(i, payLineYValues[i], paylineIndex);

                            UnityEngine.GameObject symbolObj = SlotReels[i].getSymbolByLocation(yy).GetComponent<SlotSymbolController>().GetActiveSymbol();

                            if (!symbolsFading.Contains(symbolObj))
                            {
                                symbolsFading.Add(symbolObj);
                                coroutainer.StartCoroutine(FadeSymbol(symbolObj));
                                mask--;
                            }
                        }

                        mask /= 2;
                    }
                }

                // Moves to the next (index, payout, mask) triple in PLW.
                plwIndex += 3;
            }

            if (Skip)
            {
                yield break;
            }

            // Bonus highlights are awaited; the fly-off runs alongside the wait below.
            yield return StartCoroutine(coHandleBonusHighlights(spinResult));
            StartCoroutine(ShowWinFlyoff(spinResult.TotalPayout));
            yield return new UnityEngine.WaitForSeconds(2.5f);

            while (celebrationsPlaying)
            {
                yield return null;
            }
        }

        public void ForceSkip()
        {
            // Acts only while the button is in skip mode, so calling it at other times does
            // nothing.
            if (spinButton.messageName == "CMSkipButtonPressed")
            {
                CMSkipButtonPressed();
            }
        }

        /// <summary>
        /// The controllers' payline cycle (StartPaylineCycle) runs this game's own cycle, which ends
        /// after one pass when a bonus game follows.
        /// </summary>
        protected override IEnumerator CyclePaylinesBase(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            return CyclePaylines((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult)spinResult);
        }

        protected override IEnumerator CyclePaylines(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
        {
            // Returns at once if the spin paid nothing, if a newer result is already showing, or
            // if a blocking bonus is running. Otherwise it shows each winning line for 2 s while
            // cyclePayLines is set and Skip is clear.
            bool loopedOnce = false;

            if (spinResult.TotalPayout == 0 || mostRecentResult != spinResult)
            {
                yield break;
            }

            if (blockingBonusInProgress)
            {
                yield break;
            }

            int plwIndex = 0;

            while (cyclePayLines && !Skip)
            {
                int paylineIndex = (int)spinResult.PLW[plwIndex];
                long paylinePayout = spinResult.PLW[plwIndex + 1];
                int mask = (int)spinResult.PLW[plwIndex + 2];
                List<List<int>> slotsPaylines = GameManager.GetInstance().GetMetaData().GetSlotPaylines();

                // A payline with no row data still advances plwIndex below, without a wait.
                if (slotsPaylines != null && slotsPaylines[paylineIndex] != null)
                {
                    List<int> payLineYValues = slotsPaylines[paylineIndex];

                    if (mostRecentResult == spinResult)
                    {
                        for (int i = 0; i < payLineYValues.Count; i++)
                        {
                            if (mask % 2 == 1)
                            {
                                int yy = ReelRow(i, payLineYValues[i], paylineIndex);

                                UnityEngine.GameObject symbolObj = SlotReels[i].getSymbolByLocation(yy).GetComponent<SlotSymbolController>().GetActiveSymbol();
                                symbolsFading.Add(symbolObj);
                                coroutainer.StartCoroutine(FadeSymbol(symbolObj));
                                mask--;
                            }

                            mask /= 2;
                        }

                        // The line is drawn once its symbols start fading, then held for 2 s
                        // before it is hidden.
                        yield return coroutainer.StartCoroutine(DrawPayline(spinResult.TotalPayout, paylineIndex, paylinePayout, mask, spinResult));
                    }

                    yield return new UnityEngine.WaitForSeconds(2f);
                }

                if (mostRecentResult == spinResult)
                {
                    HidePayline(paylineIndex);
                    plwIndex += 3;

                    if (!loopedOnce)
                    {
                        loopedOnce = plwIndex >= spinResult.PLW.Length;
                    }

                    // In plain manual base play, or while a celebration runs, the index wraps and
                    // cycling continues. Otherwise it stops after one full pass. With two winning
                    // lines (PLW length 6), plwIndex goes 3, then 6 with loopedOnce set. Manual
                    // play wraps it to 0; free spins clear cyclePayLines.
                    if ((!SpinCompleteHandler.willEnterBonusGame && !CurrentSpinController.IsFreeSpinMode() && (!CurrentSpinController.IsAutoSpinMode() || CurrentSpinController.WillExitAutoSpinMode())) || celebrationsPlaying)
                    {
                        plwIndex %= spinResult.PLW.Length;
                    }
                    else if (loopedOnce)
                    {
                        cyclePayLines = false;
                    }
                }
            }

            yield return null;
        }

        /// <summary>
        /// Positions the digit objects for the number's length, then fades in its digits from
        /// highest to lowest. Example: 15 puts Tens at x = -55 and Ones at x = 55, then shows "1"
        /// and "5".
        /// </summary>
        private IEnumerator DisplaySpinsAwarded(int freeSpinsAwarded)
        {
            string numText = freeSpinsAwarded.ToString();
            int digits = numText.Length;

            // For three digits only Tens and Ones move (to 0 and 109); Hundreds keeps its prefab
            // position.
            if (digits == 3)
            {
                UnityEngine.GameObject text = FreeSpinsText.transform.Find("Tens").gameObject;
                text.transform.localPosition = new UnityEngine.Vector3(-0f, 0f, text.transform.localPosition.z);
                text = FreeSpinsText.transform.Find("Ones").gameObject;
                text.transform.localPosition = new UnityEngine.Vector3(109f, 0f, text.transform.localPosition.z);
            }
            else if (digits == 2)
            {
                UnityEngine.GameObject text = FreeSpinsText.transform.Find("Tens").gameObject;
                text.transform.localPosition = new UnityEngine.Vector3(-55f, 0f, text.transform.localPosition.z);
                text = FreeSpinsText.transform.Find("Ones").gameObject;
                text.transform.localPosition = new UnityEngine.Vector3(55f, 0f, text.transform.localPosition.z);
            }
            else if (digits == 1)
            {
                UnityEngine.GameObject text = FreeSpinsText.transform.Find("Ones").gameObject;
                text.transform.localPosition = new UnityEngine.Vector3(0f, 0f, text.transform.localPosition.z);
            }

            if (digits > 2)
            {
                yield return StartCoroutine(DisplayDigit("Hundreds", numText[digits - 3].ToString()));
            }

            if (digits > 1)
            {
                yield return StartCoroutine(DisplayDigit("Tens", numText[digits - 2].ToString()));
            }

            yield return StartCoroutine(DisplayDigit("Ones", numText[digits - 1].ToString()));
        }

        /// <summary>
        /// Shows one digit object. The material alpha is set to 0 before the text is written, then
        /// the object scales to 1 and the text mesh fades to full alpha over 0.5 s.
        /// </summary>
        private IEnumerator DisplayDigit(string prefab, string value)
        {
            UnityEngine.GameObject numText = FreeSpinsText.transform.Find(prefab).gameObject;
            numText.SetActive(true);
            numText.GetComponent<UnityEngine.Renderer>().material.SetFloat("_Alpha", 0f);
            numText.GetComponent<tk2dTextMesh>().text = value;
            numText.transform.scaleTo(0.5f, 1f, false);
            yield return StartCoroutine(AlphaTo(numText.GetComponent<tk2dTextMesh>(), 1f, 0.5f, 0f));
        }

        /// <summary>
        /// Plays the feature sound, pops the plaque up from scale 0.01, reveals the count, and
        /// shrinks and hides it about 3.4 s later. Skip is checked only at the start, so a plaque
        /// already showing runs to the end unless CMSkipButtonPressed hides it.
        /// </summary>
        public IEnumerator ShowFSPlaque(int freeSpinsAwarded)
        {
            if (Skip)
            {
                yield break;
            }

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_FeatureTrigger, 0.5f, 0f, false, true, null, null);
            FreeSpinsDialogue.SetActive(true);
            FreeSpinsDialogue.transform.localScale = UnityEngine.Vector3.one * 0.01f;
            FreeSpinsDialogue.transform.scaleTo(0.75f, 1f, false);
            yield return new UnityEngine.WaitForSeconds(1f);
            yield return StartCoroutine(DisplaySpinsAwarded(freeSpinsAwarded));
            yield return new UnityEngine.WaitForSeconds(1f);
            FreeSpinsDialogue.transform.scaleTo(0.4f, 0.01f, false);
            yield return new UnityEngine.WaitForSeconds(0.4f);
            HideFSPlaque();
        }

        public void HideFSPlaque()
        {
            foreach (UnityEngine.Transform t in FreeSpinsText.transform)
            {
                // Resetting each digit to scale 1.5 makes DisplayDigit's tween to 1 shrink it into
                // place next time.
                t.transform.localScale = new UnityEngine.Vector3(1.5f, 1.5f, 1f);
                t.gameObject.SetActive(false);
            }

            FreeSpinsDialogue.SetActive(false);
        }

        /// <summary>
        /// Toggles the gong bar. Closing uses scale (0, 0.1, 0.1) with text 370 and edge 490 to the
        /// left, fading the text out. Opening restores the stored positions at full scale and
        /// alpha.
        /// </summary>
        public void GongDong()
        {
            UnityEngine.Vector3 scale;
            UnityEngine.Vector3 textPos;
            UnityEngine.Vector3 edgePos;
            float textAlpha;

            if (m_barOpen)
            {
                scale = new UnityEngine.Vector3(0f, 0.1f, 0.1f);
                textPos = new UnityEngine.Vector3(m_gongTextPosition.x - 370f, m_gongTextPosition.y, m_gongTextPosition.z);
                edgePos = new UnityEngine.Vector3(m_edgePosition.x - 490f, m_edgePosition.y, m_edgePosition.z);
                textAlpha = 0f;
            }
            else
            {
                scale = UnityEngine.Vector3.one;
                textPos = m_gongTextPosition;
                edgePos = m_edgePosition;
                textAlpha = 1f;
            }

            StartCoroutine(scaleBar(scale, textPos, edgePos, textAlpha));
        }

        /// <summary>
        /// Plays the gong sound, shake and effect (when playFX is set), then tweens the edge, bar,
        /// frame fill, text position and text alpha together. After 1 s it records whether the bar
        /// is now open, removes the effect and re-enables the gong button.
        /// </summary>
        private IEnumerator scaleBar(UnityEngine.Vector3 scale, UnityEngine.Vector3 textPos, UnityEngine.Vector3 edgePos, float textAlpha, bool playFX = true)
        {
            if (m_barIsMoving)
            {
                yield break;
            }
            // The gong button is disabled before the FX load, so presses cannot start another
            // toggle while this one runs.
            gong.GetComponent<ScalingButton>().SetButtonEnabled(false);
            UnityEngine.GameObject gongFX = null;

            if (playFX)
            {
                yield return AssetBundleManager.GetAssetFromBundle<UnityEngine.GameObject>(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "FX/GongEffect",
                (prefab) =>
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_Gong, 0.5f, 0f, false, true, null, null);
                    StartCoroutine(GongShakeFX(gong));
                    gongFX = UnityEngine.Object.Instantiate(prefab);
                    gongFX.transform.parent = gong.transform;
                    gongFX.transform.localPosition = UnityEngine.Vector3.zero;
                });
            }

            m_barIsMoving = true;
            UnityEngine.GameObject bar = gong.transform.Find("Bar").gameObject;
            UnityEngine.GameObject text = bar.transform.Find("Text").gameObject;
            UnityEngine.GameObject edge = gong.transform.Find("Edge").gameObject;
            edge.transform.localPositionTo(OPENING_ANIMATION_DELAY, edgePos);
            Go.to(edge.GetComponent<tk2dSprite>(), OPENING_ANIMATION_DELAY, new GoTweenConfig().vector3Prop("scale", new UnityEngine.Vector3(1f, scale.y, scale.z), false));
            Go.to(bar.GetComponent<tk2dSlicedSprite>(), OPENING_ANIMATION_DELAY, new GoTweenConfig().vector3Prop("scale", scale));
            // The frame fill takes 0.24 s when opening and 0.26 s when closing, against 0.25 s for
            // the bar.
            Go.to(bar.transform.Find("FrameFill").GetComponent<tk2dSlicedSprite>(), scale == UnityEngine.Vector3.one ? 0.24f : 0.26f, new GoTweenConfig().vector3Prop("scale", scale));
            text.transform.localPositionTo(OPENING_ANIMATION_DELAY, textPos);
            // The text alpha changes over 0.025 s, after a 0.15 s delay.
            StartCoroutine(AlphaTo(text.GetComponent<tk2dTextMesh>(), textAlpha, 0.025f, 0.15f));
            yield return new UnityEngine.WaitForSeconds(1f);
            m_barOpen = scale == UnityEngine.Vector3.one;
            m_barIsMoving = false;

            if (gongFX)
            {
                UnityEngine.Object.Destroy(gongFX);
            }

            gong.GetComponent<ScalingButton>().SetButtonEnabled(true);
        }

        /// <summary>
        /// Six 0.05 s scale tweens that alternate around 1 with a shrinking swing: 1.06, 0.95,
        /// 1.04, 0.97, 1.02, 0.99. After the last step the scale is snapped back to exactly 1.
        /// </summary>
        private IEnumerator GongShakeFX(UnityEngine.GameObject target)
        {
            for (int i = 0; i < 6; i++)
            {
                target.transform.scaleTo(0.05f, (i % 2 == 0 ? 1.06f - 0.01f * i : 0.94f + 0.01f * i), false);
                yield return new UnityEngine.WaitForSeconds(0.05f);
            }

            target.transform.localScale = UnityEngine.Vector3.one;
            yield return null;
        }

        /// <summary>
        /// Loads the doober and gong-effect prefabs in one request. The doober is anchored at
        /// middle centre, reparented to the gong, shrunk to 0.1 and tilted to 340°. The effect
        /// prefab goes to the fly script rather than being instantiated here.
        /// </summary>
        private IEnumerator CreateDoober()
        {
            UnityEngine.GameObject gongFX = null;
            yield return AssetBundleManager.GetAssetsFromBundle<UnityEngine.GameObject>(
                ConfigManager.Config.GetBundleForGame("LionFestival"),
                new List<string>() { "Prefabs/Slots/MPF/LFDoober", "FX/GongEffect" },
                (prefabs) =>
                {
                    doober = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(prefabs[0], NinePointAnchor.Location.MiddleCenter);
                    gongFX = prefabs[1];
                    doober.transform.localScale = new UnityEngine.Vector3(0.1f, 0.1f, 0.1f);
                    doober.transform.parent = gong.transform;
                    doober.transform.rotation = UnityEngine.Quaternion.Euler(0f, 0f, 340f);
                    flyScript = doober.GetComponent<LionFestivalDooberFlyScript>();
                });

            yield return coroutainer.StartCoroutine(StartDoober(doober, gongFX, flyScript));
        }

        private IEnumerator StartDoober(UnityEngine.GameObject doober, UnityEngine.GameObject gongFX, LionFestivalDooberFlyScript flyScript)
        {
            // Grows the doober toward scale 1.5, then points the fly script at the gong with a
            // 120-unit left offset. The caller waits about 1.1 s in total.
            doober.transform.scaleTo(0.1f, 1.5f);
            yield return new UnityEngine.WaitForSeconds(0.1f);
            flyScript.InitParams(gong, UnityEngine.Vector3.left * 120f, gongFX, null);
            // Runs on this component, not on coroutainer, so coKillPaylineCycle does not cancel
            // this cleanup.
            StartCoroutine(CleanUpGongEffect());
            yield return new UnityEngine.WaitForSeconds(1f);
        }

        private IEnumerator CleanUpGongEffect()
        {
            yield return new UnityEngine.WaitForSeconds(2f);

            if (doober)
            {
                UnityEngine.Object.Destroy(doober);
                doober = null;
            }

            if (flyScript)
            {
                flyScript.CleanUp();
                flyScript = null;
            }
        }

        /// <summary>
        /// Chooses the sound for a reel that has just stopped: an orchestral scatter hit for a
        /// qualifying bonus symbol, otherwise the plain stop sound panned by reel position.
        /// </summary>
        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {

            if (index == 0)
            {
                playBonusSymbolSound = true;
            }
    
            // A wildcard on reel 0 does not count here.
            if (symbols.Contains(SYM_FREESPIN) || (symbols.Contains(SYM_WILDCARD) && index > 0))
            {
                if (playBonusSymbolSound)
                {
                    // Reels 0 and 1 play the hit at once. From reel 2 on, the hit plays only if a
                    // winning line of the last spin result passes this reel at a position accepted
                    // by BonusSymbolInPayline.
                    if (index > 1)
                    {
                        MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();

                        for (int j = 0; j < metaData.SlotsState.LastSpinResult.PLW.Length; j += 3)
                        {
                            int payLineIndex = (int)metaData.SlotsState.LastSpinResult.PLW[j];

                            // Valid payline indices are 0 to 39. A larger one logs an error and
                            // returns with no sound at all.
                            if (payLineIndex > 39)
                            {
                                System.Diagnostics.Trace.TraceError("Payline Index out of range.  Value: " + payLineIndex);
                                return;
                            }

                            int mask = (int)metaData.SlotsState.LastSpinResult.PLW[j + 2];

                            // Halving the mask index times moves this reel's bit to bit 0. For
                            // reel 3 and mask 15, three halvings leave 1.
                            for (int i = 0; i < index; i++)
                            {
                                mask /= 2;
                            }

                            List<int> payLineYValues = metaData.GetSlotPaylines()[payLineIndex];
                            payLineYValues = Enumerable.ToList(Enumerable.Select(payLineYValues, x => 2 - x));

                            for (int symbolIndex = 0; symbolIndex < symbols.Count; symbolIndex++)
                            {
                                if (BonusSymbolInPayline(index, payLineIndex, mask, symbolIndex))
                                {
                                    // The clip is numbered by reel, so reel index 2 plays
                                    // "audio/garvetra_ScatterOrchHit03".
                                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_ScatterOrchHit0" + (index + 1), 0.5f, 0.1f, false, true, null, null);
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_ScatterOrchHit0" + (index + 1), 0.5f, 0.1f, false, true, null, null);
                        return;
                    }
                }
            }

            // Pans from left to right across the reels: index 0 gives (-0.5 + 0) · 2 = -1, index 2
            // gives 0, index 4 gives 1. StopSpin resets the pan to 0 afterwards.
            SoundManager.GetInstance().GetComponent<UnityEngine.AudioSource>().panStereo = (-0.5f + (((float)index) / (NumReels() - 1))) * 2.0f;
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_ReelStop, 0.5f, 0.1f, false, true, SoundManager.GetInstance().GetComponent<UnityEngine.AudioSource>(), null);
            playBonusSymbolSound = false;
        }

        private bool BonusSymbolInPayline(int index, int payLineIndex, int mask, int symbolIndex)
        {
            // Rows are mirrored as 2 - row, so payline row 0 matches symbolIndex 2. The result is
            // true only when the mirrored row on reel index equals symbolIndex and the lowest mask
            // bit is set.
            List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineIndex];
            payLineYValues = Enumerable.ToList(Enumerable.Select(payLineYValues, x => 2 - x));

            if ((payLineYValues[index] == symbolIndex) && (mask % 2 == 1))
            {
                return true;
            }

            return false;
        }

        public override bool IsCardBonus(int index)
        {
            // Same test as IsBonus. The index selects a name from symbolsAtIndexPosition, not a
            // reel row.
            string symbol = symbolsAtIndexPosition[index];
            return symbol.Contains(SYM_WILDCARD) || symbol.Contains(SYM_FREESPIN);
        }

        public override IEnumerator coHandleBonusHighlights(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // Waits one frame, then highlights each bonus symbol in the result and restarts its
            // sprite animators from frame 1. Only symbols whose slot is the parent of a faded
            // symbol are included.
            yield return null;
            CalculateOffset();
            // The query is deferred, so each Contains re-reads symbolsFading as it is at that
            // moment.
            IEnumerable<UnityEngine.GameObject> PLsymbols = Enumerable.Select(symbolsFading, x => x.transform.parent.gameObject);

            for (int reelIndex = 0; reelIndex < NUMBER_OF_REELS; reelIndex++)
            {
                for (int symIndex = 0; symIndex < Enumerable.Count(spinResult.ReelsBySymbolIndex[reelIndex]); symIndex++)
                {
                    if (IsCardBonus(spinResult.ReelsBySymbolIndex[reelIndex][symIndex]))
                    {
                        UnityEngine.GameObject symbolObj = SlotReels[reelIndex].getSymbolByLocation(symIndex);

                        if (Enumerable.Contains(PLsymbols, symbolObj))
                        {
                            SlotsEffectsManager.GetInstance().HighLightSymbol(symbolObj);
                            tk2dSpriteAnimator[] animators = symbolObj.transform.GetComponentsInChildren<tk2dSpriteAnimator>();

                            foreach (tk2dSpriteAnimator anim in animators)
                            {
                                anim.PlayFromFrame(1);
                            }

                            animatedSymbols.Add(symbolObj);
                        }
                    }
                }
            }
        }

        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // Stops the reels one after another with VariableReelStopTime between them (the wait
            // also follows the last reel), alerting each reel as it starts stopping. Pan returns
            // to centre afterwards.
            int reelIndex = 0;

            while (reelIndex < slotReels.Length)
            {
                SlotReel sr = slotReels[reelIndex];
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[reelIndex]));
                SendStopAlert(reelIndex, reelsBySymbolIndex);
                yield return new UnityEngine.WaitForSeconds(CurrentSpinController.VariableReelStopTime);
                reelIndex++;
            }

            SoundManager.GetInstance().GetComponent<UnityEngine.AudioSource>().panStereo = 0;
        }

        public override IEnumerator coKillPaylineCycle()
        {
            // Stops every fade, payline drawing and doober step on coroutainer, then asks both FX
            // groups to stop without waiting for them.
            coroutainer.StopAllCoroutines();
            coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("WinCelebrations"));
            coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("ReelsFX"));

            foreach (UnityEngine.GameObject sym in symbolsFading)
            {
                tk2dSprite[] tk2dSpritesCmpt = sym.GetComponentsInChildren<tk2dSprite>();

                foreach (tk2dSprite cmpt in tk2dSpritesCmpt)
                {
                    // Restores full alpha on every sprite of each faded symbol, undoing FadeSymbol
                    // and Fade.
                    cmpt.AlphaTo(1f);
                }
            }

            symbolsFading.Clear();


            foreach (UnityEngine.GameObject obj in animatedSymbols)
            {
                SlotsEffectsManager.GetInstance().PayLineEffectsCtrller.ActiveWhenHighlit(obj, false, null);
            }

            animatedSymbols.Clear();
            yield return StartCoroutine(Base_SlotsSubView_coKillPaylineCycle());
        }

        public List<UnityEngine.GameObject> GetViewObjects()
        {
            // Returns the view's own list object, so changes made through it affect the view.
            return viewObjects;
        }

        protected override IEnumerator SpinResultHelper(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // The flag must be set before the cycle starts, or CyclePaylines would exit at once.
            // Starting it by name lets Unity's StopCoroutine("CyclePaylines") stop it.
            cyclePayLines = true;
            yield return StartCoroutine("CyclePaylines", spinResult);
        }

        /// <summary>
        /// The free-spin symbol counts as a bonus symbol here, together with the
        /// wildcard.
        /// </summary>
        public bool IsBonus(int index)
        {
            string symbol = symbolsAtIndexPosition[index];

            if (symbol.Contains(SYM_FREESPIN) || symbol.Contains(SYM_WILDCARD))
            {
                return true;
            }

            return false;
        }

        private IEnumerator FadeSymbol(UnityEngine.GameObject sym)
        {
            // Compares names exactly, unlike the Contains checks elsewhere. Wildcard and free-spin
            // symbols hide only the sprites under their Symbol child. Other symbols blink through
            // Fade. Either way the method returns after 0.65 s while the tweens carry on under
            // coroutainer.
            if (sym.name == SYM_WILDCARD || sym.name == SYM_FREESPIN)
            {
                tk2dSprite[] tk2dSpritesCmpt = sym.transform.Find("Symbol").gameObject.GetComponentsInChildren<tk2dSprite>();

                foreach (tk2dSprite cmpt in tk2dSpritesCmpt)
                {
                    coroutainer.StartCoroutine(cmpt.AlphaTweenTo(0f, 0f));
                }

                yield return new UnityEngine.WaitForSeconds(0.65f);
            }
            else
            {
                tk2dSprite[] tk2dSpritesCmpt = sym.GetComponentsInChildren<tk2dSprite>();

                foreach (tk2dSprite cmpt in tk2dSpritesCmpt)
                {
                    coroutainer.StartCoroutine(Fade(cmpt));
                }

                yield return new UnityEngine.WaitForSeconds(0.65f);
            }
        }

        private IEnumerator Fade(tk2dSprite cmpt)
        {
            // Two dips to alpha 0 and back to 1, with waits of 0.05, 0.1, 0.2, 0.1 and 0.2 s
            // around four 0.35-argument tweens.
            yield return new UnityEngine.WaitForSeconds(0.05f);
            yield return coroutainer.StartCoroutine(cmpt.AlphaTweenTo(0f, 0.35f));
            yield return new UnityEngine.WaitForSeconds(0.1f);
            yield return coroutainer.StartCoroutine(cmpt.AlphaTweenTo(1f, 0.35f));
            yield return new UnityEngine.WaitForSeconds(0.2f);
            yield return coroutainer.StartCoroutine(cmpt.AlphaTweenTo(0f, 0.35f));
            yield return new UnityEngine.WaitForSeconds(0.1f);
            yield return coroutainer.StartCoroutine(cmpt.AlphaTweenTo(1f, 0.35f));
            yield return new UnityEngine.WaitForSeconds(0.2f);
        }

        public override void PlayBonusGame(SlotsBonusComponent bonusGame)
        {
            // Only the first call goes ahead: it stops auto spin, resets the button label, and on
            // the server callback clears win effects and transitions to the bonus game.
            if (willGoIntoBonus)
            {
                return;
            }

            willGoIntoBonus = true;
            CurrentSpinController.StopAutoSpin(true);
            spinButton.spinText.transform.localPosition = new UnityEngine.Vector3(-8f, 20f, -2f);
            DotNetMobileServer.GetInstance().LionFestival_BalanceOfFortune_Set(() =>
            {
                StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
                EventManager.OnTransitionToBonusGame("LionFestival_BalanceOfFortunes", metaData, ViewTransition.Type.BONUSGAME_IN);
            });
        }

        protected override string FormatPopsiclePaylineWinText(int payline, long amount)
        {
            payline++;
            string betLine;

            if (payline > 20)
            {
                betLine = "" + (payline - 20) + "B";
            }
            else
            {
                betLine = "" + (payline) + "A";
            }

            return "Line " + betLine + " Pays: " + amount;
        }

        public void ReturnToTheBalance()
        {
            // Flags the bonus request, disables the button, swaps its idle art for the activated
            // art and plays the press sound.
            GoToTheBalance = true;
            balanceOfFortuneButton.GetComponent<ScalingButton>().ChangeState(BaseButton.ButtonStateEnum.Disabled, true, true);
            balanceOfFortuneButton.transform.Find("BalanceButtonActivated").gameObject.SetActive(true);
            balanceOfFortuneButton.transform.Find("BalanceButtonIdle").gameObject.SetActive(false);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalButtonPressed, 0.5f, 0f, false, true, null, null);
        }

        public IEnumerator AlphaTo(tk2dTextMesh textMesh, float final, float duration, float delay = 0f)
        {
            // Waits for the delay, then moves the text alpha linearly from its current value to
            // final using frame time. It finally sets final exactly, so a zero duration jumps
            // straight there.
            if (delay > 0f)
            {
                yield return new UnityEngine.WaitForSeconds(delay);
            }

            float startAlpha = textMesh.color.a;
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                textMesh.color = new UnityEngine.Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, UnityEngine.Mathf.Lerp(startAlpha, final, (elapsedTime / duration)));
                elapsedTime += UnityEngine.Time.deltaTime;
                yield return null;
            }

            textMesh.color = new UnityEngine.Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, final);
        }

        public void ToggleFreeSpins(bool freeSpins)
        {
            // Shows exactly one of the two backgrounds under mpf.
            mpf.transform.Find("Normal").gameObject.SetActive(!freeSpins);
            mpf.transform.Find("FreeSpins").gameObject.SetActive(freeSpins);
        }

        public void ToggleBalanceButton(bool state)
        {
            // Returns early when the button is already in the requested state. Showing
            // re-registers it in subViewHUDItems if BuildGameView had removed it; hiding leaves
            // the registration alone.
            if (balanceOfFortuneButton.GetComponent<HUDItem>().isShown() == state)
            {
                return;
            }

            HUDItem balanceButton = balanceOfFortuneButton.GetComponent<HUDItem>();

            if (state)
            {
                balanceOfFortuneButton.SetActive(true);
                balanceButton.Show(OPENING_ANIMATION_DELAY);

                if (!subViewHUDItems.Contains(balanceButton))
                {
                    AddSubViewHUDItem(balanceButton);
                }
            }
            else
            {
                balanceButton.Hide(null, OPENING_ANIMATION_DELAY);
                balanceOfFortuneButton.SetActive(false);
            }
        }
    }
}
