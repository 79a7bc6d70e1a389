/*
 * Wraps one adventure: it builds an AdventureQuestProgress from a server state DTO, subscribes to
 * that object's progress events, and mirrors the current node progress and completion flag. It
 * stages collected credits as a chip claim on the main view until a caller consumes them. It also
 * downloads and loads the adventure's asset bundle and shared prefabs, and nothing shows while
 * UIConfig is still null, so the dialog methods depend on LoadAssetsForView or LoadUIConfig having
 * run. Whether the intro was seen is kept in player prefs under a single key holding the adventure
 * id, and Dispose detaches the event handlers.
 */
using System;
using System.Collections.Generic;
using DorveRo.DI.Utils;
using DorveRo.Network.Models;
using UnityEngine;
using TraceProvider = System.Diagnostics.Trace;

using Environment = System.Environment;
using DorveRo.Promo.Utils;

public class AdventureQuest : IDisposable {
  private const string ADVENTURE_KEY            = "ACTIVE ADVENTURE";
  private const string BUNDLE_NAME              = "_meta/_adventurequest/adventure";
  private const string DIALOG_PATH              = "Prefabs/Dialog/AdventureQuestProgressDialog";
  private const string HELP_DIALOG              = "Prefabs/Dialog/AdventureHelpDialog";
  private const string CHARACTER_ROUNDEL        = "Prefabs/Dialog/BaseCharacterRoundel";
  private const string ACTIVE_NODE              = "Prefabs/Effects/NodeAnticipation";
  private const string NODE_COMPLETE            = "Prefabs/Effects/NodeActive";
  private const string COLLECTION_CELEBRATION   = "Prefabs/Effects/NodeAward";
  private const string ADVENTURE_COMPLETE       = "Prefabs/Effects/EndCelibration";

  /// <summary>
  /// Leaves AdventureProgress, NodeProgress and AdventureId unset, so StageCount, NodesInStage,
  /// IsJackpotGoal and GetAssetBundleName need InitializeFromAdventureState to run first.
  /// </summary>
  public AdventureQuest() {
    _prefs = new PlayerPrefsAdapter();
    IsComplete = false;
    _tracker = new AdventureAnalyticsTracker();
  }

  /// <summary>
  /// _prefs must be assigned before InitializeFromAdventureState because that call reads the stored
  /// intro key. MainView is set first because credit collection events call into it.
  /// </summary>
  public AdventureQuest(AdventureStateDTO state, IMainView main) {
    _prefs = new PlayerPrefsAdapter();
    MainView = main;
    IsComplete = state.Complete;
    InitializeFromAdventureState(state);
    _tracker = new AdventureAnalyticsTracker();
  }



  /// <summary>
  /// Both counts read straight from AdventureProgress, so they reflect the latest state or node
  /// update applied to it.
  /// </summary>
  public int StageCount {get { return AdventureProgress.TotalStages; }}
  public int NodesInStage {get {return AdventureProgress.TotalNodesInCurrentStage;}}

  public bool IsRepeatable {get; protected set;}
  public bool IsComplete {get; protected set;}
  public string AdventureId {get; protected set;}
  public DateTime EndDate {get; protected set;}
  public AdventureQuestProgress AdventureProgress {get; protected set;}
  public AdventureNodeProgress NodeProgress {get;protected set;}
  public AdventureQuestUIConfig UIConfig {get; protected set; }
  public IMainView MainView {get; protected set; }
 

  /// <summary>
  /// Hold the dismiss wrapper and collect action of the most recently shown progress dialog, so
  /// other code can invoke them through the two getters below.
  /// </summary>
  private Action _onProgressDialogClosedCallback;
  private Action _onProgressDialogCollectCallback;
  public Action StoredProgressDialogClosedCallback {get{ return _onProgressDialogClosedCallback; }}
  public Action StoreProgressDialogCollectCallback {get{ return _onProgressDialogCollectCallback; }}

  private IPlayerPrefsAdapter _prefs;
  private AdventureAnalyticsTracker _tracker;


  /// <summary>
  /// Static, so one readiness flag is shared by every AdventureQuest instance and is overwritten by
  /// whichever instance's asset callback fires last.
  /// </summary>
  private static bool _assetsAreReadyForView = false;
  
