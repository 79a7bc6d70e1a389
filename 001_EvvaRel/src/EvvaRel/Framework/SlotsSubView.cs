using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.Meta.Gamble;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Challenges;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Framework
{
	/// <summary>
	/// This class is the basis for all subviews that play slot games. The common infrastructure for such games
	/// is present here. The idea is that derived subviews implement the pure abstract/virtual methods for
	/// special game handling.
	/// </summary>
	public abstract class SlotsSubView : SubViewController
	{
		protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1f;
		protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1f;
		protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
		protected const float MPF_SCALE_INTERVAL = 4.5f;
		protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2f;

		protected const float REEL_SPACING = 328f;
		protected const float REELS_X_OFFSET = -657;
		protected const float REELS_Y_OFFSET = 626;
		protected const string PAYLINE_KEY = "payline";
		protected const string REEL_INDICIES_KEY = "reelIndicies";
		protected const string WIN_AMOUNT_KEY = "winAmount";

		protected const float PROGRESS_SYMBOL_ZOFFSET = -115;

		protected const float SPIN_BUTTON_HIDING_X = 160;
		protected const float SPIN_BUTTON_HIDING_Y = -150f;
		protected const float SPIN_BUTTON_HIDING_Z = -150f;
		protected const float SPIN_BUTTON_VISIBLE_X = -138;
		protected const float SPIN_BUTTON_VISIBLE_Y = 85f;
		protected const float SPIN_BUTTON_VISIBLE_Z = -150f;

		protected const float STRIP_BUTTON_HIDING_X = 300;
		protected const float STRIP_BUTTON_HIDING_Y = 355f;
		protected const float STRIP_BUTTON_HIDING_Z = -150f;
		protected const float STRIP_BUTTON_VISIBLE_X = -20f;
		protected const float STRIP_BUTTON_VISIBLE_Y = 355f;
		protected const float STRIP_BUTTON_VISIBLE_Z = -150f;

		protected List<string> GenericLoopingMessages = new List<string>()
		{
			"Play {0} Lines. Press Spin to Play",
			"Bet MAX to Win More!"
		};

		/// <summary>
		/// Most games have a fixed number of paylines at all times. In
		/// that case, we will give the extending game a chance to override
		/// this value. The value will be used any time we need to compare
		/// payline metadata, e.g. totalWager compared to threshold amount
		/// </summary>
		public int NUMBER_OF_PAYLINES = 30;

		protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

		protected const string GAMBLE_CHIP_CELEBRATION_TEXT = "CONGRATS!";

		public SpinButton spinButton;									// This is a reference to the spin button for games with a visible spin button

		protected Vector3 GAMBLE_CHIP_DOOBER_EFFECT_OFFSET = new Vector3( 0f, 0f, -500f );

		protected string[][] AvailableSymbolsPerReel;					// List of each symbol that may appear on each reel
		protected float spinStartTime = 0f;								// The time the player pressed spin

		protected Popsicle popsicle;									// This is a reference to the betline wheel
		
		protected GameSidebarController sidebarController;				// This is a reference to the base games side bar controller
		protected MetaSidebarController metaSideBarController;			// This is a reference to the side bar used in the base games for the quest and strip unlock

		protected LoyaltyBarAccumulator loyaltyAccumulator;				// Reference to the loyalty accumulation

		protected ScalingButton stripButton = null;						// This is a reference to the strip button

		protected GameObject helpButton = null;							// This is a reference to the help button

		protected ScalingButton treasureHuntRoundelButton = null;		// This is a reference to the treasure hunt roundel button

		protected bool recoveringFreeSpinMode;							// This recovers free spin mode after mobile server crash or on app reload
		protected bool blockingBonusInProgress = false;					// Used for outcomes that warrant a big celebration  (bonuses)
		protected bool isDisplayingPopup = false;

		public bool StripButtonActive { get; private set; }				// If the strip is unlocked then show this button

		protected bool cyclePayLines;									// This is the flag that determines if we are cycling paylines between spins
		protected bool showingWinFlyoff;								// Set while a spin's win celebration plays in ShowAllPaylineWin
		protected Coroutine gambleEffectsClear;							// The effects clear that OnGambleGameStart started

		protected Material paylineMaterial;			// This is the material to use when drawing paylines
		public Color paylineColor = Color.white;	// Color of line

		protected int resultIndex = 0;  // Used to store the index of the result if you have unsupressed a call!
		public IGameModelsMetaData metaData;

		// every game needs a way to turn on the suppression processor
		// and know that it has been turned on
		protected bool suppressionQueueDrained = false;

		/// <summary>
		/// Counts the number of times the player has hit spin that wasn't valid./
		/// </summary>
		protected int wrongGameSpinCounter;

		public ISpinController CurrentSpinController;   // The spin controller currently in use
		protected List<ISpinController> SpinControllers;		// The list of spin handler modules
		public SpinCompleteHandler SpinCompleteHandler;			// The spin complete handler module

		private bool transitioningToBonusGame = false;

		protected SlotReel[] slotReels;
		public SlotReel[] SlotReels
		{
			get
			{
				return slotReels;
			}
		}

		protected virtual SoundList SFX_Reels_Down_Sound
		{
			get
			{
				return SoundList.SFX_reels_down_transition;
			}
		}

		protected virtual string SFX_Reels_Down_Bundle
		{
			get
			{
				return "main";
			}
		}

		protected float gameViewXOffset;

		protected IList<string> symbolsAtIndexPosition = new List<string>() { "Wild", "Major1", "Major2", "Major3", "Major4", "Minor1",
			"Minor2", "Minor3", "Minor4", "Bonus", "WheelBonus", "PickBonus", "FreeSpinBonus" };

		protected IList<string> fallBackReelSymbols = new List<string>() {"Wild", "Major1", "Major2", "Major3", "Major4", "Minor1", "Minor2", "Minor3", "Minor4",
                "Wild", "Major2", "Minor2", "Major1"};

		protected float reelSpacing = REEL_SPACING;
		protected float reelsXOffset = REELS_X_OFFSET;
		protected float reelsYOffset = REELS_Y_OFFSET;

		public DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult mostRecentResult;      // result for the latest spin
		private List<IPayLine> payLines = new List<IPayLine>();					// this list is used to cache payline objects

		protected bool bonusMayOccur;
		protected ScalingButton button;

		public abstract string GameName();

		protected abstract int NumReels();

		public abstract float SymbolHeight();

		public abstract void OnSpinStart();

		public abstract void OnIndexedReelStopped(int index, List<string> symbols);

		public abstract void OnSpinComplete();

		protected abstract List<string> GetAdditionalGenericMessages();

		protected abstract void SetupAvailableSymbolsPerReel();

		/// <summary>
		/// This object holds the offset between the lineX object and where the win plaque dialog is. This is needed to anchor
		/// effects appropriately when the dialog box animates in.
		/// The win plaque dialog box will either follow the top line if the symbols can be seen or be at the mid reel if the
		/// top symbols are not visible.
		/// </summary>
		public static Vector3 subviewToMainOffset = Vector3.zero;

		/// <summary>
		/// Gets the number reels.
		/// </summary>
		/// <returns>The number reels.</returns>
		public int GetNumberReels()
		{
			return NumReels();
		}

		public virtual float SymbolWidth()
		{
			return 347f;
		}

		/// <summary>
		/// Base logic for all slot subviews.  Mimics PrepareView with a data driven approach
		/// </summary>
		public IEnumerator Base_SlotsSubView_PrepareView()
		{
			SetupAvailableSymbolsPerReel();

			// Register to listen for lander events
			EventManager.LockView += OnLockView;
			EventManager.UnlockView += OnUnlockView;
			EventManager.ChallengeSkipped += ChallengeSkipped;
			GambleManager.GambleGameStart += OnGambleGameStart;
			GambleManager.GambleGameResults += OnGambleGameResults;
			GambleManager.GambleGameEnd += OnGambleGameEnd;

			metaData = GameManager.GetInstance().GetMetaData();
			
			// The first message is formatted in place with the payline count. Each later format
			// call on it finds no placeholder left.
			GenericLoopingMessages[0] = string.Format(GenericLoopingMessages[0], metaData.GetPaylineDisplayConfig().totalPaylines);

			yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsQuestController.PrepareQuestForView(this));

			Trace.TraceInformation("Starting to prepare adventure assets for view in GE1");
			yield return StartCoroutine(SlotsMetaControllers.GetInstance().AdventureController.PrepareAdventureForView(this));

			yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsTreasureHuntController.PrepareTreasureHuntForView());

			yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsProgressiveController.PrepareProgressiveForView(this));

			StartCoroutine("LoopIdleMessages");
            
        }

		/// <summary>
		/// Prepare for the subview to display
		/// </summary>
		public override IEnumerator PrepareView()
		{
			yield return StartCoroutine(Base_SlotsSubView_PrepareView());

		}

		protected virtual void OnUnlockView()
		{
			if (stripButton != null)
			{
				stripButton.SetButtonEnabled(true);
			}

			if (treasureHuntRoundelButton != null)
			{
				treasureHuntRoundelButton.SetButtonEnabled(true);
			}
		}

		/// <summary>
		/// Everytime the popsicle is opened after a spin, force reset the message back to its original
		/// </summary>
		public virtual void OnPopsicleOpened()
		{
			popsicle.SetMessage(GenericLoopingMessages[0]);
		}

		protected virtual void OnLockView(bool shouldLockBackButton)
		{
			if (stripButton != null)
			{
				stripButton.SetButtonEnabled(false);
			}

			if (treasureHuntRoundelButton != null)
			{
				treasureHuntRoundelButton.SetButtonEnabled(false);
			}
		}

		/// <summary>
		/// Callback for when the common accumulator is brought into view
		/// Starts up the coroutine that handles runnign the accumulator
		/// </summary>
		/// <param name="accumulator">Loyalty accumulator.</param>
		/// <param name="isLoyaltyAvailable">Whether loyalty is available.</param>
		protected void OnLoyaltyAccumulator(LoyaltyAccumulator accumulator, bool isLoyaltyAvailable)
		{
			if (loyaltyAccumulator)
			{
				StartCoroutine(loyaltyAccumulator.HandleLoyaltyAccumulation(accumulator, isLoyaltyAvailable));
			}
		}

		/// <summary>
		/// Raises the view will appear event.
		/// </summary>
		public override void OnViewWillAppear()
		{
			EventManager.LoyaltyAccumulator += OnLoyaltyAccumulator;
			EventManager.PopsicleOpened += OnPopsicleOpened;

			popsicle.Lock();
			popsicle.RestoreBetline();
			// The spin button stays disabled while a free spin mode is being recovered.
			spinButton.SetButtonEnabled(!recoveringFreeSpinMode);

			// Override the back button within the main view for this subview
			ViewManager.GetInstance().GetMainView().SetBackButtonOverride(
				(object obj) =>
				{
					EventManager.OnTransitionToMenu("Games", true);
				},
				null,
				Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));

		    // add the progressive prefab to the view
			AddProgressiveContainerToView();
		}

		/// <summary>
		/// Raises the view did appear event.
		/// </summary>
		public override void OnViewDidAppear()
		{
			// The view opens locked, and the strip and treasure hunt buttons stay disabled until
			// an unlock event arrives.
			EventManager.OnLockView(true);
		}

		protected virtual void preloadSoundFiles()
		{
		}

		/// <summary>
		/// This is the base logic for slots subviews that need to play an opening animation
		/// This was created to suppport data driven approach for the opening animation and
		/// processing complexities
		/// </summary>
		public IEnumerator Base_SlotsSubView_PlayOpeningAnimation()
		{
			yield return null;
			preloadSoundFiles();
			AnimateReelsIntoPlace();
			State slotsState = (State)metaData.GetState("SlotsState");

            // Not waited on: the helper's payline cycle runs until the next spin, which clears the
            // payline it may be waiting on for good, and the HUD items below must still show.
            if (slotsState != null && slotsState.LastSpinResult != null)
            {
                StartCoroutine(CurrentSpinController.SpinResultHelper(slotsState.LastSpinResult));
            }

            // The reels-down sound plays partway through the 2 second tuned wait, at 60 percent,
            // and only when a previous result was restored.
            yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(2f) * .6f);
            if (slotsState != null && slotsState.LastSpinResult != null)
            {
                SoundManager.GetInstance().PlaySoundEffect(SFX_Reels_Down_Bundle, SFX_Reels_Down_Sound, relativePitch: 0.9f);
            }

            yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(2f) * .4f);
            StartCoroutine(ShowSubViewHUDItems());
            StartCoroutine(CurrentSpinController.PlayOpeningAnimation());

			yield return new WaitForSeconds(.5f);

            // Popups held back during the opening play only after the betline is restored and the
            // HUD is shown.
            yield return DrainSuppressionQueue();

            yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
		}

		/// <summary>
		/// Prepare for the subview to transition onto the screen.
		/// </summary>
		public override IEnumerator PlayOpeningAnimation()
		{
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
		}

		/// <summary>
		/// Raises the view will disappear event.
		/// </summary>
		public override void OnViewWillDisappear()
		{
			ViewManager.GetInstance().GetMainView().CancelBackButtonOverride();
			
			EventManager.LockView -= OnLockView;
			EventManager.UnlockView -= OnUnlockView;
			EventManager.LoyaltyAccumulator -= OnLoyaltyAccumulator;
			EventManager.ChallengeSkipped -= ChallengeSkipped;
			EventManager.PopsicleOpened -= OnPopsicleOpened;

			if (null != loyaltyAccumulator)
			{
				loyaltyAccumulator.CloseTray();
			}

			base.OnViewWillDisappear();
		}


		/// <summary>
		/// Free all game resources associated with this view
		/// </summary>
		public override void DestroyView()
		{
			// The gamble handlers are removed here rather than when the view disappears, matching
			// their registration in PrepareView.
			GambleManager.GambleGameStart -= OnGambleGameStart;
			GambleManager.GambleGameResults -= OnGambleGameResults;
			GambleManager.GambleGameEnd -= OnGambleGameEnd;

			DestroyViewObjects();
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			SoundManager.GetInstance().StopAllLoopingSoundEffects();

			SlotsMetaControllers.GetInstance().SlotsQuestController.CleanUpQuestAssets();
			SlotsMetaControllers.GetInstance().SlotsTreasureHuntController.CleanUpAssets();
			base.DestroyView();

			// Game exit is reported only when leaving for somewhere other than a bonus game.
			if (!transitioningToBonusGame)
			{
				EventManager.OnGameExit(GameName());
			}

			CameraManager.GetInstance().EnableProgressiveCamera(false);
		}

        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
		{
			//Need to hide Video bonus during pick bonus games
			bool isVisible = true;
			switch (type)
			{
				case MainViewHUDItem.Type.PROMOBANNER:
				case MainViewHUDItem.Type.HOURLYBONUS:
				case MainViewHUDItem.Type.VIDEOADBONUS:
					isVisible = false;
					break;
			}
			return isVisible;
		}

		/// <summary>
		/// Determine if we are trying to recover in the middle of something
		/// </summary>
		protected void SetInitialState(State slotsState)
		{
			// An empty symbol list from the server keeps the local default list.
			if (slotsState.SymbolsAtIndexPosition.Count > 0)
			{
				symbolsAtIndexPosition = slotsState.SymbolsAtIndexPosition;
			}

			// Any saved free spin, spin-til-win or respin state puts the view into recovery. The
			// spin button then starts disabled until that mode resumes.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				recoveringFreeSpinMode = true;
			}

			if (slotsState.SpinTilWinState != null && slotsState.SpinTilWinState.Length > 0)
			{
				recoveringFreeSpinMode = true;
			}

			if (slotsState.RespinModeState != null && slotsState.RespinModeState.Length > 0)
			{
				recoveringFreeSpinMode = true;
			}

			SpinResult spinResult = slotsState.LastSpinResult as SpinResult;
			if (spinResult != null)
			{
				CalculateOffset();
			}
		}

		protected IEnumerator Base_SlotsSubView_BuildSlotReels(int numberOfReels, float xOffset, float yOffset, State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{
			GameObject symbolPrefab = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(this.GameID), slotSymbolPrefab,
				(GameObject go) =>
				{
					symbolPrefab = go;
				});

			// This loop instantiates and positions the reels for the top status bar
			for (int i = 0; i < numberOfReels; i++)
			{
				GameObject swGo = new GameObject("SlotReel-" + i);
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				swGo.transform.localPosition = new Vector3(xOffset + (i * reelSpacing), yOffset, 0f);

				SlotReel sr = swGo.AddComponent<SlotReel>();
				// slotReels must already be sized to the reel count; BuildGameView creates it
				// before this runs.
				slotReels[i] = sr;

				// for games with persisted symbols, use them
				if (recoveredReelsBySymbolIndex != null)
				{
					sr.CreateReel(
						this,
						symbolPrefab,
						(List<string>)symbolsAtIndexPosition,
						getVisibleSymbolsPerReel(),
						i,
						SymbolHeight(),
						AvailableSymbolsPerReel[i],
						recoveredReelsBySymbolIndex[i],
						null);
				}
				// otherwise use the reels held in the state
				else
				{
					sr.CreateReel(
						this,
						symbolPrefab,
						(List<string>)symbolsAtIndexPosition,
						getVisibleSymbolsPerReel(),
						i,
						SymbolHeight(),
						AvailableSymbolsPerReel[i],
						slotsState.ReelsBySymbolIndex[i],
						null);
				}

				viewObjects.Add(swGo);
			}
		}

		protected virtual IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{
			yield return StartCoroutine(Base_SlotsSubView_BuildSlotReels(numberOfReels, xOffset, yOffset, slotsState, slotSymbolPrefab, recoveredReelsBySymbolIndex));
		}

		public virtual void InitializeSpinControllers(State slotsState)
		{
			SpinControllers = new List<ISpinController>();
			
			SlotsSpinController ssc = AddSpinController<SlotsSpinController>(slotsState);
			AccumulatedFreeSpinController afc = AddSpinController<AccumulatedFreeSpinController>(slotsState);

			CurrentSpinController = ssc;

			// Free spin recovery starts on the accumulated free spin controller instead of the
			// normal one.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				CurrentSpinController = afc;
			}

			DefaultSpinCompleteHandler sch = this.gameObject.AddComponent<DefaultSpinCompleteHandler>();
			sch.Initialize(this);
			SpinCompleteHandler = sch;
		}

		public void ActivateSpinControllers()
		{
			foreach(ISpinController controller in SpinControllers)
			{
				controller.Activate();
			}
            
			SpinCompleteHandler.Activate();
		}

		public T AddSpinController<T>(State slotsState) where T : MonoBehaviour, ISpinController
		{
			T controller = this.gameObject.AddComponent<T>();
			SpinControllers.Add(controller);

			controller.Initialize(this, slotsState);

			return controller;
		}

		public T GetSpinController<T>() where T : ISpinController
		{
			foreach(ISpinController controller in SpinControllers)
			{
				if(controller is T)
				{
					return (T)controller;
				}
			}
			// Returns null or default when no controller of that type was added.
			return default(T);
		}

		public void InitializeStripUnlock()
		{
			HUDItem HUDHelpButton = null;
			// The HUD help button is found by its instantiated name. If none is found, null is
			// passed to removal.
			for(int i = 0; i < subViewHUDItems.Count; i++)
			{
				HUDItem item = subViewHUDItems[i];
				if(item.name == "HelpButton(Clone)")
				{
					HUDHelpButton = item;
				}
			}

			GetStripState();
			RemoveSubViewHUDItem(HUDHelpButton);
			UnityEngine.Object.Destroy(helpButton);
		}

		private void GetStripState()
		{
			System.Action<JourneyStateResponse> success = (state) =>
			{
				CompleteStripInitialization(state);
			};

			System.Action failure = () =>
			{
				OnStripInitializationFailed();
			};


			DotNetMobileServer.GetInstance().Strip_GetState(success, failure);
		}

		private void OnStripInitializationFailed()
		{
			Trace.TraceError("Failure getting strip state");
		}

		private void CompleteStripInitialization(JourneyStateResponse state)
		{
			PlayerProgressManager mgr = PlayerProgressManager.GetInstance();
			mgr.ProcessNewStripState(state);
			// The strip is marked unlocked before the button is set up, because SetUpStripButton
			// does nothing without the flag.
			mgr.stripIsUnlocked = true;
			string debugValue = string.Format("STRIP CHALLENGES AFTER :: {0} CURRENT AFTER :: {1}", mgr.currentStripState.ChallengeTotal, mgr.currentStripState.ActiveChallengeId);
			UnityEngine.Debug.LogWarning(debugValue);

			IEnumerator setUp = SetUpStripButton();
			StartCoroutine(setUp);
		}

		private IEnumerator SetUpStripButton()
		{
			if (PlayerProgressManager.GetInstance().stripIsUnlocked)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/accumulator/StripButton", 
					(GameObject prefab) =>
					{
						OnStripButtonReady(prefab);
					});
			}
		}

		private void OnStripButtonReady(GameObject stripButtonObject)
		{
			// The strip button takes the first side slot, ahead of the other side items.
			GameObject scalingButton = metaSideBarController.AddSideItemToIndex(stripButtonObject, 0, "stripButton");

			stripButton = scalingButton.AddComponent<ScalingButton>();

			if (stripButton)
			{
				stripButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
				stripButton.ButtonPressedEvent += (source) => { StripButtonPressed(); };
			}

			ChallengeAccumulator accumulator = stripButton.GetComponent<ChallengeAccumulator>();
			PlayerProgressManager mgr = PlayerProgressManager.GetInstance();
			ChallengeProgress meta = mgr.GetMetaForCurrentChallenge();
			accumulator.Initialize(meta, GameID);
			accumulator.WaitToShowProgress = 1.75f;

			StripButtonActive = true;

			metaSideBarController.ShowSideBar(true);
		}

		protected IEnumerator Base_SlotsSubView_BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			// Extra messages from the derived game are appended after the base two. The first
			// entry must stay the payline message that the popsicle falls back to.
			AppendAdditionalGenericMessages();

			gameViewXOffset = xOffset;
			int numberOfReels = NumReels();
			slotReels = new SlotReel[numberOfReels];

			//Create Popsicle
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/popsicle/Popsicle", (prefab) =>
				{
					GameObject go = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerCenter,
						new Vector3(0, -130, -300f));
					popsicle = go.GetComponentInChildren<Popsicle>();
					popsicle.parentView = this;
					viewObjects.Add(go);

					// Create a HUDItem for the popsicle
					MainViewHUDItem pHUD = go.AddComponent<MainViewHUDItem>();
					pHUD.type = MainViewHUDItem.Type.POPSICLE;
					pHUD.hidingPosition = go.transform.localPosition;
					pHUD.showingPosition = pHUD.hidingPosition;
					pHUD.visiblePosition = new Vector3(0, 130, -300f);
					pHUD.Hide(null, 0.25f);
					AddSubViewHUDItem(pHUD);
				});
			
			//Default symbols
			int[][] recoveredReelsBySymbolIndex = null;
            State slotsState = (State)metaData.GetState("SlotsState");
			if (slotsState != null && slotsState.LastSpinResult != null)
			{
			    recoveredReelsBySymbolIndex = slotsState.LastSpinResult.ReelsBySymbolIndex;
			}

			//create progressive container
			yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsProgressiveController.CreateProgressiveContainer(this, this.GameID, true));

			//Setup progressive - all games must call this (except base games) to set the required Reel values after reels are built.  Can be called overriden and called in extended classes.
			SetupProgressivesForGames();

			//Create the reels
			yield return StartCoroutine(BuildSlotReels(numberOfReels, xOffset, yOffset, slotsState, recoveredReelsBySymbolIndex: recoveredReelsBySymbolIndex));

			bool progressive = MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(this.GameID);
			CameraManager.GetInstance().EnableProgressiveCamera(progressive);

			//Setup meta sidebar
			sidebarController = gameObject.AddComponent<GameSidebarController>();
			sidebarController.Initialize(this, -355f);

			metaSideBarController = gameObject.AddComponent<MetaSidebarController>();
			metaSideBarController.Initialize(this, -355f, STRIP_BUTTON_HIDING_X);

			transform.parent = ViewManager.GetInstance().viewAnchor.transform;
			transform.localPosition = new Vector3(154, yOffset, 0);

			yield return StartCoroutine(CreateStripButton());

			Quest currentQuest = SlotsMetaControllers.GetInstance().SlotsQuestController.GetCurrentQuest();
			AdventureQuest currentAdventure = SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventure;

			bool questExists = (currentQuest != null);
			bool adventureExists = (currentAdventure != null);

			if (questExists)
			{
				if (currentQuest.isRepeatable)
				{
					((RepeatableSymbolQuest)currentQuest).LoadAssetsForView();
				}
				else
				{
					((SymbolQuest)currentQuest).LoadAssetsForView();
				}

				// Waits frame by frame. If the quest goes inactive, the rest of the view build is
				// skipped, including the adventure, treasure hunt and layer setup below.
				while (!currentQuest.AssetsReadyForView)
				{
					Trace.TraceInformation("Waiting for the quest assets");

					if (!currentQuest.isActive)
					{
						Trace.TraceWarning("There was a problem downloading assets for QUEST {0}", currentQuest.QuestId);
						Trace.TraceWarning("Breaking out because missing quests are a non-fatal problem");
						yield break;
					}

					yield return null;
				}

				// create the quest accumulator game object after assets are confirmed to be loaded
				yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsQuestController.CreateQuestAccumulator(this, currentQuest));

				AddQuestAccumulatorToView();

			}

			if(adventureExists && !currentAdventure.IsComplete)
			{
				currentAdventure.LoadAssetsForView();
				
				while (!currentAdventure.AssetsReadyForView)
				{
					Trace.TraceInformation("Waiting for the adventure assets");

					// An unreliable adventure state also ends the whole build early, not just the
					// adventure part.
					if (!SlotsMetaControllers.GetInstance().AdventureController.IsInReliableState)
					{
						Trace.TraceWarning("Adventure is in Unreliable state");
						yield break;
					}

					yield return null;
				}

				if (!SlotsMetaControllers.GetInstance().AdventureController.IsInReliableState)
				{
					Trace.TraceWarning("Adventure is in Unreliable state");
					yield break;
				}
				
				yield return StartCoroutine(SlotsMetaControllers.GetInstance().AdventureController.CreateAdventureAccumulator(this));
                AddAdventureAccumulatorToView();
                
                System.Action onAnimateInComplete = () =>
				{
					AdventureQuestController adventureController = SlotsMetaControllers.GetInstance().AdventureController;
					bool hasAdvAccumulator = adventureController != null;
					AdventureQuest controllerCurrentAdv = hasAdvAccumulator ? adventureController.CurrentAdventure : null;
					if (controllerCurrentAdv != null && !controllerCurrentAdv.HasSeenIntroDialog)
					{
						controllerCurrentAdv.ShowIntroductionDialog();
					}

					//If wager is lower than what's needed, we want to show the message so the player knows why.
					if(hasAdvAccumulator)
					{
						int minBet = adventureController.CurrentMinimumBet;
						long wagerPerLine = adventureController.CurrentBet;

						bool isJackpotAdventure = adventureController.CurrentAdventure.IsJackpotGoal;
						// A jackpot adventure warns only when the minimum bet is set, meaning
						// above -1. Other adventures warn whenever the per-line wager is below the
						// minimum.
						bool displayWarning = !controllerCurrentAdv.IsComplete && ((!isJackpotAdventure && wagerPerLine < minBet) || (isJackpotAdventure && wagerPerLine < minBet && minBet > -1));
						if (displayWarning)
						{
							adventureController.DisplayAccumulatorPopup(HandlePopup);
						}
						//We need to monitor the wager so we know how and when to hide the popup
						if (popsicle != null && !controllerCurrentAdv.IsComplete)
						{
							popsicle.OnWagerChanged += adventureController.TriggerMinimumWagerMessage;
							adventureController.RegisterPrefabLoaded(HandlePopup);
						}
					}

					GlobalEventManager.GetInstance().CheckSupressQueue();
				};

				// The intro and wager warning run through the suppression queue, and the action
				// checks the queue again so the next queued event can proceed.
				GlobalEventManager.GetInstance().AddToSuppresionQueue(onAnimateInComplete, 500);
			}

			if (SlotsMetaControllers.GetInstance().TreasureHuntController.IsCurrentTreasureHuntActive())
			{
				yield return StartCoroutine(AddTreasureHuntRoundelToView());
			}

			if (stripButton != null)
			{
				CameraUtils.SetLayerRecursively(stripButton.gameObject, 16);
			}

			BaseQuestAccumulator questAccumulator = SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator;

			if (questAccumulator != null)
			{
				CameraUtils.SetLayerRecursively(questAccumulator.gameObject, 16);
			}
			
			AdventureQuestAccumulator adventureAccumulator = SlotsMetaControllers.GetInstance().AdventureController.AdventureAccumulator;
			if (adventureAccumulator != null)
			{
				CameraUtils.SetLayerRecursively(adventureAccumulator.gameObject, 16);
			}

		}

		private void HandlePopup(GameObject popupPrefab)
		{
			// Only one minimum-bet popup shows at a time. Requests made while one is up are
			// dropped.
			if (isDisplayingPopup)
			{
				return;
			}
			
			isDisplayingPopup = true;
			GameObject adventureObj = SlotsMetaControllers.GetInstance().AdventureController.AdventureAccumulator.gameObject;
			GameObject popupInstance = UnityEngine.Object.Instantiate(popupPrefab);
			popupInstance.transform.SetParent(adventureObj.transform);
			popupInstance.transform.localPosition = Vector3.zero;

			StartCoroutine(DisplayPopupAlert(popupInstance));
		}

		private IEnumerator DisplayPopupAlert(GameObject popup)
		{
			AdventurePopupMessage popupMessage = popup.GetComponent<AdventurePopupMessage>();
			Bounds bubbleBounds = popupMessage.DialogBubble.bounds;

			//This is to ensure that none of the offsets are negative
			float minX = bubbleBounds.min.x > 0 ? bubbleBounds.min.x : bubbleBounds.min.x * -1;
			float maxX = bubbleBounds.max.x > 0 ? bubbleBounds.max.x : bubbleBounds.max.x * -1;
			float minY = bubbleBounds.min.y > 0 ? bubbleBounds.min.y : bubbleBounds.min.y * -1;
			float maxY = bubbleBounds.max.y > 0 ? bubbleBounds.max.y : bubbleBounds.max.y * -1;
			float xOffset = maxX >= minX ? (maxX - minX) / 2 : (minX - maxX) / 2;
			float yOffset = maxY >= minY ? (maxY - minY) / 4 : (minY - maxY) / 4;
			Vector3 currentPosition = popupMessage.transform.localPosition;
			popupMessage.transform.localPosition = new Vector3(currentPosition.x - xOffset, currentPosition.y - yOffset, currentPosition.z);

			yield return StartCoroutine(popupMessage.DisplayMessage("YOU NEED TO BET OVER THE MINIMUM TO CONTINUE YOUR ADVENTURE"));

			// the message displayed and moved off screen now we can destroy it
			UnityEngine.Object.Destroy(popupMessage.gameObject);
			isDisplayingPopup = false;

			yield return null;
		}

		protected virtual IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
		}

		public virtual int getVisibleSymbolsPerReel()
		{
			return 3;
		}

		protected IEnumerator CreateReelDividers(float reelSpacing, string bundle, string prefabPath, int zOffset = -1)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, prefabPath,
				(GameObject prefab) =>
				{
					for (int i = 0; i < 4; i++)
					{
						GameObject clone = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
						clone.transform.parent = viewAnchors.middleCenter.transform;
						// Four dividers are placed between five reels, centred on the middle reel.
						// For example, with a spacing of 328 they sit at -492, -164, 164 and 492.
						clone.transform.localPosition = new Vector3(-2.5f * reelSpacing + (i + 1) * reelSpacing, -58f, zOffset);
						viewObjects.Add(clone);
					}
				});
		}

		protected IEnumerator CreateSpinButton(string bundle, string prefabPath)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, prefabPath,
				(GameObject prefab) =>
				{
					GameObject go = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleRight,
						new Vector3(SPIN_BUTTON_HIDING_X, SPIN_BUTTON_HIDING_Y, SPIN_BUTTON_HIDING_Z));
					viewObjects.Add(go);
					spinButton = go.GetComponent<SpinButton>();

					if (spinButton == null)
					{
						spinButton = go.AddComponent<SpinButton>();
					}

					SlotsEffectsManager.GetInstance().AddGlowEffectToButton(go, "main", "prefabs/widgets/SpinButtonIdleEffect");

					SetNormalSpinButton();

					// Create the HUDItem for the spin button. This shows and hides the spin button manually since
					// it isn't part of the Overlay coordinate system.
					HUDItem sbHUD = go.AddComponent<HUDItem>();
					sbHUD.hidingPosition = go.transform.localPosition;
					sbHUD.showingPosition = sbHUD.hidingPosition;
					sbHUD.visiblePosition = new Vector3(SPIN_BUTTON_VISIBLE_X, SPIN_BUTTON_VISIBLE_Y, SPIN_BUTTON_VISIBLE_Z);
					sbHUD.Hide(null, 0.25f);
					AddSubViewHUDItem(sbHUD);

					// Make the spin button interactive
					ScalingButton sb = go.GetComponent<ScalingButton>();
					if (sb != null)
					{
						sb.viewCamera = CameraManager.GetInstance().ActiveCamera();
						sb.targetObject = gameObject;
						sb.messageName = "SpinButtonPressed";
					}

				});
		}

		protected IEnumerator AddTreasureHuntRoundelToView()
		{
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(MetaControllers.GetInstance().TreasureHuntController.treasureHunt.GetAssetBundleName(), "Prefabs/Accumulator/TreasureHuntRoundel",
				(GameObject prefab) =>
				{
					GameObject instancedObjectParent = metaSideBarController.AddSideItem(prefab, "TreasureHuntRoundel", OpenTreasureHuntDialog);
					GameObject roundel = instancedObjectParent.GetChildGameObjectByName("Roundel");
					if (roundel != null)
					{
						CustomUIObjectController roundelController = roundel.GetComponent<CustomUIObjectController>();
						roundelController.SetupController(MetaControllers.GetInstance().TreasureHuntController.treasureHunt.UIConfig.TreasureRoundel, "main", string.Empty);
					}

					treasureHuntRoundelButton = instancedObjectParent.GetComponent<ScalingButton>();

					metaSideBarController.ShowSideBar(true);
                });
        }

		protected void OpenTreasureHuntDialog()
		{
            MetaControllers.GetInstance().TreasureHuntController.ShowIntroductionDialog();
        }

		/// <summary>
		/// Adds the quest accumulator game object to view.
		/// </summary>
		protected void AddQuestAccumulatorToView()
		{
			if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator == null)
			{
				return;
			}

			GameObject questAccumulator = SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator.gameObject;

			if (questAccumulator == null)
			{
				return;
			}

			metaSideBarController.AddSideItem(questAccumulator, "questAccum", null, false);
		}

		/// <summary>
		/// Adds the adventure accumulator game object to view.
		/// </summary>
		protected void AddAdventureAccumulatorToView()
		{
			AdventureQuestController adventureController = SlotsMetaControllers.GetInstance().AdventureController;

			if (adventureController.AdventureAccumulator == null || !adventureController.IsInReliableState)
			{
				return;
			}

			GameObject adventureAccumulator = adventureController.AdventureAccumulator.gameObject;

			if (adventureAccumulator == null)
			{
				return;
			}

			metaSideBarController.AddSideItem(adventureAccumulator, "AdventureAccumulator", null, false);
            adventureController.NumberOfPayLines = NUMBER_OF_PAYLINES;
        }

		/// <summary>
		/// Adds the progressive container game object to view.
		/// </summary>
		protected void AddProgressiveContainerToView()
		{
		    GameObject progressiveContainer = SlotsMetaControllers.GetInstance().SlotsProgressiveController.getProgressiveContainerGameObject();

		    if (progressiveContainer == null)
		    {
		        return;
		    }
		    
		    metaSideBarController.AddTopItem(progressiveContainer, "progressiveContainer", null, false);

            //initialize it also (allows the progressives to know about assets they will need to interact with, such as buttons)
		    if (progressiveContainer.GetComponent<DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveContainerController>() != null)
		        StartCoroutine(
		                       progressiveContainer.GetComponent<DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveContainerController>()
		                                           .setGameAssets(popsicle, spinButton, popsicle.plusBetButton.gameObject)
		        );
		}

        /// <summary>
        /// Sets up the progressives for games.
        /// </summary>
        protected void SetupProgressivesForGames()
		{
			SlotsMetaControllers.GetInstance().SlotsProgressiveController.SetupControllerForGame(GameID, NUMBER_OF_PAYLINES, (int)SymbolHeight(), 1f);
		}


        protected IEnumerator CreateStripButton()
		{
			if (PlayerProgressManager.GetInstance().stripIsUnlocked)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/accumulator/StripButton",
					(GameObject prefab) =>
					{
						GameObject instancedObjectParent = metaSideBarController.AddSideItem(prefab, "stripButton");
                        stripButton = instancedObjectParent.AddComponent<ScalingButton>();

						if (stripButton)
						{
							stripButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
							stripButton.ButtonPressedEvent += (src) => { StripButtonPressed(); };
						}

						ChallengeAccumulator accumulator = stripButton.GetComponent<ChallengeAccumulator>();
						accumulator.Initialize(PlayerProgressManager.GetInstance().GetMetaForCurrentChallenge(), GameID);
						accumulator.WaitToShowProgress = 1.75f;

						// This branch never runs inside the outer unlocked check unless the flag
						// changes while the asset loads.
						if (PlayerProgressManager.GetInstance().stripIsUnlocked == false)
						{
							stripButton.gameObject.SetActive(false);
						}
						else
						{
							StripButtonActive = true;
						}
					});
			}

			// The help button is created only when no strip button became active.
			if (!StripButtonActive)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/accumulator/HelpButton",
					(GameObject prefab) =>
					{
						helpButton = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperLeft, new Vector3(75f, 500f, -150f));

						// Add the GameObject to the viewCleanupList for proper management of prefabs
						viewObjects.Add(helpButton);

						HUDItem hHUD = helpButton.gameObject.AddComponent<HUDItem>();
						hHUD.hidingPosition = helpButton.transform.localPosition;
						hHUD.showingPosition = hHUD.hidingPosition;
						hHUD.visiblePosition = new Vector3(-100f, 450f, -150f);
						hHUD.Hide(null, 0.25f);
						AddSubViewHUDItem(hHUD);

						ScalingButton sb = hHUD.GetComponent<ScalingButton>();

						if (sb != null)
						{
							sb.targetObject = gameObject;
							sb.messageName = "HelpButtonTapped";
						}

					});
			}
		}

		public void HelpButtonTapped() 
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/TutorialDialog",
				(d) =>
				{
				});
			return;
		}

		public void SetNormalSpinButton()
		{
			spinButton.SetTypeText(string.Empty);
			spinButton.SetSpinText("SPIN");
			spinButton.SetAmount(GetSpinCost());
		}

		public IEnumerator PulseSpinButton()
		{
			SlotsEffectsManager.GetInstance().PlayEffectWhenSpin(spinButton.gameObject);
			spinButton.SetColor( SpinButtonBase.COLOR_INACTIVE );
			yield return new WaitForSeconds(1f);

			// If we are not going to exit auto spin then renable the button
			if( !CurrentSpinController.WillExitAutoSpinMode() )
			{
				spinButton.SetButtonEnabledWithColor(true, SpinButtonBase.COLOR_NORMAL);
			}
		}
		
		public virtual void ShowPaytable()
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Paytable/PaytableDialog",
				(d) =>
				{
					PaytableDialog pt = d.GetComponent<PaytableDialog>();
					pt.SetSpriteCollection(GameID, this);
				});
		}

		/// <summary>
		/// Gets the cost to spin
		/// </summary>
		/// <returns>The spin cost.</returns>
		public virtual long GetSpinCost()
		{
			// The spin cost is the per-line wager times the fixed payline count. For example, 20
			// per line over 30 lines costs 600.
			return popsicle.GetWagerPerLine() * (NUMBER_OF_PAYLINES);
		}

		/// <summary>
		/// Determines whether player has the necessary chips to start the next spin.  If not,
		/// show the coin counter purchased anim to motivate the player to purchase chips
		/// </summary>
		/// <returns><c>true</c> if this instance has chips to bet; otherwise, <c>false</c>.</returns>
		/// <param name="waitOnPopsicle">Should we expect a popsicle callback.</param>
		public virtual bool HasChipsToSpin(bool waitOnPopsicle = false)
		{
			long wagerCreditAmount = GetSpinCost();
			// Auto-pay is allowed only above the minimum bet, and only when the balance covers the
			// minimum bet across all paylines.
			bool autoPayForSpin = popsicle.AtMinBet() == false && PlayerProgressManager.GetInstance().creditsBalance >= (popsicle.GetMinimumBet() * NUMBER_OF_PAYLINES);

			return PlayerProgressManager.GetInstance().SpendCredits(
				ref popsicle.OnCloseCallback, 
				wagerCreditAmount, 
				autoPayForSpin, 
			    () => { popsicle.ReduceBet(NUMBER_OF_PAYLINES); }, //Callback if popsicle goes away withhout valid wager input
				waitOnPopsicle);
		}

		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		protected IEnumerator DrainSuppressionQueueHelper()
		{
			EventManager.OnSuppressPopup(false);
			while (GlobalEventManager.GetInstance().SupressedEventsPending())
			{
				yield return null;
			}
		}

		protected IEnumerator Base_SlotsSubView_ShowAllPaylineWin(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			// PLW holds triples of payline index, payout and mask, so only every third entry names
			// a payline. Mask 0 is passed so each line is drawn without a per-symbol mask, and the
			// draws start together without waiting.
			for (int i = 0; i < spinResult.PLW.Length; i = i + 3)
			{
				int payline = (int)spinResult.PLW[i];
				StartCoroutine(DrawPayline(payline, 0, null, spinResult, false));
			}

			// The win celebration plays while the lines are shown, and the lines are cleared only
			// after it ends.
			showingWinFlyoff = true;
			yield return StartCoroutine(ShowWinFlyoff(spinResult.TotalPayout));
			showingWinFlyoff = false;

			ClearPayLines (true);
		}

		public virtual IEnumerator ShowAllPaylineWin(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));
		}

		/// <summary>
		/// This routine handles various popups that might appear after the reels stop for a given spin
		/// </summary>
		protected virtual IEnumerator Base_SlotsSubView_SpinResultHelper(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			// if we've been switched into bonus mode then break out as soon as possible
			if (SpinCompleteHandler.willEnterBonusGame)
			{
				yield break;
			}

            // cycle paylines
            if (CurrentSpinController.IsFreeSpinMode())
            {
                yield return StartCoroutine(coKillPaylineCycle());
            }
            else
            {
                cyclePayLines = true;
                yield return StartCoroutine(CyclePaylines((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult)spinResult));
            }
		}

		protected virtual IEnumerator SpinResultHelper(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			yield return StartCoroutine(Base_SlotsSubView_SpinResultHelper(spinResult));
		}

		/// <summary>
		/// This routine waits for all the reels to stop spinning before breaking out
		/// </summary>
		protected IEnumerator WaitForReelSpinCompletion()
		{  
			bool allReelsStopped = false;
			while (!allReelsStopped)
			{
				yield return null;
				allReelsStopped = true;

				for (int i = 0; i < slotReels.Length; i++)
				{
					SlotReel sr = slotReels[i];
					if (sr.isSpinning)
					{
						allReelsStopped = false;
					}
				}
			}
		}

		/// <summary>
		/// Evaluates whether or not a bonus will happen.  Routed through the spin result but can be updated when the reels stop
		/// visually so that the results can be envalidated
		/// </summary>
		/// <returns><c>true</c>, if occur was bonused, <c>false</c> otherwise.</returns>
		/// <param name="spinResult">Spin result.</param>
		public virtual bool BonusWillOccur(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			int numBonusScatters = 0;

			// first 12 cards
			for (int i = 0; i < 4 /*ROWS*/; i++)
			{
				for (int j = 0; j < 3 /*COLUMNS*/; j++)
				{
					if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
					{
						numBonusScatters++;
					}
				}
			}

			return (numBonusScatters >= 3);
		}

		/// <summary>
		/// This when called polls the current symbols against the pending on each reel and then back
		/// out what the potential is
		/// </summary>
		/// <returns><c>true</c> if this instance has reels against; otherwise, <c>false</c>.</returns>
		public virtual bool CheckPotentialFreeSpin(int[][] symbolIndex)
		{
			int numBonusScatters = 0;

			for (int i = 0; i < symbolIndex.Length; i++)
			{
				// each column is 3 symbols tall
				for (int j = 0; j < symbolIndex[i].Length; j++)
				{
					if (IsCardBonus(symbolIndex[i][j]))
					{
						numBonusScatters++;
					}
				}

				// Checks stop early at the third and fourth reels. With no bonus symbol in the
				// first three reels, or fewer than two in the first four, no bonus can follow; two
				// or more means one may.
				if (i == 2 && numBonusScatters < 1)
				{
					return false;
				}

				if (i == 2 && numBonusScatters > 1)
				{
					return true;
				}

				if (i == 3 && numBonusScatters < 2)
				{
					return false;
				}

				if (i == 3 && numBonusScatters > 1)
				{
					return true;
				}
			}

			return (numBonusScatters > 1);
		}

		public bool BonusInMidReels(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			int numBonusScatters = 0;

			// first 9 cards
			for (int i = 0; i < 3 /*ROWS*/; i++)
			{
				for (int j = 0; j < 3 /*COLUMNS*/; j++)
				{
					if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
					{
						numBonusScatters++;
					}
				}
			}

			return (numBonusScatters >= 2);
		}

		/// <summary>
		/// This method is called when the spin result is received, it passes the indexes to the reels
		/// along with the symbol stopping delay. It must wait for all reels to stop before triggering anything more
		/// </summary>
		public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			for (int i = 0; i < slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];

				// The anticipation effect and its 2 second pause come before the fourth reel
				// stops, so the player sees whether the first three reels set up a bonus.
				if (i == 3)
				{
					Vector3 pos = ScreenUtils.GetReelsCenter().transform.position + Vector3.right * 333f - Vector3.up * 54f;
					// The full-board check is tried first. The mid-reel near-miss effect plays
					// only when no bonus will occur.
					if (BonusWillOccur(spinResult))
					{
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GameName(), pos);
						yield return new WaitForSeconds(2f);
					}
					else if (BonusInMidReels(spinResult))
					{
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GameName(), pos);
						yield return new WaitForSeconds(2f);
					}
				}

				// Each reel stops on its own coroutine, the stop alert fires straight away, and
				// the delay before the next reel is set by the spin controller.
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SendStopAlert(i, reelsBySymbolIndex);
				yield return new WaitForSeconds(CurrentSpinController.VariableReelStopTime);
			}

			// The next step waits until every reel reports it has stopped, not just until the last
			// stop was started.
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}

		/// <summary>
		/// This method sends the frame update when the reels stop spinning
		/// </summary>
		public void SendStopAlert(int i, int[][] reelsBySymbolIndex)
		{
			List<string> symbols = new List<string>();

			for (int j = 0; j < reelsBySymbolIndex[i].Length; j++)
			{
				// Symbol names come from symbolsAtIndexPosition, so each reel index must be within
				// that list, which the slots state may have replaced.
				symbols.Add(symbolsAtIndexPosition[reelsBySymbolIndex[i][j]]);
			}

			// The potential-bonus flag is recomputed from the full result on every reel stop, not
			// only from reels already stopped.
			bonusMayOccur = CheckPotentialFreeSpin(reelsBySymbolIndex);
			OnIndexedReelStopped(i, symbols);
		}

		/// <summary>
		/// Updates the remaining free spins.
		/// </summary>
		/// <param name="remaining">Remaining.</param>
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
		}

		/// <summary>
		/// Updates the remaining auto spins.
		/// </summary>
		/// <param name="remaining">Remaining.</param>
		void UpdateRemainingAutoSpins(int remaining)
		{
			spinButton.SetTypeText("AUTO");
			spinButton.SetSpinText("SPIN");
			spinButton.SetAmount(remaining);
		}

		/// <summary>
		/// MPF base logic to set the scaling to fit the screen.  Can be extended to scale to device and game needs.
		/// </summary>
		/// <param name="mpfGO">The Game Object that contains the MPF.</param>

		protected virtual void SetInitialMPFScale(GameObject mpfGO)
		{
			tk2dCamera tk2dMainCamera = CameraManager.GetInstance().GetMainCamera().GetComponent<tk2dCamera>();
			
			if (tk2dMainCamera)
			{
				// The scale is set so the screen height maps to 1280 units. For example, a 1024
				// high extent gives 1.25.
				float initialScale = 1280 / tk2dMainCamera.ScreenExtents.height;

				mpfGO.transform.localScale = Vector3.one * initialScale;
			}
			else
			{
				mpfGO.transform.localScale = Vector3.one * 0.9f;
			}
		}

		/// <summary>
		/// MPF base logic to animate the scaling to fit the screen if an animation is needed.  Can be extended by subviews
		/// to perform operation that are required.
		/// </summary>
		/// <param name="mpfGO">The Game Object that contains the MPF.</param>

		protected virtual IEnumerator AnimateMPFToProperScale(GameObject mpfGO)
		{
			yield return null;

			float time = ConfigManager.Config.MasterAnimationTuner(MPF_SCALE_INTERVAL);

			mpfGO.transform.scaleTo(time, 1f, false).easeType = GoEaseType.CubicOut;
		}

		/// <summary>
		/// This method kicks off the reel animation coroutine
		/// </summary>
		protected virtual void AnimateReelsIntoPlace()
		{
			StartCoroutine(coAnimateReelsIntoPlace());
		}

		/// <summary>
		/// This method plays the intro animation of the reels in a staggered time equally
		/// divided into the given interval
		/// </summary>
		protected virtual IEnumerator coAnimateReelsIntoPlace()
		{
			yield return null;
			foreach (SlotReel sr in slotReels)
			{
				StartCoroutine(sr.IntroAnimation());
				yield return new WaitForSeconds(0.1f);
			}
		}

		/// <summary>
		/// This method picks the celebration level for the given total winnings, measured per line
		/// against the celebration thresholds of the slots state, and plays that celebration.
		/// </summary>
		protected virtual IEnumerator ShowWinFlyoff(long totalWinnings)
		{
			if (totalWinnings > 0 )
			{
				decimal winAmount = new decimal( 0 );
				if( popsicle.GetWagerPerLine() > 0 )
				{
					// The win is measured per line of wager. For example, a 3000 win at a wager of
					// 10 per line gives 300. At a per-line wager of 0 the amount stays 0, which
					// avoids a divide by zero.
					winAmount = (decimal)totalWinnings / popsicle.GetWagerPerLine();
				}

				State slotsState = (State)this.metaData.GetState("SlotsState");

				if( slotsState != null )
				{
					//calculate celebration level
					long largestValue = long.MaxValue;
					int largestValueIndex = -1;
					decimal topValue = decimal.MinValue;
					int topIndex = -1;
					for (int i = 0; i < slotsState.celebrationThreshHolds.Length; i++)
					{
                        CelebrationThreshHolds thresholdObj = slotsState.celebrationThreshHolds[i];
						if (thresholdObj == null)
						{
							continue;
						}

                        decimal thresholdValue = thresholdObj.threshHold;
                        decimal numOfPaylines = NUMBER_OF_PAYLINES;
						
                        // Threshold entries are skipped when the payline count is 0, which avoids
                        // a divide by zero.
                        if (numOfPaylines == 0)
                        {
                            continue;
                        }

                        // Each threshold is a total over all paylines and is scaled down to a
                        // per-line value before the compare. For example, with a threshold of 600
                        // and 30 paylines the compare value is 20.
                        decimal comparisonValue = thresholdValue / numOfPaylines;
                        if (comparisonValue > topValue)
                        {
                            topValue = comparisonValue;
                            topIndex = i;
                        }
						
                        // The chosen level is the threshold with the smallest per-line value still
                        // above the win. A win at or above every threshold takes the highest level.
                        if (winAmount < comparisonValue)
						{
							//if this comparison value is the smallest value so far then save it off 
                            if (comparisonValue < largestValue)
							{
								largestValueIndex = i;
							    // The floor of the compare value is stored, so a later threshold
							    // that rounds to the same whole number is still taken when its
							    // exact value is smaller.
							    largestValue = (long)Math.Floor(comparisonValue);
                            }
                        }
					}

					if (largestValueIndex == -1)
					{
						largestValueIndex = topIndex;
					}

					//run appropriate celebration level transition screen
					yield return StartCoroutine(AllPaylineLevelCelebration(slotsState.celebrationThreshHolds[largestValueIndex].level, totalWinnings));
				}
			}
			else
			{
				yield return null;
			}
		}

		/// <summary>
		/// Base logic for SlotsSubView AllPaylineLevelCelebration function
		/// The celebration offers no gamble in free spins, autospin, or on a spin that brings a blocking bonus (its round
		/// follows the win, and a gamble taken there stopped the round's start or was dismissed by its transition).
		/// </summary>
		protected virtual IEnumerator Base_SlotsSubView_AllPaylineLevelCelebration(string level, long totalWinnings)
		{
			switch (level)
			{
				case "SMALL":
					yield return StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinSmall(totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode() || SpinCompleteHandler.blockingBonusInProgress, 
						ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings), true, new Vector3()));
					break;
				case "MEDIUM":
					yield return StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinMedium(totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode() || SpinCompleteHandler.blockingBonusInProgress, 
						ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings), true, new Vector3()));
					break;
				case "HUGE":
					yield return StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinHuge(totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode() || SpinCompleteHandler.blockingBonusInProgress, 
						ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings), true, new Vector3(), null));
					break;
				case "EPIC":
					yield return StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinEpic(totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode() || SpinCompleteHandler.blockingBonusInProgress, 
						ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings), true, new Vector3(), null));
					break;
			}
		}

		///<summary>
		///subview callable method to do initial thresholding and lower to extension function.
		///</summary>
		protected virtual IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
		{
			yield return StartCoroutine(Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
		}

		public bool CheckBlockingBonusEvents(IList<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent> bonusComponents)
		{
			foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in bonusComponents)
			{
				if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)
				{
					if(((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered() == true)
					{
						return true;
					}
				}
			}
			return false;
		}

        public virtual void handleFreeSpinInstantSound()
        {
        }

        public virtual void handleFreeSpinAccumulatedSound()
        {
        }

        public virtual IEnumerator Base_SlotsSubView_coHandleBonusHighlights(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
		    yield return null;

            CalculateOffset();
            Dictionary<string, int> bonusTypes = new Dictionary<string, int>();
			List<string> bonusTypesToLightUp = new List<string>();

			//MM has custom logic for bonus card highlights.  If there's more than one possible bonus match the most, and <= 3 will play matching highlights over all cards matching the bonus type.
			if(GameID.Equals("MonsterManiacs"))
			{
				for (int i = 0; i < slotReels.Length; i++)
				{
					for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
					{
						if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
						{
							string symbolName = symbolsAtIndexPosition[spinResult.ReelsBySymbolIndex[i][j]];
							if(bonusTypes.ContainsKey(symbolName))
							{
								bonusTypes[symbolName]++;
							}
							else
							{
								bonusTypes[symbolName] = 1;
							}
						}
					}
				}

				foreach(KeyValuePair<string, int> pair in bonusTypes)
				{
					if(pair.Value >= 3)
					{
						bonusTypesToLightUp.Add(pair.Key);
					}
				}
			}

            bool lightUpIcon = false;

            //Run down each column first to build up offsets and get the fx started...extend where appropriate
            for (int i = 0; i < slotReels.Length; i++)
            {
                for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
                {
                    lightUpIcon = false;

					//MM chacks against matching symbols so all get interpreted as a bonus to light up
					if(GameID.Equals("MonsterManiacs"))
					{
						string symbolName = symbolsAtIndexPosition[spinResult.ReelsBySymbolIndex[i][j]];
						if(bonusTypesToLightUp.Contains(symbolName))
						{
							lightUpIcon = true;
						}
					}
					else if (IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
					{	
						lightUpIcon = true;
					}

					if (lightUpIcon)
					{
						// The highlight is placed relative to the win plaque offset, so
						// CalculateOffset must run before this loop.
						Vector3 offset = subviewToMainOffset + Vector3.left * 5 + Vector3.down * 50;
						GameObject symbolObj = SlotReels[i].getSymbolByLocation(j);
						// Each highlight waits for its effects to finish, so the symbols light up
						// one after another, column by column.
						yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateWildParticleEffect(symbolObj.transform.position + offset));

						yield return StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbol(symbolObj, i, j, paylineColor, GameID));

                        SlotsEffectsManager.GetInstance().BounceTargetObject(symbolObj, Vector3.zero, 1.5f, 9, 5);
					}
				}
            }
        }

		public virtual IEnumerator coHandleBonusHighlights(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			yield return StartCoroutine(Base_SlotsSubView_coHandleBonusHighlights(spinResult));
        }

		public virtual void HandleExpandedWildHighlight(GameObject symbolObj)
		{
			
		}

		protected virtual IPayLine AddPaylineComponent()
		{
			return gameObject.AddComponent<PayLine>();	
		}

		protected string getSuits(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult, int plIndex)
		{
			DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult sResult = spinResult as DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult;
			if (sResult != null)
			{
				if (sResult.Suits != null && sResult.Suits.Length > plIndex)
				{
					return sResult.Suits[plIndex];
				}
			}
			
			return null;	
		}

		protected virtual IEnumerator CyclePaylines(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
		{
            yield return StartCoroutine(CyclePaylinesBase(spinResult));
		}

        protected virtual IEnumerator CyclePaylinesBase(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // Do not cycle paylines if we are in free spins or quest free sequence
            if (spinResult.TotalPayout > 0
                && mostRecentResult == spinResult
                && blockingBonusInProgress == false
                && CurrentSpinController.IsFreeSpinMode() == false
                && (CurrentSpinController.IsAutoSpinMode() == false || CurrentSpinController.WillExitAutoSpinMode()))
            {

                int plwIndex = 0;
                while (cyclePayLines)
                {
                    int paylineIndex = 0;
					long paylinePayout = 0;
                    int mask = 0;
                    // When PLW holds fewer than one full triple, the cycle ends at once, so a
                    // result with a payout but no payline entries draws nothing.
                    if (spinResult.PLW.Length > 2)
                    {
                        paylineIndex = (int)spinResult.PLW[plwIndex];
                        paylinePayout = spinResult.PLW[plwIndex + 1];
                        mask = (int)spinResult.PLW[plwIndex + 2];
                    }
                    else
                    {
                        yield break;
                    }


                    // Suits is indexed per win rather than per PLW entry, so the triple offset is
                    // divided by 3. For example, offset 6 reads Suits[2].
                    string suit = getSuits(spinResult, (plwIndex / 3));

                    if (mostRecentResult == spinResult)
                    {
						if(!popsicle.IsOpen())
						{
							popsicle.SetPaylineWinText(FormatPopsiclePaylineWinText(paylineIndex, paylinePayout), FormatPopsicleTotalWinText(spinResult.TotalPayout));
						}

                        yield return StartCoroutine(DrawPayline(paylineIndex, mask, suit, spinResult, true, paylinePayout));
					}
                    yield return new WaitForSeconds(PAYLINE_CYCLE_DISPLAY_TIME);

                    // A newer spin can replace mostRecentResult during the wait. The line is then
                    // left shown here and the index is not advanced; once the result changes,
                    // nothing is drawn and the loop does not move on until cyclePayLines is
                    // cleared.
                    if (mostRecentResult == spinResult)
                    {
                        HidePayline(paylineIndex);
                        // PLW is read as flat triples of payline index, payout and mask, so
                        // stepping by 3 and wrapping modulo its length loops back to the first
                        // win. For example, with a PLW of length 9 the index runs 0, 3, 6, 0, and
                        // so on until cyclePayLines is cleared.
                        plwIndex = (plwIndex + 3) % spinResult.PLW.Length;
                    }
                }
            }
        }

		protected virtual string FormatPopsiclePaylineWinText(int payline, long amount)
		{
			return "Line " + (payline + 1) + " Pays: " + NumberFormatter.FormatNumber(amount, NumberFormatter.FORMATTING.SHORT, 2);

		}

		protected virtual string FormatPopsicleTotalWinText(long totalPayout)
		{
			return "Total Win: " + NumberFormatter.FormatNumber(totalPayout, NumberFormatter.FORMATTING.SHORT, 2);
        }

        protected IEnumerator DrawPayline(long totalPayout, int payline, long amount, int mask, string suit, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
		{
			if(!popsicle.IsOpen())
			{
				popsicle.SetPaylineWinText(FormatPopsiclePaylineWinText(payline, amount), FormatPopsicleTotalWinText(totalPayout));
			}
				
			yield return StartCoroutine(DrawPayline( payline, mask,suit, spinResult, true, amount ));
		}

		protected IEnumerator DrawPayline(long totalPayout, int payline, long amount, int mask, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
		{
			if (!popsicle.IsOpen())
			{
				popsicle.SetPaylineWinText(FormatPopsiclePaylineWinText(payline, amount), FormatPopsicleTotalWinText(totalPayout));
			}

			yield return StartCoroutine(DrawPayline(payline, mask, null, spinResult, true, amount));
		}

		protected IEnumerator DrawPayline(int payline, int mask, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult result, bool showParticles = true, long paylineWin = 0)
		{
			yield return StartCoroutine(DrawPayline(payline, mask, null, result, showParticles, paylineWin));
		}
		
		protected IEnumerator DrawPayline(int payline, int mask, string suit, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult result, bool showParticles = true, long paylineWin = 0)
		{
			// Paylines are never drawn while a spin is running. A request made then just finishes
			// without drawing.
			if(!CurrentSpinController.IsSpinning())
			{
				IPayLine pl = null;

				foreach (IPayLine cachedPL in payLines)
				{
					if (cachedPL.payLineId == payline)
					{
						pl = cachedPL;
						break;
					}
				}

				// Payline objects are cached by id, so the reel indices are taken from the result
				// that first built the line. ClearPayLines empties the cache.
				if (pl == null)
				{
					pl = AddPaylineComponent();
					pl.symbolHeight = SymbolHeight();
					pl.symbolWidth = reelSpacing;
					generatePayline(pl, payline);
					pl.reelsBySymbolIndex = result.ReelsBySymbolIndex;
					payLines.Add(pl);
				}

				pl.ShowPayLine();
				PayLine payl = pl as PayLine;
				if (payl != null)
				{
					// The trace runs on the payline's own component, so it is not stopped along
					// with this view's coroutines.
					yield return payl.StartCoroutine(pl.TracePayline(mask, paylineColor, showParticles, GameID, CreateHighlightEffectForPayline, paylineWin, suit) );
				}
			}
		}

		/// <summary>
		/// The size of a payline highlight around one symbol, unless a game gives its own.
		/// </summary>
		protected const float SLOT_SYMBOL_WIDTH = 320f;
		protected const float SLOT_SYMBOL_HEIGHT = 340f;

		protected virtual IEnumerator coCreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = SLOT_SYMBOL_WIDTH, float height = SLOT_SYMBOL_HEIGHT)
		{
			yield return null;
			if (isWildCard)
			{
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateWildParticleEffect(symbolObj.transform.position));
			}
			else if (symbolObj != null)
			{
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateBoxParticleEffect(symbolObj.transform.position, width, height));
			}
		}

		protected virtual void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320f, float height = 340f)
		{
			StartCoroutine(coCreateHighlightEffectForPayline(symbolObj, isWildCard, width, height));
		}

		public virtual void generatePayline(IPayLine target, int payline)
		{
			target.BuildPayLine(-53f, payline, getVisibleSymbolsPerReel(), gameViewXOffset, paylineMaterial, 0, -30f);
		}

		public bool IsCardWild(int index)
		{
			string symbol = symbolsAtIndexPosition[index];

            if (symbol == "Wild" || symbol == "WheelBonus")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// Determines whether this instance is card bonus the specified index.
		/// </summary>
		/// <returns><c>true</c> if this instance is card bonus the specified index; otherwise, <c>false</c>.</returns>
		/// <param name="index">Index.</param>
		public virtual bool IsCardBonus(int index)
		{
			string symbol = symbolsAtIndexPosition[index];

			if (symbol.Contains("Bonus"))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public void CalculateOffset()
		{
			if (SlotReels != null)
			{
                try
                {
                    // The offset is measured from the middle row of the third reel. With fewer
                    // reels or before the reels exist, the lookup throws, and the catch leaves the
                    // offset unchanged.
                    GameObject lineObject = SlotReels[2].getSymbolByLocation(1);
                    GameObject winPlaque = ViewManager.GetInstance().GetDialogAnchor();
                    if (winPlaque != null)
                    {
                        subviewToMainOffset = winPlaque.transform.position - lineObject.transform.position;
                    }
                    // The depth is forced to -3 whether or not a dialog anchor was found.
                    subviewToMainOffset.z = -3f;
                }
                catch
                {
                }
			}
		}

		public List<GameObject> getAccumulatorSymbolObj(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult result)
		{
			List<GameObject> retList = new List<GameObject>();

			try
			{
				// The offset is computed only if it is still zero. It is static and shared across
				// views, so a value from an earlier view is reused.
				if (subviewToMainOffset == Vector3.zero)
				{
					GameObject lineObject = SlotReels[2].getSymbolByLocation(1);
					GameObject winPlaque = ViewManager.GetInstance().GetDialogAnchor();
					if (winPlaque != null)
					{
						subviewToMainOffset = winPlaque.transform.position - lineObject.transform.position;
					}
				}

				// Five reels are assumed. On a game with fewer, the lookup throws and the catch
				// returns whatever was collected so far.
				for (int i = 0; i < 5; i++)
				{
					// each column is 3 symbols tall
					for (int j = 0; j < getVisibleSymbolsPerReel(); j++)
					{
						string symbol = symbolsAtIndexPosition[result.ReelsBySymbolIndex[i][j]];
						if (symbol == "FreeSpinBonus")
						{
							retList.Add(SlotReels[i].getSymbolByLocation(j));
						}
					}
				}
			}
			catch
			{
			}

			return retList;
		}

		protected void HidePayline(long payline)
		{
			foreach (IPayLine currentPayline in payLines)
			{
				if (currentPayline.payLineId == payline)
				{
					currentPayline.HidePayLine();
					break;
				}
			}
		}

		/// <summary>
		/// Starts the paylines cycle at the behest of a component
		/// </summary>
		/// <returns>The paylines.</returns>
		public IEnumerator StartPaylineCycle(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			// do not show paylines cycle if progressive was hit
			if (MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin() == false)
			{
				cyclePayLines = true;
				yield return StartCoroutine(CyclePaylinesBase(spinResult));
			}
		}

		public IEnumerator Base_SlotsSubView_coKillPaylineCycle()
		{
			// Clearing the flag ends any running cycle loop at its next check. The lines and
			// effects are then removed.
			cyclePayLines = false;

			ClearPayLines(true);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().PayLineEffectsCtrller.coClearEffects());
		}

		/// <summary>
		/// Kills the cycle paylines process
		/// </summary>
		/// <returns>The kill cycle paylines.</returns>
		public virtual IEnumerator coKillPaylineCycle()
		{
			yield return StartCoroutine(Base_SlotsSubView_coKillPaylineCycle());
		}

		public void ClearPayLines(bool turnOffAnimations = true)
		{
			foreach (IPayLine pl in payLines)
			{
				pl.ClearPayLine(turnOffAnimations);
			}

			// The cache is emptied, so the next draw builds new payline components.
			payLines.Clear();
		}

		void ChallengeSkipped()
		{
			// To the player the skip just looks like the strip button but behind the curtains it's something different
			StripButtonPressed();
		}

		protected virtual void ResetProgressiveSymbolLayer(GameObject slotReelObject)
		{
			// need to set the sub-symbol layers individually until we have something better
			DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveSubsymbol[] subSymbolObjectsArr = slotReelObject.GetComponentsInChildren<DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveSubsymbol>(true);

			if (subSymbolObjectsArr != null)
			{
				for (int i = 0; i < subSymbolObjectsArr.Length; i++)
				{
					Util.SetLayerRecursively(subSymbolObjectsArr[i].gameObject, 25);
					LayerOverride layerOver = subSymbolObjectsArr[i].gameObject.GetComponent<LayerOverride>();
					if(layerOver == null)
					{
						layerOver = subSymbolObjectsArr[i].gameObject.AddComponent<LayerOverride>();
					}
					layerOver.layer = LayerOverride.ObjectLayer.Progressive;

					// We seem to be getting z-fights (at least in PLAY), so offset it
					subSymbolObjectsArr[i].transform.localPosition = subSymbolObjectsArr[i].transform.localPosition + Vector3.forward * PROGRESS_SYMBOL_ZOFFSET;

					// Toggling active objects off and on makes the new layer settings take effect.
					if (subSymbolObjectsArr[i].gameObject.activeSelf)
					{
						subSymbolObjectsArr[i].gameObject.SetActive(false);
						subSymbolObjectsArr[i].gameObject.SetActive(true);
					}
				}
			}
		}

		public virtual void PlayBonusGame(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent bonusGame)
		{
            CurrentSpinController.StopAutoSpin(true);

			// This flag stops DestroyView from reporting a game exit when the view is left for a
			// bonus game.
			transitioningToBonusGame = true;

			EventManager.OnTransitionToBonusGame(bonusGame.GetName(), bonusGame.GetData(), ViewTransition.Type.BONUSGAME_IN);
		}


		private void AppendAdditionalGenericMessages()
		{
			GenericLoopingMessages.AddRange(GetAdditionalGenericMessages());
		}

		protected virtual IEnumerator LoopIdleMessages()
		{
			// The timer starts at 15, so the first message shows on the first frame.
			float timeElapsed = 15f;
			while (true)
			{
				if (timeElapsed >= 15f && popsicle != null)
				{
					if(popsicle.IsOpen() == true)
					{
						// While the popsicle is open it keeps the payline message, and random
						// messages show only when it is closed.
						popsicle.SetMessage(GenericLoopingMessages[0]);
					}
					else
					{
						ShowRandomMessage();
					}
					// Subtracting 15 instead of resetting keeps the period steady even when a
					// frame runs past the 15 second mark.
					timeElapsed -= 15f;
				}
				yield return null;
				timeElapsed += Time.deltaTime;
			}
		}

		protected virtual void ShowRandomMessage()
		{
			string returnMessage = GenericLoopingMessages[UnityEngine.Random.Range(0, GenericLoopingMessages.Count)];
			popsicle.SetMessage(returnMessage);
		}

		public void StripButtonPressed()
		{
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.GAME_STRIP_CHALLENGE), 
				new Dictionary<string, string>() 
				{
					{ "st1", MetaControllers.GetInstance().JourneyController.getActiveJourney() },
					{ "st2", ViewManager.GetInstance().GetTopViewName() }
				},
			null);	

			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Challenges/StripChallengeDialog", 
				(d) =>
				{
					StripChallengeDialog stripChallengeDialog = (StripChallengeDialog)d;   // cast generic dialog to StripChallengeDialog
					stripChallengeDialog.isInGame = true;
					stripChallengeDialog.shouldPauseGame = true;
					stripChallengeDialog.ShowChallengeDialogWithChallengeId(PlayerProgressManager.GetInstance().currentChallengeId, true); // only one dialog so always show campaign id 
					stripChallengeDialog.DisableGame(GameName());
				});
		}

		public void OpenPopsicle()
		{
			if(popsicle.IsOpen() == false)
			{
				popsicle.OnPopPopsicle();
			}
		}

		public Popsicle GetPopsicle()
		{
			return popsicle;
		}

		public GameObject GetStripButton()
		{
			return stripButton.gameObject;
		}

		public GameObject GetHelpButton()
		{
			return helpButton;
		}

		public void Update()
		{
			base.Update();
		}

		public override string GetSubviewName()
		{
			return GameName();
		}

		/// <summary>
		/// Callback for when gamble starts
		/// Locks the view, stops the payline cycle, clears all effects,
		/// stops looping sound effects, suspends spinning and hides the HUD items
		/// </summary>
		protected void OnGambleGameStart()
		{
			EventManager.OnLockView(true);
			StartCoroutine(coKillPaylineCycle());
			gambleEffectsClear = StartCoroutine(coClearAllEffectsAfterWinFlyoff());
			SoundManager.GetInstance().StopAllLoopingSoundEffects();
			
			// Spinning is suspended for the gamble round and resumed in OnGambleGameEnd, so each
			// start must be paired with an end.
			CurrentSpinController.Suspend();

			StartCoroutine(HideSubViewHUDItems());
		}

		/// <summary>
		/// The gamble button comes up during the spin's win celebration, which the spin waits on in ShowAllPaylineWin.
		/// Clearing the effects stops the celebration's coroutine, so a gamble taken while it still played left the
		/// spin waiting for good: no bonus events, OnSpinComplete or OnWagerComplete (the level-up tutorial's bet panel).
		/// The clear waits until the win has shown.
		/// </summary>
		protected IEnumerator coClearAllEffectsAfterWinFlyoff()
		{
			while (showingWinFlyoff)
			{
				yield return null;
			}
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		}

        /// <summary>
        /// Callback for game gamble results.
        /// </summary>
        protected void OnGambleGameResults(bool allWagersWon, long totalWinnings, System.Action completionCallback)
        {
			StartCoroutine(coOnGambleGameResults(allWagersWon, totalWinnings, completionCallback));
		}

		protected IEnumerator coOnGambleGameResults(bool allWagersWon, long totalWinnings, System.Action completionCallback)
		{
			// The clear stops every running win celebration, so one still waiting for the spin's win to show
			// stopped this one too and the callback never came: the gamble dialog stayed up for good.
			yield return gambleEffectsClear;
            if (allWagersWon)
            {
                yield return StartCoroutine( SlotsEffectsManager.GetInstance().coAllPaylineWinHuge( totalWinnings, false, 
	                ViewManager.GetInstance().GetMainView().AddChipClaim( totalWinnings ), true, GAMBLE_CHIP_DOOBER_EFFECT_OFFSET, GAMBLE_CHIP_CELEBRATION_TEXT));
            }
            else
            {
				yield return StartCoroutine( SlotsEffectsManager.GetInstance().coAllPaylineWinMedium( totalWinnings, false, 
	                ViewManager.GetInstance().GetMainView().AddChipClaim( totalWinnings ), true, GAMBLE_CHIP_DOOBER_EFFECT_OFFSET));
            }

            // celebration complete - callback to gamble end
			if (completionCallback != null)
			{
				completionCallback();
			}
        }

        /// <summary>
        /// Callback for game gamble ends.
        /// </summary>
        protected void OnGambleGameEnd()
        {
            StartCoroutine(ShowSubViewHUDItems());
			CurrentSpinController.Resume();
		}
	}
}
