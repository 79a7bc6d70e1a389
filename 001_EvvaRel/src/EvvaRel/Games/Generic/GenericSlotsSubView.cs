/*
 * Runs a five-reel slot game view that is shared by several games, picked by GameID. PrepareView
 * reads saved slot state to choose spin controllers, then builds the background, optional reel
 * dividers, reels, payline material, accumulators and spin button, in that order. Sounds load from
 * each game's own bundle. The reel-stop callbacks keep two bonus flags for the length of one spin,
 * so later reels can play stronger anticipation sounds. PlayOpeningAnimation scales the background
 * object that BuildMPF stored in mpf, and offers to pay out any interrupted bonus recorded in the
 * metadata.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Meta.Gamble;
using EvvaRel.Framework;
using EvvaRel.Games.MonsterManiacs;
using EvvaRel.Audio;

namespace EvvaRel.Games.Generic {
  public class GenericSlotsSubView : SlotsSubView {
    const int NUMBER_OF_REELS = 5;
    const int SYMBOLS_PER_REEL = 13;
    /// <summary>
    /// Height of one symbol, exposed through SymbolHeight for reel layout.
    /// </summary>
    const float SYMBOL_HEIGHT = 330f;
		/// <summary>
		/// Set when reel 1 shows a Bonus symbol, and cleared again when reel 0 stops on the next
		/// spin.
		/// </summary>
		bool bonus1SymbolDisplayed = false;
		/// <summary>
		/// Set only when reel 2 shows a Bonus symbol after bonus1SymbolDisplayed was already set on
		/// reel 1.
		/// </summary>
		bool bonus2SymbolDisplayed = false;
    /// <summary>
    /// Background instance created in BuildMPF; it stays unset if loading or instantiation throws,
    /// because that exception is swallowed.
    /// </summary>
    private GameObject mpf;

    public GenericSlotsSubView(){}

    public override List<string> GetBundleDependencies(){
      List<string> bundleList = base.GetBundleDependencies();
      // Appends the shared "main" bundle, the Generic bundle and the game's own bundle after the
      // base list; when GameID is "Generic" that bundle name is added twice.
      bundleList.AddRange(new List<string>{"main", ConfigManager.Config.GetBundleForGame("Generic"), ConfigManager.Config.GetBundleForGame(GameID)});
      return bundleList;
    }

    protected override void SetupAvailableSymbolsPerReel(){
      // All five reels offer the same twelve symbol names.
      AvailableSymbolsPerReel = new string[][]{
        new string[]{"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "WheelBonus", "PickBonus", "FreeSpinBonus"},
        new string[]{"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "WheelBonus", "PickBonus", "FreeSpinBonus"},
        new string[]{"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "WheelBonus", "PickBonus", "FreeSpinBonus"},
        new string[]{"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "WheelBonus", "PickBonus", "FreeSpinBonus"},
        new string[]{"Minor1", "Minor2", "Minor3", "Minor4", "Major1", "Major2", "Major3", "Major4", "Wild", "WheelBonus", "PickBonus", "FreeSpinBonus"}
      };
    }

    public override string GameName(){
      return "Generic";
    }

    protected override int NumReels(){
      return NUMBER_OF_REELS;
    }

    public override float SymbolHeight(){
      return SYMBOL_HEIGHT;
    }

		protected override void preloadSoundFiles(){
			// Runs from 0 through count minus one, so every reel-index sound is played once with
			// zeros in its numeric arguments; sounds are addressed as offsets from
			// generic_slots_reel_index_1, so those enum members must be consecutive.
			for (int i = 0; i <= GameDataManager.GetReelIndexCount(GameID) - 1; i++) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
					SoundList.generic_slots_reel_index_1 + i, 0, 0, false, true);
			}
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
				SoundList.generic_slots_any_bonus_1, 0, 0, false, true);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
				SoundList.generic_slots_any_bonus_2, 0, 0, false, true);
		}

		public override void OnIndexedReelStopped(int index, List<string> symbols){
			// Reel 0 stopping marks a new spin, so flags left from the previous spin are cleared
			// before any checks.
			if (index == 0) {
				bonus1SymbolDisplayed = false;
				bonus2SymbolDisplayed = false;
			}
			// Integer Random.Range excludes its upper bound, so with a count of 4 this picks 0, 1
			// or 2.
			int reelStopIndex = UnityEngine.Random.Range(0, GameDataManager.GetReelIndexCount(GameID) - 1);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
				SoundList.generic_slots_reel_index_1 + reelStopIndex, 0.5f, 0, false, true);

			// A free-spin symbol outside free-spin mode takes priority over the bonus-sequence
			// branches below.
			if (symbols.Contains("FreeSpinBonus") && !CurrentSpinController.IsFreeSpinMode()) {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
					SoundList.generic_slots_bonus_3, 0.5f, 0, false, true);
			}
			else if (bonus1SymbolDisplayed && bonus2SymbolDisplayed) {
				if (symbols.Contains("PickBonus")) {
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
						SoundList.generic_slots_bonus_3, 0.5f, 0, false, true);
				} else if (symbols.Contains("WheelBonus")) {
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
						SoundList.generic_slots_bonus_3, 0.5f, 0, false, true);
				}
			}
			else if (symbols.Contains("Bonus")) {
				// The flags only advance in order: reel 1 sets the first flag, and reel 2 sets the
				// second only if the first is already set.
				if (index == 1) {
					bonus1SymbolDisplayed = true;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
						SoundList.generic_slots_any_bonus_1, 0.5f, 0, false, true);
				} else if (index == 2 && bonus1SymbolDisplayed) {
					bonus2SymbolDisplayed = true;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
						SoundList.generic_slots_any_bonus_2, 0.5f, 0, false, true);
				}
			}

			// After the final reel lands, all looping effects stop; OnSpinStart stops them too
			// before it starts the reel-spin sound.
			if (index == NumReels() - 1) {
				SoundManager.GetInstance().StopAllLoopingSoundEffects();
			}
		}


		public override IEnumerator ShowAllPaylineWin(ISpinResult spinResult){
			// Upper bound is excluded, so with 3 small-win sounds rand is 0, 1 or 2, and each
			// sound can be chosen.
			int rand = UnityEngine.Random.Range(0, GameDataManager.GetSmallWinIndexCount(GameID));
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), 
				SoundList.generic_slots_small_win_1 + rand, 0.5f, 0, false, true);
			// The win sound starts first, then the base coroutine shows the payline wins.
			yield return StartCoroutine(Base_SlotsSubView_ShowAllPaylineWin(spinResult));
		}

    public override void OnSpinComplete(){
    }

    protected override List<string> GetAdditionalGenericMessages(){
      // Returns the free-spin controller's message; that controller is added in
      // InitializeSpinControllers.
      return new List<string>{GetSpinController<GenericFreeSpinController>().GetFreeSpinMessage()};
    }

    public override void OnViewDidDisappear() {
      base.OnViewDidDisappear();
    }

		Camera getSubviewCamera() {
			// Searches the cameras Unity reports by object name and returns null when none is
			// called SubViewCamera.
			Camera[] cams = Camera.allCameras;
			foreach (Camera cam in cams) {
				if (cam.gameObject.name == "SubViewCamera") {
					return cam;
				}
			}
			return null;
		}

		#region Prepare View
		public override IEnumerator PrepareView(){
      // A direct cast, so this throws if the metadata is of another type.
      MetaData meta = (MetaData)GameManager.GetInstance().GetMetaData();

      // State and controllers are set up before the base prepare and the view building that
      // follows.
      SetInitialState(meta.SlotsState);
      InitializeSpinControllers(meta.SlotsState);

      yield return StartCoroutine(Base_SlotsSubView_PrepareView());
      yield return StartCoroutine(BuildMPF());
      // Dividers are created before BuildGameView builds the reels.
      if(GameDataManager.ShouldCreateDivider(GameID)){
        yield return StartCoroutine(CreateReelDividers(reelSpacing, ConfigManager.Config.GetBundleForGame(GameID), "Prefabs/Slots/Reels/Divider", -40));
      }
      yield return StartCoroutine(BuildGameView(viewAnchors.middleCenter.transform, reelsXOffset, reelsYOffset, reelSpacing));
      yield return StartCoroutine(CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));

      //cache sounds
      for(int i = 0; i < 8; ++i){
        // Caches a fixed eight reel-index sounds, whatever GetReelIndexCount reports.
        SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame(GameID), (SoundList.generic_slots_reel_index_1 + i));
      }   

      // Controllers are activated only after every view part and the spin button exist; then
      // completion is signalled.
      ActivateSpinControllers();
      InitializationHasCompleted();
    }

    public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState){
      // Replaces any earlier list; MonsterManiacs gets its own main controller subclass, and every
      // other game gets the plain one.
      SpinControllers = new List<ISpinController>();
      SlotsSpinController mainSpinController;    
			if (GameID == "MonsterManiacs") {
				mainSpinController = AddSpinController<MonsterManiacsSlotsSpinController>(slotsState);    
			} else {
				mainSpinController = AddSpinController<SlotsSpinController>(slotsState);    
			}
      GenericFreeSpinController freeSpinController = AddSpinController<GenericFreeSpinController>(slotsState);      
      CurrentSpinController = mainSpinController;
      // Saved state with free-spin entries resumes the view in free-spin mode rather than in the
      // main controller.
      if(slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0){
        CurrentSpinController = freeSpinController;
      }

      // Adds a new handler component to this object on each call.
      DefaultSpinCompleteHandler spinCompleteHandler = gameObject.AddComponent<DefaultSpinCompleteHandler>();
      spinCompleteHandler.Initialize(this);
      SpinCompleteHandler = spinCompleteHandler;
    }

    protected IEnumerator BuildMPF(){
      // The prefab path follows the game ID, so "MonsterManiacs" loads
      // "prefabs/Slots/MonsterManiacsSlotsBG".
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameID), "prefabs/Slots/" + GameID + "SlotsBG", 
        delegate(GameObject prefab){
        // Any exception here is swallowed, leaving mpf unset and adding nothing to viewObjects.
        try{
          mpf = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperCenter, new Vector3(-5f, 5f, -50f));
          SetInitialMPFScale(mpf);
          viewObjects.Add(mpf);
        }catch {}
      });
    }
    #endregion

    public override IEnumerator PlayOpeningAnimation(){
      // The intro music starts before the background scales into place.
      SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_intro_theme, 0.5f, 0f, 0f, false);
      yield return StartCoroutine(AnimateMPFToProperScale(mpf));
      yield return new WaitForSeconds(0.25f);
      yield return StartCoroutine(Base_SlotsSubView_PlayOpeningAnimation());

      // Casting with "as" yields null instead of throwing, which the next check handles.
      MetaData md = (object)metaData as MetaData;
      if (md != null && md.BonusMoneyToClaim > 0) {
        // The amount is copied into a local so the dialog and OK callbacks capture a fixed value.
        int remainingBonus = md.BonusMoneyToClaim;
        DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/dialogs/GenericError",
            delegate(Dialog dialog) {
          dialog.SetOkText(false, "Collect");
          dialog.SetTitle(false, "BONUS WIN");
          dialog.SetMessage(false, string.Format("It appears your bonus was unexpectedly interrupted.\nYou WON {0}", NumberFormatter.FormatNumber(remainingBonus, NumberFormatter.FORMATTING.SHORT, 2)), null);
          // With the close button hidden, Collect is the only way to dismiss the dialog.
          dialog.closeButton.SetActive(false);
          dialog.SetOkCallback(delegate(Dialog okDialog){
            // On Collect, plays the medium win effect for the amount and adds a chip claim, then
            // sends a pick call with an empty pick array for the same amount; only the success
            // callback does anything, firing the common events from the result.
            StartCoroutine(SlotsEffectsManager.GetInstance().coAllPaylineWinMedium(remainingBonus, false, ViewManager.GetInstance().GetMainView().AddChipClaim(remainingBonus), true, default(Vector3)));
            DotNetMobileServer.GetInstance().Generic_PickBonus_Pick(md.gameID, new int[0], true, remainingBonus, delegate(IPickResult pickResult){
              TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue);
            }, delegate(){});
          });
        }, DialogManager.DialogTagEnum.None, null, false);
      }
    }

    public override void ShowPaytable(){
      // The dialog prefab is per game, for example
      // "prefabs/Paytable/PaytableDialogMonsterManiacs".
      DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame(GameID), "prefabs/Paytable/PaytableDialog" + GameID,
          delegate(Dialog dialog) {
        PaytableDialog paytableDialog = dialog.GetComponent<PaytableDialog>();
        paytableDialog.gameName = GameID;
      }, DialogManager.DialogTagEnum.None, null, false);
    }

		public override void handleFreeSpinInstantSound() {
			// The delay comes from GameDataManager for this game.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_freespin_instant, 0.5f, 
				GameDataManager.FreeSpinSoundDelay(GameID), false, true);
		}

		public override void handleFreeSpinAccumulatedSound() {
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_freespin_accumulate, 0.5f, 
				GameDataManager.FreeSpinInstantSoundDelay(GameID), false, true);
		}

		public override void OnSpinStart() {
			// Sounds from the previous spin are stopped before the button and reel-spin sounds
			// start.
			SoundManager.GetInstance().StopAllLoopingSoundEffects();
			DorveRo.Meta.Gamble.GambleManager.GetInstance().tempDisableGameble(false);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_button_down);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(GameID), SoundList.generic_slots_reel_spin, 
				0.75f, 0.2f, true, true);
		}

    protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing){
      // The base builds the reels first; the payline material and accumulators are added after.
      yield return StartCoroutine(Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));

			if (GameDataManager.UsingGenericPayline(GameID)) {				
				// The shared payline material is loaded from the Generic bundle, then tinted with
				// the game's accumulator color, and that color is stored in paylineColor.
				yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("Generic"), "Materials/GenericPayLineMaterial",
					delegate(Material plMaterial) {
					paylineMaterial = plMaterial;
				});
				paylineMaterial.color = GameDataManager.FSAccumulatorColor(GameID);
				paylineColor = paylineMaterial.color;

			} else {
				// Otherwise the material comes from the game's own bundle, named after the GameID,
				// with no tint.
				yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame(GameID), "Materials/" + GameID + "PayLineMaterial",
					delegate(Material plMaterial) {
					paylineMaterial = plMaterial;
				});
			}

      // Fetched before the factory runs, so its callback can seed the accumulator with the
      // free-spin symbols collected so far.
      AccumulatedFreeSpinController afsc = GetSpinController<AccumulatedFreeSpinController>();
			yield return StartCoroutine(SlotsAccumulatorFactory.CreateFreeSpinAccumulator(GameID, sidebarController, delegate(GameObject accumulator){
        TextIconAccumulator script = accumulator.GetComponent<TextIconAccumulator>();
        script.SetColor(GameDataManager.FSAccumulatorColor(GameID));
        script.SetAccumulation(afsc.freeSpinSymbolsAccumulated);
      }));

      // The loyalty bar is set up from the player's current loyalty balance and availability.
      yield return StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(sidebarController, delegate(GameObject accumulator){
        loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
        loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
      }, true));		 
    }        

    /// <summary>
    /// Checks if the symbol at index position is
    /// a wheel bonus symbol.
    /// </summary>
    /// <returns><c>true</c>, if the symbol is a wheel bonus, <c>false</c> otherwise.</returns>
    /// <param name="index">Index.</param>
    public bool IsCardWheelBonus(int index) {

			// Indexes symbolsAtIndexPosition directly, so an index outside its range throws.
			string symbolName = symbolsAtIndexPosition [index];

			if (symbolName == "WheelBonus") {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks if the symbol at index pisition is 
		/// a pick bonus symbol.
		/// </summary>
		/// <returns><c>true</c>, if the symbol is a pick bonus, <c>false</c> otherwise.</returns>
		/// <param name="index">Index.</param>
		public bool IsCardPickBonus(int index) {

			// Same lookup as IsCardWheelBonus, but compared against "PickBonus".
			string symbolName = symbolsAtIndexPosition [index];

			if (symbolName == "PickBonus") {
				return true;
			}
			return false;
		}

    /// <summary>
    /// Checks if the symbol at index position is
    /// a free spin  bonus symbol.
    /// </summary>
    /// <returns><c>true</c>, if the symbol is a free spin bonus scatter, <c>false</c> otherwise.</returns>
    /// <param name="index">Index.</param>
    public bool IsCardFreeSpinBonus(int index) {

      // Same lookup as the checks above, but compared against "FreeSpinBonus".
      string symbolName = symbolsAtIndexPosition [index];

      if (symbolName == "FreeSpinBonus") {
        return true;
      }
      return false;
    }
  }
}