  public GameObject CharacterRoundel {get; protected set;}
  public GameObject ActiveNodeEffect {get; protected set;}
  public GameObject NodeCompleteEffect {get; protected set;}
  public GameObject NodeCollectionEffect {get; protected set;}
  public GameObject AdventureCompleteEffect {get; protected set;}
  /// <summary>
  /// Non-null only between OnCreditsCollected staging an amount and ConsumeStagedCredits clearing
  /// it.
  /// </summary>
  public long? CreditsToCollect {get; protected set;}

  public long? ClaimID {get; protected set;}
  public bool HasSeenIntroDialog {get;protected set;}

  public AdventureAnalyticsTracker Tracker {get {return _tracker;}}

  private bool _skipAssetCheck;

  /// <summary>
  /// Case-insensitive substring match, so a goal type such as "MegaJackpotHits" counts as a jackpot
  /// goal.
  /// </summary>
  public bool IsJackpotGoal {
    get {
      string goalTypeCompare = NodeProgress.GoalType.ToLowerInvariant();
      return goalTypeCompare.Contains("jackpot");
    }
  }

  public virtual bool AssetsReadyForView {
    get {return _assetsAreReadyForView;}
  }

  /// <summary>
  /// True only when the bundle is cached, currently loaded, and every view asset has arrived.
  /// </summary>
  public virtual bool Prepared {
    get {
      return Downloaded && AssetBundleManager.IsBundleLoaded(GetAssetBundleName()) && AssetsReadyForView;
    }
  }

  public virtual bool Downloaded {
    get {
      return AssetBundleManager.IsBundleCached(GetAssetBundleName());
    }
  }


  public virtual void InitializeFromAdventureState(AdventureStateDTO state) {
    
    SetProgressFromAdventureState(state);
    
    AdventureId = state.Id;
    EndDate = state.EndDateTime;
    
    NodeProgress = AdventureProgress.CurrentNodeProgress;

    // The stored id is compared case-insensitively, so a stored "Quest1" matches an AdventureId of
    // "quest1".
    HasSeenIntroDialog = _prefs.KeyExists(ADVENTURE_KEY) &&
      _prefs.GetString(ADVENTURE_KEY).ToLowerInvariant() == AdventureId.ToLowerInvariant();

    //make goal exception for large win ones because once you earn one of those goals, we do sent that
    //as the active achievement, hence if the node is already in progress, then it justifies the seen intro to never
    //have shown the init screen
    //but we want to because its the first time they've played
    //so this just fudges it
    if (!HasSeenIntroDialog) {
      // && binds tighter than ||, so either a node with accrued progress or a stage index above
      // zero marks the intro as seen.
      if (NodeProgress != null && NodeProgress.GoalAccrued > 0 || AdventureProgress != null && AdventureProgress.CurrentStageIndex > 0) {
        HasSeenIntroDialog = true;
      }
    }
  }

  public virtual void UpdateAdventureProgress(AdventureNodeProgressDTO progress){
    AdventureProgress.UpdateNodeProgress(progress);
  }

  /// <summary>
  /// Node progress is applied before any collect event, so a collect in the same message acts on
  /// the already updated node.
  /// </summary>
  public virtual void UpdateAdventure(AdventureCommonDTO common){

    if (common.PossibleNodeProgress != null) {
      UpdateAdventureProgress(common.PossibleNodeProgress);
    }
    
    if (common.PossibleCollect != null) {
      CollectProgress(common.PossibleCollect);
    }
  }

  public virtual void CollectProgress(AdventureCollectDTO collectionEvent){
    AdventureProgress.UpdateAdventureProgress(collectionEvent);
  }

  /// <summary>
  /// Only the first call creates the progress object and subscribes, and later calls update it in
  /// place, so each handler is attached exactly once.
  /// </summary>
  protected virtual void SetProgressFromAdventureState(AdventureStateDTO state) {
    if (AdventureProgress == null) {
      AdventureProgress = new AdventureQuestProgress(this, state);
      AdventureProgress.OnCreditsCollected += OnCreditsCollected;
      AdventureProgress.OnNodeComplete += OnNodeComplete;
      AdventureProgress.OnStageComplete += OnStageComplete;
      AdventureProgress.OnAdventureComplete += OnAdventureComplete;
      AdventureProgress.OnNodeAdvanced += OnNodeAdvanced;
    } else {
      AdventureProgress.UpdateAdventureState(state);
    }
  }

