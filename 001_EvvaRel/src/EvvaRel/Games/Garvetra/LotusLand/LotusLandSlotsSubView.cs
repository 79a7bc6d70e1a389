/*
 * Runs the Lotusland five-reel slot view. It loads bundles, textures and the background prefab,
 * builds the reels, and picks the regular or free-spin controller from the saved slots state. In
 * free spins, StopSpin stops each reel in turn and then spins that reel's JEWEL symbols to a
 * multiplier taken from the spin result. Winning jewels later show a colored win effect for that
 * multiplier. Wins run through CyclePaylines: a scatter message first, then a loop over payline
 * wins that fades the non-jewel symbols on each line. The Skip and CelebrationsPlaying flags and
 * the AnimsToHide and SymbolsFading lists are shared between these coroutines and are reset by
 * OnSpinStart and coKillPaylineCycle.
 */
using UnityEngine;
using EvvaRel.Framework;
using System.Collections;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.LotusLand
{	
	public class LotusLandSlotsSubView : SlotsSubView
	{
		/// <summary>
		/// Delays in seconds. PlayOpeningAnimation waits the opening delay before the base
		/// animation runs. The fade delay is the hold after each payline in ShowPaylineWin and the
		/// skippable hold in ShowAllPaylineWin.
		/// </summary>
		private const float OPENING_ANIMATION_DELAY = .25f;
		private const float FADE_SYMBOL_ANIMATION_DELAY = 2.5f;
		private const float WILD_SYMBOL_ANIMATION_DELAY = 4.4f;
		
		/// <summary>
		/// Reel geometry. PrepareView also uses SYMBOL_WIDTH as reelSpacing, so reel i is placed at
		/// xOffset + i * 330.
		/// </summary>
		private const int NUMBER_OF_REELS = 5;
		private const int SYMBOLS_PER_REEL = 13;
		private const float SYMBOL_HEIGHT = 330.0f;
		private const float SYMBOL_WIDTH = 330.0f;
		/// <summary>
		/// Base of the light position passed to the wild win shader. animateWildWinEffect moves it
		/// one symbol width right per reel and one symbol height down per row. For example, reel 2,
		/// row 1 gives (250 + 660, 1250 - 330) = (910, 920).
		/// </summary>
		private const float BASE_WILD_LIGHT_POS_X = 250.0f;
		private const float BASE_WILD_LIGHT_POS_Y = 1250.0f;
		
		/// <summary>
		/// Background instance created in BuildMPF. The reels are built under it, and its
		/// WinDialogue, FreeSpinsWonEffect, Normal and FreeSpins children are looked up by name, so
		/// it must exist before any of those lookups run.
		/// </summary>
		public GameObject Mpf;
		
		public bool FreeSpinBGCreated = false;
		
		public bool WasInFreeSpinMode = false;
		
		public int FreeSpinsCount = 0;
		
		/// <summary>
		/// True while AllPaylineLevelCelebration's FX is running. ShowAllPaylineWin and
		/// CyclePaylines wait on it, and ShowPaylineWins keeps wrapping around the paylines while
		/// it is set.
		/// </summary>
		private bool CelebrationsPlaying = false;
				
		/// <summary>
		/// Symbol names handed to the five-of-a-kind celebration in ShowAllPaylineWin.
		/// </summary>
		private IList<string> Majors = new List<string>(){
			"TIGER", "ELEPHANT", "UMBRELLA", "WOMAN", "SNAKE"
		};

		/// <summary>
		/// Sprites whose alpha FadeSymbol tweens. coKillPaylineCycle sets each one back to full
		/// alpha and clears the list, so a fade cut short by Skip does not leave a symbol
		/// transparent. A symbol that sits on several winning lines can appear more than once; it
		/// is simply restored again.
		/// </summary>
		private List<GameObject> SymbolsFading = new List<GameObject>();
		
		/// <summary>
		/// Jewel controllers that SpinWildShape has told to stop. WaitForWildSpinComplete removes
		/// each one once it reports Stopped.
		/// </summary>
		private IList<LotusLandSymbolSpinController> SpinningWildSymbolControllers = new List<LotusLandSymbolSpinController>();

		/// <summary>
		/// Effect objects turned on for wins: wild win effects and flower animations. HideWinAnims
		/// turns them off and empties the list. animateWildWinEffect also checks membership so that
		/// an effect already shown for this result is not set up twice.
		/// </summary>
		private List<GameObject> AnimsToHide = new List<GameObject>();
		
		/// <summary>
		/// Result most recently passed to StopSpin. LLSkipButtonPressed checks it for a free-spin
		/// trigger.
		/// </summary>
		private ISpinResult SpinResult;

		/// <summary>
		/// Added to Mpf in BuildMPF. Fades, payline drawing and FX-group stops run on this
		/// component instead of on this view.
		/// </summary>
		public FxCoroutainer Coroutainer;
		
		public bool Retriggering = false;
		
		/// <summary>
		/// Set true at spin start, by the skip button, and by a celebration during continuing
		/// autospin. Cleared in OnSpinComplete. The win loops, SkippableDelay and FadeSymbol poll
		/// it to end early.
		/// </summary>
		public bool Skip = false;
		
		/// <summary>
		/// Jewel shape textures. 1x0x is used in base play and on reels 0 and 4. The 2x3x, 2x4x and
		/// 2x5x textures go on reels 1 to 3 during free spins. All are filled by LoadWildTextures
		/// before the reels are set up.
		/// </summary>
		private Texture WildTexture1x0x;
		private Texture WildTexture2x3x;
		private Texture WildTexture2x4x;
		private Texture WildTexture2x5x;
		
		/// <summary>
		/// Multiplier overlays, picked in animateWildWinEffect by the jewel's stopped symbol name
		/// "2" to "5".
		/// </summary>
		private Texture WildMultiplier2xTexture;
		private Texture WildMultiplier3xTexture;
		private Texture WildMultiplier4xTexture;
		private Texture WildMultiplier5xTexture;
		
		/// <summary>
		/// Win-effect color textures. The 1x texture is the fallback for any symbol name other than
		/// "2" to "5".
		/// </summary>
		private Texture Wild1xColorTexture;
		private Texture Wild2xColorTexture;
		private Texture Wild3xColorTexture;
		private Texture Wild4xColorTexture;
		private Texture Wild5xColorTexture;
		
		/// <summary>
		/// Plaque numbers for awards of 5, 8, 12 and 20 free spins. Any other count shows the
		/// plaque without a number.
		/// </summary>
		private Texture FreeSpinsWon5Texture;
		private Texture FreeSpinsWon8Texture;
		private Texture FreeSpinsWon12Texture;
		private Texture FreeSpinsWon20Texture;
		
		private GameObject FiveOfAKindFXPrefab;
		
		/// <summary>
		/// Becomes true once the payline index in ShowPaylineWins first reaches the end of PLW. It
		/// ends cycling in the cases that do not wrap around forever.
		/// </summary>
		private bool WinCycleLoopedOnce;
		
		#region Bundle Dependencies
		/// <summary>
		/// Extends the base list with the main bundle and the bundles that ConfigManager maps to
		/// the common and Lotusland game names.
		/// </summary>
		public override List<string> GetBundleDependencies()
		{
			List<string> bundleDependencies = base.GetBundleDependencies();
			bundleDependencies.AddRange(new List<string>(){
				"main",
				ConfigManager.Config.GetBundleForGame("CommonGarvetra"),
				ConfigManager.Config.GetBundleForGame("Lotusland")		
			});
			
			return bundleDependencies;
		}
		#endregion
		
		protected override IPayLine AddPaylineComponent()
		{
			return gameObject.AddComponent<LotusLandPayLine>();
		}
		
		/// <summary>
		/// One symbol strip per reel, indexed by reel. JEWEL appears only on reels 1 to 3, the same
		/// reels that get multiplier shapes in free spins.
		/// </summary>
		protected override void SetupAvailableSymbolsPerReel()
		{
			AvailableSymbolsPerReel = new string[][]{
				new string[] { "TIGER", "A", "J", "ELEPHANT", "NINE", "Q", "FLOWER", "UMBRELLA", "K", "TEN", "WOMAN", "SNAKE" },
				new string[] { "TIGER", "A", "J", "ELEPHANT", "NINE", "Q", "FLOWER", "UMBRELLA", "K", "TEN", "WOMAN", "SNAKE", "JEWEL" },
				new string[] { "TIGER", "A", "J", "ELEPHANT", "NINE", "Q", "FLOWER", "UMBRELLA", "K", "TEN", "WOMAN", "SNAKE", "JEWEL" },
				new string[] { "TIGER", "A", "J", "ELEPHANT", "NINE", "Q", "FLOWER", "UMBRELLA", "K", "TEN", "WOMAN", "SNAKE", "JEWEL" },
				new string[] { "TIGER", "A", "J", "ELEPHANT", "NINE", "Q", "FLOWER", "UMBRELLA", "K", "TEN", "WOMAN", "SNAKE" }
			};
		}
		
		public override string GameName()
		{
			return "Lotusland";
		}
		
		protected override int NumReels()
		{
			return NUMBER_OF_REELS;
		}
		
		public override float SymbolWidth()
		{
			return SYMBOL_WIDTH;
		}
		
		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		}
		
		/// <summary>
		/// Skip is set first so any running win loop, delay or fade exits. Win effects are then
		/// hidden, and jewel controllers are reset to Spinning. InitWildSymbol only uses that state
		/// in free spins; in base play it forces Stopped.
		/// </summary>
		public override void OnSpinStart()
		{			
			Skip = true;
			HideWinAnims();
			InitWildSymbols(LotusLandSymbolSpinController.State.Spinning);
			ClearPayLines(true);
		}
		
		protected override void preloadSoundFiles()
		{
			// This caches win sounds audio/garvetra_Win_01 through _24. Numbers under 10 are
			// zero-padded.
			for(int i = 1; i < 25; i++)
			{
				// The ternary pads the number: i = 7 builds "audio/garvetra_Win_07", and i = 12
				// builds "audio/garvetra_Win_12".
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_Win_" + (i < 10 ? "0" : string.Empty) + i, null);
			}

			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_hitP1, null);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_hitP2, null);
		}
		
		public override void OnSpinComplete()
		{
			// Skip is cleared only here, so win display for the new result can run only after the
			// reels have finished.
			Skip = false;
		}
		
		/// <summary>
		/// Polls once per frame until every controller added by SpinWildShape reports Stopped. The
		/// list is walked backwards so that removing an entry does not skip the next one. With an
		/// empty list it ends immediately.
		/// </summary>
		public IEnumerator WaitForWildSpinComplete()
		{
			while (SpinningWildSymbolControllers.Count > 0)
			{
				int numControllers = SpinningWildSymbolControllers.Count;
				for (int i = numControllers - 1; i >= 0; --i)
				{
					LotusLandSymbolSpinController controller = SpinningWildSymbolControllers[i];
					if (controller.SpinState == LotusLandSymbolSpinController.State.Stopped)
					{
						SpinningWildSymbolControllers.Remove(controller);
					}
				}

				yield return null;
			}
		}

