/*
 * Runs the Masked Ball Nights slot screen: it builds the five reels, background, roundel side item
 * and spin controllers, then plays spin stops, wild reveals, payline cycles and win effects.
 * PrepareView sets up everything in order: background, reels and side items, then spin button,
 * then controllers, then moving the UI to layer 16. At spin stop the server's symbol remaps become
 * wild symbols, listed in m_symbolsToChange, and are shown on the roundel and reels. The next
 * OnSpinStart undoes them. The shared Skip flag is set by the skip button or by auto-spin and ends
 * the celebration loops. Most effects run on the FxCoroutainer so coKillPaylineCycle can stop them
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using EvvaRel.Games.Garvetra.Common;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Garvetra.MaskedBallNights;
using State = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
	public class MaskedBallNightsSlotsSubView : SlotsSubView
	{
		private const float OPENING_ANIMATION_DELAY = 0.25f;
		private const int NUMBER_OF_REELS = 5;
		private const int SYMBOLS_PER_REEL = 13;
		private const float SYMBOL_HEIGHT = 330f;
		/// <summary>
		/// Counted as extra paylines in the wager: GetSpinCost charges for 20 lines plus these 10.
		/// </summary>
		public const int SIDEBET = 10;

		public GameObject mpf;
		public bool freeSpinBGCreated;
		public bool wasInFreeSpinMode;
		public int freeSpinsCount;
		public GameObject roundel;

		private GameObject FreeSpinsDialogue;
		private GameObject m_crows;

		private bool celebrationsPlaying;
		public FxCoroutainer coroutainer;

		public bool Retriggering;

		/// <summary>
		/// Each pair holds a celebrated sprite object and the alpha it is restored to.
		/// ClearSymbolsCelebration resets and empties the list.
		/// </summary>
		private List<KeyValuePair<GameObject, float>> symbolsFading = new List<KeyValuePair<GameObject, float>>();
		/// <summary>
		/// Symbol names passed to the five-of-a-kind celebration.
		/// </summary>
		private IList<string> majors = new List<string>() { "FAN", "DIAMOND", "LAMP", "MASK", "CARRIAGE" };
		/// <summary>
		/// Set by the skip button, or after a celebration in ongoing auto-spin. Celebration loops
		/// check it and exit early. OnSpinStart clears it.
		/// </summary>
		public bool Skip;

		private GameObject m_fiveOfAKindFXPrefab;
		/// <summary>
		/// Symbol names turned wild by the current spin's remaps. The list is filled in
		/// ChangeSymbols, read by StopSpin and DoSymbolCelebration, and cleared in OnSpinStart.
		/// </summary>
		private List<string> m_symbolsToChange = new List<string>();
		/// <summary>
		/// Set once wilds are shown on the reels, so the next OnSpinStart knows to hide them again.
		/// </summary>
		private bool m_resetSymbols;
		private GameObject m_gem;
		private CameraClearFlags subViewFlag;
		private CameraClearFlags mainViewFlag;
		/// <summary>
		/// Tracks whether the roundel frame is fully open. It changes only once a scaleBar tween
		/// finishes.
		/// </summary>
		private bool m_roundelIsOpen;
		/// <summary>
		/// True while scaleBar is tweening. OpenRoundel ignores calls until the tween ends.
		/// </summary>
		private bool m_roundelIsMoving;
		private bool playBonusSymbolSound = false;
		private int bonusSymbolsFound = 0;

		public MaskedBallNightsSlotsSubView() : base()
		{
		}

		public override List<string> GetBundleDependencies()
		{
			List<string> list = base.GetBundleDependencies();
			list.AddRange(new List<string> {
			            "main",
			            ConfigManager.Config.GetBundleForGame("CommonGarvetra"),
						ConfigManager.Config.GetBundleForGame("Maskedballnights"),
			        });
			return list;
		}

		protected override IPayLine AddPaylineComponent()
		{
			return gameObject.AddComponent<GarvetraPayLine>();
		}

		protected override void SetupAvailableSymbolsPerReel()
		{
			AvailableSymbolsPerReel = new string[][] {
			new string[]{ "NINE", "CARRIAGE", "J", "DIAMOND", "A", "K", "MASK", "LAMP", "TEN", "WOMAN", "Q", "FAN" },
			new string[]{ "NINE", "CARRIAGE", "J", "DIAMOND", "A", "K", "MASK", "LAMP", "TEN", "WOMAN", "Q", "FAN" },
			new string[]{ "NINE", "CARRIAGE", "J", "DIAMOND", "A", "K", "MASK", "LAMP", "TEN", "WOMAN", "Q", "FAN" },
			new string[]{ "NINE", "CARRIAGE", "J", "DIAMOND", "A", "K", "MASK", "LAMP", "TEN", "WOMAN", "Q", "FAN" },
			new string[]{ "NINE", "CARRIAGE", "J", "DIAMOND", "A", "K", "MASK", "LAMP", "TEN", "WOMAN", "Q", "FAN" }
		};
		}

		public override string GameName()
		{
			return "Maskedballnights";
		}

		protected override int NumReels()
		{
			return NUMBER_OF_REELS;
		}

		public override float SymbolWidth()
		{
			return 332f;
		}

		public override float SymbolHeight()
		{
			return SYMBOL_HEIGHT;
		}

		/// <summary>
		/// Undoes the previous spin's wild changes before the reels move. Then it closes the
		/// roundel if it is open.
		/// </summary>
		public override void OnSpinStart()
		{
			if (m_resetSymbols) {
				m_resetSymbols = false;
				foreach (SlotReel r in slotReels) {
					foreach (SlotSymbolController ctrl in r.symbolControllers) {
						foreach (string sym in m_symbolsToChange) {
							// The symbol child goes back to layer 9, because DoSymbolCelebration
							// moves it to layer 15 while celebrating.
							GameObject wild = ctrl.transform.Find(sym + "/Wild").gameObject;
							wild.transform.Find("symbol").gameObject.layer = 9;

							Transform gem = wild.transform.Find("gem");
							if (gem != null) {
								gem.gameObject.SetActive(false);
							}

							wild.SetActive(false);
							// Turns the matching roundel symbol back to its plain state, with no
							// delay since active is false.
							StartCoroutine(ToggleRoundelSymbol(sym, false));
						}
					}
				}

				m_symbolsToChange.Clear();

				// Four remaps drop reel speed to 3250 in StopSpin, so the normal speed is restored
				// here.
				foreach (SlotReel r in slotReels) {
					r.ReelSpeed = 5000f;
				}
			}

			if (m_roundelIsOpen) {
				// OpenRoundel toggles, so while the roundel is open this call closes it.
				OpenRoundel();
			}

			Skip = false;
		}

		override protected void preloadSoundFiles()
		{
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_ReelStop);
			// Caches win sounds 1 to 24, zero-padded to two digits, so 5 becomes "garvetra_Win_05"
			// and 12 stays "garvetra_Win_12".
			for (int i = 1; i < 25; i++) {
				SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_Win_" + (i < SIDEBET ? "0" : "") + i);
			}

			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_hitP1);
			SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_hitP2);
		}

		/// <summary>
		/// Called after the server returns the pull results.
		/// At this point we have the pull results and can start animating the
		/// reels and their results.
		/// </summary>
		public override void OnSpinComplete()
		{ }

		public override long GetSpinCost()
		{
			// Charges the line bet for 20 paylines plus the 10 side-bet lines. For example, 100
			// per line costs 100 * (20 + 10) = 3000 per spin.
			return popsicle.GetWagerPerLine() * (NUMBER_OF_PAYLINES + SIDEBET);
		}

		public override bool HasChipsToSpin(bool waitOnPopsicle = false)
		{
			long spinCost = GetSpinCost();
			// A lower bet is offered only when the bet is above minimum and the balance covers the
			// minimum bet on 20 lines. The side bet is not counted in that check.
			bool allowedToBetLess = !popsicle.AtMinBet() &&
					PlayerProgressManager.GetInstance().creditsBalance >= popsicle.GetMinimumBet() * NUMBER_OF_PAYLINES;
			return PlayerProgressManager.GetInstance().SpendCredits(
					ref popsicle.OnCloseCallback,
					spinCost,
					allowedToBetLess,
					() => popsicle.ReduceBet(NUMBER_OF_PAYLINES + SIDEBET),
					waitOnPopsicle);
		}

		override protected List<string> GetAdditionalGenericMessages()
		{
			return new List<string>() {"3 or more WOMAN wins trigger the Feature", "Play 20 Lines + Xtra Reward", "Bet MAX to Win More!"};
		}

		public override void handleFreeSpinInstantSound()
		{}

		public override void handleFreeSpinAccumulatedSound()
		{}

		public override IEnumerator PrepareView()
		{
			// Must be set before base.PrepareView and GetSpinCost run, since both read the payline
			// count.
			NUMBER_OF_PAYLINES = 20;

			reelsXOffset = -708f;
			reelSpacing = 359f;

			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			SetInitialState(metaData.SlotsState);

			// The base setup runs first. BuildMPF then has to finish before BuildGameView, because
			// the reels and the FX coroutainer hang off the background object.
			yield return StartCoroutine(base.PrepareView());

			yield return StartCoroutine(BuildMPF());
			yield return StartCoroutine(BuildGameView(this.mpf.transform, reelsXOffset, reelsYOffset, reelSpacing));
			// The spin button must exist before InitializeSpinControllers, which writes free-spin
			// text into it.
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

			InitializeSpinControllers((metaData.SlotsState));
			ActivateSpinControllers();
			this.metaData.GetState("SlotsState");

			// Runs after the roundel, accumulators and bet control exist. It also records camera
			// clear flags that DestroyView restores later.
			MoveUIElementsToLayer(16);

			InitializationHasCompleted();
		}

		/// <summary>
		/// Moves the HUD pieces that exist onto the given layer. It then switches both the UI
		/// camera and the main camera to depth-only clearing. Each piece except the roundel is
		/// skipped when null.
		/// </summary>
		private void MoveUIElementsToLayer(int layer)
		{
			if (stripButton != null) {
				ChangeLayerRecursively(stripButton.gameObject, layer);
			}

			if (loyaltyAccumulator != null) {
				ChangeLayerRecursively(loyaltyAccumulator.gameObject, layer);
			}

			ChangeLayerRecursively(roundel.gameObject, layer);
			if (SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator != null) {
				ChangeLayerRecursively(SlotsMetaControllers.GetInstance().SlotsQuestController.QuestAccumulator.gameObject, layer);
			}

			if (popsicle != null) {
				ChangeLayerRecursively(popsicle.gameObject, layer);
			}

			// save clearflags
			subViewFlag = GameObject.Find("Viewport/UICamera").GetComponent<Camera>().clearFlags;
			mainViewFlag = CameraManager.GetInstance().GetMainCamera().clearFlags;

			// prevent clearing from bg camera to only draw this world
			GameObject.Find("Viewport/UICamera").GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			CameraManager.GetInstance().GetMainCamera().clearFlags = CameraClearFlags.Depth;
		}

		/// <summary>
		/// GetComponentsInChildren with true also returns inactive children and the parent itself,
		/// so hidden parts change layer too.
		/// </summary>
		private void ChangeLayerRecursively(GameObject parent, int layer)
		{
			Transform[] children = parent.GetComponentsInChildren<Transform>(true);
			foreach (Transform child in children) {
				child.gameObject.layer = layer;
			}
		}

		/// <summary>
		/// Builds the base and free-spin controllers and starts on the base one. A saved free-spin
		/// state switches the start to free spins. It then attaches the spin-complete handler.
		/// </summary>
		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SpinControllers = new List<ISpinController>();

			MaskedBallNightsSlotsSpinController baseSpinController = AddSpinController<MaskedBallNightsSlotsSpinController>(slotsState);
			MaskedBallNightsFreeSpinController freeSpinController = AddSpinController<MaskedBallNightsFreeSpinController>(slotsState);

			CurrentSpinController = baseSpinController;
			// A resumed session with free spins left starts in free-spin mode. The button shows
			// the remaining count from the first free-spin entry.
			if ((slotsState.FreeSpinState != null) && (slotsState.FreeSpinState.Length > 0)) {
				CurrentSpinController = freeSpinController;
				spinButton.SetTypeText("FREE");
				spinButton.SetSpinText("SPINS");
				spinButton.SetAmount(slotsState.FreeSpinState[0].NumRemainingFreeSpins);
			}

			MaskedBallNightsSpinCompleteHandler MaskedBallNightsSpinCompleteHandler = gameObject.AddComponent<MaskedBallNightsSpinCompleteHandler>();
			MaskedBallNightsSpinCompleteHandler.Initialize(this);

			SpinCompleteHandler = MaskedBallNightsSpinCompleteHandler;
		}

		public override IEnumerator PlayOpeningAnimation()
		{
			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);

			yield return StartCoroutine(base.PlayOpeningAnimation());
		}

		public override void ShowPaytable()
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("Maskedballnights"), "prefabs/Paytable/PaytableDialog", (Dialog d) => {
				(d as MaskedBallNightsPaytable).gameName = "Maskedballnights";
			});
		}

		/// <summary>
		/// Turns the spin button into a skip button. Its message name is set to
		/// CMSkipButtonPressed, so presses go to that method. The button keeps its position, shows
		/// only the SKIP text and is enabled.
		/// </summary>
		public void EnableSkip()
		{
			spinButton.messageName = "CMSkipButtonPressed";
			spinButton.SetTypeText(string.Empty);
			spinButton.SetSpinText("SKIP");
			spinButton.spinText.transform.localPosition = new Vector3(-8f, -20f, -2f);
			spinButton.amountText.text = string.Empty;
			spinButton.SetButtonEnabled(true);
		}

		/// <summary>
		/// Restores the normal spin message and moves the text back up from y = -20 to y = 20. In
		/// free-spin mode the button is also disabled with the free-spin color.
		/// </summary>
		public void DisableSkip()
		{
			spinButton.messageName = "SpinButtonPressed";
			if (CurrentSpinController.IsFreeSpinMode())
			{
				(CurrentSpinController as MaskedBallNightsFreeSpinController).DisableSpinButton();
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
			}

			spinButton.spinText.transform.localPosition = new Vector3(-8f, 20f, -2f);
		}

		/// <summary>
		/// Stops the active controller's coroutines first, so no spin sequence keeps running. Then
		/// the base closing animation and the two FX groups are stopped.
		/// </summary>
		public override IEnumerator PlayClosingAnimation()
		{
			if (CurrentSpinController.IsFreeSpinMode())
			{
				(CurrentSpinController as MaskedBallNightsFreeSpinController).StopAllCoroutines();
			}
			else
			{
				(CurrentSpinController as SlotsSpinController).StopAllCoroutines();
			}

			yield return base.PlayClosingAnimation();

			yield return coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("WinCelebrations"));
			yield return coroutainer.StartCoroutine(FxManager.Instance.StopFXGroup("ReelsFX"));
		}

		/// <summary>
		/// Handles a skip press. It restores the button, sets Skip and refreshes the chip display
		/// when the spin paid. It then hides the free-spin plaque, stops the spin-complete handler
		/// and runs the current controller's skip routine. Finally the payline cycle is torn down.
		/// </summary>
		public void CMSkipButtonPressed()
		{
			DisableSkip();
			Skip = true;

			if (mostRecentResult.TotalPayout > 0)
			{
				EventManager.OnUpdateChipDisplay(true);
			}

			HideFSPlaque();

			SpinCompleteHandler.StopAllCoroutines();
			if (CurrentSpinController is MaskedBallNightsFreeSpinController)
			{
				StartCoroutine((CurrentSpinController as MaskedBallNightsFreeSpinController).SkipCoreography());
			}
			else
			{
				StartCoroutine((CurrentSpinController as MaskedBallNightsSlotsSpinController).SkipCoreography());
			}

			StartCoroutine(coKillPaylineCycle());
		}

		#region Construction
		/// <summary>
		/// Loads the background prefab, anchors it in the middle of the screen and registers it in
		/// viewObjects. It also adds the FxCoroutainer that the effects below run on.
		/// </summary>
		protected IEnumerator BuildMPF()
		{
			Coroutine<GameObject> mpf = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Maskedballnights"), "prefabs/Slots/MPF/MaskedBallNightsSlotsBG");

			yield return mpf.coroutine;

			this.mpf = InstantiateAndAnchorPrefab(mpf.Value, NinePointAnchor.Location.MiddleCenter, new Vector3(6f, -85f, -50f));
			viewObjects.Add(this.mpf);
			coroutainer = this.mpf.AddComponent<FxCoroutainer>();
		}

		/// <summary>
		/// After the base reels are built, this sets reel speed and shows the free-spin background
		/// when spins remain. It then loads the roundel, loyalty bar, five-of-a-kind FX, gem prefab
		/// and payline material, one after another.
		/// </summary>
		protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
		{
			yield return StartCoroutine(base.BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

			foreach (SlotReel r in slotReels) {
				r.ReelSpeed = 5000f;
			}

			State slotsState = (State)metaData.GetState("SlotsState");
			// Free spins are shown only when the first free-spin entry still has spins left. The
			// bet control is hidden for that case.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0) {
				popsicle.gameObject.SetActive(false);
				ToggleFreeSpins(true);
			}

			FreeSpinsDialogue = mpf.transform.Find("FSMsg").gameObject;

			GameObject roundelPrefab = null;
			Coroutine<GameObject> roundelCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Maskedballnights"), "Prefabs/Slots/MPF/MaskedBallNightsRoundel");
			yield return roundelCor.coroutine;
			roundelPrefab = roundelCor.Value;
			roundel = sidebarController.AddSideItem(roundelPrefab, "MaskedBallNightsRoundel", null);
			// The visible x of 150 is where the sidebar places the roundel when it is shown.
			roundel.GetComponent<HUDItem>().visiblePosition = new Vector3(150f, roundel.transform.localPosition.y, roundel.transform.localPosition.z);
			roundel.transform.GetComponent<ScalingButton>().targetObject = this.gameObject;

			// Collapses the roundel frame to zero x scale, so the game starts with it closed and
			// m_roundelIsOpen false.
			StartCoroutine(scaleBar(new Vector3(0, 1, 1), 0));

			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, (GameObject accumulator) => {
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
			}));

			// Get the Prefab to use
			Coroutine<GameObject> fiveOfAkindCoroutine = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "FX/FiveOfAKindEffect");
			yield return fiveOfAkindCoroutine.coroutine;
			m_fiveOfAKindFXPrefab = fiveOfAkindCoroutine.Value;

			// Masked Ball Nights gem
			Coroutine<GameObject> gem = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Maskedballnights"), "Prefabs/FX/gem");
			yield return gem.coroutine;
			m_gem = gem.Value;

			// PaylineMaterial
			yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "Materials/GarvetraPayLineMaterial", plMaterial => {
				paylineMaterial = plMaterial;
			});
		}

		/// <summary>
		/// Loads the symbol prefab from this game's bundle and creates one MaskedBallNightsSlotReel
		/// per reel. For example, with offset -708 and spacing 359, reel 0 sits at x = -708 and
		/// reel 4 at x = 728.
		/// </summary>
		protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
		{
			GameObject symbolPrefab = null;

			Coroutine<GameObject> symbolPrefCoroutine = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Maskedballnights"), slotSymbolPrefab);
			yield return symbolPrefCoroutine.coroutine;
			symbolPrefab = symbolPrefCoroutine.Value;

			for (int reelIndex = 0; reelIndex < numberOfReels; reelIndex++) {
				GameObject swGo = new GameObject ("SlotReel-" + reelIndex);
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				swGo.transform.localPosition = new Vector3 (xOffset + reelIndex * reelSpacing, yOffset, 0f);
				SlotReel sr = swGo.AddComponent<MaskedBallNightsSlotReel>();
				slotReels [reelIndex] = sr;

				// Recovered reel positions, when passed in, win over the positions in the saved
				// slots state.
				if (recoveredReelsBySymbolIndex != null) {
					sr.CreateReel (this, symbolPrefab, (List<string>)symbolsAtIndexPosition, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight(), AvailableSymbolsPerReel[reelIndex], recoveredReelsBySymbolIndex [reelIndex]);
					
				} else {
					sr.CreateReel (this, symbolPrefab, (List<string>)symbolsAtIndexPosition, getVisibleSymbolsPerReel(), reelIndex, SymbolHeight (), AvailableSymbolsPerReel [reelIndex], slotsState.ReelsBySymbolIndex [reelIndex]);
				}
				viewObjects.Add (swGo);
			}
		}

		#endregion

		#region Bonus_Game

		/// <summary>
		/// Lights the gem sparkle on every cell of the first possible scatter win, holds it for one
		/// second, then clears it. Skip ends it at once.
		/// </summary>
		public IEnumerator CycleBonusSymbols(ISpinResult spinResult)
		{	
			CalculateOffset();
			
			ScatterPayWinDTO[] possibleScatterPayWins = (spinResult as SpinResult).PossibleScatterPayWin;
			GameObject[] bonusSymbols = null;

			if (possibleScatterPayWins != null) {
				bonusSymbols = GetBonusSymbolsFromOutcome((spinResult as SpinResult).PossibleScatterPayWin[0]);
			}

			foreach (GameObject sym in bonusSymbols) {
                if (Skip)
                {
                    ClearSymbolsCelebration();
                    yield break;
                }

				// Effects are added only while this result is still the latest. A newer spin
				// leaves the old scatter cells alone.
				if (mostRecentResult == spinResult) {
					GameObject symObj = sym.GetComponent<SlotSymbolController>().GetActiveSymbol();
					symbolsFading.Add(new KeyValuePair<GameObject, float>(symObj, 1f));

					symObj.transform.Find("gemSparkle_FX").gameObject.SetActive(true);
				}
			}

			yield return new WaitForSeconds(1f);
			ClearSymbolsCelebration();
		}

		/// <summary>
		/// Undoes each entry in symbolsFading by symbol name. WOMAN turns off its sparkle, DIAMOND
		/// hides its gem, and any other name gets its stored alpha back. The list is then emptied.
		/// </summary>
		private void ClearSymbolsCelebration()
		{
			foreach (KeyValuePair<GameObject, float> kvp in symbolsFading) {
				switch (kvp.Key.name) {
					case "WOMAN":
						kvp.Key.transform.Find("gemSparkle_FX").gameObject.SetActive(false);
						break;
					case "DIAMOND":
						kvp.Key.transform.Find("gem").gameObject.SetActive(false);
						break;
					default:
						tk2dSpriteUtils.AlphaTo((tk2dBaseSprite)kvp.Key.GetComponent<tk2dSprite>(), kvp.Value);
						break;
				}
			}

			symbolsFading.Clear();
		}

		/// <summary>
		/// Maps each contributing [reel, row] pair of the scatter win to that reel's symbol object.
		/// </summary>
		private GameObject[] GetBonusSymbolsFromOutcome(ScatterPayWinDTO possibleScatterPayWin)
		{
			List<GameObject> bonusSymbols = new List<GameObject>();
			foreach (int[] point in possibleScatterPayWin.ReelRowsContributing) {
				bonusSymbols.Add(slotReels[point[0]].getSymbolByLocation(point[1]));
			}

			return bonusSymbols.ToArray();
		}
		#endregion

		#region Base Game Paylines

		/// <summary>
		/// Plays the win-level celebration with a chip claim. While it runs, celebrationsPlaying is
		/// true so the payline loops keep going. Afterwards it either claims the chips or just
		/// refreshes the display.
		/// </summary>
		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
		{
			long claimID = ViewManager.GetInstance().GetMainView().AddChipClaim(totalWinnings);

			GarvetraWinCelebrations celeb = new GarvetraWinCelebrations(level, totalWinnings, CurrentSpinController.IsFreeSpinMode() || CurrentSpinController.IsAutoSpinMode(), claimID, true);
			celeb.winDialoguePrefab = mpf.transform.Find("WinDialogue").gameObject;

			celebrationsPlaying = true;
			yield return FxManager.Instance.SpawnFX(celeb, "WinCelebrations");
			celebrationsPlaying = false;

			// A claim ID of int.MinValue means no claim was made, so the display is refreshed
			// directly.
			if (claimID == int.MinValue) {
				EventManager.OnUpdateChipDisplay(true);
			} else {
				EventManager.OnClaimChips(claimID);
			}

			// In auto-spin that continues, Skip is set so the cycle ends and the next auto spin
			// can start.
			if (CurrentSpinController.IsAutoSpinMode() && !CurrentSpinController.WillExitAutoSpinMode()) {
				Skip = true;
			}
		}

		/// <summary>
		/// Plays the five-of-a-kind FX, then celebrates the winning cells of every payline at once.
		/// After that it starts the win fly-off and waits for the win celebration to end.
		/// </summary>
		public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult)
		{
			// Play 5 of a kind for MB
			GarvetraFiveOfAKindCelebration fx5OaK = new GarvetraFiveOfAKindCelebration(
					mostRecentResult,
					m_fiveOfAKindFXPrefab,
					majors,
					symbolsAtIndexPosition,
					slotReels);
			yield return FxManager.Instance.SpawnFX(fx5OaK, "ReelsFX");

			// PLW is a flat array with three entries per win: payline index, payout and reel mask.
			// That is why the index steps by 3.
			for (int index = 0; index < spinResult.PLW.Length && !Skip; index += 3) {
				int payLineIndex = (int)spinResult.PLW [index];
				int mask = (int)spinResult.PLW [index + 2];

				List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineIndex];
				if (mostRecentResult == spinResult) {
					// The mask is read one bit per reel, lowest bit first. Mask 5 (binary 101)
					// celebrates reel 0, skips reel 1 and celebrates reel 2, then falls to 0.
					for (int i = 0; i < payLineYValues.Count; i++) {
						if ((mask % 2) == 1) {
							GameObject symbolObj = slotReels [i].getSymbolByLocation (payLineYValues [i]).GetComponent<SlotSymbolController> ().GetActiveSymbol ();
							DoSymbolCelebration(symbolObj);
							mask--;
						}
						mask /= 2;
					}
				}
			}

			if (Skip) {
				yield break;
			}

			StartCoroutine(ShowWinFlyoff(spinResult.TotalPayout));

			yield return new WaitForSeconds(2.5f);

			// Keep looping until the win celebrations are done.
			while (celebrationsPlaying) {
				yield return null;
			}
		}

		/// <summary>
		/// Shows wins in turn until cyclePayLines goes false or Skip is set. The scatter cells are
		/// shown when a scatter win exists, then each payline for 2 seconds, and the scatter again
		/// after each full pass.
		/// </summary>
		protected override IEnumerator CyclePaylines(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult spinResult)
		{
			bool loopedOnce = false;
			ScatterPayWinDTO[] possibleScatterWin = (spinResult as SpinResult).PossibleScatterPayWin;

			// Nothing is shown for a losing spin, or when a newer result has replaced this one.
			if (spinResult.TotalPayout == 0 || mostRecentResult != spinResult) {
				yield break;			// Exit immediately if there is no payout.
			}

			if (blockingBonusInProgress) {
				yield break;
			}

			int plwIndex = 0;
			bool showBonusSymbols = true;

			while (cyclePayLines && !Skip) {
				if (possibleScatterWin != null && possibleScatterWin.Length > 0 && showBonusSymbols) {
					// With a scatter win but no line wins, the loop repeats the scatter only while
					// a celebration plays. Otherwise the scatter is shown once and the loop stops.
					if (spinResult.PLW.Length <= 0) {
						if (!celebrationsPlaying) {
							cyclePayLines = false;
						}
					} else {
						showBonusSymbols = false;
					}

					if (!popsicle.IsOpen()) {
                        // The bottom message shows the total win and the scatter part, each
                        // short-formatted with 2 decimals.
                        popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout,NumberFormatter.FORMATTING.SHORT,2) + "   Scatter Pays " + NumberFormatter.FormatNumber(possibleScatterWin[0].Chips, NumberFormatter.FORMATTING.SHORT, 2));
					}

					yield return coroutainer.StartCoroutine(CycleBonusSymbols(spinResult));
					yield return new WaitForSeconds(1f);
				} else {
					int paylineIndex = (int)spinResult.PLW [plwIndex];
					long paylinePayout = spinResult.PLW [plwIndex + 1];
					int mask = (int)spinResult.PLW [plwIndex + 2];

					List<List<int>> slotsPaylines = GameManager.GetInstance().GetMetaData().GetSlotPaylines();
					// A missing payline table or entry skips drawing but still advances plwIndex
					// below.
					if ((slotsPaylines != null) && (slotsPaylines[paylineIndex] != null)) {
						List<int> payLineYValues = slotsPaylines[paylineIndex];
						if (mostRecentResult == spinResult) {
							for (int i = 0; i < payLineYValues.Count; i++) {
								if ((mask % 2) == 1) {
									GameObject symbolObj = slotReels [i].getSymbolByLocation (payLineYValues [i]).GetComponent<SlotSymbolController> ().GetActiveSymbol ();
									DoSymbolCelebration(symbolObj);
									mask--;
								}
								mask /= 2;
							}

							yield return coroutainer.StartCoroutine(DrawPayline(spinResult.TotalPayout, paylineIndex, paylinePayout, mask, spinResult));
						}
						yield return new WaitForSeconds(2f);
					}

					if (mostRecentResult == spinResult) {
						HidePayline(paylineIndex);

						plwIndex += 3;
						showBonusSymbols = (loopedOnce = (plwIndex >= spinResult.PLW.Length));	// only play during looping
						// Keep cycling in the base game or while celebrations play; otherwise stop after one pass.
						if ((!SpinCompleteHandler.willEnterBonusGame && !CurrentSpinController.IsFreeSpinMode() && (!CurrentSpinController.IsAutoSpinMode() || CurrentSpinController.WillExitAutoSpinMode())) || celebrationsPlaying) {
							// The modulo wraps the index back to the first payline, so the cycle
							// repeats without end.
							plwIndex %= spinResult.PLW.Length;
						} else if (loopedOnce) {
							cyclePayLines = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Plays the free-spin trigger. The order is: trigger sound, load crow FX, wait 1 s, fade
		/// the plaque in over 1 s with smoke, hold about 3 s, hide the plaque, wait 0.4 s, then
		/// clean up. Skip set beforehand skips it all.
		/// </summary>
		public IEnumerator ShowFSPlaque(int freeSpinsAwarded)
		{
			if (Skip) {
				yield break;
			}

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_FeatureTrigger);

			Coroutine<GameObject> coGetView = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Maskedballnights"), "Prefabs/FX/crow_PS");
			yield return coGetView.coroutine;

			m_crows = Instantiate(coGetView.Value);

			yield return new WaitForSeconds(1f);

			FreeSpinsDialogue.SetActive(true);
			tk2dSprite fsSprite = FreeSpinsDialogue.GetComponent<tk2dSprite>();
			tk2dSpriteUtils.AlphaTo((tk2dBaseSprite)fsSprite, 0f);
			mpf.transform.Find("smoke_PS").gameObject.SetActive(true);

			yield return new WaitForSeconds(0.1f);

			coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(fsSprite, 1f, 1f));

			yield return new WaitForSeconds(3f);
			tk2dSpriteUtils.AlphaTo((tk2dBaseSprite)fsSprite, 0f);

			yield return new WaitForSeconds(0.4f);

			HideFSPlaque();
		}

		/// <summary>
		/// Removes the crow FX and hides the smoke and the plaque. It is also called from the skip
		/// button.
		/// </summary>
		public void HideFSPlaque()
		{
			Destroy(m_crows);
			mpf.transform.Find("smoke_PS").gameObject.SetActive(false);
			FreeSpinsDialogue.SetActive(false);
		}

		/// <summary>
		/// Toggles the roundel: an open frame collapses to zero x scale and a closed one grows to
		/// full scale. Calls made during a tween are ignored.
		/// </summary>
		public void OpenRoundel()
		{
			if (m_roundelIsMoving) {
				return;
			}

			Vector3 openScale;
			float symbolsAlpha;

			if (m_roundelIsOpen) {
				openScale = new Vector3(0, 1, 1);
				symbolsAlpha = 0;
			} else {
				openScale = Vector3.one;
				symbolsAlpha = 1;
			}

			StartCoroutine(scaleBar(openScale, symbolsAlpha));
		}

		/// <summary>
		/// Plays the toggle sound, tweens the frame over 0.15 s, then waits 0.25 s before clearing
		/// the moving flag. The open state comes from whether the target scale was exactly one.
		/// </summary>
		private IEnumerator scaleBar(Vector3 scale, float symbolsAlpha)
		{
			m_roundelIsMoving = true;

			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle);

			GameObject frame = roundel.transform.Find("FramePivot").gameObject;
			frame.transform.scaleTo(0.15f, scale);

			yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);

			m_roundelIsOpen = (scale == Vector3.one);
			m_roundelIsMoving = false;
		}

		// Play bonus callouts for wilds. Play reel stops for other symbols.
		public override void OnIndexedReelStopped(int index, List<string> symbols)
		{
			// The first reel starts determining if we'll play bonus sounds.
			if (index == 0) {
				// Each spin's stop sequence starts with reel 0, so the scatter count resets here.
				bonusSymbolsFound = 0;
				playBonusSymbolSound = true;
			}				// If we've reached reel 3 and haven't found anythign to make bonus symbols we stop playing bonus sounds.
			else if (index > 2 && bonusSymbolsFound == 0) {
				playBonusSymbolSound = false;
			}				// If we've reached reel 4 and found 1 wild we stop playing bonus sounds as well.
			else if (index == 4 && bonusSymbolsFound < 2) {
				playBonusSymbolSound = false;
			}

			// Pans the reel stop sound by reel position: reel 0 gives -1 (left), reel 2 gives 0
			// and reel 4 gives 1 (right).
			SoundManager.GetInstance().GetComponent<AudioSource>().panStereo = ((-0.5f + (index / 4f)) * 2);		// -1 (l) - 1 (r)

			string woman = "WOMAN";
			if (symbols.Contains(woman) && playBonusSymbolSound) {
				bonusSymbolsFound++;
				if (index > 1) {
					// The hit sound is picked by 1-based reel number. Reel 2 (index 1) plays clip
					// number 2.
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_ScatterOrchHit0" + (index + 1), volume: 0.5f, pitch: 0.4f);
				} else {
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_ScatterOrchHit0" + (index + 1), volume: 0.5f, pitch: 0.4f);
				}
			} else {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_ReelStop, volume: 0.5f, pitch: 0.1f, soundInstance: SoundManager.GetInstance().GetComponent<AudioSource>());
			}
		}

		private bool BonusSymbolInPayline(int index, int payLineIndex, int mask, int symbolIndex)
		{
			List<int> payLineYValues = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[payLineIndex];
			payLineYValues = payLineYValues.Select(x => 2 - x).ToList();

			if (payLineYValues[index] == symbolIndex && mask % 2 == 1) {
				return true;
			}
			return false;
		}

		#endregion

		public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult)
		{
			yield return null;
		}

		#region Spin Results Methods

		/// <summary>
		/// First runs the wild reveal, then stops each reel in turn with a stop alert. Last, it
		/// toggles the roundel and re-enables its button when wilds were shown.
		/// </summary>
		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			bool changeAll = false;
			yield return StartCoroutine(ChangeSymbols(spinResult as SpinResult));

			// Four remapped symbols slow the reels to 3250 and add a 1-second wait before each
			// reel stops. OnSpinStart sets the speed back.
			if (m_symbolsToChange.Count == 4) {
				changeAll = true;

				foreach (SlotReel sr in slotReels) {
					sr.ReelSpeed = 3250f;
				}
			}

			if (m_symbolsToChange.Count > 0) {
				yield return new WaitForSeconds(0.75f);
			}

			for (var i = 0; i < slotReels.Length; i++) {
				SlotReel sr = slotReels[i];

				if (changeAll) {
					yield return new WaitForSeconds(1);
				}

				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SendStopAlert(i, reelsBySymbolIndex);

				// The wait between reel stops comes from the current controller's stop time.
				yield return new WaitForSeconds(CurrentSpinController.VariableReelStopTime);      // Stagger the reel stops
			}

			if (m_symbolsToChange.Count > 0) {
				OpenRoundel();
				roundel.GetComponent<ScalingButton>().SetButtonEnabled(true);
			}
		}

		/// <summary>
		/// Collects the remapped symbol names from the result and animates them. The roundel opens
		/// and moves to the reels at double scale, each wild is revealed with its numbered sound,
		/// and the reels switch to wilds one by one. The roundel then goes back.
		/// </summary>
		private IEnumerator ChangeSymbols(SpinResult spinResult)
		{
			if (spinResult.SymbolRemaps != null) {
				foreach (int[] sym in spinResult.SymbolRemaps) {
					// Each remap's first value indexes reel 0's symbol list. For example, 3 maps
					// to DIAMOND.
					m_symbolsToChange.Add(AvailableSymbolsPerReel[0][sym[0]]);		// reel 0 static between levels
				}
			}

			if (m_symbolsToChange.Count > 0) {
				// The roundel button is disabled during the reveal. StopSpin turns it back on.
				roundel.GetComponent<ScalingButton>().SetButtonEnabled(false);

				if (m_roundelIsMoving) {
					yield return new WaitForSeconds(0.3f);
				}

				if (!m_roundelIsOpen) {
					OpenRoundel();
					yield return new WaitForSeconds(0.5f);
				}

				GameObject framePivot = roundel.transform.Find("FramePivot").gameObject;

				Vector3 originalPosition = framePivot.transform.position;
				framePivot.transform.positionTo(OPENING_ANIMATION_DELAY, new Vector3(viewAnchors.middleCenter.transform.position.x - 588f, viewAnchors.middleCenter.transform.position.y, 1.5f));
				framePivot.transform.scaleTo(OPENING_ANIMATION_DELAY, 2f);

				yield return new WaitForSeconds(0.75f);

				int roundelSymbolCount = 1;
				framePivot.transform.Find("Frame").gameObject.layer = 0;

				foreach (string sym in m_symbolsToChange) {
					// Stops the previous wild sound before playing the next numbered one. For the
					// first symbol this stops clip 0 and plays clip 1.
					SoundManager.GetInstance().StopSoundEffect("Audio/maskedballnights_WildC" + (roundelSymbolCount - 1));
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Maskedballnights"), "Audio/maskedballnights_WildC" + roundelSymbolCount);
					roundelSymbolCount++;

					yield return StartCoroutine(ToggleRoundelSymbol(sym));
				}

				framePivot.transform.Find("Frame").gameObject.layer = 16;

				for (int i = 0; i < slotReels.Length; i++) {
					SlotReel sr = slotReels[i];

					foreach (string sym in m_symbolsToChange) {
						// Marks that wilds are showing, so OnSpinStart hides them at the next
						// spin.
						m_resetSymbols = true;
						ToggleSymbol(sym, sr.symbolControllers);
					}

					yield return new WaitForSeconds(0.1f);
				}

				framePivot.transform.positionTo(OPENING_ANIMATION_DELAY, originalPosition);
				framePivot.transform.scaleTo(OPENING_ANIMATION_DELAY, 1f);

				yield return new WaitForSeconds(0.35f);
			}
		}

		/// <summary>
		/// Shows or hides the wild overlay for one roundel symbol. Showing turns on the reveal FX,
		/// waits 1 s, brings the wild forward to z = -2 and hides the background. Hiding happens at
		/// once, with the wild at z = 3 and the background shown.
		/// </summary>
		private IEnumerator ToggleRoundelSymbol(string symbolName, bool active = true)
		{
			GameObject symbol = roundel.transform.Find("FramePivot/Symbols/" + symbolName).gameObject;

			GameObject wild = symbol.transform.Find("Wild").gameObject;
			// The wild is kept on layer 0 while it changes and returns to layer 16 at the end.
			ChangeLayerRecursively(wild, 0);
			wild.SetActive(active);

			symbol.transform.Find("symbolReveal_FX").gameObject.SetActive(active);

			if (active) {
				yield return new WaitForSeconds(1f);
			}

			wild.transform.localPosition = new Vector3(0f, 10f, active ? -2f : 3f);
			symbol.transform.Find("BG").gameObject.SetActive(!active);
			ChangeLayerRecursively(wild, 16);
			symbol.transform.Find("symbolReveal_FX").gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows or hides the named symbol's Wild child on every controller of one reel.
		/// </summary>
		private void ToggleSymbol(string symbol, SlotSymbolController[] ctrls, bool activeWild = true)
		{
			foreach (SlotSymbolController ctrl in ctrls) {
				GameObject symFound = ctrl.transform.Find(symbol + "/Wild").gameObject;
				symFound.SetActive(activeWild);
			}
		}
		#endregion

		/// <summary>
		/// Stops everything running on the FX coroutainer, such as bonus cycles, fades and payline
		/// draws. It also stops both FX groups and restores celebrated symbols before the base
		/// cleanup.
		/// </summary>
		public override IEnumerator coKillPaylineCycle()
		{
			coroutainer.StopAllCoroutines();
			StartCoroutine(FxManager.Instance.StopFXGroup("WinCelebrations"));
			StartCoroutine(FxManager.Instance.StopFXGroup("ReelsFX"));
			ClearSymbolsCelebration();
			yield return StartCoroutine(Base_SlotsSubView_coKillPaylineCycle());
		}

		public List<GameObject> GetViewObjects()
		{
			// Returns the field itself, so callers see and change the same list.
			return viewObjects;
		}

		protected override IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			cyclePayLines = true;	
			// The coroutine is started by name, so Unity can later stop it with that same name.
			yield return StartCoroutine("CyclePaylines", spinResult);
		}

		/// <summary>
		/// Puts back the clear flags saved in MoveUIElementsToLayer before the base teardown.
		/// </summary>
		public override void DestroyView()
		{
			// restore clearflags
			GameObject.Find("Viewport/UICamera").GetComponent<Camera>().clearFlags = subViewFlag;
			CameraManager.GetInstance().GetMainCamera().clearFlags = mainViewFlag;
			
			base.DestroyView();
		}

		/// <summary>
		/// True for any symbol whose name contains COIN or WOMAN at the given strip index.
		/// </summary>
		public bool IsBonus(int index)
		{
			string symbol = symbolsAtIndexPosition[index];
			if (symbol.Contains("COIN") || symbol.Contains("WOMAN")) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every celebrated symbol is recorded for later reset. A remapped symbol shows its
		/// rotating gem and blinks its inner sprite, to be restored to alpha 0.7. A DIAMOND shows
		/// its spinning gem. Any other symbol blinks at full alpha.
		/// </summary>
		private void DoSymbolCelebration(GameObject sym)
		{
			symbolsFading.Add(new KeyValuePair<GameObject, float>(sym, 1f));

			if (m_symbolsToChange.Contains(sym.name)) {
				GameObject wild = sym.transform.Find("Wild").gameObject;
				GameObject symbol = wild.transform.Find("symbol").gameObject;

				Transform gem = wild.transform.Find("gem");
				// The gem object is created on first use and named so later lookups find it again.
				if (gem == null) {
					gem = GameObjectUtils.AddAndPosition(m_gem, wild).transform;
					gem.gameObject.name = "gem";
				}

				symbol.layer = 15;

				if (!gem.gameObject.activeSelf) {
					gem.gameObject.SetActive(true);
					gem.GetComponent<Animator>().Play("gemRotation");
				}

				symbolsFading.Add(new KeyValuePair<GameObject, float>(symbol, 0.7f));
				coroutainer.StartCoroutine(Fade(symbol, 0.7f));
			} else if (sym.name == "DIAMOND") {
				Transform gem = sym.transform.Find("gem");
				if (gem == null) {
					gem = GameObjectUtils.AddAndPosition(m_gem, sym).transform;
					gem.gameObject.name = "gem";
				}

				if (!gem.gameObject.activeSelf) {
					gem.gameObject.SetActive(true);
					gem.GetComponent<Animator>().Play("gemSpinning");
				}
			} else {
				coroutainer.StartCoroutine(Fade(sym, 1f));
			}
		}

		/// <summary>
		/// Blinks a sprite twice. Each blink fades to 0 and back to the given alpha over 0.35 s,
		/// and the whole run lasts about 2.05 s.
		/// </summary>
		private IEnumerator Fade(GameObject sym, float originalAlpha)
		{
			tk2dSprite cmpt = sym.GetComponent<tk2dSprite>();

			yield return new WaitForSeconds(0.05f);

			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo((tk2dBaseSprite)cmpt, 0f, 0.35f));

			yield return new WaitForSeconds(0.1f);

			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo((tk2dBaseSprite)cmpt, originalAlpha, 0.35f));

			yield return new WaitForSeconds(0.2f);

			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo((tk2dBaseSprite)cmpt, 0f, 0.35f));

			yield return new WaitForSeconds(0.1f);

			yield return coroutainer.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo((tk2dBaseSprite)cmpt, originalAlpha, 0.35f));

			yield return new WaitForSeconds(0.2f);
		}

		/// <summary>
		/// Tweens a text mesh's alpha from its current value to final after an optional delay. The
		/// final value is set exactly at the end. With zero duration it jumps straight to final.
		/// </summary>
		public IEnumerator AlphaTo(tk2dTextMesh textMesh, float final, float duration, float delay = 0f)
		{
			if (delay > 0) {
				yield return new WaitForSeconds(delay);
			}

			float startAlpha = textMesh.color.a;
			float elapsedTime = 0.0f;
			while (elapsedTime < duration) {
				textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, Mathf.Lerp(startAlpha, final, (elapsedTime / duration)));
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, final);
		}

		/// <summary>
		/// Swaps the Normal and FreeSpins background children, so only one of them is active.
		/// </summary>
		public void ToggleFreeSpins(bool freeSpins)
		{
			mpf.transform.Find("Normal").gameObject.SetActive(!freeSpins);
			mpf.transform.Find("FreeSpins").gameObject.SetActive(freeSpins);
		}
	}
}