  /// <summary>
  /// Compares the incoming node with the one currently mirrored. NodeProgress is replaced only when
  /// the accrued amount changed, and both inner branches only write trace output.
  /// HasAccumlationToDisplay runs while NodeProgress still holds the old node.
  /// </summary>
  private void OnNodeAdvanced(AdventureNodeProgress progress) {
    if (progress.GoalAccrued != NodeProgress.GoalAccrued) {
      if (HasAccumlationToDisplay()) {
        TraceProvider.TraceInformation("SHOW PROGRESS IN THE ACCUMULATOR");
      } else if (progress.GoalAccrued == progress.GoalTarget) {
        TraceProvider.TraceInformation("SHOW PROGRESS IN THE ACCUMULATOR");
      }

      NodeProgress = progress;
    }

  }
  /// <summary>
  /// Idempotent, because repeated completion events leave the flag true.
  /// </summary>
  private void OnAdventureComplete() {
    if (!IsComplete) {
      IsComplete = true;
    }
  }

  private void OnStageComplete() {
    TraceProvider.TraceInformation("STAGE COMPLETE");
  }

  private void OnNodeComplete() {
    TraceProvider.TraceInformation("NODE COMPLETE");
  }
  
  /// <summary>
  /// Keeps the amount for ConsumeStagedCredits and the claim id returned by the main view.
  /// </summary>
  private void OnCreditsCollected(long collectedCredits) {
    CreditsToCollect = collectedCredits;
    ClaimID = MainView.AddChipClaim(collectedCredits);
  }

  /// <summary>
  /// Call this only after credits are staged, because casting a null long? throws
  /// InvalidOperationException. Clearing the value afterwards stops the same credits from being
  /// consumed twice.
  /// </summary>
  public long ConsumeStagedCredits() {
    long tmp = (long)CreditsToCollect;
    CreditsToCollect = null;
    return tmp;
  }

  /// <summary>
  /// Starts a download only if the adventure-specific bundle exists or the check is skipped.
  /// Otherwise it does nothing.
  /// </summary>
  public virtual void DownloadAdventureAssetBundle(){

    bool assetBundleIsAvailable = _skipAssetCheck ? true : 
      AssetBundleManager.DoesBundleExist(GetAssetBundleName());
      
    if (assetBundleIsAvailable){
      AssetBundleManager.StartBundleDownloadIfRequired(GetAssetBundleName(), false, false, false);
    }
  }

  /// <summary>
  /// Only detaches the five handlers attached in SetProgressFromAdventureState. AdventureProgress
  /// itself is kept.
  /// </summary>
  public void Dispose() {

    if (AdventureProgress != null) {
      AdventureProgress.OnCreditsCollected -= OnCreditsCollected;
      AdventureProgress.OnNodeComplete -= OnNodeComplete;
      AdventureProgress.OnStageComplete -= OnStageComplete;
      AdventureProgress.OnAdventureComplete -= OnAdventureComplete;
      AdventureProgress.OnNodeAdvanced -= OnNodeAdvanced;
    }
  }

  
  public virtual string GetAdventureAssetBundleName() {
    return BUNDLE_NAME;
  }

  /// <summary>
  /// Keeps the text before the first underscore and lowercases it, so "Summer2_SegB" gives
  /// "_quests/summer2". An id without an underscore is used whole.
  /// </summary>
  public virtual string GetAssetBundleName() {
    string bundleName = AdventureId;
    if (bundleName.Contains("_")) {
      TraceProvider.TraceInformation("ADVENTURE ID {0} HAS SEGMENTATION, STRIP OUT SEGMENT ID", AdventureId);
      //iron out segmentation for bundle requests
      int enderPosition = bundleName.IndexOf('_');
      bundleName = bundleName.Substring(0, enderPosition);
    }
    string id = bundleName;
    string bundle = "_quests/" + id.ToLower();
    TraceProvider.TraceInformation("BUNDLE ID :: >>>> {0}, will return as ==== {1}", id, bundle);
    return bundle;
  }

  /// <summary>
  /// Case-insensitive match against six fixed spellings of the 5x and 10x win goals. Any other
  /// value, including an empty string, returns false.
  /// </summary>
  public bool IsLargeWinGoal(string goal) {
    bool isGoal = false;
    switch(goal.ToLowerInvariant()) {
      case "get10xwins":
      case "10xwins":
      case "x10wins":
      case "get5xwins":
      case "5xwins":
      case "x5wins":
        isGoal = true;
      break;
    }

    return isGoal;
  }

