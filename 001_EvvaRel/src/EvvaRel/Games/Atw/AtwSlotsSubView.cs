/*
 * Runs a five-reel slot game built around a journey through five locations: it loads assets,
 * restores saved progress, plays spin sounds, and stages the end-of-leg and end-of-journey
 * sequences. PrepareView reads the game metadata and picks the starting location. It then builds
 * the background, the reels and three sidebar accumulators, and decides whether a continue or
 * game-over dialog must interrupt play. During spins, reels that stop on a Bonus symbol raise a
 * counter, which Accumulate later passes to the travel accumulator. currentLocation and
 * previousLocation, normally set through changeLocation, drive the bonus sprites, sounds, particle
 * systems and doober artwork. ContinueGame, RespondAfterRewind and the game-over responses each
 * animate the accumulators, clear the metadata they have consumed and re-enable spinning when
 * their sequence or server call succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Social;
using EvvaRel.Audio;

namespace EvvaRel.Games.Atw
{
	/// <summary>
	/// Atw slots sub view - Manages parts of a game view which are contained within this subview.
	/// The base class EvvaRel.Framework.SlotsSubView class provides basic accessors for this.
	/// </summary>
	public class AtwSlotsSubView : SlotsSubView
	{
	    /// <summary>
	    /// Five reels. getBonusSymbol also uses this as its column count, and OnIndexedReelStopped
	    /// treats reel index 4 as the last reel to stop.
	    /// </summary>
	    private const int NUMBER_OF_REELS = 5;
        private const int SYMBOLS_PER_REEL = 13;
        /// <summary>
        /// Height handed to every reel through SymbolHeight() when BuildSlotReels creates it.
        /// </summary>
        private const float SYMBOL_HEIGHT = 330f;

	    /// <summary>
	    /// Pause in seconds placed before and after the background scale-up in
	    /// PlayOpeningAnimation.
	    /// </summary>
	    private const float OPENING_ANIMATION_DELAY = 0.25f;

        protected AtwWorldAccumulator atwWorldAccumulator;
        protected AtwTravelAccumulator atwTravelAccumulator;
        /// <summary>
        /// Set when a stopped reel shows a Bonus symbol and cleared by Accumulate, so each bonus
        /// hit starts at most one travel-accumulator animation however often Accumulate is called.
        /// </summary>
        private bool accumulateHogBonus = false;
        private GameObject symbolPrefab;

        public MetaData atwMetaData;
        /// <summary>
        /// Running count of reels that stopped with a Bonus symbol. A reel showing two Bonus
        /// symbols still adds one, because the check uses Contains on the column. PrepareView seeds
        /// it from saved metadata, or zeroes it when the saved hog bonus state names a location.
        /// </summary>
        public int HogBonusSymbols = 0;
        /// <summary>
        /// Decided in PrepareView. When true, the spin button stays disabled and
        /// PlayOpeningAnimation opens the continue or game-over dialog instead of unlocking the
        /// view.
        /// </summary>
        private bool m_willDisplayDialogue = false;
	    /// <summary>
	    /// The enum runs from NONE=0 to ENGLAND=5, so (int)currentLocation - 1 gives a zero-based
	    /// leg index. For example, JAPAN (3) becomes 2 when passed to SetAccumulation.
	    /// </summary>
	    public Location currentLocation = Location.NONE;
	    /// <summary>
	    /// Location held before the latest changeLocation call. ContinueCelebrationFlow uses it to
	    /// choose the travel effect and sound for the leg just finished.
	    /// </summary>
	    public Location previousLocation;
	    /// <summary>
	    /// Set by any reel stop that shows a Bonus symbol and consumed by OnSpinComplete, so the
	    /// tray sound plays once per spin rather than once per reel.
	    /// </summary>
	    private bool BonusSymbolHit = false;
	    /// <summary>
	    /// Records that the game-over dialog used the win layout, whose looping fireworks sound the
	    /// response methods must stop.
	    /// </summary>
	    private bool WinState = false;

	    /// <summary>
	    /// Background instance created by BuildMPF. It must exist before PlayOpeningAnimation
	    /// scales it and before ContinueCelebrationFlow looks up its TravelFXs children.
	    /// </summary>
	    private GameObject BG;

        /// <summary>
        /// Order matters: the numeric values feed accumulator indices, and NONE is the state before
        /// any location has been applied.
        /// </summary>
        public enum Location
        {
			NONE,
            AFRICA,
            INDIA,
            JAPAN,
            SPAIN,
            ENGLAND
        }

		/// <summary>
		///  Returns all the assets the game needs
		/// </summary>
		/// <returns></returns>
        public override List<string> GetBundleDependencies()
        {
            // Adds the shared main bundle and this game's own bundle to whatever the base class
            // already requires.
            var dependencies = base.GetBundleDependencies();

            dependencies.AddRange(new List<string> { "main", ConfigManager.Config.GetBundleForGame("Atw") });
            return dependencies;
		}

        protected override void SetupAvailableSymbolsPerReel()
        {	
            // Five identical strips of twelve symbols. BuildSlotReels hands strip i to reel i, so
            // the outer array needs one entry per reel.
            AvailableSymbolsPerReel = new string[][] {
                new string[] {
                    "Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"
                },
                new string[] {
                    "Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"
                },
                new string[] {
                    "Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"
                },
                new string[] {
                    "Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"
                },
                new string[] {
                    "Minor1", "Minor2", "Minor3", "Minor4", "Minor5", "Minor6", "Major1", "Major2", "Major3", "Major4", "Wild", "Bonus"
                }
            };
        }

        public override string GameName()
        {
            return "Atw";
        }

        protected override int NumReels()
        {
            return NUMBER_OF_REELS;
        }

        public override float SymbolHeight()
        {
            return SYMBOL_HEIGHT;
        }

        /// <summary>
        /// Starts the reel-spin sound as a loop. OnIndexedReelStopped stops it when reel index 4
        /// lands.
        /// </summary>
        public override void OnSpinStart() {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_Reelspin, 1.0f, 0f, true);
        }

        protected override void preloadSoundFiles()
        {
            // Caches the seven consecutive reel-stop sounds starting at atw_ReelStop1, the same
            // range OnIndexedReelStopped picks from.
            for (int i = 0; i < 7; ++i)
            {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_ReelStop1 + i);
            }

            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolTrain);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolBoat);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolElephant);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolPlane);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolBalloon);
            SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolDooberAndTray);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_go_back);
        }

        public override void OnIndexedReelStopped(int index, List<string> symbols)
        {	
            // Random.Range with int bounds excludes the upper bound, so sound_index is 0 to 6 and
            // lands on one of the seven cached stop sounds.
            var sound_index = UnityEngine.Random.Range(0,7);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_ReelStop1 + sound_index);

            // Contains checks the whole stopped column, so each reel adds at most one to
            // HogBonusSymbols no matter how many Bonus symbols it shows.
            if (symbols.Contains("Bonus"))
            {
                BonusSymbolHit = true;

                HogBonusSymbols++;

                // The vehicle sound follows the current location. With NONE no vehicle sound
                // plays, but the flags and counter still update.
                if (currentLocation == Location.AFRICA)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolTrain);
                }
                else if (currentLocation == Location.INDIA)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolBoat);
                }
                else if (currentLocation == Location.JAPAN)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolElephant);
                }
                else if (currentLocation == Location.SPAIN)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolPlane);
                }
                else if (currentLocation == Location.ENGLAND)
                {
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolBalloon);
                }


                accumulateHogBonus = true;
            }

            // Index 4 is the fifth and last reel, so the looping spin sound ends only after every
            // reel has stopped.
            if (index == 4)
            {
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.atw_Reelspin);
            }
        }

	    public override void handleFreeSpinAccumulatedSound()
	    {
			//Remove the mute sound effect from the parent
		}

        /// <summary>
        /// Plays the tray sound once for the spin if any reel showed a Bonus symbol, then resets
        /// the flag so the next spin starts clear.
        /// </summary>
        public override void OnSpinComplete()
        {
            if (BonusSymbolHit)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_bonusSymbolDooberAndTray, 1.0f, 2.2f);
            }

            BonusSymbolHit = false;
        }

	    /// <summary>
	    /// Passes the total bonus count to the travel accumulator only when a bonus hit is pending.
	    /// The flag is cleared right after the coroutine starts, so a repeat call before the next
	    /// hit does nothing.
	    /// </summary>
	    public void Accumulate()
	    {
            if (accumulateHogBonus)
            {
                //accumulate
                StartCoroutine(atwTravelAccumulator.coAccumulateTo(HogBonusSymbols, true));

                accumulateHogBonus = false;
            }
	    }

        /// <summary>
        /// Adds the free-spin controller's current message to the rotating messages. This relies on
        /// InitializeSpinControllers having registered an AtwFreeSpinController.
        /// </summary>
        protected override List<string> GetAdditionalGenericMessages()
        {
            return new List<string>() { GetSpinController<AtwFreeSpinController>().GetFreeSpinMessage() };
        }
        
        public override void ShowPaytable()
        {
            // Loads the game's paytable dialog and, once it is created, passes its PaytableDialog
            // the game name and this view.
            DialogManager.GetInstance().ShowDialogInAssetBundle(
                ConfigManager.Config.GetBundleForGame("Atw"), 
                "Prefabs/Paytable/PaytableDialogAtw",
                d =>
                {
                    PaytableDialog dialog = d.GetComponent<PaytableDialog>();
                    dialog.SetSpriteCollection(GameName(), this);
                });
        }

        public override IEnumerator PrepareView()
        {
            // The cast expects GameManager to hold this game's MetaData, and every later step
            // reads atwMetaData.
            atwMetaData = (MetaData)GameManager.GetInstance().GetMetaData();
            if (atwMetaData.HogBonusState.LocationName != null)
            {
                HogBonusSymbols = 0;
            }
            else
            {
                HogBonusSymbols = atwMetaData.BonusSymbolCount;
            }

            SetInitialState(atwMetaData.SlotsState);

            // A pending rewind, an unfinished leg or a recorded game over means a dialog must
            // appear on load, but not while saved free spins remain.
            if (atwMetaData.RewindAvailable != null || atwMetaData.SlotsState.NonGameOver != null || atwMetaData.GameOver.Count > 0)
            {
                // A missing FreeSpinState counts as no free spins, as in
                // InitializeSpinControllers.
                if (atwMetaData.SlotsState.FreeSpinState == null || atwMetaData.SlotsState.FreeSpinState.Length == 0)
                    m_willDisplayDialogue = true;
            }

            InitializeSpinControllers(atwMetaData.SlotsState);

			yield return StartCoroutine(Base_SlotsSubView_PrepareView());

			yield return StartCoroutine(BuildMPF());

            // The starting location is chosen in priority order: a pending rewind's location, then
            // the hog bonus location, then for a game over either England on a win or
            // LocationNameOnLoss[0] on a loss, and otherwise the current target. An empty
            // DaysRemainingIfWon counts as a loss, because FirstOrDefault yields the default
            // value, which is not greater than zero.
            if (atwMetaData.RewindAvailable != null)
            {
                changeLocation(atwMetaData.RewindAvailable.LocationName);
            }
            else if (atwMetaData.HogBonusState.LocationName != null)
            {
                changeLocation(atwMetaData.HogBonusState.LocationName);
            }
            else if (atwMetaData.GameOver.Count > 0)
            {
                if (atwMetaData.GameOver[0].DaysRemainingIfWon.FirstOrDefault() > 0)
                {
                    changeLocation("England");
                }
                else
                {
                    changeLocation(atwMetaData.GameOver[0].LocationNameOnLoss.FirstOrDefault());
                }
            }
            else
            {
                changeLocation(atwMetaData.CurrentTargetLocationName);
            }

			// The location is set before the game view is built, because BuildGameView and
			// BuildSlotReels read currentLocation for the accumulator index, the travel setup and
			// the bonus sprites.
			yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, reelsXOffset, reelsYOffset, reelSpacing));

			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
            // Caches every reel-index sound from atw_ReelIndex01 through atw_ReelIndex18
            // inclusive, stepping through the SoundList values in order.
            for (var reel_sound = SoundList.atw_ReelIndex01; reel_sound <= SoundList.atw_ReelIndex18; reel_sound++)
            {
                SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), reel_sound);
            }
            

            GenericLoopingMessages.Add("Travel to all 5 locations before days run out");
            // The controllers are activated and completion is signalled last, after every view
            // object exists.
            ActivateSpinControllers();

			InitializationHasCompleted();
		}

	    public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
	    {
	        // Replaces any earlier list. Both controllers are registered on every call, so
	        // GetSpinController<AtwFreeSpinController>() finds one even when normal spins are
	        // current.
	        SpinControllers = new List<ISpinController>();

	        SlotsSpinController spinController = AddSpinController<AtwSlotsSpinController>(slotsState);
	        AtwFreeSpinController freespinController = AddSpinController<AtwFreeSpinController>(slotsState);
	        CurrentSpinController = spinController;
	        // Free spins left in the saved state make the free-spin controller current, so they
	        // resume on load.
	        if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
	        {
	            CurrentSpinController = freespinController;
	        }
	        // Registers an AtwSpinCompleteHandler bound to this view as the handler for finished
	        // spins.
	        AtwSpinCompleteHandler spinCompleteHandler = gameObject.AddComponent<AtwSpinCompleteHandler>();
	        spinCompleteHandler.Initialize(this);
            SpinCompleteHandler = spinCompleteHandler;
	    }

        public override void OnViewWillAppear()
        {
            // Locks the popsicle and keeps spin disabled while free spins are being recovered or a
            // dialog is due. PlayOpeningAnimation later decides which locks to release.
            base.OnViewWillAppear();
            popsicle.Lock();
            spinButton.SetButtonEnabled(!recoveringFreeSpinMode && !m_willDisplayDialogue);

            // The back button goes to the Games menu instead of performing its default action.
            ViewManager.GetInstance().GetMainView().SetBackButtonOverride(
                (obj) =>
                {
                    EventManager.OnTransitionToMenu("Games", true);
                },
                null,
                Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // The music switch and the background scale-up run before the base opening animation,
            // with a 0.25 second pause on each side of the scale-up.
            SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_IntroTheme_short, 0.5f);
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);

            yield return StartCoroutine(AnimateMPFToProperScale(BG));
            yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
            yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
            popsicle.Lock();

            // There are three outcomes. A due dialog keeps the view locked and opens the dialog.
            // Free-spin recovery locks the whole view. Otherwise the view and popsicle unlock for
            // normal play.
            if (m_willDisplayDialogue)
            {
                StartCoroutine(ShowGameOverDialog());
            }
            else if (recoveringFreeSpinMode)
            {
                popsicle.Lock();
                EventManager.OnLockView(true);
            }
            else
            {
                EventManager.OnUnlockView();
                popsicle.Unlock();
            }
        }

        public IEnumerator ShowGameOverDialog()
        {
            // Ambient particles for the current location are hidden while the dialog shows.
            GetParticleSystemForLocation(currentLocation).SetActive(false);
            // On a won journey the leg's travel celebration runs to completion first, in gameover
            // mode. That mode leaves the spin button disabled and skips the flag, bonus-sprite and
            // ambient-particle updates.
            if (atwMetaData.SlotsState.GameOver.Count > 0 && atwMetaData.SlotsState.GameOver[0].DaysRemainingIfWon.FirstOrDefault() > 0)
            {
                yield return StartCoroutine(ContinueCelebrationFlow(true));
            }

            DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Atw"), "Prefabs/Slots/MPF/ContinueScreen", (Dialog d) =>
            {
                // The dialog cannot be dismissed directly, so one of its buttons must be used.
                d.closeButtonAvailable = false;

                // Three layouts: a win with or without a share button, a loss with a single CARRY
                // ON button, and an unfinished leg with GO BACK and CARRY ON.
                if (atwMetaData.SlotsState.GameOver.Count > 0)
                {
                    if (atwMetaData.SlotsState.GameOver[0].DaysRemainingIfWon.FirstOrDefault() > 0)
                    {
                        // Lets RespondAfterGameOver and ShareRespondAfterGameOver stop the looping
                        // fireworks sound started on the next line.
                        WinState = true;
                        //Game Over
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_fireworks_only, 1.0f, 0f, true);
                        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_TransitionOut);

                        d.messageText.GetComponent<tk2dTextMesh>().text = "GOOD SHOW!\nIMPRESSIVE,INDEED.\nBUT DON'T REST.\nCAN YOU BETTER\nYOUR BEST?";
                        d.messageText.GetComponent<tk2dTextMesh>().maxChars = 150;

                        // For a logged-in player the left button is relabelled Share. Otherwise it
                        // is destroyed and the continue button moves 215 units left to take its
                        // place.
                        if (Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn)
                        {
                            d.transform.Find("Body/NP-GOBACK").GetComponent<ScalingButton>().messageName = "Share";
                            d.transform.Find("Body/NP-GOBACK").GetComponent<ScalingButton>().messageString = "Share";
                            d.transform.Find("Body/NP-GOBACK").GetComponent<ScalingButton>().SetButtonText("SHARE");
                        }
                        else
                        {
                            UnityEngine.Object.Destroy(d.transform.Find("Body/NP-GOBACK").gameObject);
                            d.transform.Find("Body/NP-CONTINUE").position += new Vector3(-215f, 0f, 0f);
                        }

                        d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().messageName = "GameOver";
                        d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().messageString = "GameOver";
                        d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().SetButtonText("NEW JOURNEY");

                        d.transform.Find("Body/Win").gameObject.SetActive(true);

                        d.transform.Find("FireworksATW").gameObject.SetActive(true);

                        // The completed journey is counted on the world accumulator as soon as the
                        // win layout is built.
                        atwWorldAccumulator.addTimesAroundTheWorld();
                    }
                    else
                    {
                        //Carry on
                        d.messageText.GetComponent<tk2dTextMesh>().text = "GOOD EFFORT!\nLET'S SEE IF YOU\nCAN MAKE IT ALL\nTHE WAY NEXT TIME.\nTALLY HO!";

                        // With only one button left, it moves left by the same 215 units as in the
                        // win layout without sharing.
                        UnityEngine.Object.Destroy(d.transform.Find("Body/NP-GOBACK").gameObject);
                        d.transform.Find("Body/NP-CONTINUE").position += new Vector3(-215f, 0f, 0f);
                        d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().messageName = "GameOver";
                        d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().messageString = "GameOver";
                        d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().SetButtonText("CARRY ON");
                        d.transform.Find("Body/Idle").gameObject.SetActive(true);
                    }

                }
                else
                {
                    d.transform.Find("Body/NP-GOBACK").GetComponent<ScalingButton>().messageName = "Rewind";
                    d.transform.Find("Body/NP-GOBACK").GetComponent<ScalingButton>().messageString = "Rewind";
                    d.transform.Find("Body/NP-GOBACK").GetComponent<ScalingButton>().SetButtonText("GO BACK");
                    d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().messageName = "Continue";
                    d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().messageString = "Continue";
                    d.transform.Find("Body/NP-CONTINUE").GetComponent<ScalingButton>().SetButtonText("CARRY ON");
                    d.transform.Find("Body/Idle").gameObject.SetActive(true);
                }
            });
        }

        protected IEnumerator BuildMPF()
        {
			// The background is anchored at the middle centre with z 5, then given the starting
			// scale that the opening animation grows it from.
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), "prefabs/Slots/MPF/Atw_MPFBG", (GameObject prefab) =>
            {
                    BG = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0, 0, 5));
            }, useCache: false);

            SetInitialMPFScale(BG);
		}

        protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
        {
            // base assigns the render plane parent and builds the slot reels
            yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
				//fetch the assets from the bundle (if already loaded, the wrapper simply returns the cache)


            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), "Materials/AtwPayLineMaterial", (Material plMaterial) =>
            {
                paylineMaterial = plMaterial;

					}, useCache: false);



		    // The world accumulator is configured in its creation callback. The days shown are the
		    // winning days for a won game over, zero for a lost one, the hog bonus days when a
		    // bonus location is recorded, and DaysRemainingIfRelevant otherwise.
		    yield return StartCoroutine(CreateATWWorldAccumulator("Atw", sidebarController, (GameObject accumulator) =>
            {
                atwWorldAccumulator = accumulator.GetComponent<AtwWorldAccumulator>();
                // Colours are written as 0-255 channel values divided by 255 to fit Unity's 0-1
                // colour range.
                atwWorldAccumulator.SetColor(new Color(22 / 255f, 119 / 255f, 196 / 255f), new Color(98 / 255f, 203 / 255f, 1));
                atwWorldAccumulator.SetOffset(new Vector3(-10, 10, 0));
                // For example, SPAIN (4) marks 3 completed legs.
                atwWorldAccumulator.SetAccumulation((int)currentLocation - 1);
                if (atwMetaData.GameOver.Count > 0)
                {
                    if (atwMetaData.GameOver[0].DaysRemainingIfWon.FirstOrDefault() > 0)
                    {
                        atwWorldAccumulator.changeDaysLeft(atwMetaData.GameOver[0].DaysRemainingIfWon.FirstOrDefault());
                    }
                    else
                    {
                        atwWorldAccumulator.changeDaysLeft(0);
                    }
                }
                else if (atwMetaData.HogBonusState.LocationName != null)
                {
                    atwWorldAccumulator.changeDaysLeft((int)atwMetaData.HogBonusState.DaysRemaining);
                }
                else
                {
                    atwWorldAccumulator.changeDaysLeft(atwMetaData.DaysRemainingIfRelevant);
                }
            }));


            yield return StartCoroutine(CreateATWTravelAccumulator(sidebarController, (GameObject accumulator) =>
            {
                atwTravelAccumulator = accumulator.GetComponent<AtwTravelAccumulator>();
                // The travel accumulator receives the metadata and the location already chosen in
                // PrepareView.
                atwTravelAccumulator.Setup(atwMetaData, currentLocation);
            }));

            yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, (GameObject accumulator) =>
            {
                loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
                // The loyalty bar starts from the player's current balance and availability.
                loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
            }, true));

            // Applied again after the sidebar is built. BuildSlotReels already set the same
            // sprites when the reels were created.
            ChangeBonusSymbols(currentLocation);
        }

        protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
        {	
            // Cleared so that a prefab from an earlier build is not reused if this load does not
            // set it.
            symbolPrefab = null; //sanity
			//fetch the assets from the bundle (if already loaded, the wrapper simply returns the cache)
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), slotSymbolPrefab, (GameObject go) =>
            {
                symbolPrefab = go;
			}, useCache: false);

			for (var i = 0; i < numberOfReels; i++)
            {
                // Each reel is a new object under the middle-centre anchor, placed at xOffset + i
                // * reelSpacing across and yOffset down. For example, reel 3 sits at xOffset + 3 *
                // reelSpacing.
                GameObject swGo = new GameObject("SlotReel-" + i);
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				swGo.transform.localPosition = new Vector3(xOffset + (i * reelSpacing), yOffset, 0);
                SlotReel sr = swGo.AddComponent<SlotReel>();
                slotReels[i] = sr;
                // Each reel gets its own copy of the symbol list, so reels never share one list
                // instance.
                List<String> symbols = new List<string>(symbolsAtIndexPosition);

				// When recovered symbol indices are supplied, reel i receives its own row of them
				// along with its strip.
				if (recoveredReelsBySymbolIndex != null)
				{
					sr.CreateReel(this, symbolPrefab, symbols, getVisibleSymbolsPerReel(), i, SymbolHeight(), AvailableSymbolsPerReel[i], recoveredReelsBySymbolIndex[i]);
				}
				else
				{
					sr.CreateReel (this, symbolPrefab, symbols, getVisibleSymbolsPerReel (), i, SymbolHeight (), AvailableSymbolsPerReel [i]);
				}

                viewObjects.Add(swGo);
            }
            ChangeBonusSymbols(currentLocation);
        }

        /// <summary>
        /// Sets the Bonus child sprite on every symbol controller of every reel to the vehicle for
        /// targetLocation. NONE leaves the sprites unchanged. Each controller is expected to have a
        /// child named Bonus carrying a sprite component.
        /// </summary>
        private void ChangeBonusSymbols(Location targetLocation)
        {
            foreach (SlotReel reel in SlotReels)
            {
                foreach (SlotSymbolController sym in reel.symbolControllers)
                {
                    if (targetLocation == Location.AFRICA)
                    {
                        sym.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus_Train");
                    }
                    else if (targetLocation == Location.INDIA)
                    {
                        sym.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus_Boat");
                    }
                    else if (targetLocation == Location.JAPAN)
                    {
                        sym.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus_Elephant");
                    }
                    else if (targetLocation == Location.SPAIN)
                    {
                        sym.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus_Plane");
                    }
                    else if (targetLocation == Location.ENGLAND)
                    {
                        sym.transform.Find("Bonus").GetComponent<tk2dSprite>().SetSprite("Bonus_Balloon");
                    }
                }
            }
        }

        public void RespondAfterGameOver()
        {
            // Stops the looping fireworks only if the win layout started them, then runs the
            // payout and new-journey sequence.
            if (WinState)
            {
                SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.atw_fireworks_only);
            }
            StartCoroutine(GameOverCelebration());
        }

        public void ShareRespondAfterGameOver()
        {
            // Does the same as RespondAfterGameOver.
            if (WinState)
            {
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.atw_fireworks_only);
            }
            StartCoroutine(GameOverCelebration());
        }

        public void RespondAfterRewind()
        {
            // On success RewindEffects starts first. A coroutine runs up to its first yield
            // immediately, so it reads NonGameOver or RewindAvailable before the two following
            // lines null them. The failure callback does nothing.
            DotNetMobileServer.GetInstance().Atw_Rewind(
                () =>
                {
                    StartCoroutine(RewindEffects());
                    atwMetaData.SlotsState.NonGameOver = null;
                    atwMetaData.RewindAvailable = null;
                },
                () =>
                {
                }
            );
        }

        public IEnumerator GameOverCelebration()
        {
            // Shows the bonus win for the first GameOver entry's money, passing along the result
            // of AddChipClaim for the same amount.
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(
                                            atwMetaData.SlotsState.GameOver[0].GameOverMoney,
                                            0f,
                                            "BONUS WIN",
                                            false, ViewManager.GetInstance().GetMainView().AddChipClaim(atwMetaData.SlotsState.GameOver[0].GameOverMoney)));

            // Waits 8 seconds for the win display, then empties the world accumulator before the
            // new-journey effects.
            yield return new WaitForSeconds(8f);
            atwWorldAccumulator.ResetAccumulation();
			//transition to new location
			yield return new WaitForSeconds(.46f);

            // Both FX prefabs load together and arrive in list order. gos[0] is the reverse day
            // countdown, placed 100 units back on z under the world accumulator, and gos[1] is the
            // flag glow under the travel accumulator.
            yield return AssetBundleManager.GetAssetsFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), new List<string> { "Prefabs/FX/DayContdownReverse", "Prefabs/FX/FlagChangeGlow"}, (List<GameObject> gos) =>
            {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_go_back_new_journey_zaps, 1.0f, 0.4f);
				GameObject daysSpin = Instantiate(gos[0]);
				daysSpin.transform.parent = atwWorldAccumulator.transform;
				daysSpin.transform.localPosition = Vector3.back * 100;

				GameObject flagChange = Instantiate(gos[1]);
				flagChange.transform.parent = atwTravelAccumulator.transform;
				flagChange.transform.localPosition = Vector3.back * 7;
			}, useCache: false);

            // A new journey restarts at Africa. The bonus sprites and the travel accumulator
            // follow the new location, and the days counter rolls up to 80.
            changeLocation("Africa");
            ChangeBonusSymbols(currentLocation);
            
            atwTravelAccumulator.UpdateTo(currentLocation);

            yield return StartCoroutine(RollUpDays(80));
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

            // Acknowledges the game over. Only the success callback restores the spin button,
            // unlocks the view and clears the GameOver list, and the failure callback is empty.
            DotNetMobileServer.GetInstance().Atw_AckGameOver(
                (response) =>
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
                    // The normal spin button is restored unless auto spin is running, but the
                    // button is enabled in either case.
                    if (!CurrentSpinController.IsAutoSpinMode())
					{
						SetNormalSpinButton();
					}
                    spinButton.SetButtonEnabled(true);
                    popsicle.Unlock();
                    popsicle.Reset();
                    EventManager.OnUnlockView();
                    atwMetaData.SlotsState.GameOver.Clear();
                },
                () =>
                {
            	}
            );

            // Runs as soon as the request has been sent, without waiting for the server response.
            if (CurrentSpinController is AtwFreeSpinController)
            {
                GetSpinController<AtwFreeSpinController>().GameOverTapped();
            }

        }

        public void ContinueGame()
        {
            // An unfinished leg's NewTargetLocationName takes priority over the current target,
            // and only the fallback also refreshes the days display. Particles are not updated
            // here, because ContinueCelebrationFlow starts UpdateAmbientParticles at its end.
            if (atwMetaData.SlotsState.NonGameOver != null)
            {
                changeLocation(atwMetaData.SlotsState.NonGameOver[0].NewTargetLocationName, false);
            }
            else
            {
                changeLocation(atwMetaData.CurrentTargetLocationName, false);
                atwWorldAccumulator.changeDaysLeft(atwMetaData.DaysRemainingIfRelevant);
            }

            StartCoroutine(ContinueCelebrationFlow());
            atwMetaData.SlotsState.NonGameOver = null;
            atwMetaData.RewindAvailable = null;


            // The accumulators stay non-interactive until ContinueCelebrationFlow re-enables them
            // as its last step.
            atwTravelAccumulator.DisableInteraction(true);
            atwWorldAccumulator.DisableInteraction(true);
            loyaltyAccumulator.DisableInteraction(true);
        }

		public IEnumerator CreateDoober(GameObject doober, GameObject roundelBurst, Transform parent, Vector3 target)
        {
            
            doober.transform.parent = parent;
			// The doober starts at subviewToMainOffset in the parent's local space. getBonusSymbol
			// computes that offset the first time it finds it zero.
			doober.transform.localPosition = subviewToMainOffset;
			// The as cast yields null when the fly script is not an AtwDooberFlyScript, and then
			// nothing is set up or started.
			AtwDooberFlyScript freeSpinDooberFlyScript = doober.GetComponent<DooberFlyScript>() as AtwDooberFlyScript;
            if (freeSpinDooberFlyScript != null)
            {
                tk2dSprite sprite = null;
                // The artwork follows the travel accumulator's location, not currentLocation. Each
                // case names the symbol, turns on its trail where one exists (England has none)
                // and sets the sprite, and Japan also plays the sprite animation. Any other value
                // leaves the doober as loaded but still starts it.
                switch (atwTravelAccumulator.GetCurrentLocation())
                {
                    case Location.INDIA:
                        freeSpinDooberFlyScript.dooberSymbol = "Boat";
                        doober.transform.FindChild("BoatTrail").gameObject.SetActive(true);
                        sprite = doober.transform.FindChild("AnimatedSprite").GetComponent<tk2dSprite>();
                        sprite.SetSprite("Boat");
                        break;
                    case Location.JAPAN:
                        freeSpinDooberFlyScript.dooberSymbol = "Elephant";
                        doober.transform.FindChild("ElephantTrail").gameObject.SetActive(true);
                        sprite = doober.transform.FindChild("AnimatedSprite").GetComponent<tk2dSprite>();
                        sprite.SetSprite("elephant_1");
                        doober.transform.FindChild("AnimatedSprite").GetComponent<tk2dSpriteAnimator>().Play();
                        break;
                    case Location.SPAIN:
                        freeSpinDooberFlyScript.dooberSymbol = "Plane";
                        doober.transform.FindChild("PlaneTrail").gameObject.SetActive(true);
                        sprite = doober.transform.FindChild("AnimatedSprite").GetComponent<tk2dSprite>();
                        sprite.SetSprite("Plane");
                        break;
                    case Location.ENGLAND:
                        freeSpinDooberFlyScript.dooberSymbol = "Air";
                        sprite = doober.transform.FindChild("AnimatedSprite").GetComponent<tk2dSprite>();
                        sprite.SetSprite("AirBalloon");
                        break;
                    case Location.AFRICA:
                        freeSpinDooberFlyScript.dooberSymbol = "Train";
                        doober.transform.FindChild("TrainTrail").gameObject.SetActive(true);
                        sprite = doober.transform.FindChild("AnimatedSprite").GetComponent<tk2dSprite>();
                        sprite.SetSprite("Train");
                        break;
                }
                StartDoober(freeSpinDooberFlyScript, doober, roundelBurst, target);
            }

            yield break;
        }

        private void StartDoober(DooberFlyScript flyScript, GameObject doober, GameObject roundelBurst, Vector3 target)
        {
			// Starts a GoKit scale tween on the animated sprite, then launches the flight from the
			// doober's world position toward the target shifted 10 units along negative z.
			GoKitTweenExtensions.scaleTo(doober.transform.FindChild("AnimatedSprite"), .3f, 1.0f);
            flyScript.InitParams(doober.transform.position, target + Vector3.back * 10, Vector3.left * 120, roundelBurst, popsicle);
        }


        private IEnumerator ContinueCelebrationFlow(bool gameover = false)
        {
			// Spin is disabled and the reels fade out before the travel effects, so the map
			// animation plays over empty reels.
			spinButton.SetButtonEnabled(false);
            yield return StartCoroutine(FadeReels(0));

            // The effect child is named after the enum value. For example, the path is
            // TravelFXs/JAPAN when the leg just left was Japan.
            GameObject particles = BG.transform.Find("TravelFXs/" + previousLocation.ToString()).gameObject;
            particles.SetActive(true);

            var pSystems = particles.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem pSys in pSystems)
            {
                pSys.Play();
            }
            //doobers

            var bundle = ConfigManager.Config.GetBundleForGame("Atw");
            var prefabsToLoad = new List<string> {
				"prefabs/Slots/Accumulators/DooberATW",
				"prefabs/Slots/Accumulators/RoundelBurstATW"
			};

            // The doober spawns under the travel effect and flies to the world accumulator. It
            // runs as its own coroutine, so this flow does not wait for the flight.
            yield return AssetBundleManager.GetAssetsFromBundle(bundle, prefabsToLoad, (List<GameObject> prefabs) =>
            {
                GameObject doober = Instantiate(prefabs[0], Vector3.zero, prefabs[0].transform.rotation);
                StartCoroutine(
                    CreateDoober(
                        doober, prefabs[1], particles.transform,
                        atwWorldAccumulator.transform.position
                    )
                );
			}, useCache: false);

            // The transition sound is chosen by the location just left, matching the travel effect
            // above.
            if (previousLocation == Location.AFRICA)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_mapTransitionToAfrica);
            }
            else if (previousLocation == Location.INDIA)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_mapTransitionToIndia);
            }
            else if (previousLocation == Location.JAPAN)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_mapTransitionToJapan);
            }
            else if (previousLocation == Location.SPAIN)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_mapTransitionToSpain);
            }
            else if (previousLocation == Location.ENGLAND)
            {
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_mapTransitionToEng);
            }


            // After 1.5 seconds the world accumulator fills its next step in parallel with the
            // rest of the flow.
            yield return new WaitForSeconds(1.5f);
            StartCoroutine(atwWorldAccumulator.Accumulate());

            // A normal leg waits 6 more seconds, shows the flag and roundel glows, then moves the
            // travel accumulator and bonus sprites to the new location. A won journey only waits
            // 1.5 seconds, since GameOverCelebration resets everything to Africa later.
            if (!gameover)
            {
                yield return new WaitForSeconds(6f);

                yield return AssetBundleManager.GetAssetsFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), new List<string> { "Prefabs/FX/FlagChangeGlow", "Prefabs/FX/RoundelGlow" }, (List<GameObject> gos) =>
                {
                    GameObject flagChange = Instantiate(gos[0]);
                    flagChange.transform.parent = atwTravelAccumulator.transform;
                    flagChange.transform.localPosition = Vector3.back * 7;

                    GameObject roundelGlow = Instantiate(gos[1]);
                    roundelGlow.transform.parent = atwWorldAccumulator.transform;
                    roundelGlow.transform.localPosition = Vector3.back * 7;
                }, useCache: false);

                yield return new WaitForSeconds(.5f);
                atwTravelAccumulator.UpdateTo(currentLocation);
                ChangeBonusSymbols(currentLocation);
            }
            else
            {
                yield return new WaitForSeconds(1.5f);
            }


            

            // The emitters stop and get 0.7 seconds before the effect object is hidden.
            foreach (ParticleSystem pSys in pSystems)
            {
                pSys.Stop();
            }
            yield return new WaitForSeconds(0.7f);

            particles.SetActive(false);

            // Ambient particles switch only for a normal leg, because on a game over the dialog
            // has already hidden them.
            if (!gameover)
            {
                StartCoroutine(UpdateAmbientParticles());
            }

            yield return StartCoroutine(FadeReels(1));
			// On a game over the spin button and locks stay as they are, leaving them to the
			// dialog and GameOverCelebration.
			if (!gameover)
			{
				SetNormalSpinButton();
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();
				popsicle.Reset();
				EventManager.OnUnlockView();
			}
			

			// The free-spin controller is told the dialog has finished, except when the leg just
			// left was England.
			if (CurrentSpinController is AtwFreeSpinController)
            {
                if (previousLocation != Location.ENGLAND)
                {
                    GetSpinController<AtwFreeSpinController>().GameOverTapped();
                }
            }
            // Re-enables the sidebar accumulators that ContinueGame disabled.
            atwTravelAccumulator.DisableInteraction(false);
            atwWorldAccumulator.DisableInteraction(false);
            loyaltyAccumulator.DisableInteraction(false);
        }

        /// <summary>
        /// Starts a one-second alpha tween to targetAlpha (0 hides, 1 shows) on the visible sprite
        /// of every symbol, all in parallel. It then waits a fixed 1.5 seconds, so callers resume
        /// after the tweens have ended.
        /// </summary>
        private IEnumerator FadeReels(int targetAlpha)
        {

            foreach (SlotReel reel in slotReels)
            {
                foreach (SlotSymbolController ctrl in reel.symbolControllers)
                {
                    StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(ctrl.GetSpriteByIndex(ctrl.currentSymbolIndex), targetAlpha, 1.0f));
                }
            }

            yield return new WaitForSeconds(1.5f);
        }


        public IEnumerator UpdateAmbientParticles()
        {
            GameObject parSys;
            // When the location changed, the old system fades out in the background and the new
            // one appears 4 seconds later. With no change, the current system is enabled at once.
            if (previousLocation != currentLocation)
            {
                parSys = GetParticleSystemForLocation(previousLocation);
                if (parSys != null)
                {
                    StartCoroutine(DisableParticleSystem(parSys));
                }

                yield return new WaitForSeconds(4.0f);
            }

            parSys = GetParticleSystemForLocation(currentLocation);
            if (parSys != null)
            {
                parSys.SetActive(true);
            }
        }

        public GameObject GetParticleSystemForLocation(Location location)
        {
            // Looks up the scene object named Particles and returns its child for the location;
            // for example, SPAIN gives Airplane. NONE matches no case and returns null.
            GameObject particles = GameObject.Find("Particles").gameObject;
            string rv = string.Empty;
            switch (location)
            {
                case Location.AFRICA:
                    rv = "Train";
                    break;
                case Location.INDIA:
                    rv = "Boat";
                    break;
                case Location.JAPAN:
                    rv = "Elephant";
                    break;
                case Location.SPAIN:
                    rv = "Airplane";
                    break;
                case Location.ENGLAND:
                    rv = "HotAirBalloon";
                    break;
            }

            if (rv != string.Empty)
            {
                return particles.transform.FindChild(rv).gameObject;
            }

            return null;
        }

        public IEnumerator DisableParticleSystem(GameObject system)
        {
            // Includes inactive children. Emission is turned off so live particles can finish, the
            // object is hidden after 20 seconds, and emission is switched back on so the system
            // emits the next time it is activated.
            var pars = system.GetComponentsInChildren<ParticleSystem>(true);

            foreach (ParticleSystem pSys in pars)
            {
                var em = pSys.emission;
                em.enabled = false;
            }

            yield return new WaitForSeconds(20.0f);
            system.SetActive(false);

            foreach (ParticleSystem pSys in pars)
            {
                var em = pSys.emission;
                em.enabled = true;
            }
        }

        /// <summary>
        /// Applies the location, including its particle update, then waits one second.
        /// </summary>
        public IEnumerator UpdateUI(string location)
        {
            changeLocation(location);
            yield return new WaitForSeconds(1.0f);
        }

        public void changeLocation(string location, bool updateParticles = true)
        {
            // previousLocation takes the old value before the switch. NONE is replaced by ENGLAND,
            // so the first real location is treated as reached from England by the travel effects
            // and particles.
            previousLocation = currentLocation;
			if (previousLocation == Location.NONE)
			{
				previousLocation = Location.ENGLAND;
			}
            // An unmatched or null name leaves currentLocation unchanged. previousLocation then
            // equals it, and UpdateAmbientParticles simply re-enables the current system.
            switch (location)
            {
                case "Africa":
                    currentLocation = Location.AFRICA;
                    break;
                case "England":
                    currentLocation = Location.ENGLAND;
                    break;
                case "India":
                    currentLocation = Location.INDIA;
                    break;
                case "Japan":
                    currentLocation = Location.JAPAN;
                    break;
                case "Spain":
                    currentLocation = Location.SPAIN;
                    break;
            }

            if (updateParticles)
            {
                StartCoroutine(UpdateAmbientParticles());
            }

        }

        public IEnumerator RewindEffects()
        {
            // Prefers the unfinished leg's rewind data and falls back to RewindAvailable, reading
            // either one before the first yield. The days counter rolls to the rewind's
            // DaysRemaining, converted through its string form.
            if (atwMetaData.SlotsState.NonGameOver != null)
            {
                changeLocation(atwMetaData.SlotsState.NonGameOver[0].AvailableRewind.LocationName);
                var days = atwMetaData.SlotsState.NonGameOver[0].AvailableRewind.DaysRemaining;
                StartCoroutine(RollUpDays(int.Parse(days.ToString())));
            }
            else
            {
                changeLocation(atwMetaData.RewindAvailable.LocationName);
                var days = atwMetaData.RewindAvailable.DaysRemaining;
                StartCoroutine(RollUpDays(int.Parse(days.ToString())));
            }

            yield return AssetBundleManager.GetAssetsFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), new List<string> { "Prefabs/FX/DayContdownReverse", "Prefabs/FX/RoundelGlow" }, (List<GameObject> gos) =>
            {
                GameObject daysSpin = Instantiate(gos[0]);
                daysSpin.transform.parent = atwWorldAccumulator.transform;
                daysSpin.transform.localPosition = Vector3.back * 100;

                GameObject flagChange = Instantiate(gos[1]);
                flagChange.transform.parent = atwTravelAccumulator.transform;
                flagChange.transform.localPosition = Vector3.back * 7;
            }, useCache: false);
            ChangeBonusSymbols(currentLocation);
            // After 2.8 seconds the spin button and view unlock, and a current free-spin
            // controller is notified.
            yield return new WaitForSeconds(2.8f);
			SetNormalSpinButton();
			spinButton.SetButtonEnabled(true);
            popsicle.Unlock();
            EventManager.OnUnlockView();

            if (CurrentSpinController is AtwFreeSpinController)
            {
                GetSpinController<AtwFreeSpinController>().GameOverTapped();
            }
        }

        /// <summary>
        /// Moves the displayed days from the accumulator's current value to days over 2.5 seconds,
        /// one step per frame, truncating each value. For example, going from 12 to 80 shows 46 at
        /// 1.25 seconds. Lerp clamps its fraction, and the final call sets the exact target.
        /// </summary>
        private IEnumerator RollUpDays(int days)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_go_back);
            int prevDays = atwWorldAccumulator.daysLeft;
            int newDays = prevDays;
            float timeElapsed = 0;
            while (timeElapsed < 2.5f)
            {
                timeElapsed += Time.deltaTime;
                newDays = (int)Mathf.Lerp(prevDays, days, timeElapsed / 2.5f);
                atwWorldAccumulator.changeDaysLeft(newDays);
                yield return null;
            }

            atwWorldAccumulator.changeDaysLeft(days);
        }


        /// <summary>
        /// Loads the travel accumulator prefab, adds it to the sidebar and passes the new item to
        /// the callback once the load has been awaited.
        /// </summary>
        public IEnumerator CreateATWTravelAccumulator(GameSidebarController sidebar, Action<GameObject> accumCallback)
        {
            GameObject accumulatorPrefab = null;

            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), "Prefabs/Slots/Accumulators/ATWTravelAccumulator", (GameObject prefab) =>
            {
                accumulatorPrefab = prefab;
			});

            GameObject sideItem = sidebar.AddSideItem(accumulatorPrefab);

            accumCallback(sideItem);
        }

        public IEnumerator CreateATWWorldAccumulator(string gameName, GameSidebarController sidebar, Action<GameObject> accumCallback)
        {
            GameObject accumulatorPrefab = null;
            GameObject accRoundelImagePrefab = null;
            GameObject meterEffectPrefab = null;
            GameObject accIconFilledPrefab = null;
            GameObject accIconEmptyPrefab = null;
            GameObject accIconSparkleBurstPrefab = null;

            // Loads the accumulator itself, the sparkle burst from the shared main bundle, and
            // four more prefabs in list order, then builds the sidebar item from them.
            yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), "Prefabs/Slots/Accumulators/ATWWorldAccumulator", (GameObject prefab) =>
            {
                accumulatorPrefab = prefab;
            });

            yield return AssetBundleManager.GetAssetFromBundle("main", "prefabs/accumulator/IconSparkleBurst", (GameObject prefab) =>
            {
                accIconSparkleBurstPrefab = prefab;
            });

            yield return AssetBundleManager.GetAssetsFromBundle(ConfigManager.Config.GetBundleForGame("Atw"),
                new List<string> { "prefabs/WorldCountDown", "prefabs/Slots/Accumulators/MeterEffect2", "prefabs/Slots/Accumulators/CountFilled", "prefabs/Slots/Accumulators/CountEmpty" }, (List<GameObject> prefabs) =>
            {
                accRoundelImagePrefab = prefabs[0];
                meterEffectPrefab = prefabs[1];
                accIconFilledPrefab = prefabs[2];
                accIconEmptyPrefab = prefabs[3];
			}, useCache: false);



			GameObject sideItem = sidebar.AddSideItem(accumulatorPrefab);
            AtwWorldAccumulator accumulatorIcon = sideItem.GetComponent<AtwWorldAccumulator>();
            // Initialize2 is skipped when the roundel prefab did not load.
            if (accRoundelImagePrefab != null)
            {
                accumulatorIcon.Initialize2(currentLocation, atwMetaData.NumTimesAroundTheWorld, accRoundelImagePrefab, accIconEmptyPrefab, meterEffectPrefab);
            }

            
            // The path expects a copy of the WorldCountDown prefab under AccumRoundel, carrying
            // the (Clone) suffix Unity gives instantiated objects.
            Transform countDownTimer = sideItem.transform.Find("AccumRoundel/WorldCountDown(Clone)");
            accumulatorIcon.Setup(countDownTimer.gameObject); //pass in the count down
            sideItem.GetComponent<AtwWorldAccumulator>().SetCountIcon(accIconFilledPrefab, accIconEmptyPrefab, accIconSparkleBurstPrefab); //Pass in circle icons
            // A full journey is five legs, one per location.
            sideItem.GetComponent<AtwWorldAccumulator>().SetAccumulationTotal(5);

            accumCallback(sideItem);
        }

        protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
            // SMALL picks one of five consecutive sounds from atw_awardSmall, while MEDIUM's
            // Range(0, 1) only ever returns 0. HUGE and EPIC share the large sound, and any other
            // level plays nothing before the base celebration.
            switch (level)
            {
                case "SMALL":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_awardSmall + UnityEngine.Random.Range(0, 5));
                    break;
                case "MEDIUM":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_awardMedium + UnityEngine.Random.Range(0, 1));
                    break;
                case "HUGE":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_awardLarge);
                    break;
                case "EPIC":
                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_awardLarge);
                    break;
            }

            yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
        }

        public List<GameObject> getBonusSymbol(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult result)
        {
            List<GameObject> outSymbs = new List<GameObject>();

            try
            {
                // The subview-to-main offset is measured once, from row 1 of reel 2 to the dialog
                // anchor. CreateDoober then places doobers using it.
                if (subviewToMainOffset == Vector3.zero)
                {
                    var hackySymbol = SlotReels[2].getSymbolByLocation(1);
                    var hackyTarget = ViewManager.GetInstance().GetDialogAnchor();
                    if (hackyTarget != null)
                    {
                        subviewToMainOffset = hackyTarget.transform.position - hackySymbol.transform.position;
                    }
                }

                // Maps each visible cell's symbol index through symbolsAtIndexPosition and
                // collects the Bonus cells in reel-then-row order. Any exception ends the scan,
                // and the symbols gathered so far are returned.
                for (int i = 0; i < NUMBER_OF_REELS; i++)
                {

                    for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                    {
                        var symbolKey = symbolsAtIndexPosition[result.ReelsBySymbolIndex[i][j]];
                        if (symbolKey == "Bonus")
                        {
                            outSymbs.Add(SlotReels[i].getSymbolByLocation(j));
                        }
                    }
                }
            }
            catch { }

            return outSymbs;
        }

	    public override void generatePayline (EvvaRel.Framework.IPayLine target, int payline)
	    {
			// Builds the payline with this game's fixed offsets and the material loaded in
			// BuildGameView.
			target.BuildPayLine (-53, payline, getVisibleSymbolsPerReel (), gameViewXOffset, paylineMaterial,0,-30,false);
	    }
    }
}
