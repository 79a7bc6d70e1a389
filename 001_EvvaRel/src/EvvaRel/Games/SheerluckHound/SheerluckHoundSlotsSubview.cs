/*
 * Builds and runs the main slot view for this game. PrepareView sets up in a fixed order: initial
 * state, base preparation, the machine frame, the game view, and the spin button. It then waits
 * for BuildSlotReels to set BuildingReels before it creates the normal and free-spin controllers
 * and the completion handler. During play, reel-stop and win-level hooks pick sounds by offsetting
 * into SoundList. When BONUS symbols land, SheerluckHoundHandleBonusHighlights turns each one into
 * a pick button and switches to the free-spin controller. symbolsAtIndexPosition, which maps
 * symbol indices to names, is shared by the reel builder and IsCardBonus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using System;
using EvvaRel;
using EvvaRel.Audio;
using OnReelChoiceBasedFreeSpinModel = EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;

namespace EvvaRel.Games.SheerluckHound
{
  public class SheerluckHoundSlotsSubview : SlotsSubView
  {
    private const float OPENING_ANIMATION_DELAY = 0.25f;
    private const int NUMBER_OF_REELS = 5;
    /// <summary>
    /// Used only as the exclusive upper bound when choosing a small-win celebration sound, giving
    /// 13 possible picks (0 through 12).
    /// </summary>
    private const int SYMBOLS_PER_REEL = 13;
    protected const float SYMBOL_HEIGHT = 350f;
    public GameObject mpf;
    public GameObject standardEffects;
    public GameObject freespinEffects;
    public GameObject ReminderText;
    public bool freeSpinBGCreated = false;
    public bool wasInFreeSpinMode = false;
    /// <summary>
    /// Counts how many reels in the current spin have shown a BONUS symbol; it selects successive
    /// bonus-landing sounds and resets when reel 0 stops.
    /// </summary>
    private int freeSpinSymbolsDisplayed = 0;
    public int freeSpinsCount = 0;
    /// <summary>
    /// Set to true only at the end of BuildSlotReels; PrepareView polls it before creating spin
    /// controllers.
    /// </summary>
    private bool BuildingReels;

    public SheerluckHoundSlotsSubview() : base()
    {
    }

    public override List<string> GetBundleDependencies()
    {
      List<string> bundles = base.GetBundleDependencies();
      // The shared "main" bundle is needed because CreateSpinButton loads its prefab from it.
      bundles.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("SheerluckHound") });
      return bundles;
    }

    protected override void SetupAvailableSymbolsPerReel()
    {
      // Five identical 12-name strips, one per reel; BuildSlotReels indexes this array by reel, so
      // its length must be at least NumReels().
      AvailableSymbolsPerReel = new string[][]
      {
        new string[]
        {
          "PISTOL",
          "LARSON",
          "WHEATEN",
          "PIPE",
          "SHEERLUCK",
          "BONUS",
          "ADLER",
          "MAGNIFYINGGLASS",
          "JABBS",
          "HAT",
          "MEOWIARTY",
          "WILD"
        },
        new string[]
        {
          "PISTOL",
          "LARSON",
          "WHEATEN",
          "PIPE",
          "SHEERLUCK",
          "BONUS",
          "ADLER",
          "MAGNIFYINGGLASS",
          "JABBS",
          "HAT",
          "MEOWIARTY",
          "WILD"
        },
        new string[]
        {
          "PISTOL",
          "LARSON",
          "WHEATEN",
          "PIPE",
          "SHEERLUCK",
          "BONUS",
          "ADLER",
          "MAGNIFYINGGLASS",
          "JABBS",
          "HAT",
          "MEOWIARTY",
          "WILD"
        },
        new string[]
        {
          "PISTOL",
          "LARSON",
          "WHEATEN",
          "PIPE",
          "SHEERLUCK",
          "BONUS",
          "ADLER",
          "MAGNIFYINGGLASS",
          "JABBS",
          "HAT",
          "MEOWIARTY",
          "WILD"
        },
        new string[]
        {
          "PISTOL",
          "LARSON",
          "WHEATEN",
          "PIPE",
          "SHEERLUCK",
          "BONUS",
          "ADLER",
          "MAGNIFYINGGLASS",
          "JABBS",
          "HAT",
          "MEOWIARTY",
          "WILD"
        }
      };
    }

    public override string GameName()
    {
      return "SheerluckHound";
    }

    protected override int NumReels()
    {
      return NUMBER_OF_REELS;
    }

    public override float SymbolHeight()
    {
      return SYMBOL_HEIGHT;
    }

    public override int getVisibleSymbolsPerReel()
    {
      // Three visible rows drive payline construction, the bonus grid scan, and reel creation
      // alike.
      return 3;
    }

    public override void InitializeSpinControllers(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
    {
      this.SpinControllers = new List<ISpinController>();
      SheerluckHoundSlotsSpinController slotsSpinController = this.AddSpinController<SheerluckHoundSlotsSpinController>(slotsState);
      SheerluckHoundFreeSpinController freeSpinController = this.AddSpinController<SheerluckHoundFreeSpinController>(slotsState);
      this.CurrentSpinController = slotsSpinController;
      // && binds tighter than ||, so the free-spin controller is chosen when the first free-spin
      // state has remaining spins, or when that controller reports it is recovering into the pick
      // game, even with no free-spin state.
      if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0 || freeSpinController.recoveringIntoPickGame)
        this.CurrentSpinController = freeSpinController;
      // The handler is added as a component on this object and initialized with this view before
      // being assigned.
      SheerluckHoundSpinCompleteHandler spinCompleteHandler = this.gameObject.AddComponent<SheerluckHoundSpinCompleteHandler>();
      spinCompleteHandler.Initialize(this);
      this.SpinCompleteHandler = spinCompleteHandler;
    }

    public override void OnSpinStart()
    {
      // Looping reel-spin sound; it is stopped when reel 4 stops or when bonus highlights begin.
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_Reelspin_sequence, 0.5f, 0.0f, true, true, null, null);
    }

    protected override void preloadSoundFiles()
    {
      // Caches fifteen clips whose names end in the numbers 1 through 15.
      for (int index = 1; index < 16; ++index)
        SoundManager.GetInstance().CacheSoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), "Audio/" + "sheerluck_ReelIndex" + index, null);
    }

    public override void OnIndexedReelStopped(int index, List<string> symbols)
    {
      // Reel 0 stopping marks a new spin, so the bonus counter resets there; this relies on reels
      // reporting in order starting from 0.
      if (index == 0)
        this.freeSpinSymbolsDisplayed = 0;
      if (symbols.Contains("BONUS"))
      {
        // Successive BONUS reels play consecutive entries: if reels 1 and 3 show BONUS, reel 1
        // plays 971+0 and reel 3 plays 971+1.
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), (SoundList) (971 + this.freeSpinSymbolsDisplayed), 0.5f, 0.0f, false, true, null, null);
        ++this.freeSpinSymbolsDisplayed;
      }
      // Index 4 is the last of the five reels, so the spin loop ends once the whole row has
      // stopped.
      if (index == 4)
        SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.sheerluck_Reelspin_sequence);
      // The integer overload of Random.Range excludes its upper bound, giving 0..15 and thus one
      // of 16 consecutive entries from 983.
      int soundChoice = UnityEngine.Random.Range(0, 16);
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), (SoundList) (983 + soundChoice), 0.5f, 0.0f, false, true, null, null);
    }

    public override void OnSpinComplete()
    {
    }

    protected override List<string> GetAdditionalGenericMessages()
    {
      return new List<string>()
      {
        "Play 40 lines. Press Spin to Play",
        "3 or more Bonus Symbols triggers bonus"
      };
    }

    public override void handleFreeSpinInstantSound()
    {
    }

    public override void handleFreeSpinAccumulatedSound()
    {
    }

    public IEnumerator hideFreeSpinText()
    {
      yield return new WaitForSeconds(2f);
    }

    public override void generatePayline(IPayLine target, int payline)
    {
      // This must run after BuildGameView has loaded paylineMaterial; the 250 and -30 values are
      // passed to BuildPayLine as given.
      target.BuildPayLine(0.0f, payline, this.getVisibleSymbolsPerReel(), this.gameViewXOffset, this.paylineMaterial, 250f, -30f, false);
    }

    protected override IEnumerator AllPaylineLevelCelebration(string level, long totalWinnings)
    {
      // SMALL picks one of 13 entries from 959, MEDIUM one of 5 from 955, and HUGE or EPIC a fixed
      // sound; any other level adds no sound, but the base celebration always runs afterwards.
      switch (level)
      {
        case "SMALL":
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), (SoundList) (959 + UnityEngine.Random.Range(0, SYMBOLS_PER_REEL)), 0.5f, 0.0f, false, true, null, null);
          break;
        case "MEDIUM":
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), (SoundList) (955 + UnityEngine.Random.Range(0, 5)), 0.5f, 0.0f, false, true, null, null);
          break;
        case "HUGE":
        case "EPIC":
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_awardLarge, 0.5f, 0.0f, false, true, null, null);
          break;
      }
      yield return this.StartCoroutine(this.Base_SlotsSubView_AllPaylineLevelCelebration(level, totalWinnings));
    }

    public override IEnumerator PrepareView()
    {
      // Forty paylines are set before base preparation, matching the "Play 40 lines" message.
      this.NUMBER_OF_PAYLINES = 40;
      MetaData metaData = (MetaData) GameManager.GetInstance().GetMetaData();
      this.SetInitialState(metaData.SlotsState);
      yield return this.StartCoroutine(this.Base_SlotsSubView_PrepareView());
      yield return this.StartCoroutine(this.BuildMPF());
      yield return this.StartCoroutine(this.BuildGameView(this.mpf.transform, this.reelsXOffset, this.reelsYOffset, this.reelSpacing));
      yield return this.StartCoroutine(this.CreateSpinButton("main", "Prefabs/Widgets/SpinButton"));
      // Spin controllers are created only after the reels exist, which happens one second after
      // the last reel is built.
      while (!this.BuildingReels)
        yield return null;
      this.InitializeSpinControllers(metaData.SlotsState);
      this.ActivateSpinControllers();
      this.InitializationHasCompleted();
    }

    public override IEnumerator PlayOpeningAnimation()
    {
      DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State s = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State) this.metaData.GetState("SlotsState");
      // Intro music plays only when there is no saved state or no previous spin result.
      if (s == null || s.LastSpinResult == null)
        SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_introTheme, 0.5f, 0.0f, 0.0f, false);
      // The frame starts at the 0.9 scale set in SetInitialMPFScale, and this call animates it
      // from there.
      yield return this.StartCoroutine(this.AnimateMPFToProperScale(this.mpf));
      yield return new WaitForSeconds(OPENING_ANIMATION_DELAY);
      yield return this.StartCoroutine(this.Base_SlotsSubView_PlayOpeningAnimation());
    }

    public override void ShowPaytable()
    {
      DialogManager.GetInstance().ShowDialogInAssetBundle(ConfigManager.Config.GetBundleForGame("SheerluckHound"), "prefabs/Paytable/PaytableDialogSheerluckHound", (d =>
      {
        PaytableDialog paytableDialog = d.GetComponent<PaytableDialog>();
        paytableDialog.SetSpriteCollection("SheerluckHound", this);
        paytableDialog.gameName = "SheerluckHound";
      }), DialogManager.DialogTagEnum.None);
    }

    public override bool IsCardBonus(int index)
    {
      // symbolsAtIndexPosition holds strings, so this is a substring test: any symbol name
      // containing "BONUS" counts.
      if (this.symbolsAtIndexPosition[index].Contains("BONUS"))
      {
        return true;
      }
      return false;
    }

    protected override void CreateHighlightEffectForPayline(GameObject symbolObj, bool isWildCard = false, float width = 320f, float height = 340f)
    {
    }

    public void SheerluckHoundHandleBonusHighlights(int[][] spinData, OnReelChoiceBasedFreeSpinModel.PickGameData data, ISpinController spinController, bool playSounds = true)
    {
      // The pick game is entered here: reminder animation, offset recalculation, and a switch to
      // the free-spin controller all happen before the grid is scanned.
      this.ReminderText.GetComponent<SheerluckHoundReminderText>().BeginAnimation();
      this.CalculateOffset();
      this.CurrentSpinController = this.GetSpinController<SheerluckHoundFreeSpinController>();
      List<GameObject> bonusObjects = new List<GameObject>();
      // spinData is indexed [reel][row] and holds symbol indices, which IsCardBonus resolves to
      // names.
      for (int reelIndex = 0; reelIndex < this.slotReels.Length; ++reelIndex)
      {
        for (int rowIndex = 0; rowIndex < this.getVisibleSymbolsPerReel(); ++rowIndex)
        {
          if (this.IsCardBonus(spinData[reelIndex][rowIndex]))
          {
            GameObject symbolByLocation = this.slotReels[reelIndex].getSymbolByLocation(rowIndex);
            if (symbolByLocation != null)
            {
              // Each BONUS child is animated and made clickable through its collider. It is also
              // added to both controllers' reset lists, so whichever controller is active later
              // can restore it.
              symbolByLocation.transform.Find("BONUS").GetComponent<Animator>().CrossFade("Activate", 0.05f);
              symbolByLocation.transform.Find("BONUS").GetComponent<BoxCollider>().enabled = true;
              this.GetSpinController<SheerluckHoundFreeSpinController>().SymbolsToReset.Add(symbolByLocation.transform.Find("BONUS").gameObject);
              this.GetSpinController<SheerluckHoundSlotsSpinController>().SymbolsToReset.Add(symbolByLocation.transform.Find("BONUS").gameObject);
              this.StartCoroutine(SlotsEffectsManager.GetInstance().coHighLightSymbolWithoutBox(symbolByLocation, reelIndex, rowIndex, this.GameID, -200f, string.Empty));
              // The message is set once per bonus symbol found, so it stays unchanged when no
              // BONUS symbol is visible.
              this.popsicle.SetMessage("Pick a Mystery Bonus");
              bonusObjects.Add(symbolByLocation.transform.Find("BONUS").gameObject);
            }
          }
        }
      }
      // Both loops stop even when playSounds is false; only the celebration sounds depend on the
      // flag.
      SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.sheerluck_Reelspin_sequence);
      SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.sheerluck_freespin_musicLoop);
      if (playSounds)
      {
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_allBonusSymbols, 0.5f, 0.0f, false, true, null, null);
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_introTheme_V3, 0.4f, 2.8f, false, true, null, null);
      }
      // Buttons are initialized only after the scan completes, so every button receives the full
      // list of bonus objects.
      for (int index = 0; index < bonusObjects.Count; ++index)
        bonusObjects[index].GetComponent<SheerluckHoundButton>().InitializeButton(data, bonusObjects, spinController, this.ReminderText, this.viewAnchors);
    }

    protected override IEnumerator BuildSlotReels(int numberOfReels, float xOffset, float yOffset, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState, string slotSymbolPrefab = "prefabs/Slots/Reels/SlotSymbol", int[][] recoveredReelsBySymbolIndex = null)
    {
      string bundleName = ConfigManager.Config.GetBundleForGame("SheerluckHound");
      GameObject symbolPrefab = null;
      // The symbol prefab is loaded once and reused for every reel.
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundleName, slotSymbolPrefab, (go => symbolPrefab = go), false, false, false, true);
      int reelIndex = 0;
      while (reelIndex < numberOfReels)
      {
        GameObject reelObject = new GameObject("SlotReel-" + reelIndex);
        reelObject.transform.parent = this.viewAnchors.middleCenter.transform;
        // Reels are laid out left to right: with xOffset -600 and reelSpacing 300, reel 2 sits at
        // x = 0.
        reelObject.transform.localPosition = new Vector3(xOffset + reelIndex * this.reelSpacing, yOffset, 0.0f);
        SheerluckHoundSlotReel sheerluckHoundSlotReel = reelObject.AddComponent<SheerluckHoundSlotReel>();
        // Recovered symbol indices take precedence over the indices stored in slotsState.
        if (recoveredReelsBySymbolIndex != null)
          sheerluckHoundSlotReel.CreateReel(this, symbolPrefab, (List<string>) this.symbolsAtIndexPosition, this.getVisibleSymbolsPerReel(), reelIndex, this.SymbolHeight(), this.AvailableSymbolsPerReel[reelIndex], recoveredReelsBySymbolIndex[reelIndex], null);
        else
          sheerluckHoundSlotReel.CreateReel(this, symbolPrefab, (List<string>) this.symbolsAtIndexPosition, this.getVisibleSymbolsPerReel(), reelIndex, this.SymbolHeight(), this.AvailableSymbolsPerReel[reelIndex], slotsState.ReelsBySymbolIndex[reelIndex], null);
        // slotReels must already be sized for at least numberOfReels entries.
        this.slotReels[reelIndex] = sheerluckHoundSlotReel;
        this.viewObjects.Add(reelObject);
        ++reelIndex;
      }
      // One-second pause before setting the flag that PrepareView waits on.
      yield return new WaitForSeconds(1f);
      this.BuildingReels = true;
    }

    protected override void SetInitialMPFScale(GameObject mpfGO)
    {
      mpfGO.transform.localScale = Vector3.one * 0.9f;
    }

    protected IEnumerator BuildMPF()
    {
      // When the asset arrives, the callback instantiates the frame, takes its ambient and
      // free-spin effect children and its reminder text, and registers the frame and both effect
      // children in viewObjects.
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("SheerluckHound"), "prefabs/Slots/MPF/SheerluckMPFBG", (prefab =>
      {
        this.mpf = this.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
        this.standardEffects = this.mpf.transform.Find("SheerluckAmbientMPF").gameObject;
        this.freespinEffects = this.mpf.transform.Find("SheerluckAmbientFS").gameObject;
        this.SetInitialMPFScale(this.mpf);
        this.viewObjects.Add(this.mpf);
        this.viewObjects.Add(this.standardEffects);
        this.viewObjects.Add(this.freespinEffects);
        this.ReminderText = this.mpf.transform.Find("ReminderText").gameObject;
      }), false, false, false, true);
    }

    protected override IEnumerator BuildGameView(Transform subViewRenderPlaneParent, float xOffset, float yOffset, float reelSpacing)
    {
      yield return this.StartCoroutine(this.Base_SlotsSubView_BuildGameView(subViewRenderPlaneParent, xOffset, yOffset, reelSpacing));
      DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State s = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State) this.metaData.GetState("SlotsState");
      // When resuming with free spins remaining, the popsicle is hidden.
      if (s.FreeSpinState != null && s.FreeSpinState.Length > 0 && s.FreeSpinState[0].NumRemainingFreeSpins > 0)
        this.popsicle.gameObject.SetActive(false);
      yield return this.StartCoroutine(AccumulatorFactory.CreateLoyaltyAccumulator(this.sidebarController, (accumulator =>
      {
        this.loyaltyAccumulator = accumulator.GetComponent<LoyaltyBarAccumulator>();
        this.loyaltyAccumulator.Setup(PlayerProgressManager.GetInstance().loyaltyAccumulatorBalance, PlayerProgressManager.GetInstance().loyaltyIsAvailable);
        // Puts the accumulator and all of its children on layer 16.
        Util.SetLayerRecursively(accumulator, 16);
      }), true));
      // The payline material is loaded last; generatePayline reads it.
      yield return AssetBundleManager.GetAssetFromBundle<Material>(ConfigManager.Config.GetBundleForGame("SheerluckHound"), "Materials/SheerluckHoundPayLineMaterial", (plMaterial => this.paylineMaterial = plMaterial), false, false, false, true);
    }

    public override void OnViewWillAppear()
    {
      // Handlers are added on every appearance.
      EventManager.LoyaltyAccumulator += new EventManager.LoyaltyAccumulatorHandler(this.OnLoyaltyAccumulator);
      EventManager.PopsicleOpened += new EventManager.PopsicleOpenedHandler(this.OnPopsicleOpened);
      this.popsicle.Lock();
      this.popsicle.RestoreBetline();
      // The spin button stays disabled while free-spin mode is being recovered.
      this.spinButton.SetButtonEnabled(!this.recoveringFreeSpinMode);
      ViewManager.GetInstance().GetMainView().SetBackButtonOverride((obj =>
      {
        EventManager.OnTransitionToMenu("Games", true);
      }), null, Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));
      this.AddProgressiveContainerToView();
    }
  }
}