  /// <summary>
  /// Passes the callback's value through only once the config and all five prefabs are non-null.
  /// Until then it returns false, so the shared flag cannot turn true early.
  /// </summary>
  private bool CheckForAssets(bool value) {
    if (UIConfig != null && CharacterRoundel != null && 
        ActiveNodeEffect != null && NodeCompleteEffect != null && NodeCollectionEffect != null 
        && AdventureCompleteEffect != null) {
          return value;
    }

    return false;
  }

  /// <summary>
  /// LoadUIConfig also invokes this delegate, so it relies on LoadAssetsForView having assigned it
  /// first.
  /// </summary>
  Action<bool> onAssetsPrepared;
  /// <summary>
  /// Requests six assets asynchronously: the UI config comes from the adventure-specific bundle and
  /// the five prefabs from the shared BUNDLE_NAME bundle. Callbacks may arrive in any order. Each
  /// one stores its asset and re-evaluates readiness, so the flag becomes true only when the last
  /// asset lands. A null result is ignored and leaves the flag unchanged.
  /// </summary>
  public virtual void LoadAssetsForView() {
    bool assetBundleIsAvailable = _skipAssetCheck ? true : 
      AssetBundleManager.DoesBundleExist(GetAssetBundleName());

    onAssetsPrepared = delegate(bool value) {
     _assetsAreReadyForView = CheckForAssets(value);
    };

    if (assetBundleIsAvailable){
      string specificBundle = GetAssetBundleName();
      string configAsset = "questUIConfig";
      AssetBundleManager.AssetLoadedCallback<AdventureQuestUIConfig> configLoaded = delegate(AdventureQuestUIConfig config) {
        if (config != null) {
          UIConfig = config;
          onAssetsPrepared(true);
        }
      };

      AssetBundleManager.GetAssetFromBundle<AdventureQuestUIConfig>(specificBundle, configAsset, configLoaded, true, false, true, true);

      AssetBundleManager.AssetLoadedCallback<GameObject> characterRoundelLoaded = delegate(GameObject gameObject) {
        if (gameObject != null) {
          CharacterRoundel = gameObject;
          onAssetsPrepared(true);
        }
      };

      AssetBundleManager.GetAssetFromBundle<GameObject>(BUNDLE_NAME, CHARACTER_ROUNDEL, characterRoundelLoaded, true, false, true, true);


      AssetBundleManager.AssetLoadedCallback<GameObject> activeNodeLoaded = delegate(GameObject gameObject) {
        if (gameObject != null) {
          ActiveNodeEffect = gameObject;
          onAssetsPrepared(true);
        }
      };

      AssetBundleManager.GetAssetFromBundle<GameObject>(BUNDLE_NAME, ACTIVE_NODE, activeNodeLoaded, true, false, true, true);


      AssetBundleManager.AssetLoadedCallback<GameObject> nodeCompleteLoaded = delegate(GameObject gameObject) {
        if (gameObject != null) {
          NodeCompleteEffect = gameObject;
          onAssetsPrepared(true);
        }
      };

      AssetBundleManager.GetAssetFromBundle<GameObject>(BUNDLE_NAME, NODE_COMPLETE, nodeCompleteLoaded, true, false, true, true);

      AssetBundleManager.AssetLoadedCallback<GameObject> celebrationLoaded = delegate(GameObject gameObject) {
        if (gameObject != null) {
          NodeCollectionEffect = gameObject;
          onAssetsPrepared(true);
        }
      };

      AssetBundleManager.GetAssetFromBundle<GameObject>(BUNDLE_NAME, COLLECTION_CELEBRATION, celebrationLoaded, true, false, true, true);

      AssetBundleManager.AssetLoadedCallback<GameObject> completeLoaded = delegate(GameObject gameObject) {
        if (gameObject != null) {
          AdventureCompleteEffect = gameObject;
          onAssetsPrepared(true);
        }
      };

      AssetBundleManager.GetAssetFromBundle<GameObject>(BUNDLE_NAME, ADVENTURE_COMPLETE, completeLoaded, true, false, true, true);
    }
  }

