/*
 * Places, reveals and rewards treasure symbols on slot reels. coInitializeReelSymbols must run
 * first: it stores the controller and prefabs, fixes the fly destination at the main view's centre
 * anchor and hooks CancelEffects to spin start. Reels register in order, and
 * PickTreasureSymbolLocation chooses a random reel and row among them. CreateSymbol attaches a
 * decoy treasure with a random icon. UpdateSymbolTextureForMultiplier attaches the real one with
 * the winning icon and remembers it, so ShowRewardingTreasure can fly a copy to the destination
 * while a chip roll-up, a balance update and a one-time introduction play. Every spawned effect
 * goes into ObjectsToBeCleared, so CancelEffects can tear it all down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using System;
using EvvaRel.Audio;

public class TreasureSymbolOnReelController : MonoBehaviour
{
  #region Member Variables
  /// <summary>
  /// Passed to the fly script as the speed for the move to symbolDestination.
  /// </summary>
  public float            SymbolFlySpeed      = 0.2f;
  
  /// <summary>
  /// The roll-up stays on screen for (short ? TextIdleTime*0.35 : TextRollingTime) +
  /// TextIdleTime*1.2. With the defaults, the full version lasts 0.5+0.96=1.46s and the short
  /// version 0.28+0.96=1.24s.
  /// </summary>
  public float            TextRollingTime     = 0.5f;
  public float            TextIdleTime        = 0.8f;
  
  protected TreasureHuntController TreasureController;
    
  protected Vector3       symbolDestination;
  protected GameObject    symbolDooberPrefab;
  protected CustomUIGameObject   insertSymbolPrefab;
  protected GameObject    currentSymbolInsertSymbol;
  protected GameObject    burstPrefab;
  protected GameObject    bigBurstPrefab;
  protected List<SlotReel> registeredReels = new List<SlotReel>();
  private SlotsSubView subView;
  /// <summary>
  /// Set to -1 after initialization and -9 once a reward has been shown; otherwise they hold the
  /// last random pick.
  /// </summary>
  public int              TriggeredReel { get; protected set; }
  public int              TriggeredYPos { get; protected set; }
  
  public string           ChipWinPrefabPath = "prefabs/widgets/ChipWinRollup";
  
  /// <summary>
  /// Indexed by Winning_Index for the analytics rarity value.
  /// </summary>
  public readonly string[]         TreasureRarity  = new string[3] { "Common", "Medium", "Rare"};

  /// <summary>
  /// Dividing by 255 brings each channel into Unity's 0–1 range; for example, 247 becomes about
  /// 0.969.
  /// </summary>
  public Color ChipWonColor1 = new Color(247f, 160f, 3f, 255f) / 255f;
  public Color ChipWonColor2 = new Color(208f, 31f, 12f, 255f) / 255f;

  public List<GameObject> ObjectsToBeCleared = new List<GameObject>();
    
   /// <summary>
   /// Copied onto every decoy symbol through SetFakeRandomRange.
   /// </summary>
   [SerializeField]
  protected int _fakeReelRandomRange = 45;
  /// <summary>
  /// Makes sure each instance checks the PlayerPrefs flag only once.
  /// </summary>
  private bool FTUE_checked = false;
  
  public int FakeReelRandomRange
  {
    set { _fakeReelRandomRange = value; }
    get { return _fakeReelRandomRange; }
  }

  #endregion

  public IEnumerator coInitializeReelSymbols(TreasureHuntController controller, CustomUIGameObject insertPrefab, GameObject dooberPrefab)
  {
    TreasureController = controller;
    insertSymbolPrefab = insertPrefab;

    TriggeredReel = -1;
    TriggeredYPos = -1;
    if (dooberPrefab == null)
    {
      // When no prefab is supplied, the lambda writes the loaded asset back into the parameter
      // before it is stored below.
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
        "InsertSymbol/symbolEffect", (prefab) => dooberPrefab = prefab);
    }
    symbolDooberPrefab = dooberPrefab;
    symbolDestination = ViewManager.GetInstance().GetMainView().viewAnchors.middleCenter.transform.position;
    // Removed again in OnDestroy. Each spin start clears any effects still running.
    SlotsEventManager.SpinStart += CancelEffects;
  }

  public bool CanShowFakeSymbol()
  {
    // True only when a sub view is registered, it has a spin controller, and that controller is
    // not in free-spin mode.
    return subView != null ? subView.CurrentSpinController != null ? !subView.CurrentSpinController.IsFreeSpinMode() : false : false;
  }
  
  public void RegisterReel(SlotReel reel, int index)
  {
    // Index 0 marks the start of a new reel set: the old list is dropped and the sub view is taken
    // from this first reel.
    if (index == 0)
    {
      registeredReels.Clear();
      subView = reel.parentSubView;
    }
    registeredReels.Add(reel);
  }

  public virtual void PickTreasureSymbolLocation()
  {
    if (registeredReels.Count == 0)
    {
      return;
    }
    // Picks again while the progressive controller says it shows a symbol at the chosen spot, so
    // the treasure avoids those cells.
    do
    {
      TriggeredReel = UnityEngine.Random.Range(0, registeredReels.Count - 1);
      TriggeredYPos = UnityEngine.Random.Range(0, registeredReels[TriggeredReel].GetTotalVisibleSymbols());
    } while (MetaControllers.GetInstance().ProgressiveController.shouldShowSymbolAtIndex(TriggeredReel, TriggeredYPos));
  }


  public void CreateSymbol(SlotSymbolController SlotSymbol, System.Action<GameObject> completionCallback)
  {
    // Without a controller the callback still runs, but with null, so callers must handle a
    // missing symbol.
    if (TreasureController == null)
    {
      System.Diagnostics.Trace.TraceWarning(
        "Treasure Hunt controller is not initialized... we may not have an event running this time.");
      if (completionCallback != null)
        completionCallback(null);
      return;
    }
    GameObject go = new GameObject("insertTreasure");
    CustomUIGameObjectController controller = go.AddComponent<CustomUIGameObjectController>();
    controller.gameObject.transform.parent = SlotSymbol.transform;
    controller.gameObject.transform.localPosition = Vector3.zero;
    controller.SetupController(insertSymbolPrefab,
      MetaControllers.GetInstance().TreasureHuntController.treasureHunt.GetAssetBundleName(), "InsertSymbol/treasureSymbol", (insertSymbol) =>
      {
        TreasureHuntUIConfig uiConfig = TreasureController.GetUIConfig();
        if (uiConfig != null)
        {
          CustomUIObjectController uiSymbolController =
            insertSymbol.GetChildGameObjectByName("prePlacedGameObject/symbol").GetComponent
              <CustomUIObjectController>();
          // The range comes from Multipliers but indexes TreasureIcon, so TreasureIcon needs at
          // least as many entries.
          int rnd = UnityEngine.Random.Range(0, uiConfig.Multipliers.Length);
          uiSymbolController.SetupController(uiConfig.TreasureIcon[rnd]);
          uiSymbolController.gameObject.transform.localPosition = uiConfig.TreasureInsertPosition;
          uiSymbolController.gameObject.transform.localScale = uiConfig.TreasureInsertScale;
        }
        SlotSymbol.SetFakeRandomRange(FakeReelRandomRange);
        if (completionCallback != null)
          completionCallback(insertSymbol);
      });
  }
  
  public void UpdateSymbolTextureForMultiplier(SlotSymbolController symbolCtrl)
  {
    TreasureHuntUIConfig uiconfig = TreasureController.GetUIConfig();
    // With no trigger or no config, nothing is created and the remembered symbol stays as it was.
    if (TreasureController.Trigger != null &&uiconfig != null)
    {
      // Cleared before the asynchronous setup, so a reward shown before setup completes finds null
      // and skips the fly.
      currentSymbolInsertSymbol = null;
      GameObject go = new GameObject("insertTreasure");
      CustomUIGameObjectController controller = go.AddComponent<CustomUIGameObjectController>();
      controller.gameObject.transform.parent = symbolCtrl.transform;
      controller.gameObject.transform.localPosition = Vector3.zero;
      controller.SetupController(insertSymbolPrefab,
        MetaControllers.GetInstance().TreasureHuntController.treasureHunt.GetAssetBundleName(), "InsertSymbol/treasureSymbol", (insertSymbol) =>
        {
          currentSymbolInsertSymbol = insertSymbol;
          CustomUIObjectController uiSymbolController =
            insertSymbol.GetChildGameObjectByName("prePlacedGameObject/symbol").GetComponent<CustomUIObjectController>();
          uiSymbolController.SetupController(uiconfig.TreasureIcon[TreasureController.Winning_Index]);
          uiSymbolController.gameObject.transform.localPosition = uiconfig.TreasureInsertPosition;
          uiSymbolController.gameObject.transform.localScale = uiconfig.TreasureInsertScale;
          symbolCtrl.UpdateTreasureSymbol(insertSymbol);
        });
    }
  }
  
  protected virtual void LogAnalytic()
  {
    // The "v" value is Multiplier × Wager; for example, 5 × 100 gives "500".
    DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(
          ConfigManager.Analytics.GetCommonTrackingEvent( DorveRo.Analytics.TrackingCommon.TREASURE_CLICKED ), new Dictionary<string, string>() {
            { "v", (TreasureController.Trigger.Multiplier * TreasureController.Trigger.Wager).ToString() },
            { "st3", TreasureRarity[TreasureController.Winning_Index]}
            });
  }
  public IEnumerator ShowRewardingTreasure(GameObject originObject, bool shortVersion, decimal chips)
  {
    // Lets a caller supply the symbol to fly instead of the one remembered from
    // UpdateSymbolTextureForMultiplier.
    currentSymbolInsertSymbol = originObject;
    yield return ShowRewardingTreasure(shortVersion, chips);      
  }
  
  public IEnumerator ShowRewardingTreasure(bool shortVersion, decimal chips)
  {
    TriggeredReel = -9;
    TriggeredYPos = -9;
    //Analytics tracking
    LogAnalytic();

    if (currentSymbolInsertSymbol != null)
    {
      GameObject flySymbol = Instantiate(currentSymbolInsertSymbol);
      flySymbol.name = "MyFlyingTreasure";
      flySymbol.transform.parent = currentSymbolInsertSymbol.transform.parent;
      // The copy sits 160 units lower in local z than the original, at the same x and y.
      flySymbol.transform.localPosition = new Vector3( currentSymbolInsertSymbol.transform.localPosition.x, currentSymbolInsertSymbol.transform.localPosition.y, currentSymbolInsertSymbol.transform.localPosition.z - 160);
      flySymbol.transform.localScale = currentSymbolInsertSymbol.transform.localScale;
      CameraUtils.SetLayerRecursively(flySymbol, CommonConfig.LAYER_INDEX_EFFECTS);
      ObjectsToBeCleared.Add(flySymbol);
      FireballDooberFlyScript flyScript = flySymbol.AddComponent<FireballDooberFlyScript>();
      Transform prePlaceGameObject = currentSymbolInsertSymbol.transform.FindChild("prePlacedGameObject");
      Vector3 transformOffset = Vector3.zero;
      if (prePlaceGameObject != null)
      {
         transformOffset = prePlaceGameObject.transform.localPosition;
      }
      // The original is hidden, so only the flying copy is visible.
      currentSymbolInsertSymbol.SetActive(false);
      // The roll-up is started but not awaited. It runs alongside the flight, after its own 1.25s
      // delay.
      StartCoroutine(coShowWinRollUp(chips, shortVersion));
      TreasureHuntUIConfig uiconfig = TreasureController.GetUIConfig();
      // Winning_Index above 1 (Rare) gets the big burst.
      burstPrefab = TreasureController.Winning_Index > 1 ? uiconfig.BurstEffectBig : uiconfig.BurstEffectNormal;
      // Subtracting the child offset makes the visible symbol, rather than the copy's root, arrive
      // at the destination.
      yield return StartCoroutine(flyScript.MoveToPosition(flySymbol, symbolDestination - transformOffset, SymbolFlySpeed, burstPrefab, transformOffset, shortVersion, TreasureController.GetUIConfig().SFX));
    }
    yield return null;
  }
  
  protected IEnumerator coShowWinRollUp(decimal totalWin, bool shortVersion = false)
  {
    yield return new WaitForSeconds(1.25f);
    GameObject ChipWinPrefab = GameObjectUtils.InstantiateFromResourceBundle(ChipWinPrefabPath);
    // The widget grows from zero to full size over 0.1s with a BackOut ease.
    ChipWinPrefab.transform.localScale = Vector3.zero;
    GoTween grow = ChipWinPrefab.transform.scaleTo(.1f, new Vector3(1f, 1f, 1f));
    grow.easeType = GoEaseType.BackOut;
    grow.play();
    StartCoroutine(grow.waitForCompletion());
    RollUpTextField rText = ChipWinPrefab.GetComponent<RollUpTextField>();
    ChipWinPrefab.GetComponent<tk2dTextMesh>().color = ChipWonColor1;
    ChipWinPrefab.GetComponent<tk2dTextMesh>().color2 = ChipWonColor2;
    
    if (rText != null)
    {
      rText.transform.position = new Vector3(symbolDestination.x, symbolDestination.y, 0);
      GameObjectUtils.SetLayerRecursively(rText.gameObject, CommonConfig.LAYER_INDEX_TOPUI); //hack for UI rendering on top of titlebar
      
      rText.SetRollUpTarget(totalWin, shortVersion);
      rText.SetLerpTargetTime((decimal)TextRollingTime);

      rText.gameObject.SetActive(true);
      ObjectsToBeCleared.Add(rText.gameObject);
      if (shortVersion)
      {
        SoundManager.GetInstance().PlaySoundEffect(TreasureController.GetUIConfig().SFX.CountupShort);
      }
      else
      {
        SoundManager.GetInstance().PlaySoundEffect(TreasureController.GetUIConfig().SFX.CountupFull);
      }
      yield return new WaitForSeconds( (shortVersion ? TextIdleTime * .35f : TextRollingTime) + (TextIdleTime * 1.2f));
      // It is taken off the list before it is destroyed, so a later CancelEffects does not destroy
      // it again.
      ObjectsToBeCleared.Remove(rText.gameObject);
      Destroy(rText.gameObject);
      // Only the full version spawns 5 chip doobers and plays the extra chip sound.
      if (shortVersion == false)
      {
        
        EffectsManager.GetInstance().SpawnChipDoobers(new Vector3[] { symbolDestination }, 5);
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_med, .5f, 0f, false, true, null, null);
      }
      // The balance is refreshed only after the roll-up has been shown and removed.
      EventManager.OnBalancesUpdate(TreasureController.CurrentBalances);
      
      FTUE_Check();
    }    
  }

  public void CancelEffects()
  {
    // Stopping coroutines halts any flight or roll-up mid-way. The loop then destroys whatever
    // they had spawned.
    StopAllCoroutines();
    foreach (GameObject obj in ObjectsToBeCleared)
    {
      Destroy(obj);
    }
    ObjectsToBeCleared.Clear();
  }

  private void FTUE_Check()
  {
    if (!FTUE_checked)
    {
      // A missing key defaults to 1, so the introduction appears once. Saving 0 immediately stops
      // it from appearing in later sessions.
      if (PlayerPrefs.GetInt("TREASURE_FTUE", 1) == 1)
      {
        TreasureController.ShowIntroductionDialog(true);
        PlayerPrefs.SetInt("TREASURE_FTUE", 0);
        PlayerPrefs.Save();
      } 
      FTUE_checked = true;
    }
  }
  
  private void OnDestroy()
  {
    CancelEffects();
    // Unsubscribing keeps spin start from calling into a destroyed component.
    SlotsEventManager.SpinStart -= CancelEffects;
  }
}
