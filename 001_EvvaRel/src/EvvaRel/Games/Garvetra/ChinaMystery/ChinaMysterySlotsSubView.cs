/*
 * Drives the reel view of a five-reel, 328-unit-symbol slot game: it loads the background, the
 * reels, the gong sidebar item and the balance button, picks the base or free-spin controller, and
 * plays win, bonus and free-spin presentation. PrepareView must run first, because later steps
 * look up children of the background object `mpf` and run fades and paylines on its `coroutainer`.
 * After a spin, the winning symbols are faded, paylines are cycled and celebrations are spawned.
 * Those steps share the `Skip` flag and the `symbolsFading` list, so the skip button and
 * coKillPaylineCycle can cut them short and restore every faded symbol's alpha.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	public class ChinaMysterySlotsSubView : SlotsSubView
	{

		/// <summary>
		/// Used both as the pause before the opening animation and as the tween length for the gong
		/// bar and the balance button.
		/// </summary>
		private const float OPENING_ANIMATION_DELAY = 0.25f;
		private const int NUMBER_OF_REELS = 5;
		/// <summary>
		/// SYMBOL_HEIGHT serves as the symbol width, the symbol height and the reel spacing, so
		/// reels sit one symbol apart.
		/// </summary>
		private const int SYMBOLS_PER_REEL = 13;
		private const float SYMBOL_HEIGHT = 328f;

		/// <summary>
		/// Root of the game's background; BuildGameView, the win dialogue and ToggleFreeSpins look
		/// up named children under it, so it has to be built first.
		/// </summary>
		public GameObject mpf;

		public bool freeSpinBGCreated = false;
		public bool wasInFreeSpinMode = false;
		public int freeSpinsCount = 0;

		public GameObject balanceOfFortuneButton;
		public bool GoToTheBalance = false;
		public GameObject gong;
		private GameObject FreeSpinsDialogue;
		private GameObject FreeSpinsText;
		/// <summary>
		/// Holds every symbol sprite handed to FadeSymbol, so coKillPaylineCycle can set their
		/// alpha back to 1 when it cuts a fade short.
		/// </summary>
		List<GameObject> symbolsFading = new List<GameObject>();
		/// <summary>
		/// Passed to the five-of-a-kind celebration in ShowAllPaylineWin.
		/// </summary>
		IList<string> majors = new List<string>{"TURTLE", "MARK", "LANTERN", "POT", "WOMAN"};
		private bool celebrationsPlaying = false;

		/// <summary>
		/// Added to `mpf` in BuildMPF; fades, paylines, doobers and FX stops run on it so that one
		/// StopAllCoroutines call can halt them together.
		/// </summary>
		public FxCoroutainer coroutainer;
		public bool Retriggering = false;
		/// <summary>
		/// Set by the skip button, or after a celebration in an auto-spin that keeps going; checked
		/// by the bonus, win and payline loops, and cleared again in OnSpinStart.
		/// </summary>
		public bool Skip = false;
		/// <summary>
		/// Armed when reel 0 stops and cleared by any stop that plays the plain reel-stop sound, so
		/// the scatter sound only runs on a chain of consecutive reels starting at reel 0.
		/// </summary>
		private bool playBonusSymbolSound = false;
		
		public ChinaMysterySlotsSubView()
		{}

		public override List<string> GetBundleDependencies()
		{
			// Keeps the base dependencies and appends the shared and game-specific bundles after
			// them.
			List<string> bundleDependencies = base.GetBundleDependencies();
			bundleDependencies.AddRange(new List<string>{ "main", ConfigManager.Config.GetBundleForGame("CommonGarvetra"), ConfigManager.Config.GetBundleForGame("Chinamystery")});
			return bundleDependencies;
		}

		protected override IPayLine AddPaylineComponent()
		{
			return gameObject.AddComponent<ChinaMysteryPayLine>();
		}

        protected override void SetupAvailableSymbolsPerReel()
        {
			// Reel 0 has no WOMAN, which matches OnIndexedReelStopped counting WOMAN as a bonus
			// symbol only when index > 0.
			AvailableSymbolsPerReel = new string[][]
			{
				new string[]{"J", "TURTLE", "Q", "K", "MARK", "A", "COIN", "LANTERN", "POT", "TEN", "NINE"},
				new string[]{"J", "TURTLE", "Q", "K", "MARK", "A", "COIN", "LANTERN", "POT", "TEN", "NINE", "WOMAN"},
				new string[]{"J", "TURTLE", "Q", "K", "MARK", "A", "COIN", "LANTERN", "POT", "TEN", "NINE", "WOMAN"},
				new string[]{"J", "TURTLE", "Q", "K", "MARK", "A", "COIN", "LANTERN", "POT", "TEN", "NINE", "WOMAN"},
				new string[]{"J", "TURTLE", "Q", "K", "MARK", "A", "COIN", "LANTERN", "POT", "TEN", "NINE", "WOMAN"}
			};
        }

        public override string GameName() { return "Chinamystery"; }
		
		protected override int NumReels() 
		{
			return NUMBER_OF_REELS;
		}
		
		public override float SymbolWidth()
		{
			return SYMBOL_HEIGHT;
		}
		
		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		}
	
		public override void OnSpinStart()
		{
			// When the gong bar is open, a new spin closes it; GongDong picks the direction from
			// m_barOpen.
			if (m_barOpen)
			{
				GongDong();
			}
			Skip = false;
		}

		protected override void preloadSoundFiles()
		{
			// Caches win sounds 1 to 24 with a two-digit suffix: i = 7 gives
			// "audio/chinamystery_Win_07" and i = 12 gives "audio/chinamystery_Win_12".
			for (int i = 1; i < 25; i++)
			{
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), "audio/chinamystery_Win_" + (i < 10 ? "0" : string.Empty) + i);
			}
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_hitP1);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_hitP2);

		}
		
		public override void OnSpinComplete()
		{}

		protected override System.Collections.Generic.List<string> GetAdditionalGenericMessages()
		{
			return new System.Collections.Generic.List<string>
			{
				"3 or more COIN wins trigger the Feature",
				"Play 30 Lines. Press Spin to Play",
				"Bet MAX to Win More!"
			};
		}
		
		public override void handleFreeSpinInstantSound()
		{
			//Don't need to play anything, just the generic free spin sound.
		}
		
		public override void handleFreeSpinAccumulatedSound()
		{
			//Don't need to play anything.
		}

		public override IEnumerator PrepareView()
		{
			// reelSpacing has to be set before BuildGameView gets it and BuildSlotReels uses it to
			// place reels.
			reelSpacing = SYMBOL_HEIGHT;
			MetaData currentMetaData = (MetaData)GameManager.GetInstance().GetMetaData();
			// The initial state is applied before the base preparation runs. The MPF is built
			// before the game view, because BuildGameView parents to `mpf` and finds
			// FreeSpinsDialogue in it. The spin button is created before
			// InitializeSpinControllers, which writes free-spin text onto it.
			SetInitialState(currentMetaData.SlotsState);
			yield return StartCoroutine(Base_SlotsSubView_PrepareView());
			yield return StartCoroutine(BuildMPF());
			yield return StartCoroutine(BuildGameView(mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
			InitializeSpinControllers(currentMetaData.SlotsState);	
			ActivateSpinControllers();
			InitializationHasCompleted();
		}

		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			// Both controllers are always added; the base one is current unless the saved state
			// has free-spin entries.
			SpinControllers = new List<ISpinController>();
			var baseController =  AddSpinController<ChinaMysterySlotsSpinController>(slotsState);
			var freeController = AddSpinController<ChinaMysteryFreeSpinController>(slotsState);
			CurrentSpinController = baseController;
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				CurrentSpinController = freeController;
				spinButton.SetTypeText("FREE");
				spinButton.SetSpinText("SPINS");
				// Only the first FreeSpinState entry sets the remaining-spins count shown on the
				// button.
				spinButton.SetAmount(slotsState.FreeSpinState[0].NumRemainingFreeSpins);
			}
			// Registers this game's complete handler; CyclePaylines and CMSkipButtonPressed read
			// its willEnterBonusGame flag.
			ChinaMysterySpinCompleteHandler spinHandler = gameObject.AddComponent<ChinaMysterySpinCompleteHandler>();
			spinHandler.Initialize(this);
			SpinCompleteHandler = spinHandler;
		}
		
		public override IEnumerator PlayOpeningAnimation()
		{
			//let the buttons show before launching the view
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
			//all of the normal view things
			yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());

		}

		public override void ShowPaytable()
		{
			DialogManager dlgMgr = DialogManager.GetInstance();
			// The empty callback means nothing runs once the paytable dialog is created.
			dlgMgr.ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Chinamystery"), "prefabs/Paytable/PaytableDialog", delegate(Dialog dialog) {});
		}

		public void EnableSkip()
		{
			// The message name matches the CMSkipButtonPressed method below, so a press now skips
			// instead of spinning. ForceSkip tests this same string to tell whether skip mode is
			// on.
			spinButton.messageName = "CMSkipButtonPressed";
			spinButton.SetTypeText(string.Empty);
			spinButton.SetSpinText("SKIP");
			// Skip text is moved down to y = -20; DisableSkip and PlayBonusGame move it back to y
			// = 20.
			spinButton.spinText.transform.localPosition = new Vector3(-8f, -20f, -2f);
			spinButton.amountText.text = string.Empty;
			spinButton.SetButtonEnabled(true);
		}

		public void DisableSkip()
		{
			spinButton.messageName = "SpinButtonPressed";
			// In free-spin mode the button stays disabled with the free-spin colour after skip
			// ends; in base mode it is left as it is.
			if (CurrentSpinController.IsFreeSpinMode())
			{
				(CurrentSpinController as ChinaMysteryFreeSpinController).DisableSpinButton();
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
			}
			spinButton.spinText.transform.localPosition = new Vector3(-8f, 20f, -2f);
		}

		public override IEnumerator PlayClosingAnimation()
		{
			// The current controller is cast to its concrete type to stop its coroutines, so the
			// controller types added in InitializeSpinControllers must not change.
			if (!CurrentSpinController.IsFreeSpinMode())
			{
				(CurrentSpinController as ChinaMysterySlotsSpinController).StopAllCoroutines();
			}
			else
			{
				(CurrentSpinController as ChinaMysteryFreeSpinController).StopAllCoroutines();
			}
			yield return coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("WinCelebrations"));
			yield return coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("ReelsFX"));
			// The FX groups are stopped first, through the coroutainer, and only then is the
			// coroutainer's own work stopped, before the base closing runs.
			coroutainer.StopAllCoroutines();
			yield return null;
			yield return Base_SubViewController_PlayClosingAnimation();
		}

		public void CMSkipButtonPressed()
		{
			// Restores the spin message and sets Skip, so the running loops in CycleBonusSymbols,
			// ShowAllPaylineWin and CyclePaylines quit at their next check.
			DisableSkip();
			Skip = true;
			if (mostRecentResult.TotalPayout > 0)
			{
				// Any payout is shown on the chip display at once, with no rollup, since the
				// celebration that would roll it up is being cut.
				EventManager.OnUpdateChipDisplay(rollup: false);
			}
			HideFSPlaque();
			gong.transform.Find("SpinsAwarded").gameObject.SetActive(false);
			if (CurrentSpinController.IsFreeSpinMode())
			{
				StartCoroutine((CurrentSpinController as ChinaMysteryFreeSpinController).SkipCoreography());
			}
			else
			{
				StartCoroutine((CurrentSpinController as ChinaMysterySlotsSpinController).SkipCoreography());
				// In base mode a pending bonus is started right after the skip choreography,
				// rather than waiting for the win presentation to end.
				if (SpinCompleteHandler.willEnterBonusGame)
				{
					(SpinCompleteHandler as ChinaMysterySpinCompleteHandler).PlayBonusGame();
				}
			}
			// Clears any doober from CreateDoober that CleanUpGongEffect has not removed yet; the
			// null checks make this a no-op when it is already gone.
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
            // Ends by stopping fades and paylines and restoring symbol alpha through
            // coKillPaylineCycle.
            StartCoroutine(coKillPaylineCycle());
		}
		
		protected IEnumerator BuildMPF()
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Chinamystery"), "prefabs/Slots/MPF/ChinaMysterySlotsBG",  
			                                                                             delegate(GameObject prefab)
			{
				// The callback sets `mpf` and `coroutainer`, which every later build step and
				// effect relies on.
				mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(6,-85,-50));
				viewObjects.Add(mpf);
				coroutainer = mpf.AddComponent<FxCoroutainer>();
				}, recoverable:false, showLoadingScreen:false, showUnloadingScreen:false, cache: true);
		}
		
		protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
			//increase the reels spin speed
			foreach (var reel in slotReels)
			{
				// Applied after the base build, so it overrides whatever speed the base reels were
				// given.
				reel.ReelSpeed = 5000f;
			}
			State slotsState = (State)metaData.GetState(MetaData.APIStateKey.SlotsState);
			// A saved free-spin state with spins left starts the view in free-spin look, with the
			// popsicle hidden.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState [0].NumRemainingFreeSpins > 0) {
				popsicle.gameObject.SetActive (false);
				ToggleFreeSpins (true);
			}
				
			FreeSpinsDialogue = mpf.transform.Find("FreeSpinsDialogue").gameObject;
			FreeSpinsText = FreeSpinsDialogue.transform.Find("FreeSpinsNum").gameObject;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Chinamystery"), "Prefabs/Slots/MPF/ChinaMysteryGong", delegate(GameObject prefab)
			                                     {
				// The gong is a sidebar item. Its text and edge rest positions are saved here, and
				// the bar is then collapsed with no FX. Because that scale is not Vector3.one,
				// scaleBar leaves m_barOpen false.
				gong = sidebarController.AddSideItem(prefab, string.Empty);
				gong.GetComponent<HUDItem>().visiblePosition = new Vector3(130,gong.transform.localPosition.y,gong.transform.localPosition.z);
				gong.transform.GetComponent<ScalingButton>().targetObject = gameObject;
				m_gongTextPosition = gong.transform.Find("Bar/Text").transform.localPosition;
				m_edgePosition = gong.transform.Find("Edge").transform.localPosition;
				StartCoroutine(scaleBar(new Vector3(0f, 0.1f, 0.1f), m_gongTextPosition - new Vector3(370, 0), m_edgePosition - new Vector3(498, 0), 0f, false));
				}, recoverable:false, showLoadingScreen:false, showUnloadingScreen:false, cache: true);

			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate(GameObject accumulator)
			{
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
			}));


			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Chinamystery"), "prefabs/Slots/MPF/ChinaMysteryBalanceButton",  
			                                                               delegate(GameObject prefab) {
				balanceOfFortuneButton = metaSideBarController.AddSideItem(prefab, "CMBalanceButton", null, true);
				balanceOfFortuneButton.transform.localPosition += Vector3.forward;
				balanceOfFortuneButton.GetComponent<ScalingButton>().targetObject = gameObject;
				HUDItem balanceOfFortuneButtonHUDItem = balanceOfFortuneButton.GetComponent<HUDItem>();
				balanceOfFortuneButtonHUDItem.hidingPosition += Vector3.forward;
				balanceOfFortuneButtonHUDItem.showingPosition += Vector3.forward;
				balanceOfFortuneButtonHUDItem.visiblePosition += Vector3.forward;
				State slotsStateBase = ((MetaData)metaData).SlotsState;
				// The balance button starts hidden unless the first free-spin entry has at least
				// 20 spins left; ToggleBalanceButton later shows it and adds it back to
				// subViewHUDItems.
				if (slotsStateBase.FreeSpinState == null || slotsStateBase.FreeSpinState.Length < 1 || slotsStateBase.FreeSpinState[0].NumRemainingFreeSpins < 20)
				{
					//hide by default
					if (subViewHUDItems.Contains(balanceOfFortuneButtonHUDItem))
					{
						subViewHUDItems.Remove(balanceOfFortuneButtonHUDItem);
						balanceOfFortuneButton.SetActive (false);
					}
				}
			},
			                                                                              recoverable:false, showLoadingScreen:false, showUnloadingScreen:false, cache: true);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Chinamystery"), "FX/FiveOfAKindEffect",  
			                                                               delegate(GameObject prefab) {
				// Stored for ShowAllPaylineWin's five-of-a-kind celebration.
				m_fiveOfAKindFXPrefab = prefab;
			},
			                                                                              recoverable:false, showLoadingScreen:false, showUnloadingScreen:false, cache: true);
			yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "Materials/GarvetraPayLineMaterial",  
			                                                                             delegate(Material plMaterial)
			{
				paylineMaterial = plMaterial;
			}, recoverable:false, showLoadingScreen:false, showUnloadingScreen:false, cache: true);
		}

		protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{
			GameObject symbolPrefab = null;													
			// The symbol prefab is loaded first; each reel below is built only after the callback
			// has set it.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Chinamystery"), slotSymbolPrefab,  
			                                                               delegate(GameObject go)
			{
				symbolPrefab = go;
			}, recoverable:false, showLoadingScreen:false, showUnloadingScreen:false, cache: true);
			
			for(int reelIndex = 0; reelIndex < numberOfReels; reelIndex++)
			{
				GameObject swGo = new GameObject("SlotReel-"+reelIndex);
				
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				// Each reel sits one spacing further right: with spacing 328, reel 2 is at xOffset
				// + 656.
				swGo.transform.localPosition = new Vector3(xOffset + (reelIndex * reelSpacing),yOffset, 0f);
				SlotReel sr = swGo.AddComponent<ChinaMysterySlotReel>();
				slotReels[reelIndex] = sr;
				// Recovered symbol indices, when given, take the place of the ones in slotsState
				// for every reel.
				if (recoveredReelsBySymbolIndex != null)
				{
					sr.CreateReel(this, symbolPrefab, (List<string>)symbolsAtIndexPosition, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex], recoveredReelsBySymbolIndex[reelIndex]);
				}
				else
				{
					sr.CreateReel(this, symbolPrefab, (List<string>)symbolsAtIndexPosition, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex], slotsState.ReelsBySymbolIndex[reelIndex]);
				}
				viewObjects.Add(swGo);
			}
		}

		public IEnumerator CycleBonusSymbols(ISpinResult spinResult)
		{
			// With no bonus components there is nothing to show, so the method ends right after
			// CalculateOffset.
			CalculateOffset();
			GameObject fx = null;
			if (mostRecentResult.BonusComponents.Count == 0)
			{
				yield break;
			}
			// Each entry pairs a payline index (slot 0) with its free-spin count (slot 1); only
			// the first bonus component is read, as an instant free-spins result.
			int[][] bonusPaylines = (mostRecentResult.BonusComponents[0] as InstantFreeSpinsSpinResult).FreeSpinsTriggerInstant.PayLineIndexToNumFreeSpins;

			foreach (int[] paylines in bonusPaylines)
			{
				// A skip empties symbolsFading without restoring alpha; CMSkipButtonPressed's
				// coKillPaylineCycle also runs through that list and restores it.
				if (Skip)
				{
					symbolsFading.Clear();
					yield break;
				}
				int paylineIndex = paylines[0];
				// The trigger's mask is built from its own bonus run below: bit i marks reel i.
				int mask = 0;
				List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineIndex];
				if (mostRecentResult == spinResult)
				{
					// Bonus symbols are counted from reel 0 and the count stops at the first
					// non-bonus reel. With bonuses on reels 0, 1 and 2 and not on reel 3, the mask
					// is 0b111 = 7.
					for (int i = 0; i < payLineYValues.Count; i++)
					{
						if (IsBonus(spinResult.ReelsBySymbolIndex[i][payLineYValues[i]]))
						{
							GameObject symbolObj = SlotReels[i].getSymbolByLocation(payLineYValues[i]).GetComponent<SlotSymbolController>().GetActiveSymbol();
							symbolsFading.Add(symbolObj);
							coroutainer.StartCoroutine(FadeSymbol(symbolObj));
							mask |= 1 << i;
						}		
						else
						{
							break;
						}
					}
					yield return coroutainer.StartCoroutine(CreateDoober());
			

					var spinsText = gong.transform.Find("SpinsAwarded").gameObject;
					var spriteName = "";
					// Free-spin counts of 8, 10 and 15 each map to a number sprite on the gong.
					switch (paylines[1])
					{
						case 8:  spriteName = "Number8"; break;
						case 10:  spriteName = "Number10"; break;
						case 15:  spriteName = "Number15"; break;
					}
					spinsText.SetActive(true);
					var numberSprite = spinsText.transform.Find("Spins").GetComponent<tk2dSprite>();
					numberSprite.SetSprite(spriteName);			
					// Each trigger shows the doober, the awarded count and its payline, then holds
					// for 2 seconds before hiding.
					yield return coroutainer.StartCoroutine(DrawPayline(paylineIndex, mask, spinResult, true));
					yield return new WaitForSeconds(2f);
					
					

					spinsText.SetActive(false);
					Destroy(fx);
				}
				if (mostRecentResult == spinResult)
				{
					HidePayline(paylineIndex);
				}
			}
			yield return new WaitForSeconds(1f);
			symbolsFading.Clear();
		}

		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
        {
			// The win is queued as a chip claim, and the celebration gets the id so it can settle
			// it. A claim id of int.MinValue leads to a plain chip display refresh instead of a
			// claim.
			long claimID = ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings);
			ChinaMysteryWinCelebrations celeb = new ChinaMysteryWinCelebrations(GameID, level, totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode(), claimID);
			celeb.winDialoguePrefab = mpf.transform.Find("WinDialogue").gameObject;
			celebrationsPlaying = true;
			// celebrationsPlaying stays true for the whole celebration; ShowAllPaylineWin waits on
			// it, and CyclePaylines keeps looping while it is set.
			yield return FxManager.Instance.SpawnFX(celeb, "WinCelebrations");
			celebrationsPlaying = false;
			if (claimID == int.MinValue)
				EventManager.OnUpdateChipDisplay(rollup: false);
			else
				EventManager.OnClaimChips(claimID, false);
			if (CurrentSpinController.IsAutoSpinMode() && !CurrentSpinController.WillExitAutoSpinMode())
			{
				// An auto-spin that will continue sets Skip, so the win presentation stops and the
				// next spin is not held up.
				Skip = true;
			}

		}

		//After a spin is successfully made, the result is sent to this method.
		public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
		{
			// The five-of-a-kind effect plays to the end before the individual winning symbols
			// start to fade.
			var fx = new ChinaMysteryFiveOfAKindCelebration(mostRecentResult, m_fiveOfAKindFXPrefab, majors, symbolsAtIndexPosition, slotReels);
			yield return FxManager.Instance.SpawnFX(fx, "ReelsFX");
			int plwIndex = 0;
			// PLW is read in triples of payline index, payout and mask, so plwIndex moves by 3.
			// The loop also stops early once Skip is set.
			while (plwIndex < spinResult.PLW.Length && !Skip)
			{
				int paylineIndex = (int)spinResult.PLW[plwIndex];
				int mask = (int)spinResult.PLW[plwIndex + 2];

				List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineIndex];
				if (mostRecentResult == spinResult)
				{
					for (int i = 0; i < payLineYValues.Count; i++)
					{
						// The low bit is tested first and maps to reel i: mask 5 (0b101) fades
						// reels 0 and 2. Symbols already fading are skipped, so a symbol shared by
						// two paylines fades only once.
						if (mask%2 == 1)
						{
							GameObject symbolObj = SlotReels[i].getSymbolByLocation(payLineYValues[i]).GetComponent<SlotSymbolController>().GetActiveSymbol();
							if (!symbolsFading.Contains(symbolObj))
							{
								symbolsFading.Add(symbolObj);
								coroutainer.StartCoroutine(FadeSymbol(symbolObj));
								mask--;
							}

						}
						mask = mask/2;		
					}
				}
				plwIndex += 3;
			}
			if (Skip)
			{
				yield break;
			}
			// The flyoff starts without being awaited; after 2.5 seconds the method waits each
			// frame until any celebration has finished.
			StartCoroutine(ShowWinFlyoff(spinResult.TotalPayout));
			yield return new WaitForSeconds(2.5f);
			while (celebrationsPlaying)
			{
				yield return null;
			}
		}

		public void ForceSkip()
		{
			if (spinButton.messageName == "CMSkipButtonPressed")
				CMSkipButtonPressed();
		}

		/// <summary>
		/// The controllers' payline cycle (StartPaylineCycle) runs this game's own cycle, which ends
		/// after one pass when a bonus game follows.
		/// </summary>
		protected override IEnumerator CyclePaylinesBase(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
		{
			// The generic result is cast to the concrete SpinResult, which CyclePaylines needs to
			// read PLW.
			return CyclePaylines((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult)spinResult);
		}

		protected override IEnumerator CyclePaylines(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
		{
			bool loopedOnce = false;
				
			// Stops at once when nothing was won, the result is out of date, or a blocking bonus
			// is running.
			if (spinResult.TotalPayout == 0 || mostRecentResult != spinResult)
			{
				yield break;
			}
			if (blockingBonusInProgress)
			{
				yield break;
			}

			int plwIndex = 0;
			
			// Keeps going until Skip is set, or until the end-of-pass check below clears
			// cyclePayLines.
			while (cyclePayLines && !Skip)
			{
				int paylineIndex = (int)spinResult.PLW[plwIndex];
				long paylinePayout = spinResult.PLW[plwIndex + 1];
				int mask = (int)spinResult.PLW[plwIndex + 2];
			
				//0 - and arbitrary index for the game to know which payline to highlight.
				//1 - the total payout associated with the payline.
				//2 - a binary switch (1 or 0) representing which symbols are to be highlighted and which are not.
				//binary mask is defined from left to right NOT right to left, like most people think of it

				List<List<int>> slotsPaylines = GameManager.GetInstance().GetMetaData().GetSlotPaylines();
                // Paylines missing from the metadata are skipped without drawing or waiting, but
                // the index still advances.
                if (slotsPaylines != null && slotsPaylines[paylineIndex] != null)
                {
                    List<int> payLineYValues = slotsPaylines[paylineIndex];	
					if (mostRecentResult == spinResult)
                    {
                        for (int i = 0; i < payLineYValues.Count; i++)
                        {
							if (mask%2 == 1)
							{
								GameObject symbolObj = SlotReels[i].getSymbolByLocation(payLineYValues[i]).GetComponent<SlotSymbolController>().GetActiveSymbol();
								symbolsFading.Add(symbolObj);
								coroutainer.StartCoroutine(FadeSymbol(symbolObj));
								mask--;
							}
							mask = mask/2;
				    	}
						yield return coroutainer.StartCoroutine(DrawPayline(spinResult.TotalPayout, paylineIndex, paylinePayout, mask, spinResult));
					}
					yield return new WaitForSeconds(2f);
				}				
				if (mostRecentResult == spinResult)
                {
					HidePayline(paylineIndex);
					//advance the PLW list
					plwIndex += 3;
					if (!loopedOnce)
					{
						// loopedOnce turns true when a pass ends: with three paylines (PLW length
						// 9), plwIndex goes 0, 3, 6, 9, and 9 >= 9 ends the pass.
						loopedOnce = plwIndex >= spinResult.PLW.Length;
					}
					// Plain base-mode wins, and any win while a celebration plays, wrap back to
					// index 0 and loop without end. A pending bonus, free spins, or an auto-spin
					// that keeps going stop after one full pass.
					if ((!SpinCompleteHandler.willEnterBonusGame && !CurrentSpinController.IsFreeSpinMode() && (!CurrentSpinController.IsAutoSpinMode() || CurrentSpinController.WillExitAutoSpinMode())) || celebrationsPlaying)
					{
						//reset the plw list
						plwIndex = plwIndex%spinResult.PLW.Length;				
					}
					else if (loopedOnce)
					{ 
						//stop the paylines from looping
						cyclePayLines = false;
					}
				}
			}			
		}

		private IEnumerator DisplaySpinsAwarded(int freeSpinsAwarded)
		{
			// The Tens and Ones digits are placed by digit count. 15 gives Tens at x = -55 and
			// Ones at x = 55; 120 gives Tens at 0 and Ones at 109.
			var numText = "" + freeSpinsAwarded;
			int digits = numText.Length;
			if (digits == 3)
			{
				var text = FreeSpinsText.transform.Find("Tens").gameObject;
				text.transform.localPosition = new Vector3(-0f, 0, text.transform.localPosition.z);
				text = FreeSpinsText.transform.Find("Ones").gameObject;
				text.transform.localPosition = new Vector3(109f, 0, text.transform.localPosition.z);
				
			}
			else if (digits == 2)
			{
				var text = FreeSpinsText.transform.Find("Tens").gameObject;
				text.transform.localPosition = new Vector3(-55f, 0, text.transform.localPosition.z);
				text = FreeSpinsText.transform.Find("Ones").gameObject;
				text.transform.localPosition = new Vector3(55f, 0, text.transform.localPosition.z);
			}
			else if (digits == 1)
			{
				var  text = FreeSpinsText.transform.Find("Ones").gameObject;
				text.transform.localPosition = new Vector3(0f, 0, text.transform.localPosition.z);
			}
			// Digits are revealed one after another from the highest: 120 shows "1", then "2",
			// then "0", each waiting for its fade.
			if (digits > 2)
			{
				yield return StartCoroutine(DisplayDigit("Hundreds", ""+numText[digits-3]));
			}
			if (digits > 1)
			{
				yield return StartCoroutine(DisplayDigit("Tens", ""+numText[digits-2]));
			}
			yield return StartCoroutine(DisplayDigit("Ones", ""+numText[digits-1]));
			
		}
		
		private IEnumerator DisplayDigit(string prefab, string value)
		{
			var numText = FreeSpinsText.transform.Find(prefab).gameObject;
			numText.SetActive(true);
			// The material alpha is set to 0 before the text is set. AlphaTo then fades the mesh
			// colour to 1 over 0.5 seconds, while the scale tweens to 1.
			numText.GetComponent<Renderer>().material.SetFloat("_Alpha", 0);
			numText.GetComponent<tk2dTextMesh>().text = value;
			numText.transform.scaleTo(0.5f, 1f);
			yield return StartCoroutine(AlphaTo(numText.GetComponent<tk2dTextMesh>(), 1f, 0.50f));
		}

		public IEnumerator ShowFSPlaque(int freeSpinsAwarded)
		{
			// A skip stops the plaque before its sound plays or the dialogue opens.
			if (Skip)
				yield break;

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_FeatureTrigger, 0.5f);
			FreeSpinsDialogue.SetActive(true);
			// Timeline: grow from 0.01 to full size over 0.75 seconds, pause 1 second, reveal the
			// digits, pause 1 second, shrink over 0.4 seconds, then hide.
			FreeSpinsDialogue.transform.localScale = Vector3.one*0.01f;
			FreeSpinsDialogue.transform.scaleTo(0.75f, 1f);
			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(DisplaySpinsAwarded(freeSpinsAwarded));
			yield return new WaitForSeconds(1f);
			FreeSpinsDialogue.transform.scaleTo(0.4f, 0.01f);
			yield return new WaitForSeconds(0.4f);
			HideFSPlaque();
		}

		public void HideFSPlaque()
		{
			foreach (Transform child in FreeSpinsText.transform)
			{
				// Digits are reset to scale 1.5 and hidden, so the next DisplayDigit grows each
				// one back down to 1 from there.
				child.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
				child.gameObject.SetActive(false);
			}
			FreeSpinsDialogue.SetActive(false);

		}

		/// <summary>
		/// m_barOpen only changes once a scaleBar tween ends, and m_barIsMoving blocks any new
		/// scaleBar while one runs.
		/// </summary>
		private bool m_barOpen = false;
		private bool m_barIsMoving = false;
		private Vector3 m_gongTextPosition;
		private Vector3 m_edgePosition;

		public void GongDong()
		{
			Vector3 scale;
			Vector3 textPosition;
			Vector3 edgePosition;
			float textAlpha;

			// An open bar collapses: width 0, text shifted 370 left and faded out, edge 490 left.
			// A closed bar returns to the positions saved in BuildGameView.
			if (m_barOpen)
			{
				scale = new Vector3(0f, 0.1f, 0.1f);
				textPosition = new Vector3(m_gongTextPosition.x - 370, m_gongTextPosition.y, m_gongTextPosition.z);
				edgePosition = new Vector3(m_edgePosition.x - 490, m_edgePosition.y, m_edgePosition.z);
				textAlpha = 0f;
			}
			else
			{
				scale = Vector3.one;
				textPosition = m_gongTextPosition;
				edgePosition = m_edgePosition;
				textAlpha = 1f;
			}
			StartCoroutine(scaleBar(scale, textPosition, edgePosition, textAlpha, true));
		}

		private IEnumerator scaleBar(Vector3 scale, Vector3 textPos, Vector3 edgePos, float textAlpha, bool playFX = true)
		{
			// A call made while the bar is moving is dropped rather than queued, so a GongDong
			// during a tween has no effect.
			if (m_barIsMoving)
			{
				yield break;
			}
			// The gong button stays disabled until the tween and its one-second hold are done.
			gong.GetComponent<ScalingButton>().SetButtonEnabled(false);
			GameObject gongFX = null;
			if (playFX)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject> (ConfigManager.Config.GetBundleForGame ("Chinamystery"), "FX/GongEffect",   
				                                                             delegate (GameObject prefab) {
					SoundManager.GetInstance ().PlaySoundEffect (ConfigManager.Config.GetBundleForGame ("Chinamystery"), SoundList.chinamystery_Gong, 0.5f);
					StartCoroutine (GongShakeFX (gong));
					gongFX = Instantiate (prefab);
					gongFX.transform.parent = gong.transform;
					gongFX.transform.localPosition = Vector3.zero;
				}, recoverable: false, showLoadingScreen: false, showUnloadingScreen: false, cache: true);
			}		
			m_barIsMoving = true;
			GameObject bar = gong.transform.Find("Bar").gameObject;
			GameObject text = bar.transform.Find("Text").gameObject;
			GameObject edge = gong.transform.Find("Edge").gameObject;

			edge.transform.localPositionTo(OPENING_ANIMATION_DELAY, edgePos);
			Go.to(edge.GetComponent<tk2dSprite>(), OPENING_ANIMATION_DELAY, new GoTweenConfig().vector3Prop("scale", new Vector3(1, scale.y, scale.z)));
			Go.to(bar.GetComponent<tk2dSlicedSprite>(), OPENING_ANIMATION_DELAY, new GoTweenConfig().vector3Prop("scale", scale));
			// The frame fill takes 0.24 seconds when opening and 0.26 seconds when closing,
			// against 0.25 for the other parts.
			Go.to(bar.transform.Find("FrameFill").GetComponent<tk2dSlicedSprite>(), (scale == Vector3.one) ? 0.24f : 0.26f, new GoTweenConfig().vector3Prop("scale", scale));
			text.transform.localPositionTo(OPENING_ANIMATION_DELAY, textPos);
			StartCoroutine(AlphaTo(text.GetComponent<tk2dTextMesh>(), textAlpha, 0.025f, 0.15f));

			yield return new WaitForSeconds(1f);
			// The open state is read back from the target scale: only Vector3.one counts as open.
			m_barOpen = scale == Vector3.one;
			m_barIsMoving = false;
			if (gongFX)
			{
				Destroy(gongFX);
			}
			gong.GetComponent<ScalingButton>().SetButtonEnabled(true);
		}

		private IEnumerator GongShakeFX(GameObject target)
		{
			// Alternates above and below normal size with shrinking swings: 1.06, 0.95, 1.04,
			// 0.97, 1.02, 0.99. It then snaps back to 1.
			for (int i = 0; i < 6; i++)
			{
				target.transform.scaleTo(0.05f, (i % 2 == 0)? 1.06f-0.01f*i : 0.94f + 0.01f*i);
				yield return new WaitForSeconds(0.05f);
			}
			target.transform.localScale = Vector3.one;
			yield return null;
		}

		GameObject doober;
		ChinaMysteryDooberFlyScript flyScript;
		private GameObject m_fiveOfAKindFXPrefab;

		IEnumerator CreateDoober()
		{
			GameObject gongFX = null;
			// prefabs[0] is the doober and prefabs[1] is the gong effect, in the order of the
			// requested names. The doober is parented to the gong, so it moves with the sidebar.
			yield return AssetBundleManager.GetAssetsFromBundle (ConfigManager.Config.GetBundleForGame ("Chinamystery"), new List<string> { "Prefabs/Slots/MPF/CMDoober", "FX/GongEffect" }, delegate (List<GameObject> prefabs) {
				doober = ViewManager.GetInstance ().GetCurrentViewController ().InstantiateAndAnchorPrefab (prefabs [0], NinePointAnchor.Location.MiddleCenter);
				gongFX = prefabs [1];
				doober.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
				doober.transform.parent = gong.transform;
				doober.transform.rotation = Quaternion.Euler (0, 0, 340f);
				flyScript = doober.GetComponent<ChinaMysteryDooberFlyScript> ();
			}, recoverable: false, showLoadingScreen: false, showUnloadingScreen: false);
			yield return coroutainer.StartCoroutine(StartDoober(doober, gongFX, flyScript));

		}

		IEnumerator StartDoober(GameObject doober, GameObject gongFX, ChinaMysteryDooberFlyScript flyScript)
		{			
			doober.transform.scaleTo(0.1f, 1.5f);
			yield return new WaitForSeconds(0.1f);
			flyScript.InitParams(gong, Vector3.left*120f, gongFX);
			// Cleanup is started on this view and not on the coroutainer, so coKillPaylineCycle's
			// StopAllCoroutines does not cancel it.
			StartCoroutine(CleanUpGongEffect());
			yield return new WaitForSeconds(1f);
			
		}

		IEnumerator CleanUpGongEffect()
		{
			// Two seconds later the doober and fly script are released, unless CMSkipButtonPressed
			// has already cleared them.
			yield return new WaitForSeconds(2f);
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

		//When slot reel stops, this method receives the calls. play sound if necessary.
		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			// A stop of reel 0 arms the chain. Each scatter sound returns before the flag is
			// cleared, so the chain goes on only while reels keep showing bonus symbols.
			if (index == 0)
				playBonusSymbolSound = true;
			if ((symbols.Contains("COIN") || (symbols.Contains("WOMAN") && index > 0)))
			{
				if (playBonusSymbolSound)
				{	
					// Reels 0 and 1 play the scatter sound whenever they show a bonus symbol. From
					// reel 2 on, a winning payline in the last result must also cover this reel.
					if (index > 1)
					{
						MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
						for (int i = 0; i < metaData.SlotsState.LastSpinResult.PLW.Length; i+=3)
						{
							int paylineIndex = (int)metaData.SlotsState.LastSpinResult.PLW[i];
							// Payline indices above 29 log an error and return at once, so neither
							// the scatter sound nor the reel-stop sound plays.
							if (paylineIndex > 29)
							{
								Trace.TraceError("Payline Index out of range.  Value: " + paylineIndex);
								return;
							}
							int mask = (int)metaData.SlotsState.LastSpinResult.PLW[i+2];		
							// Halving the mask index times moves this reel's bit to the lowest
							// place: for reel 3, mask 0b01000 becomes 1.
							for (int j = 0; j < index; j++)
							{
								mask = mask/2;
							}		
							List<int> payLineYValues = metaData.GetSlotPaylines()[paylineIndex];
							payLineYValues = payLineYValues.Select(x => 2 - x).ToList();
							for (int j = 0; j < symbols.Count; j++)
							{
								if (BonusSymbolInPayline(index, paylineIndex, mask, j))
								{			
									// The sound name has the one-based reel number: reel 2 plays
									// "...ScatterOrchHit03".
									SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), "audio/chinamystery_ScatterOrchHit0" + (index + 1), 0.5f, 0.1f);
									return;
								}
							}
						}
					}
					else
					{
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), "audio/chinamystery_ScatterOrchHit0" + (index + 1), 0.5f, 0.1f);
						return;
					}

				}
				
			}
			// Pans from left to right across the reels: reel 0 gives -1, reel 2 gives 0 and reel 4
			// gives 1. StopSpin puts the pan back to 0 after the last reel.
			SoundManager.GetInstance().GetComponent<AudioSource>().panStereo = (-0.5f + (index / 4.0f)) * 2.0f;
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_ReelStop, 0.5f, 0.1f, sourceTracking: SoundManager.GetInstance().GetComponent<AudioSource>());
			playBonusSymbolSound = false;

		}

		bool BonusSymbolInPayline(int index, int payLineIndex, int mask, int symbolIndex)
		{
			List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineIndex];
			// Payline rows are flipped with 2 - x before the compare. A row of 0 at this reel
			// matches symbolIndex 2, and then the lowest mask bit decides the result.
			payLineYValues = payLineYValues.Select(x => 2 - x).ToList();
			if (payLineYValues[index] == symbolIndex)
			{
				if (mask%2 == 1)
				{
					return true;	
				}
			}
			return false;
		}

		public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
		{
			yield return null;
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{

			// Reels are stopped left to right, with the controller's VariableReelStopTime between
			// each stop request.
			for (int i = 0; i < slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SendStopAlert(i, reelsBySymbolIndex);
				yield return new WaitForSeconds(CurrentSpinController.VariableReelStopTime);
			}
			SoundManager.GetInstance().GetComponent<AudioSource>().panStereo = 0f;
		}

		public override IEnumerator coKillPaylineCycle()
		{
			// Stopping the coroutainer halts running fades and payline draws, so the FX group
			// stops are started again on it afterwards.
			coroutainer.StopAllCoroutines();
			coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("WinCelebrations"));
			coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("ReelsFX"));
			foreach (GameObject sym in symbolsFading)
			{
				// Every symbol a fade touched is set back to full alpha, since the fades were
				// stopped partway through.
				tk2dSpriteUtils.AlphaTo(sym.GetComponent<tk2dSprite>(), 1.0f);
			}
			symbolsFading.Clear();
			yield return StartCoroutine(Base_SlotsSubView_coKillPaylineCycle());
		}

		public List<GameObject> GetViewObjects() { return viewObjects; }
		
		protected override IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			cyclePayLines = true;
			// The string overload of StartCoroutine makes this coroutine stoppable by name;
			// cyclePayLines must be true first or CyclePaylines ends at once.
			yield return StartCoroutine("CyclePaylines", spinResult);
		}


		public bool IsBonus(int index)
		{
			// The index looks up the symbol name in symbolsAtIndexPosition. Any name that contains
			// COIN or WOMAN counts as a bonus.
			string symbol = symbolsAtIndexPosition[index];
			if (symbol.Contains("COIN") || symbol.Contains("WOMAN"))
			{
				return true;
			}
			return false;
		}

		private IEnumerator FadeSymbol(GameObject sym)
		{
			var cmpt = sym.GetComponent<tk2dSprite>();
			yield return new WaitForSeconds(0.05f);

			// Blinks the sprite out and back twice, about 1.95 seconds in all, ending at full
			// alpha.
			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 0.0f, 0.35f));
			yield return new WaitForSeconds(0.1f);
			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 1.0f, 0.35f));
			yield return new WaitForSeconds(0.2f);
			
			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 0.0f, 0.35f));
			yield return new WaitForSeconds(0.1f);
			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(cmpt, 1.0f, 0.35f));
			yield return new WaitForSeconds(0.2f);
		}

		bool willGoIntoBonus = false;

		public override void PlayBonusGame(SlotsBonusComponent bonusGame)
		{
			// Once set, willGoIntoBonus makes later calls return at once, so only one server call
			// and transition happen.
			if (willGoIntoBonus)
			{
				return;
			}
			willGoIntoBonus = true;
			CurrentSpinController.StopAutoSpin(true);
			spinButton.spinText.transform.localPosition = new Vector3(-8f, 20f, -2f);
			// The bonus transition starts only in the server call's callback, after auto-spin has
			// been stopped and the skip text moved back.
			DotNetMobileServer.GetInstance().ChinaMystery_BalanceOfFortune_Set(delegate
		    {		
				EventManager.OnTransitionToBonusGame("Chinamystery_BalanceOfFortunes", metaData, ViewTransition.Type.BONUSGAME_IN);
			});
		}

		public void ReturnToTheBalance()
		{
            GoToTheBalance = true;
			// Shows the activated art and disables the button, and sets GoToTheBalance for code
			// that reads that public flag.
			balanceOfFortuneButton.GetComponent<ScalingButton>().ChangeState(BaseButton.ButtonStateEnum.Disabled, true, true);
			balanceOfFortuneButton.transform.Find("BalanceButtonActivated").gameObject.SetActive(true);
			balanceOfFortuneButton.transform.Find("BalanceButtonIdle").gameObject.SetActive(false);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_BalButtonPressed, 0.5f);
		}

		public IEnumerator AlphaTo(tk2dTextMesh textMesh, float final, float duration, float delay = 0f)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			// Lerps from the current alpha by elapsed time over duration. The exact final alpha is
			// set after the loop, and with a duration of zero the loop is skipped.
			float startAlpha = textMesh.color.a;
			float elapsedTime = 0f;
			while (elapsedTime < duration)
			{
				textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, Mathf.Lerp(startAlpha, final, elapsedTime/duration));
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, final);
		}

		public void ToggleFreeSpins(bool freeSpins)
		{
			mpf.transform.Find("Normal").gameObject.SetActive(!freeSpins);
			mpf.transform.Find("FreeSpins").gameObject.SetActive(freeSpins);
		}

		public void ToggleBalanceButton(bool state)
		{
			// Ends early when the HUD item is already in the requested state. Showing also adds it
			// back to subViewHUDItems if the build step removed it.
			if (balanceOfFortuneButton.GetComponent<HUDItem>().isShown() == state)
			{
				return;
			}
			HUDItem balanceOfFortunesButton = balanceOfFortuneButton.GetComponent<HUDItem>();
			if (state)
			{
                balanceOfFortuneButton.SetActive(true);
				balanceOfFortunesButton.Show(OPENING_ANIMATION_DELAY);
				if (!subViewHUDItems.Contains(balanceOfFortunesButton))
				{
					AddSubViewHUDItem(balanceOfFortunesButton);
				}
			}
			else
			{
				balanceOfFortunesButton.Hide(null,0.25f);
				balanceOfFortuneButton.SetActive(false);
			}
		}


	}
}