  /// <summary>
  /// Coroutine that requests only the UI config and yields one frame at a time for as long as
  /// UIConfig stays null.
  /// </summary>
  public virtual System.Collections.IEnumerator LoadUIConfig() {
    string specificBundle = GetAssetBundleName();
    string configAsset = "questUIConfig";
    AssetBundleManager.AssetLoadedCallback<AdventureQuestUIConfig> configLoaded = delegate(AdventureQuestUIConfig config) {
      if (config != null) {
        UIConfig = config;
        onAssetsPrepared(true);
      }
    };

    AssetBundleManager.GetAssetFromBundle<AdventureQuestUIConfig>(specificBundle, configAsset, configLoaded, true, false, true, true);

    while(UIConfig == null) {
      yield return null;
    }

    if(UIConfig != null) {
      yield return null;
    }
  }

  public virtual string GetAccumulatorAssetPath() {
    return "prefabs/accumulator/BaseQuestAccumulator";
  }

  public virtual void ShowIntroductionDialog() {
    ShowProgressDialog();
  }

  /// <summary>
  /// Does nothing while UIConfig is null. On dismissal the wrapper re-checks the suppressed global
  /// event queue and restores GUI input before calling onClose. The prefab at DIALOG_PATH must
  /// produce an AdventureQuestProgressDialog, or the cast throws InvalidCastException.
  /// </summary>
  public virtual void ShowProgressDialog(Action onClose = null, Action onCollect = null, bool checkForAutoDismiss = false) {
    if (UIConfig != null && UIConfig is AdventureQuestUIConfig) {
      string bundleName = BUNDLE_NAME;
      string dialogPath = DIALOG_PATH;

      Action dismissedCallback = delegate() {
        GlobalEventManager.GetInstance().CheckSupressQueue();
        if(!GuiWidgetManager.GetInstance().IsInputEnabled()) {
          GuiWidgetManager.GetInstance().EnableInput(true);
        }

        if(onClose != null) {
          onClose();
        }
      };

      _onProgressDialogClosedCallback = dismissedCallback;
      _onProgressDialogCollectCallback = onCollect;

      Action<Dialog> onCreated = delegate(Dialog dialog) {
        AdventureQuestProgressDialog questDialog = (AdventureQuestProgressDialog)dialog;
        questDialog.RegisterCompletionAction(onCollect);
        questDialog.SetUpDialog(this, UIConfig);
        questDialog.SetDismissedCallback(dismissedCallback);

        if ( checkForAutoDismiss ) {
          AdventureQuestController qc = SlotsMetaControllers.GetInstance().AdventureController;
          // Runs the controller's auto-dismiss coroutine on the dialog itself rather than on this
          // plain class, because this class has no StartCoroutine of its own.
          questDialog.StartCoroutine(qc.AutoDismissDialog(this));
        }
      };

      DialogManager.GetInstance().ShowDialogInAssetBundle(
          bundleName,
          dialogPath,
          onCreated);
    }
  }


  /// <summary>
  /// Reuses the progress dialog prefab but forces its completion view. No collect action is
  /// registered, and the stored collect callback keeps its previous value.
  /// </summary>
  public virtual void ShowAdventureComplete(Action onClose = null, Action onOpen = null) {
    if (UIConfig != null && UIConfig is AdventureQuestUIConfig) {
      string bundleName = BUNDLE_NAME;
      string dialogPath = DIALOG_PATH;

      Action dismissedCallback = delegate() {
        GlobalEventManager.GetInstance().CheckSupressQueue();
        if(!GuiWidgetManager.GetInstance().IsInputEnabled()) {
          GuiWidgetManager.GetInstance().EnableInput(true);
        }

        if(onClose != null) {
          onClose();
        }
      };

      _onProgressDialogClosedCallback = dismissedCallback;

      Action<Dialog> onCreated = delegate(Dialog dialog) {
        AdventureQuestProgressDialog questDialog = (AdventureQuestProgressDialog)dialog;
        questDialog.OverrideShowCompletion(true);
        questDialog.SetUpDialog(this, UIConfig);
        questDialog.SetDismissedCallback(dismissedCallback);
      };

      DialogManager.GetInstance().ShowDialogInAssetBundle(
          bundleName,
          dialogPath,
          onCreated);
    }
  }

