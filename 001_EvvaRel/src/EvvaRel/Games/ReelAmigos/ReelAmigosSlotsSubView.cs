/*
 * Runs one five-reel slot game: it loads the game's bundle assets, builds depth-shifting reels and
 * the scene around them, installs a single spin controller, and drives a pick-one bonus screen.
 * PrepareView does setup in a fixed order, and InitializeSpinControllers turns the restored
 * backend state into curState, which PlayOpeningAnimation, OnLockView and HandleOutroComplete read
 * later. A bonus spin result or restored pick data opens the picker through ShowPicker.
 * PickSelected then claims the pick with the server, RevealPick animates the outcome, and
 * HandleOutroComplete starts or resumes free spins, ends them, or returns to normal play.
 * bonusCount and symbolsToReset carry bonus-symbol animation state from reel landings to the next
 * spin start.
 */
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Audio;
using OnReelChoiceBasedFreeSpinModel = EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;

namespace EvvaRel.Games.ReelAmigos {
	public class ReelAmigosSlotsSubView : SlotsSubViewBase {

		/// <summary>
		/// AvailableSymbolsPerReel has exactly five rows and BuildSlotReels reads it by reel index,
		/// so a larger reel count needs matching rows there.
		/// </summary>
		private const int NUMBER_OF_REELS = 5;

		private const float SYMBOL_HEIGHT = 315f;

		// Reel Params
		private const float REELSXOFFSET = -710.0f;
		private const float REELSYOFFSET = 600.0f;
		/// <summary>
		/// Reel i is placed at x = REELSXOFFSET + i * reelSpacing, and PrepareView copies this
		/// constant into reelSpacing, so the five reels land at -710, -355, 0, 355 and 710 around
		/// the middle-center anchor.
		/// </summary>
		private const float REELSPACING = 355.0f;

		/// <summary>
		/// Instantiated by BuildMPF; the totem, free-spin effects, flash object and picker are all
		/// looked up as its children.
		/// </summary>
		private GameObject mpf;
		private Animator Totem;
		private GameObject FreeSpinFXs, FlashAAAAHASaviorOfTheUniverse;
		/// <summary>
		/// Keyed by the level string passed to AllPaylineLevelCelebration, and one clip per key is
		/// picked at random; a positive win at a level missing from these four keys makes the
		/// lookup throw.
		/// </summary>
		private Dictionary<string, string[]> awardSFXS = new Dictionary<string, string[]>() { {"SMALL", new string[]{"Audio/ReelAmigos_awardSm01", 
			"Audio/ReelAmigos_awardSm02", "Audio/ReelAmigos_awardSm03", "Audio/ReelAmigos_awardSm04", "Audio/ReelAmigos_awardSm05", "Audio/ReelAmigos_awardSm06"}},
			{"MEDIUM", new string[]{"Audio/ReelAmigos_awardMed01", "Audio/ReelAmigos_awardMed01"}},
			{"HUGE", new string[]{"Audio/ReelAmigos_awardLarge"}},{ "EPIC" , new string[]{"Audio/ReelAmigos_awardLarge"}}
		};

		//Picker Screen
		private GameObject pickerPrefab;
		/// <summary>
		/// Collected from the picker including inactive children. Their order matters because
		/// RevealLosingPicks maps the unpicked buttons, in this order, onto
		/// currentPickData.Alternates.
		/// </summary>
		private List<ScalingButton> picksButtons;
		private Animator pickerAnimator;
		public enum ReelAmigosSTATE {
			NORMAL = 0,
			FS = 1,
			PICKER = 2
		}

		/// <summary>
		/// NORMAL is plain play, FS is free spins pending or running, and PICKER means the pick
		/// screen owns input. The value decides which branch PlayOpeningAnimation and
		/// HandleOutroComplete take.
		/// </summary>
		public ReelAmigosSTATE curState = ReelAmigosSTATE.NORMAL;

		//Skull Bonus
		private int bonusCount = 0;
		/// <summary>
		/// Bonus-symbol animators opened by AnimateSymbolOnLanding, kept so OnSpinStart can play
		/// "Close" on each and then clear the list.
		/// </summary>
		private List<Animator> symbolsToReset = new List<Animator>();