#region Message Queue Functions
		/// <summary>
		/// Game-specific lines returned alongside the base view's generic messages.
		/// </summary>
		protected override List<string> GetAdditionalGenericMessages()
		{
			return new List<string>()
			{
				"3 or more FLOWER wins trigger the Feature", 
				"Play 30 Lines. Press Spin to Play",
				"Bet MAX to Win More!"
			};
		}
#endregion

#region FreeSpin Sound Handlers
		/// <summary>
		/// Both free-spin sound handlers are empty overrides, so these events play nothing from
		/// this view.
		/// </summary>
		public override void handleFreeSpinInstantSound()
		{
		}
		
		public override void handleFreeSpinAccumulatedSound()
		{
		}

#endregion
		
		/// <summary>
		/// Order matters here. reelSpacing must be set before BuildGameView, and Mpf and
		/// Coroutainer come from BuildMPF, which BuildGameView and later steps rely on. The wild
		/// textures must be loaded before InitializeSpinControllers, whose InitWildSymbols applies
		/// them. The spin button must exist before free-spin recovery sets its text.
		/// </summary>
		public override IEnumerator PrepareView()
		{
			reelSpacing = SYMBOL_WIDTH;
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			SetInitialState(metaData.SlotsState);
			yield return StartCoroutine(Base_SlotsSubView_PrepareView());
			
			yield return StartCoroutine(BuildMPF());
			yield return StartCoroutine(LoadWildTextures());
			yield return StartCoroutine(LoadFreeSpinsWonTextures());

			yield return StartCoroutine(BuildGameView(Mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

			InitializeSpinControllers(metaData.SlotsState);

			ActivateSpinControllers();
			InitializationHasCompleted();
		}
		
		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{	
			// Two controllers are registered and the regular one is current by default. If the
			// saved state has any FreeSpinState entry, the free-spin controller becomes current
			// and the button shows FREE SPINS with the first entry's remaining count.
			SpinControllers = new List<ISpinController>();
			
			LotusLandSlotsSpinController slotsSpinController = AddSpinController<LotusLandSlotsSpinController>(slotsState);
			LotusLandFreeSpinController freeSpinController = AddSpinController<LotusLandFreeSpinController>(slotsState);

			CurrentSpinController = slotsSpinController;
			
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length != 0)
			{
				CurrentSpinController = freeSpinController;
				spinButton.SetTypeText("FREE");
				spinButton.SetSpinText("SPINS");
				spinButton.SetAmount(slotsState.FreeSpinState[0].NumRemainingFreeSpins);
			}

			// Runs after the controller is chosen, because InitWildSymbol reads
			// CurrentSpinController to decide between free-spin shapes and the base jewel.
			InitWildSymbols(LotusLandSymbolSpinController.State.Stopped);
			HideWinAnims();

			LotusLandSpinCompleteHandler handler = gameObject.AddComponent<LotusLandSpinCompleteHandler>();
			handler.Initialize(this);
			SpinCompleteHandler = handler;
		}
		
		/// <summary>
		/// Each texture is requested in turn and waited on before the next. The callbacks store the
		/// results in fields that InitWildSymbol, SpinWildShape and animateWildWinEffect read
		/// later.
		/// </summary>
		private IEnumerator LoadWildTextures()
		{
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/1x0x.png",
				(Texture texture) =>
				{
					WildTexture1x0x = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/2x3x.png",
				(Texture texture) =>
				{
					WildTexture2x3x = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/2x4x.png",
				(Texture texture) =>
				{
					WildTexture2x4x = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/2x5x.png",
				(Texture texture) =>
				{
					WildTexture2x5x = texture;
				}, false);

			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem2x.png",
				(Texture texture) =>
				{
					WildMultiplier2xTexture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem3x.png",
				(Texture texture) =>
				{
					WildMultiplier3xTexture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem4x.png",
				(Texture texture) =>
				{
					WildMultiplier4xTexture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem5x.png",
				(Texture texture) =>
				{
					WildMultiplier5xTexture = texture;
				}, false);

			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_001.jpg",
				(Texture texture) =>
				{
					Wild1xColorTexture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_002.jpg",
				(Texture texture) =>
				{
					Wild2xColorTexture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_003.jpg",
				(Texture texture) =>
				{
					Wild3xColorTexture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_004.jpg",
				(Texture texture) =>
				{
					Wild4xColorTexture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_005.jpg",
				(Texture texture) =>
				{
					Wild5xColorTexture = texture;
				}, false);
		}

		/// <summary>
		/// Loads the four plaque number textures used by AnimateFreeSpinsWonPlaque.
		/// </summary>
		private IEnumerator LoadFreeSpinsWonTextures()
		{
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/5.png",
				(Texture texture) =>
				{
					FreeSpinsWon5Texture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/8.png",
				(Texture texture) =>
				{
					FreeSpinsWon8Texture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/12.png",
				(Texture texture) =>
				{
					FreeSpinsWon12Texture = texture;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"Textures/20.png",
				(Texture texture) =>
				{
					FreeSpinsWon20Texture = texture;
				}, false);
		}			
		
		public override IEnumerator PlayOpeningAnimation()
		{
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());
		}
		
		public override void ShowPaytable()
		{
			// Opens the paytable prefab from the Lotusland bundle with an empty callback.
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Lotusland"), "prefabs/Paytable/PaytableDialog", delegate(Dialog d) {}, DialogManager.DialogTagEnum.None, null, false);
		}
		
		public void EnableSkip()
		{
			// Points the button's message at LLSkipButtonPressed, so the next press skips instead
			// of spinning. The label moves down to y = -20 because the type and amount texts are
			// blanked. DisableSkip moves it back to y = 20.
			spinButton.messageName = "LLSkipButtonPressed";
			spinButton.SetTypeText(string.Empty);
			spinButton.SetSpinText("SKIP");
			spinButton.spinText.transform.localPosition = new Vector3(-8f, -20f, -2f);
			spinButton.amountText.text = string.Empty;
			spinButton.SetButtonEnabled(true);
		}
		
		public void DisableSkip()
		{
			// Restores the normal spin message but leaves the button disabled. It uses the
			// free-spin color in free-spin mode and the inactive color otherwise.
			spinButton.messageName = "SpinButtonPressed";
			
			if (CurrentSpinController.IsFreeSpinMode())
			{
				((LotusLandFreeSpinController)CurrentSpinController).DisableSpinButton();
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
			}
			else
			{
				spinButton.SetButtonEnabled(false);
				spinButton.SetColor(SpinButtonBase.COLOR_INACTIVE);
			}
			spinButton.spinText.transform.localPosition = new Vector3(-8f, 20f, -2f);
		}
		
		public override IEnumerator PlayClosingAnimation()
		{
			// Stops coroutines on whichever controller is current, casting it to its concrete type
			// by mode. The base closing animation runs next, then both FX groups are stopped on
			// Coroutainer.
			if (!CurrentSpinController.IsFreeSpinMode())
			{	
				((SlotsSpinController)CurrentSpinController).StopAllCoroutines();
			}
			else
			{	
				((LotusLandFreeSpinController)CurrentSpinController).StopAllCoroutines();
			}
			
			yield return Base_SubViewController_PlayClosingAnimation();

			FxManager fxManager = FxManager.Instance;
			yield return Coroutainer.StartCoroutine(fxManager.StopFXGroup("WinCelebrations"));
			yield return Coroutainer.StartCoroutine(fxManager.StopFXGroup("ReelsFX"));
		}
		
		public void LLSkipButtonPressed()
		{	
			// The skip button is turned off and Skip is set before anything else, so the win loops
			// and delays see the flag on their next frame.
			DisableSkip();
			Skip = true;

			if (mostRecentResult.TotalPayout > 0)
			{
				EventManager.OnUpdateChipDisplay();
			}	
			
			HideFreeSpinsWon();

			// In free spins the controller always skips its sequence. In base play it does so only
			// during autospin that will continue and when no free-spin bonus triggered on the
			// stored SpinResult.
			if (CurrentSpinController.IsFreeSpinMode())
			{
				((LotusLandFreeSpinController)CurrentSpinController).SkipCoreography();
			}
			else if (!isBonusTriggered(SpinResult) && CurrentSpinController.IsAutoSpinMode() && !CurrentSpinController.WillExitAutoSpinMode())
			{
				StartCoroutine(((LotusLandSlotsSpinController)CurrentSpinController).SkipCoreography());
			}
			
			CelebrationsPlaying = false;
			
			StartCoroutine(coKillPaylineCycle());
		}
		
		protected IEnumerator BuildMPF()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				"prefabs/Slots/MPF/LotusLandSlotsBG",
				delegate(GameObject prefab)
			    {
					// The background is anchored at middle-center with a fixed offset and tracked
					// in viewObjects. It also receives the FxCoroutainer that later coroutines run
					// on.
					Mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(6.0f, -85.0f, -50.0f));
					viewObjects.Add(Mpf);
					
					Coroutainer = Mpf.AddComponent<FxCoroutainer>();
				}, false);
		}
		
		protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
			
			// Every reel gets the same speed after the base view builds them.
			foreach(SlotReel reel in slotReels)
			{
				reel.ReelSpeed = 5000.0f;
			}
			
			DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)metaData.GetState("SlotsState");
			
			// When saved free spins remain, the popsicle is hidden and the FreeSpins background is
			// shown instead of Normal.
			if(slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
			{
				popsicle.gameObject.SetActive(false);
				ToggleFreeSpins(true);
			}

			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate(GameObject accumulator)
			{
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
			}, true));

			// The five-of-a-kind prefab and payline material come from the common bundle.
			// ShowAllPaylineWin needs the prefab, and the base view uses paylineMaterial.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(	
				ConfigManager.Config.GetBundleForGame("CommonGarvetra"),
				"FX/FiveOfAKindEffect",
				(GameObject prefab) =>
				{
					FiveOfAKindFXPrefab = prefab;
				}, false);
			yield return AssetBundleManager.GetAssetFromBundle<Material>(
				ConfigManager.Config.GetBundleForGame("CommonGarvetra"),
				"Materials/GarvetraPayLineMaterial",
				delegate (Material plMaterial)
				{
					paylineMaterial = plMaterial;
				}, false);
		}
		
		protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{
			GameObject symbolPrefab = null;
			// The symbol prefab is loaded once and shared by every reel.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(	
				ConfigManager.Config.GetBundleForGame("Lotusland"),
				slotSymbolPrefab,
				delegate(GameObject go)
				{
					symbolPrefab = go;
				}, false);
			
			for(int reelIndex = 0; reelIndex < numberOfReels; reelIndex++)
			{
				GameObject swGo = new GameObject("SlotReel-" + reelIndex);
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				// Reels are laid out left to right from xOffset. With reelSpacing 330, reel 3 sits
				// at xOffset + 990.
				swGo.transform.localPosition = new Vector3(xOffset + reelIndex * reelSpacing, yOffset, 0f);
				
				LotusLandSlotReel sr = swGo.AddComponent<LotusLandSlotReel>();
				slotReels[reelIndex] = sr;
				
				// Recovered symbol indices, when given, replace the saved state's
				// ReelsBySymbolIndex for every reel.
				if(recoveredReelsBySymbolIndex != null)
				{
					sr.CreateReel(this, symbolPrefab, (List<string>)symbolsAtIndexPosition, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex], recoveredReelsBySymbolIndex[reelIndex], null);
				}
				else
				{
					sr.CreateReel(this, symbolPrefab, (List<string>)symbolsAtIndexPosition, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex], slotsState.ReelsBySymbolIndex[reelIndex], null);
				}

				viewObjects.Add(swGo);
			}
		}

		private void InitWildSymbols(LotusLandSymbolSpinController.State spinState)
		{
			// Calls InitWildSymbol on every symbol controller on every reel, passing the reel
			// index so the right shape is chosen.
			for (var i = 0; i < slotReels.Length; i++)
			{
				SlotReel reel = slotReels[i];
				for (var j = 0; j < reel.symbolControllers.Length; j++)
				{
					SlotSymbolController ssc = reel.symbolControllers[j];
					GameObject gObject = ssc.gameObject;
					InitWildSymbol(gObject, i, spinState);
				}
			}
		}
		
		private void InitWildSymbol(GameObject symbolObject, int reelIndex, LotusLandSymbolSpinController.State spinState)
		{
			// Each symbol object must have a JEWEL child with a Shape child and a
			// LotusLandSymbolSpinController, plus a WildWinEffect child. The calls below depend on
			// all of them.
			Transform wildTransform = symbolObject.transform.Find("JEWEL");
			Transform shapeTransform = wildTransform.Find("Shape");
			LotusLandSymbolSpinController controller = wildTransform.gameObject.GetComponent<LotusLandSymbolSpinController>();
			List<string> potentialSymbols = new List<string>();
			// In free spins, reels 1 to 3 get a shape texture and the symbols {"3","2"}, {"4","2"}
			// and {"5","2"}. Reels 0 and 4 fall to the default and get 1x0x with {"0","1"}. The
			// given spin state is applied as passed.
			if (CurrentSpinController.IsFreeSpinMode())
			{
				switch (reelIndex)
				{
				case 1:
					shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture2x3x);
					potentialSymbols.Add("3");
					potentialSymbols.Add("2");
					break;
				case 2:
					shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture2x4x);
					potentialSymbols.Add("4");
					potentialSymbols.Add("2");
					break;
				case 3:
					shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture2x5x);
					potentialSymbols.Add("5");
					potentialSymbols.Add("2");
					break;
				default:
					shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture1x0x);
					potentialSymbols.Add("0");
					potentialSymbols.Add("1");
					break;
				}

				controller.init(potentialSymbols, ConfigManager.Config.GetBundleForGame("Lotusland"), SoundList.lotusland_SpinMelodyR2, "lotusland_SpinMelodyR2", SoundList.lotusland_ReelSpin_Long, "lotusland_ReelSpin_Long");
				controller.SpinState = spinState;

				// If the controller already has a non-empty stop target, it is shown again, so a
				// multiplier that already landed survives reinitialization.
				if(controller.StopSpinTargetName != string.Empty)
				{
					controller.setSymbol(controller.StopSpinTargetName);
				}
			}
			else
			{
				// In base play every jewel shows "1" and is Stopped, whatever state was requested.
				shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture1x0x);
				potentialSymbols.Add("0");
				potentialSymbols.Add("1");
				controller.init(potentialSymbols, ConfigManager.Config.GetBundleForGame("Lotusland"), SoundList.lotusland_SpinMelodyR2, "lotusland_SpinMelodyR2", SoundList.lotusland_ReelSpin_Long, "lotusland_ReelSpin_Long");
				controller.setSymbol("1");
				controller.SpinState = LotusLandSymbolSpinController.State.Stopped;
			}

			
			Transform wildWinEffectTransform = symbolObject.transform.Find("WildWinEffect");
			// The win effect is always hidden here. animateWildWinEffect turns it back on for
			// winning jewels.
			wildWinEffectTransform.gameObject.SetActive(false);
		}
		
		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
		{	
			// A chip claim is registered before the celebration. The celebration also receives
			// whether free-spin or autospin mode is active.
			long claimID = ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings);

			LotusLandWinCelebrations celeb = new LotusLandWinCelebrations(level, totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode(), claimID);
			celeb.winDialoguePrefab = Mpf.transform.Find("WinDialogue").gameObject;

			// The flag brackets the FX, so ShowAllPaylineWin and CyclePaylines wait while it
			// plays.
			CelebrationsPlaying = true;
			yield return FxManager.Instance.SpawnFX(celeb, "WinCelebrations");
			CelebrationsPlaying = false;
			
			// A claim ID equal to int.MinValue takes the display-refresh path instead of claiming
			// by ID.
			if (claimID == int.MinValue)
			{
                EventManager.OnUpdateChipDisplay();
            }
            else
            {
                EventManager.OnClaimChips(claimID);
            }

            // During autospin that will continue, Skip ends the remaining win display so the next
            // spin can proceed.
            if (CurrentSpinController.IsAutoSpinMode() && !CurrentSpinController.WillExitAutoSpinMode())
			{
				Skip = true;
			}
		}
		
		public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
		{
			// The five-of-a-kind FX is spawned and waited on before any symbol is highlighted.
			LotusLandFiveOfAKindCelebration fx = new LotusLandFiveOfAKindCelebration(mostRecentResult, FiveOfAKindFXPrefab, Majors, symbolsAtIndexPosition, slotReels);
			yield return FxManager.Instance.SpawnFX(fx, "ReelsFX");

			// PLW holds triples: payline index, payout, reel mask. The loop steps by 3 and stops
			// early if Skip is set.
			for (int plwIndex = 0; plwIndex < spinResult.PLW.Length && !Skip; plwIndex += 3)
			{
				int paylineIndex = (int)spinResult.PLW[plwIndex];
				int mask = (int)spinResult.PLW[plwIndex + 2];
				List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineIndex];
				if(mostRecentResult == spinResult)
				{
					for(int i = 0; i < payLineYValues.Count; i++)
					{
						// The mask is read one bit per reel, lowest bit first. Mask 5 (binary 101)
						// marks reels 0 and 2. At reel 0, 5 is odd, so it becomes 4 and then 2; at
						// reel 1, 2 is even, so it becomes 1; at reel 2, 1 is odd, so that reel is
						// marked.
						if(mask % 2 == 1)
						{
							GameObject symbolObj = SlotReels[i].getSymbolByLocation(payLineYValues[i]).GetComponent<SlotSymbolController>().GetActiveSymbol();

							switch(symbolObj.name)
							{
								// animateWildWinEffect reads the jewel's multiplier name before
								// showWildSymbolBackground resets it to "0", so these two calls
								// must stay in this order.
								case "JEWEL":
									animateWildWinEffect(symbolObj, i, payLineYValues[i]);
									showWildSymbolBackground(symbolObj);
									break;
								default:
									SymbolsFading.Add(symbolObj);
									Coroutainer.StartCoroutine(FadeSymbol(symbolObj));
									break;
							}
							mask--;
						}
						
						mask /= 2;
					}
				}
			}

			if (Skip)
			{
				yield break;
			}
			
			// The flyoff runs alongside the skippable hold. Paylines are cleared only after any
			// celebration has finished.
			StartCoroutine(ShowWinFlyoff(spinResult.TotalPayout));
			yield return StartCoroutine(SkippableDelay(FADE_SYMBOL_ANIMATION_DELAY));
			while (CelebrationsPlaying)
			{
				yield return null;
			}
			ClearPayLines(true);	
		}
		
		#region IShowPaylineWins Implementation
		/// <summary>
		/// Resets a winning jewel to the plain 1x0x shape and sets its controller to "0" and
		/// Stopped. This changes the name that animateWildWinEffect reads.
		/// </summary>
		private void showWildSymbolBackground(GameObject symbolObject)
		{
			Transform shapeTransform = symbolObject.transform.Find("Shape");
			shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture1x0x);
			LotusLandSymbolSpinController spinController = symbolObject.transform.GetComponent<LotusLandSymbolSpinController>();
			List<string> potentialSymbols = new List<string>();
			potentialSymbols.Add("0");
			potentialSymbols.Add("1");
			spinController.init(potentialSymbols, ConfigManager.Config.GetBundleForGame("Lotusland"), SoundList.lotusland_SpinMelodyR2, "lotusland_SpinMelodyR2", SoundList.lotusland_ReelSpin_Long, "lotusland_ReelSpin_Long");
			spinController.setSymbol("0");
			spinController.SpinState = LotusLandSymbolSpinController.State.Stopped;

		}
		
		/// <summary>
		/// WildWinEffect is a sibling of the jewel, under the symbol's parent. If that effect is
		/// already in AnimsToHide, it is left alone, so a jewel on several winning lines is set up
		/// once.
		/// </summary>
		private void animateWildWinEffect(GameObject symbolObject, int reelIndex, int yValue)
		{	
			Transform parentSymbolObject = symbolObject.transform.parent;
			Transform wildWinEffectTransform = parentSymbolObject.Find("WildWinEffect");
			if (AnimsToHide.IndexOf(wildWinEffectTransform.gameObject) >= 0)
			{
				return;
			}

			Transform colorTransform = wildWinEffectTransform.Find("3D_WinJewel01_en_01");
			Transform multiplierTransform = wildWinEffectTransform.Find("quad_Multiplier");
			LotusLandSymbolSpinController symController = symbolObject.transform.GetComponent<LotusLandSymbolSpinController>();
			// Names "2" to "5" get matching color and multiplier textures with the overlay shown.
			// Any other name gets the 1x color with the overlay hidden.
			switch(symController.SymbolName)
			{
				case "2":
					colorTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", Wild2xColorTexture);
					multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildMultiplier2xTexture);
					multiplierTransform.gameObject.SetActive(true);
					break;
				case "3":
					colorTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", Wild3xColorTexture);
					multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildMultiplier3xTexture);
					multiplierTransform.gameObject.SetActive(true);
					break;
				case "4":
					colorTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", Wild4xColorTexture);
					multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildMultiplier4xTexture);
					multiplierTransform.gameObject.SetActive(true);
					break;
				case "5":
					colorTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", Wild5xColorTexture);
					multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildMultiplier5xTexture);
					multiplierTransform.gameObject.SetActive(true);
					break;
				default:
					colorTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", Wild1xColorTexture);
					multiplierTransform.gameObject.SetActive(false);
					break;
			}
			
			Vector4 lightPosition = new Vector4();
			lightPosition.x = BASE_WILD_LIGHT_POS_X + reelIndex * SYMBOL_WIDTH;
			lightPosition.y = BASE_WILD_LIGHT_POS_Y - yValue * SYMBOL_HEIGHT;
			colorTransform.gameObject.GetComponent<Renderer>().material.SetVector("_LightPos", lightPosition);
			
			wildWinEffectTransform.gameObject.SetActive(true);
			// The effect is tracked so HideWinAnims can turn it off and so later calls skip it.
			AnimsToHide.Add(wildWinEffectTransform.gameObject);
		}

		private void HideWinAnims()
		{
			// Turns off every tracked effect, then empties the list so the next result starts
			// clean.
			foreach(GameObject anim in AnimsToHide)
			{
				anim.SetActive(false);
			}
			AnimsToHide.Clear();
		}
		
		protected override IEnumerator CyclePaylines(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
		{	
			// Only the game's SpinResult type, which carries PossibleScatterPayWin, is handled.
			// Any other result ends here.
			if (spinResult == null || !(spinResult is SpinResult))
			{
				yield break;
			}

			WinCycleLoopedOnce = false;
			long lineWinsPayout = spinResult.TotalPayout;
			var possibleScatterPayWins = ((SpinResult)spinResult).PossibleScatterPayWin;
			// Only the first scatter entry is used. Its chips are taken from the total to get the
			// line wins: 500 total with 200 scatter leaves 300 for the lines, and a scatter that
			// equals the total leaves 0, so no paylines are shown.
			if (possibleScatterPayWins != null && possibleScatterPayWins.Length > 0)
			{
				var possibleScatterPayWin = possibleScatterPayWins[0];
				lineWinsPayout -= possibleScatterPayWin.Chips;
				yield return Coroutainer.StartCoroutine(ShowScatterWin(spinResult.TotalPayout, possibleScatterPayWin));
			}

			// Line wins are shown only while this result is still the most recent one and no
			// blocking bonus is in progress.
			if (lineWinsPayout > 0 && mostRecentResult == spinResult && !blockingBonusInProgress)
			{
				yield return StartCoroutine(ShowPaylineWins(spinResult));
			}

			while (CelebrationsPlaying && !Skip)
			{
				yield return null;
			}
		}

		private IEnumerator ShowPaylineWins(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
		{
			int plwIndex = 0;
			// Runs one PLW triple per pass until cyclePayLines is cleared or Skip is set.
			while (cyclePayLines && !Skip)
			{
				int paylineIndex = (int)spinResult.PLW[plwIndex];
				long paylinePayout = spinResult.PLW[plwIndex + 1];
				int mask = (int)spinResult.PLW[plwIndex + 2];

				yield return StartCoroutine(ShowPaylineWin(spinResult, paylineIndex, paylinePayout, mask));

				if (mostRecentResult == spinResult)
				{
	    			//After each round of payline Drawing we have to take down the payline.
	    			HidePayline(paylineIndex);
	    			
	    			//prepare for the next go-around.
	    			plwIndex += 3;

					if (!WinCycleLoopedOnce)
					{
						WinCycleLoopedOnce = plwIndex >= spinResult.PLW.Length;
					}

					// The && terms bind before ||. The index wraps if this is plain play (no bonus
					// trigger, not free spins, and not continuing autospin), or whenever a
					// celebration is playing. Otherwise cycling stops after the first full pass.
					// With 9 PLW entries (three lines), the index reaches 9 after the third line:
					// it wraps to 0 in the first case and sets cyclePayLines false in the second.
					if (!((LotusLandSpinCompleteHandler)SpinCompleteHandler).BonusTriggered(spinResult) && !CurrentSpinController.IsFreeSpinMode() && (!CurrentSpinController.IsAutoSpinMode() || CurrentSpinController.WillExitAutoSpinMode()) || CelebrationsPlaying)
					{
						plwIndex = plwIndex % spinResult.PLW.Length;
					}
					else if(WinCycleLoopedOnce)
					{
						cyclePayLines = false;
					}
	    		}
	    	}
		}

		private IEnumerator ShowPaylineWin(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult, int paylineIndex, long paylinePayout, int mask)
		{
			var slotPaylines = GameManager.GetInstance().GetMetaData().GetSlotPaylines();
			// Each missing payline, reel, symbol or controller ends this payline's display at
			// once.
			if (slotPaylines == null || slotPaylines[paylineIndex] == null)
			{
				yield break;
			}
			
			List<int> rowPosition = slotPaylines[paylineIndex];

			if(mostRecentResult == spinResult)
			{
				for(int i = 0; i < rowPosition.Count; i++)
				{
					if(mask % 2 == 1)
					{
						if (SlotReels == null || SlotReels.Length < i + 1)
						{
							yield break;
						}
						SlotReel slotReel = SlotReels[i];
						if (slotReel == null || slotReel != null && slotReel.getSymbolByLocation(rowPosition[i]) == null)
						{
							yield break;
						}
						SlotSymbolController slotSymbolController = slotReel.getSymbolByLocation(rowPosition[i]).GetComponent<SlotSymbolController>();
						if (slotSymbolController == null)
						{
							yield break;
						}

						GameObject symbolObj = slotSymbolController.GetActiveSymbol();
						
						// Non-jewel symbols on marked reels blink through FadeSymbol. Jewels on
						// this path are left untouched.
						switch(symbolObj.name)
						{
							case "JEWEL":
								break;
							default:
								SymbolsFading.Add(symbolObj);
								Coroutainer.StartCoroutine(FadeSymbol(symbolObj));
								break;
						}
						mask--;
					}
					
					mask /= 2;
				}
				
				yield return Coroutainer.StartCoroutine(DrawPayline(spinResult.TotalPayout, paylineIndex, paylinePayout, mask, spinResult));
			}
			
			// This hold always runs, even when the result is no longer the most recent, and it
			// does not check Skip.
			yield return new WaitForSeconds(FADE_SYMBOL_ANIMATION_DELAY);
		}
		
		private IEnumerator ShowScatterWin(long totalPayout, DorveRo.Network.Models.Games.Garvetra.LotusLand.ScatterPayWinDTO possibleScatterPayWin)
		{
			// The scatter message is set only when the popsicle is not open. The 3 s hold can be
			// cut short by Skip.
			long chips = possibleScatterPayWin.Chips;
			if (!popsicle.IsOpen())
			{
				popsicle.SetMessage("Total Win: " + Util.formatNumber(totalPayout) + "   Scatter Pays: " + Util.formatNumber(chips));
			}
			
			yield return StartCoroutine(SkippableDelay(3.0f));
		}
		
		//Gives us an interruptable delay
		private IEnumerator SkippableDelay(float delayTime)
		{
			// Checks Time.time once per frame. A 3 s delay started at time 10 returns on the first
			// frame at or after 13, or earlier if Skip is set, always after one extra frame.
			float targetTime = Time.time + delayTime;
			float currentTime = Time.time;
			
			while(!Skip && currentTime < targetTime)
			{
				yield return null;
				currentTime = Time.time;
			}
			
			yield return null;
		}


		public void StartAnimatingBonusSymbols(ISpinResult spinResult)
		{
			// Looks up every visible cell's symbol by index in the result. Row j is used directly
			// as the reel location.
			for(int i = 0; i < NUMBER_OF_REELS; i++)
			{
				for(int j = 0; j < getVisibleSymbolsPerReel(); j++)
				{
					var symbol = symbolsAtIndexPosition[spinResult.ReelsBySymbolIndex[i][j]];
					if (symbol == "FLOWER")
					{
						GameObject symbolObject = SlotReels[i].getSymbolByLocation(j);	//Careful about indexes
						Transform animTransform = symbolObject.transform.Find("FlowerAnimation");
						
						// Flower animations are tracked in AnimsToHide so the next spin start
						// turns them off.
						animTransform.gameObject.SetActive(true);
						AnimsToHide.Add(animTransform.gameObject);
					}
				}
			}
		}

		public IEnumerator ShowBonusTriggeredAnims(ISpinResult spinResult)
		{
			// For each triggered instant free-spins component, the popsicle is locked, the flowers
			// animate, and the plaque plays for its 3 s before the skip button is enabled.
			foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
				{
					GetPopsicle().Lock();
					DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult fsComponent = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult)component;
					StartAnimatingBonusSymbols(spinResult);
					yield return StartCoroutine(AnimateFreeSpinsWonPlaque(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
					EnableSkip();
				}				
			}
		}
		
		public bool isBonusTriggered(ISpinResult spinResult)
		{
			// Returns true at the first triggered instant free-spins component, and false for an
			// empty list.
			foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
				{
					return true;				
				}
			}
			return false;
		}
		
		private IEnumerator AnimateFreeSpinsWonPlaque(int freeSpinsAwarded)
		{
			// Plays the trigger sound, shows the plaque for 3 s, then hides it.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_FeatureTrigger, 0.5f, 0.0f, false, true);		
			
			Transform freeSpinsWonTransform = Mpf.transform.Find("FreeSpinsWonEffect");
			Transform numFreeSpinsWonTransform = freeSpinsWonTransform.Find("flower_score");
			switch(freeSpinsAwarded)
			{
				case 5:
					numFreeSpinsWonTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", FreeSpinsWon5Texture);
					numFreeSpinsWonTransform.gameObject.SetActive(true);
					break;
				case 8:
					numFreeSpinsWonTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", FreeSpinsWon8Texture);
					numFreeSpinsWonTransform.gameObject.SetActive(true);
					break;
				case 12:
					numFreeSpinsWonTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", FreeSpinsWon12Texture);
					numFreeSpinsWonTransform.gameObject.SetActive(true);
					break;
				case 20:
					numFreeSpinsWonTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", FreeSpinsWon20Texture);
					numFreeSpinsWonTransform.gameObject.SetActive(true);
					break;
				default:
					numFreeSpinsWonTransform.gameObject.SetActive(false);
					break;
			}
			// The plaque is shown even when the count has no number texture and the number is
			// hidden.
			freeSpinsWonTransform.gameObject.SetActive(true);
			yield return new WaitForSeconds(3.0f);
			HideFreeSpinsWon();
		}
		
		private void HideFreeSpinsWon()
		{
			Transform freeSpinsWonTransform = Mpf.transform.Find("FreeSpinsWonEffect");
			freeSpinsWonTransform.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Counts reels that showed a FLOWER during this spin. It is reset when reel 0 stops, which
		/// relies on reels stopping in order from 0, as StopSpin does.
		/// </summary>
		private int freeSpinSymbolsDisplayed = 0;
		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			bool isFreeSpinSymbol = false;
			// In base play, reels 0 to 2 always count a flower, reel 3 needs at least 1 earlier,
			// and reel 4 needs at least 2. With flowers on reels 0, 3 and 4, the count goes 1, 2,
			// 3, and the sound suffix becomes "03". In free spins, reels 0 to 3 always count, and
			// reel 4 needs at least 1.
			if (index == 0)
			{
				freeSpinSymbolsDisplayed = 0;
			}
			if(symbols.Contains("FLOWER"))
			{
				if (CurrentSpinController.IsFreeSpinMode())
				{
					switch (index)
					{
						case 0: 
						case 1:
						case 2:
						case 3:
							isFreeSpinSymbol = true;
							freeSpinSymbolsDisplayed++;
							break;
						case 4:
							if (freeSpinSymbolsDisplayed >= 1)
							{
								isFreeSpinSymbol = true;
								freeSpinSymbolsDisplayed++;
							}
							break;
					}
				}
				else
				{
					switch (index)
					{
						case 0:
						case 1:
						case 2:
							isFreeSpinSymbol = true;
							freeSpinSymbolsDisplayed++;
							break;
						case 3:
							if (freeSpinSymbolsDisplayed >= 1)
							{
								isFreeSpinSymbol = true;
								freeSpinSymbolsDisplayed++;
							}
							break;
						case 4:
							if (freeSpinSymbolsDisplayed >= 2)
							{
								isFreeSpinSymbol = true;
								freeSpinSymbolsDisplayed++;
							}
							break;
					}
				}
			}
			
			if(isFreeSpinSymbol)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_ScatterOrchHit0" + freeSpinSymbolsDisplayed, 0.5f, 0.1f, false, true);
			}
			else if (CurrentSpinController.IsFreeSpinMode() && symbols.Contains("JEWEL"))
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Lotusland"), SoundList.lotusland_WildStop, 0.5f, 0.1f, false, true);
			}
			else
			{
				// Pans the stop sound across the reels: index 0 gives -1, index 2 gives 0, and
				// index 4 gives 1. StopSpin sets the pan back to 0 at the end.
				SoundManager.GetInstance().GetComponent<AudioSource>().panStereo = (-0.5f + index / 4f) * 2f;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_ReelStop, 0.5f, 0.1f, false, true, SoundManager.GetInstance().GetComponent<AudioSource>());
			}			
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			// Stored for LLSkipButtonPressed, which checks it for a bonus trigger.
			SpinResult = spinResult;
		    for(int index = 0; index < slotReels.Length; index++)
		    {
		        SlotReel slotReel = slotReels[index];
		        // Reels stop one at a time. Each reel's stop is started and alerted, then
		        // VariableReelStopTime passes before the next one.
		        StartCoroutine(slotReel.StopSpin(reelsBySymbolIndex[index]));
		        
		        SendStopAlert(index, reelsBySymbolIndex);
		        yield return new WaitForSeconds(CurrentSpinController.VariableReelStopTime);
		        
		        // In free spins, this reel's jewels finish their multiplier setup before the next
		        // reel begins stopping.
		        if(CurrentSpinController.IsFreeSpinMode())
		        {
		            yield return StartCoroutine(SpinWildShape(index, reelsBySymbolIndex, spinResult));
		        }
		    }

			SoundManager.GetInstance().GetComponent<AudioSource>().panStereo = 0;
		}
	
		/// Stops the wild shapes on the given reel at their multiplier.
	    private IEnumerator SpinWildShape(int index, int[][] reelsBySymbolIndex, ISpinResult spinResult)
	    {
			// Jewels on reels 1 to 3 get that reel's shape texture and stop at
			// PossiblePerReelMultipliers[0][index]. If that entry is 4 on reel 2, the jewel stops
			// at "4". Reels 0 and 4 end the coroutine at their first jewel without changes.
			for(int j = 0; j < reelsBySymbolIndex[index].Length; j++)
		    {
		    	string symbolName = symbolsAtIndexPosition[reelsBySymbolIndex[index][j]];
		        if(symbolName == "JEWEL")
		        {
					GameObject symbolObj = SlotReels[index].getSymbolByLocation(j);	//this might cause issues
					if(symbolObj == null)
					{
						// If the symbol is not found, this waits 0.2 s and tries once more, then
						// gives up on this reel.
						yield return new WaitForSeconds(0.2f);
						symbolObj = SlotReels[index].getSymbolByLocation(j);
						if(symbolObj == null)
						{
							yield break;
						}
					}
					Transform wildTransform = symbolObj.transform.Find("JEWEL");	
		            Transform shapeTransform = wildTransform.transform.Find("Shape");
		            switch (index)
		            {
		                case 1:
		                    shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture2x3x);
		                    break;
		                case 2:
		                    shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture2x4x);
		                    break;
		                case 3:
		                    shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", WildTexture2x5x);
		                    break;
		                default:
		                    yield break;
		             }

		             string multiplierName = "2";
		             SpinResult konSpinResult = spinResult as SpinResult;
		             int[][] possiblePerReelMultipliers = konSpinResult.PossiblePerReelMultipliers;
		             multiplierName = possiblePerReelMultipliers[0][index].ToString();
		             var wildSpinController = wildTransform.gameObject.GetComponent<LotusLandSymbolSpinController>();
					StartCoroutine(wildSpinController.stopSpin(multiplierName));
					// Tracked so WaitForWildSpinComplete can wait for the stop to finish.
					SpinningWildSymbolControllers.Add(wildSpinController);
		         }
		     }
		}
		
		public override IEnumerator coKillPaylineCycle()
		{
			FxManager fxManager = FxManager.Instance;
			// Stops the celebration FX before clearing the flag and hiding WinDialogue, then stops
			// the reel FX.
			yield return Coroutainer.StartCoroutine(fxManager.StopFXGroup("WinCelebrations"));
			CelebrationsPlaying = false;
			Mpf.transform.Find("WinDialogue").gameObject.SetActive(false);
			yield return Coroutainer.StartCoroutine(fxManager.StopFXGroup("ReelsFX"));
			
			// Sets every faded sprite back to full alpha, in case a fade was interrupted.
			foreach(GameObject sym in SymbolsFading)
			{
				tk2dSpriteUtils.AlphaTo(sym.GetComponent<tk2dSprite>(), 1.0f);
			}
			SymbolsFading.Clear();
			// Puts jewels back in the Stopped state. In free spins they keep their landed
			// multipliers; in base play they reset to "1".
			InitWildSymbols(LotusLandSymbolSpinController.State.Stopped);
			
			// The base cleanup is started here but not waited on.
			StartCoroutine(Base_SlotsSubView_coKillPaylineCycle());
			yield return null;
		}
		
		/// <summary>
		/// Returns the list itself, so changes made by the caller affect viewObjects.
		/// </summary>
		public List<GameObject> GetViewObjects() { return viewObjects; }
		#endregion
		
		protected override IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			// cyclePayLines must be true before CyclePaylines starts, or ShowPaylineWins would
			// exit at once. The coroutine is started by name, which in Unity allows it to be
			// stopped by that name.
			cyclePayLines = true;
			yield return StartCoroutine("CyclePaylines", spinResult);
		}
		
		private IEnumerator FadeSymbol(GameObject sym)
		{
			// Two blinks: 0.35 s fade out, 0.1 s hold, 0.35 s fade in, 0.2 s hold. Each blink is
			// skipped once Skip is set. Including the first 0.05 s wait, the full run is about
			// 2.05 s, shorter than the 2.5 s hold per payline.
			tk2dSprite cmpt = sym.GetComponent<tk2dSprite>();
			yield return new WaitForSeconds(0.05f);
			if(!Skip)
			{
				yield return Coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 0.0f, 0.35f));
				yield return new WaitForSeconds(0.1f);
				yield return Coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 1.0f, 0.35f));
				yield return new WaitForSeconds(0.2f);
			}
			if(!Skip)
			{
				yield return Coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 0.0f, 0.35f));
				yield return new WaitForSeconds(0.1f);
				yield return Coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 1.0f, 0.35f));
				yield return new WaitForSeconds(0.2f);

			}
		}
		
		public void ToggleFreeSpins(bool freeSpins)
		{
			// Exactly one of the Normal and FreeSpins background children is active after this
			// call.
			Mpf.transform.Find("Normal").gameObject.SetActive(!freeSpins);
			Mpf.transform.Find("FreeSpins").gameObject.SetActive(freeSpins);
		}
	}
}