  /// <summary>
  /// Unlike the progress dialogs, this one does not store its dismiss wrapper in the shared
  /// callback fields.
  /// </summary>
  public virtual void ShowHelpDialog(Action onClose = null) {
    if (UIConfig != null && UIConfig is AdventureQuestUIConfig) {
      string bundleName = BUNDLE_NAME;
      string dialogPath = HELP_DIALOG;

      Action dismissedCallback = delegate() {
        GlobalEventManager.GetInstance().CheckSupressQueue();
        if(!GuiWidgetManager.GetInstance().IsInputEnabled()) {
          GuiWidgetManager.GetInstance().EnableInput(true);
        }

        if(onClose != null) {
          onClose();
        }
      };

      Action<Dialog> onCreated = delegate(Dialog dialog) {
        AdventureHelpDialog questDialog = (AdventureHelpDialog)dialog;
        questDialog.SetUpDialog(UIConfig.HelpConfig);
        questDialog.SetDismissedCallback(dismissedCallback);
      };

      DialogManager.GetInstance().ShowDialogInAssetBundle(
          bundleName,
          dialogPath,
          onCreated);
    }
  }

  /// <summary>
  /// Same behaviour as ShowProgressDialog, forwarding all three arguments.
  /// </summary>
  public virtual void ShowCompletionDialog(Action onClose = null, Action onCollect = null, bool checkForAutoDismiss = false) {
    ShowProgressDialog(onClose, onCollect, checkForAutoDismiss);
  }

  /// <summary>
  /// Persists the choice so that a later InitializeFromAdventureState for the same id reads it
  /// back. Passing false deletes the key, which clears it for every adventure.
  /// </summary>
  public virtual void SetSeenIntro(bool value) {

    if (value) {
      _prefs.SetString(ADVENTURE_KEY, AdventureId);
    } else {
      _prefs.DeleteKey(ADVENTURE_KEY);
    }

    HasSeenIntroDialog = value;
  }

  static Dictionary<string, int> fvg;

  /// <summary>
  /// Splits the node goal into bar steps of target times TriggerAccumulatorBarFrequency. For
  /// example, a target of 20 at 0.25 gives steps of 5, so an accrued value of 10 returns true and
  /// 12 returns false. The step count is rounded, and a result of 0 is raised to 1 to avoid modulo
  /// by zero.
  /// </summary>
  public virtual bool HasAccumlationToDisplay(int currentAccumulation = -1) {
    if (IsComplete || UIConfig == null) {
      return false;
    }

    int target = Convert.ToInt32(NodeProgress.GoalTarget);
    int accumulation = Convert.ToInt32(target * UIConfig.TriggerAccumulatorBarFrequency);
    if (accumulation == 0) {
      accumulation = 1;
    }

    int accrued = Convert.ToInt32(NodeProgress.GoalAccrued);
    // A caller passing the same accrued value it already displayed gets false, since there is
    // nothing new to show.
    if (currentAccumulation != -1 && currentAccumulation == accrued) {
      return false;
    }

    // Targets of 5 or more use the step rule below. Smaller targets return true only when the
    // caller's value is below the accrued value, so the default -1 always gives false for them.
    if (NodeProgress.GoalTarget >= 5) {
      float milestoneChecker = target/(float)accumulation;
      int curMilestone = 0;
      // Finds the highest milestone index whose start does not exceed currentAccumulation. This,
      // like shouldAccumulate, feeds only the trace output.
      for (int i = 0; i < milestoneChecker; i++) {
        int milestoneToCheck = i * accumulation;
        if(currentAccumulation != -1 && currentAccumulation >= milestoneToCheck) {
          curMilestone = i;
        }
      }
      int curIteratedMilestone = accumulation * curMilestone;
      TraceProvider.TraceInformation("CURRENT MILESTONE {0}", curIteratedMilestone);
      bool shouldAccumulate = currentAccumulation != -1 && currentAccumulation >= accumulation;
      TraceProvider.TraceInformation("SHOULD PROBABLY ACCUMULATE ? {0}", shouldAccumulate);
      // Zero accrued returns false, because 0 % accumulation would otherwise report a step
      // boundary.
      bool shouldCheckNew = accrued > 0 ?  accrued % accumulation == 0 : false;
      TraceProvider.TraceInformation("TARGET {0} AMOUNT {1} ACCRUED {2} SHOULD ACCUMULATE ? {3}", target, accumulation, accrued, shouldCheckNew);
      return shouldCheckNew;
    } else {
      bool shouldAccumulate = currentAccumulation != -1 && currentAccumulation < accrued;
      return shouldAccumulate;
    }
  }
}