		//OnReelChoice
		private OnReelChoiceBasedFreeSpinModel.PickGameData currentPickData;
		/// <summary>
		/// Written only by RevealPick's free-spin branch and read by HandleOutroComplete to start
		/// that batch; tempWagerRequiered below works the same way.
		/// </summary>
		private int tempRemainingFreeSpins;
		private long tempWagerRequiered;

		public ReelAmigosSlotsSubView() {

		}
			
		#region slot methods
		/// <summary>
		/// Appends the shared "main" bundle and this game's bundle to whatever the base class
		/// already requires.
		/// </summary>
		public override List<string> GetBundleDependencies() {
			List<string> rtn = base.GetBundleDependencies();
			rtn.AddRange(new List<string>() {
				"main",
				ConfigManager.Config.GetBundleForGame("Reelamigos")
			});

			return rtn;
		}

		public override string GameName() {
			return "Reelamigos";
		}

		protected override int NumReels() {
			return NUMBER_OF_REELS;
		}

		public override float SymbolHeight() {
			return SYMBOL_HEIGHT;
		}

		/// <summary>
		/// BONUS appears only on reels 1 to 3 (zero-based). AnimateSymbolOnLanding depends on this,
		/// because it counts bonuses only in an unbroken run starting at reel 1.
		/// </summary>
		protected override void SetupAvailableSymbolsPerReel() {
			AvailableSymbolsPerReel = new string[][] {
				new string[] {"NINE", "MARIA", "CARLOS", "PABLO", "ACE", "KING", "QUEEN", "JACK", "TEN", "WILD"	},
				new string[] {"NINE", "MARIA", "CARLOS", "PABLO", "ACE", "KING", "QUEEN", "JACK", "TEN", "BONUS", "WILD"},
				new string[] {"NINE", "MARIA", "CARLOS", "PABLO", "ACE", "KING", "QUEEN", "JACK", "TEN", "BONUS", "WILD"},
				new string[] {"NINE", "MARIA", "CARLOS", "PABLO", "ACE", "KING", "QUEEN", "JACK", "TEN", "BONUS", "WILD"},
				new string[] {"NINE", "MARIA", "CARLOS", "PABLO", "ACE", "KING", "QUEEN", "JACK", "TEN", "WILD"	}
			};
			
			SingularSymbols = new string[] {"NINE", "MARIA", "CARLOS", "PABLO", "ACE", "KING", "QUEEN", "JACK", "TEN", "BONUS", "WILD"};
		}

		#endregion

		#region reel start up
		/// <summary>
		/// The order matters. Reel strip configs load before the reels are built, because
		/// BuildSlotReels fetches each strip by name. BuildMPF and CreateSpinButton finish before
		/// InitializeSpinControllers, which can open the picker at once, and the picker needs
		/// pickerPrefab, picksButtons and spinButton. The spin button stays disabled until the
		/// opening animation unlocks the view.
		/// </summary>
		public override IEnumerator PrepareView() {
			// Specific Game Init
			NUMBER_OF_PAYLINES = 50;	//Paytable says 50
			reelSpacing = REELSPACING;

			// Set the current state of the game from the backend's state.
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			// CurrentState is set on the shared metadata before SetInitialState reads SlotsState
			// from it.
			metaData.CurrentState = "SlotsState";
			this.SetInitialState(metaData.SlotsState);

			// Load ReelStrip Configs
			yield return StartCoroutine(LoadReelStripJsonConfig());

			yield return StartCoroutine(base.PrepareView());
			yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, REELSXOFFSET, REELSYOFFSET, REELSPACING));
			yield return StartCoroutine(BuildMPF());
			yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

			spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_INACTIVE);

			InitializeSpinControllers(metaData.SlotsState);
			InitializationHasCompleted();
		}

		/// <summary>
		/// Loads the symbol prefab, builds each reel's symbol layout, either from the recovered
		/// index grid or freshly from slotsState, and then creates one DepthShiftingReel GameObject
		/// per reel under the middle-center anchor.
		/// </summary>
		protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, 
			string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex=null) {
			// Load & cache the reel symbol prefab.
			GameObject symbolPrefab = null;
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				slotSymbolPrefab, 
				(GameObject go) => symbolPrefab = go);

			// Cache callback dependent reel info.
			FindSymbolGroupIndices(slotsState);

			// Make the reelStrops.
			int[][] reelSymbols;
			if (recoveredReelsBySymbolIndex != null) {
				reelSymbols = RepackReelSymbols(ref recoveredReelsBySymbolIndex, ref slotsState);
			}
			else {
				reelSymbols = RepackReelSymbols(ref slotsState);
			}
			
			// Create Slot Reels
			for (int reelIndex = 0; reelIndex < numberOfReels; ++reelIndex) {
				GameObject swGo = new GameObject("SlotReel-" + reelIndex);
				swGo.transform.parent = viewAnchors.middleCenter.transform;
				// Each reel moves 0.2375 further in z per index, so reel 4 sits at 0.95, the same
				// value given to EndingZOffset below.
				swGo.transform.localPosition = new Vector3(xOffset + (reelIndex)*reelSpacing, yOffset, (reelIndex)*0.2375f);

				DepthShiftingReel sr = swGo.AddComponent<DepthShiftingReel>();
				sr.EndingZOffset = 0.95f; //HACK doesn't seem to be a single common variable that makes this work
				sr.SetReelStripReadIndexStart(Offset_ReelResultIndex);

				slotReels[reelIndex] = sr;

				// Each reel gets its own copy of symbolsAtIndexPosition, so a reel that changes
				// its list does not affect the others.
				List<string> symbols = new List<string>(symbolsAtIndexPosition);
				ReelStrip reel_strip = ReelStrips.GetStripByName("Reel" + reelIndex.ToString());
				reel_strip.SetSingles(SingularSymbolIndices);
				sr.CreateReel(this, symbolPrefab, symbols, getVisibleSymbolsPerReel(), reelIndex, 
					SymbolHeight(), this.AvailableSymbolsPerReel[reelIndex], reelSymbols[reelIndex], reel_strip);
				// Each reel reports its stop here, and that drives the bonus-symbol run counting.
				sr.ReelStopCallback = this.AnimateSymbolOnLanding;
				
				viewObjects.Add(swGo);
			}
		}

		/// <summary>
		/// Waits one frame, then, left to right, waits another frame and starts a 0.65 s tween of
		/// each reel down to y = -685, pausing 0.1 s before the next reel. Reel 4 starts roughly
		/// 0.4 s after reel 0.
		/// </summary>
		protected override IEnumerator coAnimateReelsIntoPlace() {
			// Short delay before opening the reels
			yield return null;
			foreach (SlotReel sr in slotReels) {
				// Animate reels from left to right
				yield return null;
				sr.transform.localPositionTo(0.65f, new Vector3(sr.transform.localPosition.x, -685, sr.transform.localPosition.z), false);
				yield return new WaitForSeconds(0.1f);
			}
		}
		#endregion

		#region spin controllers/spin overrides
		/// <summary>
		/// Installs one spin controller and a default spin-complete handler, then derives curState
		/// from the restored state. The pick check runs after the free-spin check, so a pending
		/// pick wins and curState ends as PICKER even when free spins are also restored.
		/// </summary>
		public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState) {
			SpinControllers = new List<ISpinController>();

			var ctrl = AddSpinController<ReelAmigosSlotsSpinController>(slotsState);
			CurrentSpinController = ctrl;

			// Add Spin Complete Handlers
			var spinCompleteHandler = gameObject.AddComponent<DefaultSpinCompleteHandler>();
			spinCompleteHandler.Initialize(this);
			SpinCompleteHandler = spinCompleteHandler;

			ActivateSpinControllers();


			// Free spins count as restored only when the array is non-null and non-empty, and only
			// its first entry seeds the controller's remaining spins and required wager.
			bool hasFS = slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0;

			if (hasFS) {// MPF Totem
				curState = ReelAmigosSTATE.FS;
				(CurrentSpinController as ReelAmigosSlotsSpinController).UpdateFSInfo(slotsState.FreeSpinState[0].NumRemainingFreeSpins,slotsState.FreeSpinState[0].RequiredWager);
				// While free spins are active, the progressive container is hidden and its symbols
				// are suppressed.
				if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null)) {// Progressive
					MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
					MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
				}
			}

			if ((slotsState as State).PickGameInformation != null && (slotsState as State).PickGameInformation.Count > 0) {
				curState = ReelAmigosSTATE.PICKER;
				// The picker is started, not awaited, so initialization goes on while its 2 s
				// intro runs.
				StartCoroutine(ShowPicker((slotsState as State).PickGameInformation[0]));
			}
				
		}

		public override IEnumerator PlayOpeningAnimation() {
			// The state restored, read before the waits: a restored pick claimed meanwhile sets FS
			// itself, and its outro starts those free spins.
			ReelAmigosSTATE restoredState = curState;
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				"Audio/ReelAmigos_introTheme", 0.5f, 0f, false, true);
			// After the base animation and a further second, restored free spins resume with zero
			// added spins. A NORMAL start unlocks the view. A PICKER start does neither and leaves
			// the view locked by ShowPicker.
			yield return StartCoroutine(base.PlayOpeningAnimation());
			ReelAmigosSlotsSpinController ctrl = (CurrentSpinController as ReelAmigosSlotsSpinController);
			// Shows the remaining free-spin count on the button before the spins resume.
			if (ctrl.freeSpinMode) {
				ctrl.UpdateSpinButton (ctrl.remainingFreeSpins);
			}
			yield return new WaitForSeconds(1.0f);
			if (restoredState == ReelAmigosSTATE.FS) {
				StartCoroutine ((CurrentSpinController as ReelAmigosSlotsSpinController).BeginFreeSpins (0, ctrl.requiredFreeSpinWager));
			}
			else if (restoredState == ReelAmigosSTATE.NORMAL) {
				EventManager.OnUnlockView();
			}
		}
		#endregion

		#region mpf setup
		/// <summary>
		/// Instantiates the scene prefab at the lower-center anchor and finds its children by fixed
		/// names; a missing child makes Find return null and the following GetComponent or
		/// gameObject access throw.
		/// </summary>
		private IEnumerator BuildMPF() {
			// Adds background and other objects OUTSIDE of the bounds of the reelwheels
			string bundlePath = ConfigManager.Config.GetBundleForGame("Reelamigos");

			var mpfCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Reelamigos"),
				"Prefabs/Slots/ReelAmigosMPF", false, false, false);

			yield return mpfCor.coroutine;
			mpf = InstantiateAndAnchorPrefab(mpfCor.Value, NinePointAnchor.Location.LowerCenter);

			// Grab a few components
			yield return AssetBundleManager.GetAssetFromBundle<Material>(bundlePath, "Materials/ReelAmigosPayLineMaterial",
				(Material plMaterial) => paylineMaterial = plMaterial);

			Totem = mpf.transform.Find("totem").GetComponent<Animator>();
			FreeSpinFXs = mpf.transform.Find("FreeSpinFX").gameObject;
			FlashAAAAHASaviorOfTheUniverse = mpf.transform.Find("FlashTransition").gameObject;

			pickerPrefab = mpf.transform.Find("ReelAmigosPicker").gameObject;
			// The picker starts hidden. Each of its buttons is disabled and wired to send
			// "PickSelected" to this object, which is how PickSelected gets called.
			pickerPrefab.SetActive(false);
			picksButtons = new List<ScalingButton>(pickerPrefab.GetComponentsInChildren<ScalingButton>(true));
			picksButtons.ForEach((pick)=>{
				pick.SetButtonEnabled(false);
				pick.targetObject = this.gameObject;
				pick.messageName = "PickSelected";
			});

			pickerAnimator = pickerPrefab.GetComponent<Animator>();

			viewObjects.Add(mpf);

			// Builds the loyalty accumulator with the player's current balance and availability,
			// then moves it and all its children to layer 16.
			yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, (accumulator) => {
				loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
				loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance,
					PlayerProgressManager.GetInstance().loyaltyIsAvailable);}, true));
			CameraUtils.SetLayerRecursively(loyaltyAccumulator.gameObject, 16);
		}
		#endregion

		#region paytable
		public override void ShowPaytable() {
			DialogManager.GetInstance().ShowDialogInAssetBundle(
				ConfigManager.Config.GetBundleForGame("Reelamigos"), "prefabs/Paytable/PaytableDialogReelAmigos",
				delegate(Dialog d) {});
		}
		#endregion

		#region overrides for reel/line data
		// No Highlight Effect (Static)
		protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, 
			float width = 320.0f, float height = 340.0f) {
			//Do nothing
		}

		/// <summary>
		/// Waits one frame, then reads the first bonus component as the on-reel choice model and
		/// opens the picker with its first pick. The picker coroutine is started, not awaited, so
		/// this returns right after starting it.
		/// </summary>
		public override IEnumerator coHandleBonusHighlights(ISpinResult spinResult) {
			// show the dialog
			yield return null;
			StartCoroutine(ShowPicker((spinResult.BonusComponents[0] as OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel).PickGameInformation[0]));
		}

		public override bool IsCardBonus(int index) {
			string s = symbolsAtIndexPosition[index];
			// Any symbol name containing "BONUS" counts, not only an exact match.
			if (s.Contains("BONUS")) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens a BONUS symbol only when bonusCount equals reelIndex - 1, so the run must start at
		/// reel 1 and skip no reel. With BONUS on reels 1 and 3 but not 2, only reel 1 opens. On
		/// one reel, the first match raises bonusCount, so a second BONUS there fails the check.
		/// The clip suffix is the count after the increment: 1, 2 or 3.
		/// </summary>
		public void AnimateSymbolOnLanding(SlotReel reel) {
			foreach (SlotSymbolController s in reel.symbolControllers) {
				if (s.GetActiveSymbol().name == "BONUS" && reel.reelIndex - 1 == bonusCount) {// Bonus Symbol, animate that reel
					bonusCount++;
					Animator a = s.GetActiveSymbol().GetComponentInChildren<Animator>();
					a.Play("Open");
					symbolsToReset.Add(a);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
						"Audio/ReelAmigos_skullBonus"+bonusCount, 0.5f, 0f, false, true);
				}
			}
		}

		public override void OnSpinStart() {
			// A run across all three bonus reels (count 3) plays the plural close sound. Any
			// smaller count, including zero, plays the single close sound.
			if (bonusCount > 2) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
					"Audio/ReelAmigos_skullBonuses_close", 0.5f, 0f, false, true);
			}
			else {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
					"Audio/ReelAmigos_skullBonus_singleClose", 0.5f, 0f, false, true);
			}
			bonusCount = 0;
			symbolsToReset.ForEach((sym)=>{
				sym.Play("Close");
			});
			symbolsToReset.Clear();

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				"Audio/ReelAmigos_Reelspin", 0.5f, 0f, false, true);
		}

		/// <summary>
		/// The integer Random.Range excludes its upper bound, so one of clips 1 to 8 plays for
		/// every reel stop.
		/// </summary>
		public override void OnIndexedReelStopped(int index, List<string> symbols) {
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				"Audio/ReelAmigos_ReelIndex" + Random.Range(1,9), 0.5f, 0f, false, true);
		}

		public override void OnSpinComplete() {
			// Stops the spin sound that OnSpinStart began.
			SoundManager.GetInstance().StopSoundEffect("ReelAmigos_Reelspin");
		}

		protected override List<string> GetAdditionalGenericMessages() {
			List<string> rtn = new List<string>();
			return rtn;
		}
		#endregion
		#region locking, unlocking
		/// <summary>
		/// Outside NORMAL, the spin button is forced off and tinted with the free-spin or inactive
		/// colour. The base call always receives true, whatever argument was passed in.
		/// </summary>
		protected override void OnLockView(bool shouldLockBackButton) {
			popsicle.Lock();
			if (curState != ReelAmigosSTATE.NORMAL) {
				spinButton.SetButtonEnabledWithColor(false, curState == ReelAmigosSTATE.FS ? SpinButtonBase.COLOR_FREESPIN : SpinButtonBase.COLOR_INACTIVE);
			}
			base.OnLockView(true);
		}

		/// <summary>
		/// Always restores the "SPIN" label and the normal enabled colour before the base unlock.
		/// </summary>
		protected override void OnUnlockView() {
			popsicle.Unlock();
			spinButton.SetSpinText("SPIN");
			spinButton.SetButtonEnabledWithColor(true, SpinButtonBase.COLOR_NORMAL);
			
			base.OnUnlockView();
		}
		#endregion

		// End of slot methods overrides

		#region Mysterious Totem
		public void SetFSFXState(bool state) {
			// true plays the totem's "active" state and shows the free-spin effects while hiding
			// the flash object; false crossfades the totem to "inactive" over 0.2 s and reverses
			// both objects.
			if (state) {
				Totem.Play("active");
			}
			else {
				Totem.CrossFade("inactive", 0.2f);
			}

			FreeSpinFXs.SetActive(state);
			FlashAAAAHASaviorOfTheUniverse.SetActive(!state);
		}

		#endregion


		protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings) {
			// A zero win plays no award sound, but the base celebration still runs and is awaited.
			if (totalWinnings > 0) {
				// The index falls in 0..Length-1, so SMALL chooses among six clips and HUGE or
				// EPIC always plays the same one.
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), awardSFXS[level][Random.Range(0, awardSFXS[level].Length)], 0.5f, 0f, false, true);
			}
			yield return StartCoroutine(base.AllPaylineLevelCelebration(level, totalWinnings));
		}
		#region picker screen
		/// <summary>
		/// Sets PICKER, locks the view and stores the pick data before the picker appears. The
		/// buttons stay disabled through the 2 s intro, so nothing can be picked until
		/// HandleIntroComplete.
		/// </summary>
		public IEnumerator ShowPicker(OnReelChoiceBasedFreeSpinModel.PickGameData data) {
			curState = ReelAmigosSTATE.PICKER;
			EventManager.OnLockView(true);
			currentPickData = data;

			pickerPrefab.SetActive(true);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				"Audio/ReelAmigos_mariachi_up", 0.5f, 0f, false, true);
			
			yield return new WaitForSeconds(2f);//Back of balloon card

			HandleIntroComplete();
		}

		/// <summary>
		/// Called by a picker button's message with that button's GameObject. Every button is
		/// disabled first, so only one pick per round reaches the server. If there is no pick data,
		/// or a claim fails (its callback is empty), the picker stays on screen with all buttons
		/// disabled.
		/// </summary>
		public void PickSelected(object source) {	// ON pick (balloon) selected
			picksButtons.ForEach((but) => {//Disable the buttons
				but.SetButtonEnabled(false);
			});

			pickerAnimator.enabled = false;

			if (currentPickData == null) {
				return;
			}
			GameObject pick = source as GameObject;

			pick.transform.Find("HighlightBox").gameObject.SetActive(true);

			// A non-empty Primary.Chips list means the pick is worth chips, and its first value is
			// claimed. Otherwise the pick is claimed as free spins, and the spin count and wager
			// come from the server's response.
			if (currentPickData.Primary.Chips.Count > 0) {
				DotNetMobileServer.GetInstance().PickGameClaimToChips(GameName(), currentPickData.Primary.Chips[0], (response)=>{
					TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
					StartCoroutine(RevealPick(pick.transform.Find("Text").gameObject, currentPickData.Primary.Chips[0])); },
					()=>{
					});
			}
			else {
				DotNetMobileServer.GetInstance().PickGameClaimToFreeSpin(GameName(), (response)=>{
					StartCoroutine(RevealPick(pick.transform.Find("Text").gameObject, -1, response.FreeSpinsTrigger.NumFreeSpins, response.FreeSpinsTrigger.RequiredWager)); },
					()=>{
					});
			}
		}

		/// <summary>
		/// The obj passed in is the chosen button's "Text" child, so its parent's name identifies
		/// the chosen button. Every other character is tinted down to 0.1 grey while the winning
		/// text scales in.
		/// </summary>
		private IEnumerator RevealPick(GameObject obj, long chips, int numFreepins = -1, long wagerRequired = -1) {
			picksButtons.ForEach((pick) => {
				if (pick.gameObject.name != obj.transform.parent.gameObject.name) {// Dim other characters
					Renderer rend2 = pick.transform.Find("character/Renderer").GetComponent<Renderer>();
					rend2.material.SetColor("_TintColor", new Color(0.1f, 0.1f, 0.1f, 1f));
				}
			});
			obj.SetActive(true);
			obj.transform.localScale = Vector3.zero;
			var text = obj.GetComponent<tk2dTextMesh>();
			text.color = Color.white;

			// A negative chip value is the free-spin signal: the free-spin claim passes -1, while
			// a chip claim of, say, 5000 passes 5000 and takes the chip branch.
			bool freeSpinsTriggered = chips < 0;
			if (freeSpinsTriggered) {
				text.text = "FREE SPINS\nWON!\n" + numFreepins;
				curState = ReelAmigosSTATE.FS;
				tempRemainingFreeSpins = numFreepins;
				tempWagerRequiered = wagerRequired;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
					"Audio/ReelAmigos_pickSelect_FS", 0.5f, 0f, false, true);
			}
			else {
				text.text = "CHIPS\nWON!\n" + NumberFormatter.FormatNumber(chips, NumberFormatter.FORMATTING.SHORT);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
					"Audio/ReelAmigos_pickSelect_Chips", 0.5f, 0f, false, true);
			}
			obj.transform.scaleTo(.75f, Vector3.one);
			yield return new WaitForSeconds(2f);

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				"Audio/ReelAmigos_pickLooseReveal", 0.5f, 0f, false, true);
			// The picked text is already active here, so RevealLosingPicks fills in only the other
			// buttons.
			yield return StartCoroutine(RevealLosingPicks());//Reveal the other cards

			picksButtons.ForEach((pick)=>{//Processing Stuff
				pick.transform.Find("HighlightBox").gameObject.SetActive(false);
				pick.SetButtonEnabled(false);
				pick.targetObject = this.gameObject;
				pick.messageName = "PickSelected";
				pick.gameObject.transform.Find("Text").gameObject.SetActive(false);
				Renderer rend2 = pick.transform.Find("character/Renderer").GetComponent<Renderer>();
				rend2.material.SetColor("_TintColor", new Color(.5f, .5f, .5f, 1f));//.1 greyed, .5f normal
			});

			// Only a positive chip win gets the bonus celebration, which is held for 10 s and then
			// cleared; free spins, or a zero chip value, skip it.
			if (chips > 0) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
					"Audio/ReelAmigos_bonusTally", 0.5f, 0f, false, true);
				SlotsEffectsManager.GetInstance().CreateBonusCelebration(chips, "BONUS WIN!", string.Empty, "SUCCESS");
				yield return new WaitForSeconds(10.0f);
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			}
				
			// The animator is turned back on, since PickSelected disabled it, and switched from
			// intro to outro. HandleOutroComplete runs 1.25 s later.
			pickerAnimator.enabled= true;
			pickerAnimator.SetBool("playIntro", false);
			pickerAnimator.SetBool("playOutro", true);
			
			if (!freeSpinsTriggered) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
					"Audio/ReelAmigos_mariachi_down", 0.5f, 0f, false, true);
			}
			else {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
					"Audio/ReelAmigos_mariachi_down_transToFreespins", 0.5f, 0f, false, true);
			}
			yield return new WaitForSeconds(1.25f);
			HandleOutroComplete();
		}

		/// <summary>
		/// Only buttons whose Text is still inactive take an Alternates entry, so index counts
		/// unpicked buttons. With four buttons and the pick at position 1, buttons 0, 2 and 3 read
		/// Alternates 0, 1 and 2. Alternates must therefore hold at least one entry per unpicked
		/// button.
		/// </summary>
		private IEnumerator RevealLosingPicks() {//Shows the text for everyone else
			int index = 0;
			foreach (ScalingButton pick in picksButtons) {
				GameObject text = pick.gameObject.transform.Find("Text").gameObject;
				var textCmpt = text.transform.GetComponent<tk2dTextMesh>();
				if (!text.activeSelf) {
					textCmpt.color = Color.grey;
					text.gameObject.SetActive(true);
					text.gameObject.transform.localScale = Vector3.zero;
					// An alternate with chips shows its first chip value; otherwise it shows its
					// first free-spin count.
					if (currentPickData.Alternates[index].Chips.Count > 0) {
						textCmpt.text = "CHIPS\n" + NumberFormatter.FormatNumber(currentPickData.Alternates[index].Chips[0], NumberFormatter.FORMATTING.SHORT);
					}
					else {
						textCmpt.text = "FREE\nSPINS\n" + currentPickData.Alternates[index].FreeSpins[0];
					}
					text.gameObject.transform.scaleTo(.2f, .7f);
					index++;
				}
			}
			yield return new WaitForSeconds(1.5f);
			yield return null;
		}

		/// <summary>
		/// Enables every pick and starts two looping sounds. The fire loop stops in
		/// HandleOutroComplete. The music loop stops only when play returns to normal, so it keeps
		/// playing into free spins.
		/// </summary>
		private void HandleIntroComplete() {//Enables the pick buttons, shows the fun stuff
			spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_INACTIVE);
			picksButtons.ForEach((pick) => {
				pick.SetButtonEnabled(true);
			});
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				"Audio/ReelAmigos_bonusMusicLoop", 0.5f, 0f, true, false);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Reelamigos"), 
				"Audio/ReelAmigos_bonusFireLoop", 1f, 0f, true, true);
		}

		private void HandleOutroComplete() {
			pickerPrefab.SetActive(false);
			// The pick is played: the spin that brought it (HandleSpinResult's blockingBonusInProgress) no longer
			// holds the next spin back (IsReadyToSpin).
			SpinCompleteHandler.blockingBonusInProgress = false;
			SoundManager.GetInstance().StopLoopingSoundEffect("ReelAmigos_bonusFireLoop");
			// ShowPicker set PICKER for this pick, so FS here can only come from RevealPick's
			// free-spin branch. The stored count and wager therefore belong to this pick.
			if (curState == ReelAmigosSTATE.FS) {//Case: Trig FS: Start FS
				StartCoroutine((CurrentSpinController as ReelAmigosSlotsSpinController).BeginFreeSpins(tempRemainingFreeSpins, tempWagerRequiered));
			}
			else {//Case: No Trig: check if we have any active FS
				ReelAmigosSlotsSpinController ctrl = CurrentSpinController as ReelAmigosSlotsSpinController;
				// A chip pick can still leave earlier free spins pending. They resume with 0 added
				// spins; a chip pick won on the batch's last free spin ends the batch instead.
				if (ctrl.freeSpinMode && ctrl.remainingFreeSpins > 0) {//EZ path: Start FS
					curState = ReelAmigosSTATE.FS;
					StartCoroutine(ctrl.BeginFreeSpins(0, ctrl.requiredFreeSpinWager));
				}
				else if (ctrl.freeSpinMode) {
					StartCoroutine(ctrl.EndFreeSpins(mostRecentResult));
				}
				else {//We are done
					// This is the only place the bonus music loop stops; the free-spin branches
					// above leave it playing.
					SoundManager.GetInstance().StopLoopingSoundEffect("ReelAmigos_bonusMusicLoop");
					curState = ReelAmigosSTATE.NORMAL;
					// Back in normal play, auto spins may restart after the controller's delay.
					StartCoroutine(ctrl.ShouldRestartAutoSpinsWithDelay());
				}
			}
		}
		#endregion
		#region cleanup
		/// <summary>
		/// Adds no teardown of its own and leaves everything to the base class.
		/// </summary>
		public override void DestroyView() {
			//Tear it all down
			base.DestroyView();//Studio Base Call
		}
		#endregion
	}
}
