/*
 * Drives the slot view for the Reelchef game: it names the asset bundles and symbols per reel,
 * builds the background, reels, spin button, payline material and sidebar accumulators, and plays
 * the game's sounds at each spin event. PrepareView fixes the build order. It sets the slots state
 * and creates the spin controllers first, because later steps such as BuildGameView,
 * GetAdditionalGenericMessages and PlayOpeningAnimation look up the
 * ChoiceBasedAccumFreeSpinController that InitializeSpinControllers adds. The bonus-symbol flags
 * are shared across successive OnIndexedReelStopped calls within one spin and are reset when reel
 * index 0 stops. The looping reel-spin sound started in OnSpinStart is stopped either by
 * OnSpinComplete or when the last reel stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.ReelChef
{
    public class ReelChefSlotsSubView : EvvaRel.Framework.SlotsSubView
    {
        private const int NUMBER_OF_REELS = 5; // The number of reels in your game
        private const int SYMBOLS_PER_REEL = 13; // This is the number of symbols that are visible on a reel which is defined by the symbol pattern for each game, active symbol pattern is defined below
        private const float SYMBOL_HEIGHT = 330; // Default symbol height

        /// <summary>
        /// Set when a Bonus or FreeSpinBonus symbol lands on reel index 1; together with
        /// bonus2SymbolDisplayed it selects which stop sound reel index 3 plays.
        /// </summary>
        private bool bonus1SymbolDisplayed = false;
        /// <summary>
        /// Set only when reel index 2 shows a bonus symbol after reel index 1 already did.
        /// </summary>
        private bool bonus2SymbolDisplayed = false;

        /// <summary>
        /// Background prefab instance created in BuildMPF and scaled into place by
        /// PlayOpeningAnimation, so PrepareView must run before the opening animation.
        /// </summary>
        private GameObject mpf;

        // Use this for initialization
        public ReelChefSlotsSubView()
        {

        }

        /// <summary>
        /// Returns the base class's bundle list with the shared "main" bundle and this game's
        /// bundle appended to it.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> baseBundles = base.GetBundleDependencies();

            baseBundles.AddRange(new List<string> {
                "main", ConfigManager.Config.GetBundleForGame("Reelchef"),
            });

            return baseBundles;
        }

        /// <summary>
        /// Defines the available symbols for each reel
        /// </summary>
        protected override void SetupAvailableSymbolsPerReel()
        {
            // One symbol list per reel, indexed by reel number. Bonus appears only on reels 1 and
            // 2, and WheelBonus, PickBonus and FreeSpinBonus appear only on reel 3, which is the
            // reel sequence OnIndexedReelStopped checks for bonus sounds.
            this.AvailableSymbolsPerReel = new string[NUMBER_OF_REELS][] {
                new string[]{"Minor1", "Minor2", "Minor3", "Mid1", "Mid2", "Mid3", "Major1", "Major2", "Major3", "Wild"},
                new string[]{"Minor1", "Minor2", "Minor3", "Mid1", "Mid2", "Mid3", "Major1", "Major2", "Major3", "Wild", "Bonus"},
                new string[]{"Minor1", "Minor2", "Minor3", "Mid1", "Mid2", "Mid3", "Major1", "Major2", "Major3", "Wild", "Bonus"},
                new string[]{"Minor1", "Minor2", "Minor3", "Mid1", "Mid2", "Mid3", "Major1", "Major2", "Major3", "Wild", "WheelBonus", "PickBonus", "FreeSpinBonus"},
                new string[]{"Minor1", "Minor2", "Minor3", "Mid1", "Mid2", "Mid3", "Major1", "Major2", "Major3", "Wild"},
            };
        }

        public override string GameName()
        {
            return "Reelchef";
        }

        /// <summary>
        /// The number of reels in your game
        /// </summary>
        protected override int NumReels()
        {
            return NUMBER_OF_REELS;
        }

        /// <summary>
        /// Returns the final symbol height used in the game
        /// </summary>
        public override float SymbolHeight()
        {
            return SYMBOL_HEIGHT;
        }

        protected override void preloadSoundFiles()
        {
            // Relies on the reel-stop entries in SoundList being consecutive. For a = 3 the sound
            // is SFX_reelchef_ReelStop1_1 + 2, so every variant from 1 to the game's reel index
            // count is played once, with a last argument of 0f where gameplay calls pass 0.5f.
            for (int a = 1; a <= GameDataManager.GetReelIndexCount(this.GameID); a++)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), (SoundList)((int)SoundList.SFX_reelchef_ReelStop1_1 + (a - 1)), 0f);
            }
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_anyBonus1, 0f);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_anybonus2, 0f);
        }

        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {
            // Unity's integer Random.Range excludes the upper bound, so the offset added to
            // SFX_reelchef_ReelStop1_1 below runs from 0 to the reel index count minus 2.
            int randomIndex = Random.Range(1, GameDataManager.GetReelIndexCount(this.GameID));
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), (SoundList)((int)SoundList.SFX_reelchef_ReelStop1_1 + (randomIndex - 1)), 0.5f);

            // Sound for when a bonus symbol shows on each reel (up to two times)
            if (index == 0)
            {
                // The first reel stopping marks a new spin, so flags left over from the previous
                // spin are cleared before any checks.
                bonus1SymbolDisplayed = false;
                bonus2SymbolDisplayed = false;
            }

            // For example, Bonus on index 1 plays anyBonus1 and Bonus on index 2 plays anybonus2.
            // When index 3 then shows PickBonus, this branch plays Stop1. The last reel's symbol
            // list contains none of the three names, so index 4 reaching this branch plays
            // nothing.
            if (bonus1SymbolDisplayed && bonus2SymbolDisplayed) // Bonus symbol was shown on reel 2 and 3
            {
                if (symbols.Contains("PickBonus"))
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.SFX_reelchef_Stop1, 0.5f);
                }
                else if (symbols.Contains("WheelBonus"))
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.SFX_reelchef_Stop2, 0.5f);
                }
                else if (symbols.Contains("FreeSpinBonus"))
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.SFX_reelchef_Stop1, 0.5f);
                }
            }
            else if (symbols.Contains("Bonus") || symbols.Contains("FreeSpinBonus"))
            {
                // Reel index 2 counts only when index 1 already set its flag. Index 3 reaching
                // this branch means the first two flags were not both set, so it plays Stop2 for
                // any bonus symbol shown there.
                if (index == 1)
                {
                    bonus1SymbolDisplayed = true;
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.SFX_reelchef_anyBonus1, 0.5f);
                }
                else if (index == 2 && bonus1SymbolDisplayed)
                {
                    bonus2SymbolDisplayed = true;
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.SFX_reelchef_anybonus2, 0.5f);
                }
                else if (index == 3)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.SFX_reelchef_Stop2, 0.5f);
                }
            }

            // When the final reel lands, the looping spin sound and any other loops are stopped.
            if (index == NUMBER_OF_REELS - 1)
            {
                SoundManager.GetInstance().StopAllLoopingSoundEffects();
            }

        }

        public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
        {
            // The base highlight routine runs to completion before the flourish sound plays.
            yield return StartCoroutine(Base_SlotsSubView_coHandleBonusHighlights(spinResult));
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.SFX_reelchef_StopFlourish, 0.5f);
        }

        /// <summary>
        /// Overrides the small - epic celebrations for the game
        /// </summary>
        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            // SMALL picks one of six consecutive SoundList entries starting at
            // SFX_reelchef_Win_Med1, using an offset of 0 to 5. Any level not listed here plays no
            // sound but still runs the base celebration.
            switch (level)
            {
                case "SMALL":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_Win_Med1 + Random.Range(0, 6), 0.5f);
                    break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_WinMed1, 0.5f);
                    break;
                case "HUGE":
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_WinBig, 0.5f);
                    break;
            }
            yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        public override void OnSpinComplete()
        {
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_reelchef_Reelspin);
        }

        protected override List<string> GetAdditionalGenericMessages()
        {
            // Looks up the ChoiceBasedAccumFreeSpinController added in InitializeSpinControllers,
            // so it depends on that method having run first.
            return new List<string>()
            {
                GetSpinController<EvvaRel.Framework.ChoiceBasedAccumFreeSpinController>().GetFreeSpinMessage()
            };
        }

        public override void OnViewDidDisappear()
        {
            base.OnViewDidDisappear();
        }


        /// <summary>
        /// Gets the subview camera if it exists.
        /// </summary>
        private Camera getSubviewCamera()
        {
            // Linear search of all active cameras by GameObject name; returns the first match, or
            // null when none is named SubViewCamera.
            Camera[] cameras = Camera.allCameras;
            foreach (Camera cam in cameras)
            {
                if (cam.gameObject.name == "SubViewCamera")
                {
                    return cam;
                }
            }
            return null;

        }

        /// <summary>
        /// Sets up initial visual states, instantiates prefabs and makes them children of
        /// the SubViews scene root location.
        /// </summary>
        public override IEnumerator PrepareView()
        {
            // Metadata state and spin controllers are set before the base PrepareView and the game
            // view build, because BuildGameView looks up the free-spin controller.
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            metaData.CurrentState = "SlotsState";
            SetInitialState(metaData.SlotsState);
            InitializeSpinControllers(metaData.SlotsState);

            // call base class function to setup core combo win UI elements
            //If you need to do your own stuff during this function then simply do what you normally would
            //but make sure to include a call to the base class function
            //otherwise you will break a lot of stuff.
            yield return StartCoroutine(Base_SlotsSubView_PrepareView());

            // The background is built before the reels, and its instance is stored in mpf for
            // PlayOpeningAnimation.
            yield return StartCoroutine(BuildMPF());

            //create reel dividers if needed for the game youre working on
            if (GameDataManager.ShouldCreateDivider(this.GameID))
            {
                yield return StartCoroutine(CreateReelDividers(reelSpacing, ConfigManager.Config.GetBundleForGame(this.GameID), "Prefabs/Slots/Reels/Divider", -40));
            }

            // Default implementation for Building Game View
            yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, reelsXOffset, reelsYOffset, reelSpacing));

            // Default implementation for Creating a spin button, spin button needs to be defined in the asset bundle meta data for this game
            yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

            // Runs for a = 1 and a = 2, touching the first two reel-stop sounds at 0f.
            for (int a = 1; a < 3; a++)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_ReelStop1_1 + (a - 1), 0f);
            }

            // Controllers are activated and initialization is reported only after every view
            // element above has been built.
            ActivateSpinControllers();
            InitializationHasCompleted();
        }

        public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            // Replaces any previous controller list, so calling this method again starts over with
            // exactly these two controllers.
            SpinControllers = new List<EvvaRel.Framework.ISpinController>();

            var spinController = AddSpinController<ReelChefSlotsSpinController>(slotsState);
            var afsPc = AddSpinController<EvvaRel.Framework.ChoiceBasedAccumFreeSpinController>(slotsState);

            CurrentSpinController = spinController;
                                   
            // A non-empty FreeSpinState in the saved slots state means a free-spin session is in
            // progress, so the view resumes on the free-spin controller instead of the regular
            // one.
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                CurrentSpinController = afsPc;
            }

            EvvaRel.Framework.DefaultSpinCompleteHandler spinCompleteHandler = gameObject.AddComponent<EvvaRel.Framework.DefaultSpinCompleteHandler>();
            spinCompleteHandler.Initialize(this);
            SpinCompleteHandler = spinCompleteHandler;
        }

        /// <summary>
        /// Builds header and footer portion of the game
        /// </summary>
        protected IEnumerator BuildMPF()
        {
            // The prefab path is built from GameID, for example "prefabs/Slots/" + GameID +
            // "SlotsBG".
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                ConfigManager.Config.GetBundleForGame("Reelchef"),
                "prefabs/Slots/" + GameID + "SlotsBG",
                (prefab) =>
                {
                    try
                    {
                        mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5, 5, -50));
                        SetInitialMPFScale(mpf);
                        viewObjects.Add(mpf);
                    }
                    catch { }
                }
            );
        }

        /// <summary>
        /// Plays the opening animation for the reel set.
        /// Override to play a custom animation
        /// </summary>
        public override IEnumerator PlayOpeningAnimation()
        {
			// The intro theme replaces the current music before the background scale animation and
			// the base opening animation run in sequence; after them, the free-spin controller
			// processes its dialog return.
			SoundManager.GetInstance ().SwitchMusic (ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_IntroTheme, 0.5f);
            yield return StartCoroutine(AnimateMPFToProperScale(mpf));
            yield return new WaitForSeconds(0.25f);
            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
            EvvaRel.Framework.ChoiceBasedAccumFreeSpinController fsc = GetSpinController<EvvaRel.Framework.ChoiceBasedAccumFreeSpinController>();
            fsc.processFSDialogReturn();
        }

        public override void ShowPaytable()
        {
            // The paytable prefab path ends with GameID, and the dialog's gameName is set once the
            // dialog is available.
            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Reelchef"), "prefabs/Paytable/PaytableDialog" + this.GameID,
                delegate (Dialog d)
                {
                    PaytableDialog paytbl = d.GetComponent<PaytableDialog>();
                    paytbl.gameName = this.GameID;
                });
                
        }

        /// <summary>
        /// Plays the instant free-spin sound now and the burst sound 2.4 seconds later through
        /// coCreateFreespinBurst.
        /// </summary>
        public override void handleFreeSpinInstantSound()
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_FreespinInstant, 0.5f);
            StartCoroutine(coCreateFreespinBurst(2.4f));
        }

        public IEnumerator coCreateFreespinBurst(float wait)
        {
            yield return new WaitForSeconds(wait);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_burst, 0.5f);
        }

        /// <summary>
        /// Reads the last spin result from the slots state. FreespinLast plays when the free-spin
        /// choice was activated with at least one accumulated symbol, and FreespinAccumulate plays
        /// otherwise; either way a burst follows 1.4 seconds later.
        /// </summary>
        public override void handleFreeSpinAccumulatedSound()
        {
            State slotsState = (State)metaData.GetState("SlotsState");
            EvvaRel.Framework.ChoiceBasedAccumFreeSpinResult crs = slotsState.LastSpinResult.getComponent<EvvaRel.Framework.ChoiceBasedAccumFreeSpinResult>();
            if (crs.freeSpinChoiceActivated && crs.AccumulatedSymbols > 0)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_FreespinLast, 0.5f);
                StartCoroutine(coCreateFreespinBurst(1.4f));
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_FreespinAccumulate, 0.5f);
                StartCoroutine(coCreateFreespinBurst(1.4f));
            }
        }

        /// <summary>
        /// Clears all looping sounds, then starts the reel-spin sound as a looping effect so
        /// OnSpinComplete can stop it by name.
        /// </summary>
        public override void OnSpinStart() {
            SoundManager.GetInstance().StopAllLoopingSoundEffects();
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_ButtonDown, 0.5f);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelchef"), SoundList.SFX_reelchef_Reelspin, 0.5f, 0f, true);
        }

        public override void PlayBonusGame(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent bonusGame)
        {
            base.PlayBonusGame(bonusGame);
            return;
        }



        /// <summary>
        /// Builds the game view from the attributes given at the top of this sub view.
        /// This is called automatically when preparing the view but can be broken out 
        /// for custom implementations
        /// </summary>
        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // After the base reels are built, this loads the payline material, tints it with the
            // game's accumulator color and caches that color in paylineColor. It then adds the
            // free-spin accumulator, seeded with the controller's accumulated symbol count, and
            // the loyalty accumulator to the sidebar.
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

            yield return AssetBundleManager.GetAssetFromBundle<Material>(
                ConfigManager.Config.GetBundleForGame("Reelchef"),
                "Materials/ReelChefPayLineMaterial",
                (plMaterial) =>
                {
                    this.paylineMaterial = plMaterial;
                }
            );
            // Set after the load above returns; it uses whatever material the load callback
            // stored.
            paylineMaterial.color = GameDataManager.FSAccumulatorColor(this.GameID);
            paylineColor = paylineMaterial.color;
            var afsc = GetSpinController<EvvaRel.Framework.ChoiceBasedAccumFreeSpinController>();
            yield return StartCoroutine(SlotsAccumulatorFactory.CreateFreeSpinAccumulator(GameID, sidebarController, (accumulator) =>
            {
                TextIconAccumulator acc = accumulator.GetComponent<TextIconAccumulator>();
                acc.SetColor(GameDataManager.FSAccumulatorColor(GameID));
                acc.SetAccumulation(afsc.freeSpinSymbolsAccumulated);
            }));

            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, accumulator =>
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }, true));
        }

		/// <summary>
		/// True only when the symbol stored at this index position is exactly "WheelBonus". The
		/// next two methods make the same check for "PickBonus" and "FreeSpinBonus".
		/// </summary>
		public bool IsCardWheelBonus(int index)
		{
			string symbol = symbolsAtIndexPosition [index];
			if (symbol == "WheelBonus") return true;
			return false;
		}

		public bool IsCardPickBonus(int index)
		{
			string symbol = symbolsAtIndexPosition [index];
			if (symbol == "PickBonus") return true;
			return false;
		}

		public bool IsCardFreeSpinBonus(int index)
		{
			string symbol = symbolsAtIndexPosition [index];
			if (symbol == "FreeSpinBonus") return true;
			return false;
		}

    }
}
