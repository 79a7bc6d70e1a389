/*
 * Shows an adventure's stage cards, node progress, goal text and countdown, and plays one queued
 * animation sequence after the dialog has animated in. SetUpDialog reads the AdventureQuest
 * progress and the UI config, fills the texts and progress bar, snaps the card strip to a stage,
 * and stores one coroutine (node completion, stage completion, adventure completion or
 * introduction) in _animationCoroutine, which OnAnimateInComplete later starts. These sequences
 * chain smaller coroutines: trail effects tweened between node transforms, character roundel
 * dialogs, collection effects that wait on a callback, and scrolls of the card container by
 * multiples of CARD_OFFSET. Help and close buttons are hidden while a sequence is queued and shown
 * again at its end. Stage and node objects are found by the names "Stage_{n}" and "Nodes/Node_{n}"
 * under the card container, and effect children are named so later cleanup can find them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using EvvaRel.Audio;

public class AdventureQuestProgressDialog : SliderDialog {

  /// <summary>
  /// Stage the dialog centres on, set in SetUpDialog; when the adventure is in its complete state
  /// it is the last configured stage, and a null stage index becomes 0.
  /// </summary>
  private int                     _stageIndex;
  private Transform               _cardsContainer;
  private Transform               _characterRoundel;
  private ScalingButton           _helpButton;
  private ScalingButton           _closeButton;
  private tk2dTextMesh            _adventureTimer;
  private tk2dTextMesh            _headerText;
  private tk2dTextMesh            _stageText;
  private tk2dTextMesh            _itemText;
  private tk2dTextMesh            _itemCountText;
  private ProgressBarController   _progressBar;
  /// <summary>
  /// Sequence chosen by SetUpDialog; it is only created there and not started until
  /// OnAnimateInComplete. Null means nothing to play, so the help and close buttons stay visible.
  /// </summary>
  private IEnumerator             _animationCoroutine;
  private bool                    _animatingCompletionRoutinesComplete = false;

  public        int                                 NodeIndex;
  public        AdventureQuest                      Adventure         { get; protected set; }
  public        AdventureQuestUIConfig              UIConfig          { get; protected set; }
  public        AdventureQuestCharacterRoundel      CharacterRoundel  { get; protected set; }
  /// <summary>
  /// Run by DisplayNodeCompletionEffect after a collection effect finishes, and only on calls made
  /// with collection enabled.
  /// </summary>
  public        Action                              CompletionEffectAction { get; protected set; }
  public        bool                                HasBeenBuilt      { get; protected set; }
  /// <summary>
  /// When no credits are staged and the intro has been seen, makes SetUpDialog replay the whole
  /// completion sequence without collecting anything.
  /// </summary>
  public        bool                                ShowAdventureCompletion { get; protected set; }

  /// <summary>
  /// Replaces the card list and keeps left/right buttons off; HasBeenBuilt goes true on the first
  /// call and stays true.
  /// </summary>
  public void UpdateCards(List<GameObject> newCards) {
    shouldCreateLeftRightButtons = false;
    cards = newCards;

    if (!HasBeenBuilt) {
      HasBeenBuilt = true;
    }
  }

  public void RegisterCompletionAction(Action completionAction) {
    CompletionEffectAction = completionAction;
  }

  public void OverrideShowCompletion(bool value) {
    ShowAdventureCompletion = value;
  }

  /// <summary>
  /// Caches child components by fixed hierarchy paths, so renaming or moving any of these children
  /// in the prefab breaks the lookups below. The mask insets and flags are assigned before
  /// base.Awake is called, so they are in place during the base initialisation.
  /// </summary>
  protected override void Awake() {
    //called only when object is first loaded
    HasBeenBuilt = false;
    shouldCreateLeftRightButtons = false;
    bSliderUpdated = true;

    leftMaskInset   = -50.0f;
    rightMaskInset  = -50.0f;
    topMaskInset    = -15.0f;
    bottomMaskInset = -15.0f;

    _adventureTimer = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/TimerAlertBanner/AlertCountText").GetComponent<tk2dTextMesh>();
    _headerText     = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/QuestProgress/ItemText/NP-itemDescription").GetComponent<tk2dTextMesh>();
    _stageText      = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/QuestProgress/ItemText/NP-stageDescription").GetComponent<tk2dTextMesh>();
    _progressBar    = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/QuestProgress/ProgressBar").GetComponent<ProgressBarController>();
    _itemText       = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/QuestProgress/ProgressBar/ProgressText/ProgressText").GetComponent<tk2dTextMesh>();
    _itemCountText  = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/QuestProgress/ProgressBar/ProgressText/AmountText").GetComponent<tk2dTextMesh>();

    // FindChild returns null when the path is missing; most helpers below check _cardsContainer
    // for null before using it.
    _cardsContainer   = transform.FindChild("Body/Cards/anchor/ui");
    _characterRoundel = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/CharacterContainer").transform;

    Transform helpContainer = transform.FindChild("Body/QuestProgress/HelpButton");
    _helpButton             = helpContainer != null ? helpContainer.GetComponent<ScalingButton>() : null;
    // Pressing help runs GetHelp, which hands this dialog over to the adventure's help dialog.
    _helpButton.ButtonPressedEvent += GetHelp;

    Transform closeContainer  = transform.FindChild("Body/NP-closeButton");
    _closeButton              = closeContainer != null ? closeContainer.GetComponent<ScalingButton>() : null;

    base.Awake();
  }

  /// <summary>
  /// Does nothing until SetUpDialog has set Adventure. The reopen closure reads
  /// AdventureController.CurrentAdventure when it runs, not when it is built, so it reopens the
  /// progress dialog of whatever adventure is current at that moment, passing the stored close and
  /// collect callbacks and false.
  /// </summary>
  private void GetHelp(BaseButton button) {
    if (Adventure != null) {
      // Cleared before the hand-off; the reopen closure supplies the stored close and collect
      // callbacks to the progress dialog it opens.
      dismissedCallback = null;
      Action reopenProgressDialog = () => {
        Action storedCloseCallback  = SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventure.StoredProgressDialogClosedCallback;
        Action storedCollectCallback = SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventure.StoreProgressDialogCollectCallback;
        SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventure.ShowProgressDialog(storedCloseCallback,storedCollectCallback,false);
      };
      Adventure.ShowHelpDialog(reopenProgressDialog);
    }
  }

  /// <summary>
  /// Must run before animate-in completes, because OnAnimateInComplete only starts whatever this
  /// method stored. Expects a non-null adventure and config with at least one stage.
  /// </summary>
  public void SetUpDialog(AdventureQuest adventure, AdventureQuestUIConfig config) {

    Adventure       = adventure;
    UIConfig        = config;
    CARD_OFFSET     = UIConfig.ScrollConfig.CardOffset;

    // In the complete state both indices come from the config: with 3 stages and 5 nodes in the
    // last one, stageIndex is 2 and nodeIndex is 4.
    int? stageIndex = !adventure.AdventureProgress.IsInCompleteState ? adventure.AdventureProgress.CurrentStageIndex : UIConfig.StageConfigs.Length - 1;
    int? nodeIndex  = !adventure.AdventureProgress.IsInCompleteState ? adventure.AdventureProgress.CurrentNodeIndex : UIConfig.StageConfigs[UIConfig.StageConfigs.Length - 1].NodeConfigs.Length - 1;

    UIConfig.Apply(transform, stageIndex, nodeIndex);
    _stageIndex       = stageIndex.HasValue ? stageIndex.Value : 0;
    // The card position starts at the current stage and is moved by the branch chosen below.
    int cardsPosition = _stageIndex;

    UpdateFormattedAdventureTimer(SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventureTimeLeftString());
    UpdateHeaderText();
    UpdateStageText();
    UpdateProgressText();
    SetProgressBar();

    bool isFinalAnimation =   false;

    // Branch order: staged credits pick a completion sequence; otherwise an unseen intro plays;
    // otherwise ShowAdventureCompletion replays the full completion; otherwise no sequence is
    // queued.
    if (Adventure.CreditsToCollect.HasValue) {
      // True for any node index above 0, that is, progress past the stage's first node.
      bool isLastStage    = nodeIndex.HasValue && nodeIndex.Value > 0;
      bool isComplete     = Adventure.IsComplete;

      // When the displayed node is ahead of NodeProgress.NodeIndex it is pulled back to that
      // value, e.g. 2 versus 1 becomes 1; both branches then play node completion from nodeIndex.
      if (isLastStage && !isComplete) {
        if (Adventure.NodeProgress.NodeIndex < nodeIndex.Value) {
          Trace.TraceInformation("NodeIndex is nullable and Greater Than Adventure.NodeProgres.NodeIndex");
          Trace.TraceInformation("NodeIndex {0} Adventure.NodeProgres.NodeIndex {1}", nodeIndex.Value, Adventure.NodeProgress.NodeIndex);
          nodeIndex         = Adventure.NodeProgress.NodeIndex;
          //There is some offset discrepancy between current adventure data and last progress displayed, set the node to the current adventure data node and play node completion
          _animationCoroutine = PlayNodeCompletion(nodeIndex);

        } else {
          Trace.TraceInformation("NodeIndex is nullable and less than or equal to Adventure.NodeProgres.NodeIndex");
          Trace.TraceInformation("NodeIndex {0} Adventure.NodeProgres.NodeIndex {1}", nodeIndex.Value, Adventure.NodeProgress.NodeIndex);
          _animationCoroutine = PlayNodeCompletion(nodeIndex);
        }
      } else if ((isLastStage && isComplete) || (!isLastStage && isComplete)) {
        _animationCoroutine = PlayAdventureComplete();
        cardsPosition       = 0;
        isFinalAnimation    = true;
      } else {
        _animationCoroutine = PlayStageCompletion();
        // Node 0 of a new stage means the previous stage just finished: for stage 2 the cards snap
        // to stage 1, and PlayStageCompletion later scrolls forward to 2.
        cardsPosition--;
      }

    } else if (!Adventure.HasSeenIntroDialog) {
      // Marked before the intro plays rather than when it ends.
      Adventure.SetSeenIntro(true); // We're just sending this to mark it seen regardless of completion

      _animationCoroutine = PlayIntroduction();

    } else if (ShowAdventureCompletion) {
      _animationCoroutine = PlayAdventureComplete(true);
      cardsPosition       = 0;
      isFinalAnimation    = true;
    }

    // The snap is instant; the full-completion branches skip stage effects and completed-node
    // setup because their sequences walk every stage from 0 themselves.
    SnapToCardPosition(cardsPosition, UIConfig);
    if (!isFinalAnimation) {
      SetStageEffects(cardsPosition);
      SetUpCompletedNodes(cardsPosition);
    }

    // With nothing to animate and the adventure unfinished, the current node gets its active
    // marker now; the sequences place it themselves when they finish.
    if (_animationCoroutine == null && !Adventure.IsComplete) {
      SetActiveTargetNode(cardsPosition);
    }

    // Hidden only while a sequence is queued; each sequence re-enables both buttons at its end
    // (stage completion does so through PlayIntroduction).
    if (_animationCoroutine != null) {
      _helpButton.gameObject.SetActive(false);
      _closeButton.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Adopts a new card offset when one is given and differs, then scrolls (animated) to the stage
  /// through NewPageActive.
  /// </summary>
  public void UpdateCardPosition(int stageIndex, float? offset) {
    if (offset.HasValue && CARD_OFFSET != offset.Value) {
      CARD_OFFSET = offset.Value;
    }
    NewPageActive(stageIndex);
  }

  /// <summary>
  /// With the dialog set up, it uses the cached container and CARD_OFFSET; before that, it falls
  /// back to the passed config and looks the container up by path. Stage 2 with an offset of 400
  /// puts the strip at x = -800.
  /// </summary>
  public void SnapToCardPosition(int stageIndex, AdventureQuestUIConfig config = null) {
    if (UIConfig != null && UIConfig.ScrollConfig != null && _cardsContainer != null) {
      Vector3 newPos  = new Vector3(stageIndex * -CARD_OFFSET, 0.0f, 0.0f);
      _cardsContainer.localPosition = newPos;
    } else if (config != null && config.ScrollConfig != null) {
      Transform container = transform.FindChild("Body/Cards/anchor/ui");
      Vector3 newPos  = new Vector3(stageIndex * -config.ScrollConfig.CardOffset, 0.0f, 0.0f);
      container.localPosition = newPos;
    }
  }

  /// <summary>
  /// Decorates nodes 0 to finalNode-1 of a stage as done. finalNode is the current node, one less
  /// while credits are staged (that node is animated later), every node when the adventure is
  /// complete, or the explicit nodeIndex. E.g. current node 3 with credits staged marks nodes 0 and
  /// 1.
  /// </summary>
  private void SetUpCompletedNodes(int stageIndex, int? nodeIndex = null) {
    if (UIConfig != null && _cardsContainer != null && Adventure != null) {
      AdventureQuestUIStageConfig stageConfig = UIConfig.StageConfigs[stageIndex];
      AdventureQuestProgress progress         = Adventure.AdventureProgress;
      bool readyToCollect                     = Adventure.CreditsToCollect.HasValue;

      int finalNode         = readyToCollect ? progress.CurrentNodeIndex - 1 : progress.CurrentNodeIndex;

      if (Adventure.IsComplete) {
        finalNode     = stageConfig.NodeConfigs.Length;
      }

      finalNode = nodeIndex.HasValue ? nodeIndex.Value : finalNode;

      GameObject stageContainer = GetStageContainer(stageIndex);
      for (int loop = 0; loop < finalNode; loop++) {
        AdventureQuestUINodeConfig nodeConfig = stageConfig.NodeConfigs[loop];

        GameObject nodeContainer            = GetNode(stageContainer, loop);
        // A node with no children has not been decorated yet, so the complete effect is added
        // once; nodes that already hold effects only get their art swapped.
        bool nodeComplete                   = nodeContainer.transform.childCount < 1;

        if (nodeComplete) {
          GameObject nodeTrailPrefab        = CreateNodeCompleteEffectPrefab(nodeConfig, nodeContainer.transform);

          if (nodeTrailPrefab == null) {
            Trace.TraceWarning("There was a problem generating the node complete effect on STAGE {0} NODE {1}", stageIndex, loop);
          }
        }
        SwapNodeArt(nodeContainer, nodeConfig);
      }
    }
  }

  /// <summary>
  /// Places the active-effect prefab on the target node, the current node unless one is given, and
  /// starts the NodeIdle sound. A negative index resolves to Node_0 through GetNode.
  /// </summary>
  private void SetActiveTargetNode(int stageIndex, int? nodeIndex = null) {
    if (UIConfig != null && _cardsContainer != null && Adventure != null) {
      AdventureQuestProgress progress     = Adventure.AdventureProgress;
      int finalNode                       = !nodeIndex.HasValue ? progress.CurrentNodeIndex : nodeIndex.Value;
      GameObject stageContainer           = GetStageContainer(stageIndex);
      GameObject nodeContainer            = GetNode(stageContainer, finalNode);
      GameObject nodeActiveTargetPrefab   = CreateNodeActiveEffectPrefab(nodeContainer.transform);

      if (nodeActiveTargetPrefab != null) {
        // ClearEffectsInStage searches for exactly this "{node}_Active_Effect" name when removing
        // the marker.
        nodeActiveTargetPrefab.name       = string.Format("{0}_Active_Effect", nodeContainer.name);
        SoundManager.GetInstance().PlaySoundEffect(UIConfig.AudioConfig.NodeIdle, 0.5f, false);
      }
    }
  }

  /// <summary>
  /// Indices outside the configured stages are ignored. The "{stage}_Effects" name is what
  /// ClearEffectsInStage removes, and the stage clip started here is stopped by name in
  /// coAnimateOut and OnAnimateOutComplete.
  /// </summary>
  private void SetStageEffects(int stageIndex) {
    if (stageIndex > -1 && UIConfig != null && stageIndex < UIConfig.StageConfigs.Length) {
      AdventureQuestUIStageConfig config  = UIConfig.StageConfigs[stageIndex];
      GameObject stageContainer           = GetStageContainer(stageIndex);

      if (stageContainer != null && config.StageEffectPrefab.go != null) {
        string effectContainerName        = string.Format("{0}_Effects", stageContainer.name);
        GameObject stageEffectPrefab      = GameObject.Instantiate(config.StageEffectPrefab.go);
        stageEffectPrefab.transform.SetParent(stageContainer.transform, false);
        stageEffectPrefab.name            = effectContainerName;
      }
      SoundManager soundManager           = SoundManager.GetInstance();
      AdventureQuestAudioConfig uiConfig  = UIConfig.AudioConfig != null ? UIConfig.AudioConfig : null;
      // Audio plays only when the audio config has a non-null clip at this stage's index.
      bool playStageAudio                 = uiConfig != null && uiConfig.StageAudio.Length > stageIndex && uiConfig.StageAudio[stageIndex] != null;
      if (soundManager != null && playStageAudio) {
        soundManager.PlaySoundEffect(uiConfig.StageAudio[stageIndex], 0.5f, true);
      }
    }
  }

  private void SetDialog(AdventureQuestCharacterRoundel roundel,  string dialog) {
    roundel.SetText(dialog);
  }

  /// <summary>
  /// Scrolls with animation instead of snapping; needs UIConfig set for the scroll duration.
  /// </summary>
  protected override void NewPageActive(int pageNumber) {
    if (_cardsContainer != null) {
      Vector3 newPosition = new Vector3(pageNumber * -CARD_OFFSET, 0.0f, 0.0f);
      StartCoroutine(ScrollToPosition(_cardsContainer, newPosition, UIConfig.ScrollConfig.ScrollDuration));
    }
  }

  /// <summary>
  /// Linear interpolation from the position at the start. Time advances by Time.fixedDeltaTime per
  /// frame, not real frame time, so a 0.5 duration with a 0.02 fixed step takes 25 frames whatever
  /// the frame rate. The final assignment lands exactly on the target, since the last step stays
  /// below 1; a zero duration skips the loop and jumps directly.
  /// </summary>
  private IEnumerator ScrollToPosition(Transform scroller, Vector3 newPosition, float duration) {
    float elapsedtime  = 0.0f;
    Vector3 startPosition   = scroller.localPosition;

    while(elapsedtime < duration) {
      float step        = (elapsedtime/duration);
      scroller.localPosition  = Vector3.Lerp(startPosition, newPosition, step);
      elapsedtime       += Time.fixedDeltaTime;
      yield return null;
    }
    if (scroller.localPosition != newPosition) {
      scroller.localPosition = newPosition;
    }
    yield return null;
  }

  /// <summary>
  /// A past end date wins over the other checks; a missing controller or current adventure shows
  /// the expired text; otherwise the caller's time string follows "ENDS IN:". Runs every frame from
  /// Update.
  /// </summary>
  private void UpdateFormattedAdventureTimer(string timeLeft) {
    string formattedTimer = string.Format("ENDS IN: {0}", timeLeft);
    DateTime now          = DateTime.UtcNow;
    if (Adventure.EndDate < now) {
      formattedTimer      = "ADVENTURE FINISHED";
    } else if (SlotsMetaControllers.GetInstance().AdventureController == null
      ||  SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventure == null) {
      formattedTimer      = "ADVENTURE EXPIRED";
    }
    _adventureTimer.SetText(formattedTimer);
  }

  private void UpdateHeaderText() {
    AdventureQuestProgress progress = Adventure.AdventureProgress;

    // In the complete state no node progress is read, and the header is the fixed completion text.
    string goal           = !progress.IsInCompleteState ? progress.CurrentNodeProgress.GoalType : string.Empty;
    long target           = !progress.IsInCompleteState ? progress.CurrentNodeProgress.GoalTarget : 0;
    int minimumBet        = !progress.IsInCompleteState ? progress.CurrentNodeProgress.MinimumWager : 0;
    string formattedString  = !progress.IsInCompleteState ? GetHeaderString(goal, target, minimumBet) : "ADVENTURE COMPLETE";
    _headerText.SetText(formattedString);
  }

  private void UpdateStageText() {
    AdventureQuestProgress progress   = Adventure.AdventureProgress;
    // Stage numbers are shown one-based; in the complete state both numbers equal the configured
    // stage count, e.g. "STAGE 3 OF 3".
    int currentStage  = !progress.IsInCompleteState ? progress.CurrentStageIndex + 1: UIConfig.StageConfigs.Length;
    int totalStages   = !progress.IsInCompleteState ? Adventure.AdventureProgress.TotalStages : UIConfig.StageConfigs.Length;
    string formattedString    = string.Format("STAGE {0} OF {1}", currentStage, totalStages);
    _stageText.SetText(formattedString);
  }

  /// <summary>
  /// Builds "verb target object", adding " BETTING bet+" when minimumBet is above 0. A target of 0
  /// leaves its slot empty, so the verb and object are separated by two spaces; e.g. "dospins" with
  /// target 50 gives "SPIN", the formatted 50, then "TIMES".
  /// </summary>
  private string GetHeaderString(string goal, long target, int minimumBet) {
    string verb     = string.Empty;
    string obj      = string.Empty;
    string goalString   = string.Empty;
    string betString    = string.Empty;

    var extractedItems  = ExtractVerbAndObjectFromGoalType(goal);
    verb                = extractedItems.Key;
    obj                 = extractedItems.Value;

    if (target > 0) {
      goalString        = NumberFormatter.FormatNumber(target, NumberFormatter.FORMATTING.SHORT, decimals:2);
    }
    if (minimumBet > 0) {
      betString       = NumberFormatter.FormatNumber(minimumBet, NumberFormatter.FORMATTING.SHORT, decimals:2) + "+";
    }

    string formattedString    = string.IsNullOrEmpty(betString) ? string.Format("{0} {1} {2}", verb, goalString, obj) : string.Format("{0} {1} {2} BETTING {3}", verb, goalString, obj, betString);
    return formattedString;
  }

  /// <summary>
  /// Matching ignores case and several spellings share a result. Any unknown type becomes its own
  /// upper-cased text paired with "TIMES". goalType must be non-null because it is lower-cased
  /// first.
  /// </summary>
  private KeyValuePair<string, string> ExtractVerbAndObjectFromGoalType(string goalType) {
    var item  = new KeyValuePair<string, string>();
    switch(goalType.ToLowerInvariant()) {
      case "dospins":
        item = new KeyValuePair<string, string>("SPIN", "TIMES");
        break;
      case "wins":
        item = new KeyValuePair<string, string>("GET", "WINS");
        break;
      case "get10xwins":
      case "10xwins":
      case "x10wins":
        item = new KeyValuePair<string, string>("GET", "10X WINS");
        break;
      case "get5xwins":
      case "5xwins":
      case "x5wins":
        item = new KeyValuePair<string, string>("GET", "5X WINS");
        break;
      case "winchips":
        item = new KeyValuePair<string, string>("WIN", "CHIPS");
        break;
      case "earnxp":
        item = new KeyValuePair<string, string>("EARN", "XP");
        break;
      case "earnlp":
        item = new KeyValuePair<string, string>("EARN", "LP");
        break;
      case "jackpotframes":
      case "jackpot frames":
        item = new KeyValuePair<string, string>("COLLECT", "JACKPOT FRAMES");
        break;
      default:
        item = new KeyValuePair<string, string>(goalType.ToUpperInvariant(), "TIMES");
        break;
    }
    return item;
  }
  /// <summary>
  /// Shows only the object half of the goal phrase with the accrued amount; both texts are blanked
  /// in the complete state.
  /// </summary>
  private void UpdateProgressText() {
    AdventureQuestProgress progress   = Adventure.AdventureProgress;

    if (!progress.IsInCompleteState) {
      string type       = progress.CurrentNodeProgress.GoalType;
      string itemString = ExtractVerbAndObjectFromGoalType(type).Value;
      string amount     = NumberFormatter.FormatNumber(progress.CurrentNodeProgress.GoalAccrued, NumberFormatter.FORMATTING.SHORT, decimals:2);
      _itemText.SetText(itemString);
      _itemCountText.SetText(amount);
    } else {
      _itemText.SetText(string.Empty);
      _itemCountText.SetText(string.Empty);
    }
  }

  /// <summary>
  /// Fraction of the current node's goal: 30 accrued of 120 gives 0.25; complete state gives 1. A
  /// GoalTarget of 0 does not throw, since double division yields infinity, or NaN for 0/0.
  /// </summary>
  private void SetProgressBar() {
    AdventureQuestProgress progress    = Adventure.AdventureProgress;
    AdventureNodeProgress nodeProgress = progress.CurrentNodeProgress;
    double progressPercentage          = progress.IsInCompleteState ? 1.0f : nodeProgress.GoalAccrued/(double)nodeProgress.GoalTarget;

    _progressBar.SetProgressMeter((float)progressPercentage);
  }

  /// <summary>
  /// Instantiates the adventure's roundel prefab at the origin of the character container and
  /// configures it for the stage; PlayDialog destroys it when its time runs out.
  /// </summary>
  private AdventureQuestCharacterRoundel CreateCharacterRoundel(StageRoundelUIConfig roundelConfig) {
    GameObject roundelPrefab            = GameObject.Instantiate(Adventure.CharacterRoundel);
    roundelPrefab.transform.SetParent(_characterRoundel);
    roundelPrefab.transform.localPosition = Vector3.zero;
    AdventureQuestCharacterRoundel roundel  = roundelPrefab.GetComponent<AdventureQuestCharacterRoundel>();
    roundel.SetUpRoundel(roundelConfig);

    return roundel;
  }

  /// <summary>
  /// Stage cards must be direct children of the card container named "Stage_{index}".
  /// </summary>
  private GameObject GetStageContainer(int stageIndex) {
    string stageObjName   = string.Format("Stage_{0}", stageIndex);
    Transform stageRoot   = _cardsContainer.FindChild(stageObjName);

    return stageRoot.gameObject;
  }

  private GameObject GetNode(GameObject stageContainer, int nodeIndex) {
    // Any negative index maps to Node_0; the introduction uses -1 to mean the point before a
    // stage's first node.
    string nodeFormat       = nodeIndex > -1 ? "Nodes/Node_{0}" : "Nodes/Node_0";
    string nodeObjName      = string.Format(nodeFormat, nodeIndex);
    Transform nodeContainer = stageContainer.transform.FindChild(nodeObjName);

    return nodeContainer.gameObject;
  }

  /// <summary>
  /// Needs both the node config's effect and the adventure's effect; both are stacked inside an
  /// "Effects_Container", the name ClearEffectsInStage removes. Without either, nothing is created
  /// and null is returned after logging.
  /// </summary>
  private GameObject CreateNodeCompleteEffectPrefab(AdventureQuestUINodeConfig nodeConfig, Transform parentNode) {
    // Create node completion effect
    if (nodeConfig.NodeCompleteEffect.go != null && Adventure.NodeCompleteEffect != null) {
      GameObject completionContainerGO  = new GameObject("Effects_Container");
      completionContainerGO.transform.SetParent(parentNode);
      completionContainerGO.transform.localScale = Vector3.one;
      completionContainerGO.transform.localPosition = Vector3.zero;

      // UIConfig also has Node Complete effect, Adventure Quest takes precedence over this effect.
      GameObject uiCompletionEffectPrefab = GameObject.Instantiate(nodeConfig.NodeCompleteEffect.go);
      uiCompletionEffectPrefab.transform.SetParent(completionContainerGO.transform);
      uiCompletionEffectPrefab.transform.localScale = Vector3.one;
      uiCompletionEffectPrefab.transform.localPosition = Vector3.zero;

      GameObject completionEffectPrefab = GameObject.Instantiate(Adventure.NodeCompleteEffect);
      completionEffectPrefab.transform.SetParent(completionContainerGO.transform);
      completionEffectPrefab.transform.localScale = Vector3.one;
      completionEffectPrefab.transform.localPosition = Vector3.zero;
      return completionContainerGO;
    } else {
      string[] splits     = parentNode.name.Split(new char[]{'_'});
      // The node number is the text after the last underscore in the parent's name, so "Node_3"
      // logs 3; a name whose suffix is not an integer makes Convert.ToInt32 throw.
      int nodeLocation    = Convert.ToInt32(splits[splits.Length - 1]);
      Trace.TraceWarning("NODE {0} Has no completion effect", nodeLocation);
      return null;
    }
  }

  /// <summary>
  /// Wraps the collection effect in "Collection_Effects_Container" and passes it the amount;
  /// DisplayNodeCompletionEffect waits on the AdventureCollection callback and then destroys this
  /// container.
  /// </summary>
  private GameObject CreateNodeCompleteCollectionEffect(Transform parentNode, long collectionAmount) {
    if (Adventure.NodeCollectionEffect != null) {
      // Create node completion collection effect
      GameObject collectionContainerGO  = new GameObject("Collection_Effects_Container");
      collectionContainerGO.transform.SetParent(parentNode);
      collectionContainerGO.transform.localScale = Vector3.one;
      collectionContainerGO.transform.localPosition = Vector3.zero;

      GameObject collectionEffectInstance = GameObject.Instantiate(Adventure.NodeCollectionEffect);
      collectionEffectInstance.transform.SetParent(collectionContainerGO.transform);
      collectionEffectInstance.transform.localScale = Vector3.one;
      collectionEffectInstance.transform.localPosition = Vector3.zero;
      AdventureCollection collectionScript = collectionEffectInstance.GetComponent<AdventureCollection>();
      collectionScript.SetAmount(collectionAmount);
      return collectionContainerGO;

    } else {
      string[] splits     = parentNode.name.Split(new char[]{'_'});
      int nodeLocation    = Convert.ToInt32(splits[splits.Length - 1]);
      Trace.TraceWarning("NODE {0} Has no collection effect", nodeLocation);
      return null;
    }
  }

  private GameObject CreateNodeActiveEffectPrefab(Transform parentNode) {
    if (parentNode != null && Adventure.ActiveNodeEffect != null) {
      GameObject activeTargetGO  = GameObject.Instantiate(Adventure.ActiveNodeEffect);
      activeTargetGO.transform.SetParent(parentNode);
      activeTargetGO.transform.localScale = Vector3.one;
      activeTargetGO.transform.localPosition = Vector3.zero;
      return activeTargetGO;
    } else {
      Trace.TraceWarning("There was a problem displaying the active node effect");
      return null;
    }
  }

  /// <summary>
  /// The trail prefab comes from the UI config, not the adventure, and is parented to a stage card.
  /// </summary>
  private GameObject CreateNodeTrailEffect(Transform parentContainer) {

    if (parentContainer != null && UIConfig != null && UIConfig.TrailEffectPrefab.go != null) {
      GameObject trailPrefab  = GameObject.Instantiate(UIConfig.TrailEffectPrefab.go);
      trailPrefab.transform.SetParent(parentContainer);
      trailPrefab.transform.localScale = Vector3.one;
      trailPrefab.transform.localPosition = Vector3.zero;
      return trailPrefab;
    } else {
      Trace.TraceWarning("There was a problem displaying the node trail effect");
      return null;
    }
  }

  /// <summary>
  /// Creates the celebration in its own container so PlayAdventureCompleteEffect can destroy it as
  /// one object.
  /// </summary>
  private GameObject CreateAdventureCompleteCelebration(Transform parentContainer) {
    if (parentContainer != null && Adventure.AdventureCompleteEffect != null) {
      GameObject completionContainerGO  = new GameObject("Completion_Container");
      completionContainerGO.transform.SetParent(parentContainer);
      completionContainerGO.transform.localScale = Vector3.one;
      completionContainerGO.transform.localPosition = Vector3.zero;

      GameObject completionEffectPrefab = GameObject.Instantiate(Adventure.AdventureCompleteEffect);
      completionEffectPrefab.transform.SetParent(completionContainerGO.transform);
      completionEffectPrefab.transform.localScale = Vector3.one;
      completionEffectPrefab.transform.localPosition = Vector3.zero;
      return completionContainerGO;
    } else {
      Trace.TraceWarning("There was a problem displaying the adventure completion effect");
      return null;
    }
  }

  /// <summary>
  /// Builds a three-point spline from start through a random midpoint to end and tweens the
  /// animator along it once with cubic easing, independent of time scale. The wait afterwards
  /// counts down duration in fixed steps rather than waiting on the tween itself.
  /// </summary>
  private IEnumerator AnimateToActiveNode(Vector3 startPosition, Vector3 endPosition, Transform animator, float duration) {
    SoundManager.GetInstance().PlaySoundEffect(UIConfig.AudioConfig.NodeComplete, 1.0f, false);
    animator.position = startPosition;
    List<Vector3> nodes = new List<Vector3>();
    nodes.Add(startPosition);
    Vector3 midWayPoint = GetMidpointForCurve(startPosition, endPosition);
    nodes.Add(midWayPoint);
    nodes.Add(endPosition);

    GoSpline spline           = new GoSpline(nodes, false);
    GoTweenConfig config      = new GoTweenConfig();
    config                    = config.positionPath(spline, false, GoLookAtType.None, null);
    config.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
    config.setEaseType(GoEaseType.CubicInOut);
    config.setIterations(1);

    GoTween tween             = new GoTween(animator, duration, config);
    EffectsManager.GetInstance().ForceTweenPlay(tween);
    float playTime            = duration;

    while(playTime > 0.0f) {
      playTime                -= Time.fixedDeltaTime;
      yield return null;
    }
    yield return null;
  }

  /// <summary>
  /// Offsets from the start point by fractions of the absolute x and y distances. The longer axis
  /// moves 0.01 to 0.99 of its distance, the shorter axis 2.5 to 3.49 times its own distance in a
  /// random direction; equal distances give ±0.01 to 1.99 on both. E.g. start (0,0), end (10,2):
  /// mid x 0.1 to 9.9, mid y ±5 to 6.98. Z is taken from the end point.
  /// </summary>
  private Vector3 GetMidpointForCurve(Vector3 startPoint, Vector3 endPoint) {
    float x = endPoint.x >= startPoint.x ? endPoint.x - startPoint.x : startPoint.x - endPoint.x;
    float y = endPoint.y >= startPoint.y ? endPoint.y - startPoint.y : startPoint.y - endPoint.y;
    float z = endPoint.z;
    System.Random random =  new System.Random();
    float modX = 0.0f;
    float modY = 0.0f;

    if (x > y) {
      modX  =  random.Next(1, 100)/100f;
      modY  =  random.Next(250, 350)/100f;
      int direction = random.Next(0,100);
      modY  = direction >= 50 ? modY : modY * -1.0f;

    } else if (y > x) {
      modX  = random.Next(250, 350)/100f;
      modY  = random.Next(1, 100)/100f;
      int direction = random.Next(0,100);
      modX  = direction >= 50 ? modX : modX * -1.0f;
    } else {
      modX        = random.Next(1, 200)/100f;
      modY        = random.Next(1, 200)/100f;
      int directionX = random.Next(0,100);
      int directionY = random.Next(0,100);
      modX  = directionX >= 50 ? modX : modX * -1.0f;
      modY  = directionY >= 50 ? modY : modY * -1.0f;
    }

    float midX = startPoint.x + (x * modX);
    float midY = startPoint.y + (y * modY);
    Vector3 midpoint = new Vector3(midX, midY, z);
    return midpoint;
  }

  /// <summary>
  /// Only the sprite changes; the node keeps its existing renderer and transform.
  /// </summary>
  private void SwapNodeArt(GameObject node, AdventureQuestUINodeConfig config) {
    if (node != null && config != null) {
      SpriteRenderer nodeRenderer = node.GetComponent<SpriteRenderer>();
      if (nodeRenderer != null && config.ActiveNode.Image.Image != null) {
        nodeRenderer.sprite = config.ActiveNode.Image.Image;
      }
    }
  }

  /// <summary>
  /// Removes the stage's "_Effects" child, and for each node its "_Active_Effect" (stopping the
  /// NodeIdle sound with it) and its "Effects_Container". Other node children are left in place.
  /// Destroy takes effect at the end of the frame, so childCount checks made later in the same
  /// frame still count these objects.
  /// </summary>
  private void ClearEffectsInStage(int stageIndex) {

    //Remove Stage Effects
    GameObject stageContainer   = GetStageContainer(stageIndex);

    string containerName        = string.Format("{0}_Effects", stageContainer.name);
    Transform effects           = stageContainer.transform.FindChild(containerName);
    if (effects != null) {
      GameObject.Destroy(effects.gameObject);
    }
    Transform nodeContainer     = stageContainer.transform.FindChild("Nodes");
    var nodes                   = nodeContainer.GetComponentsInChildren<CustomUIObjectController>();
    // The loop runs over the direct children of Nodes and indexes the component array with the
    // same counter, so it relies on one CustomUIObjectController per node in child order and none
    // on Nodes itself.
    int nodeCount               = nodeContainer.childCount;

    for (int loop = 0; loop < nodeCount; loop++) {
      CustomUIObjectController node   = nodes[loop];
      if (node.transform.childCount > 0) {
        //node must have an effect
        string containerNodeName      = string.Format("{0}_Active_Effect", node.name);
        Transform nodeEffect          = node.transform.FindChild(containerNodeName);
        if (nodeEffect != null) {
          GameObject.Destroy(nodeEffect.gameObject);
          SoundManager.GetInstance().StopSoundEffect(UIConfig.AudioConfig.NodeIdle.ToString());
        }

        Transform nodeCompleteEffect      = node.transform.FindChild("Effects_Container");
        if (nodeCompleteEffect != null) {
          GameObject.Destroy(nodeCompleteEffect.gameObject);
        }
      }
    }
  }

  /// <summary>
  /// Keys are stage indices and values node indices. A start stage of -1 uses stage 0, and a start
  /// node of -1 resolves to Node_0 with its world x and y halved, e.g. (4,2,z) becomes (2,1,z). The
  /// duration comes from the end node's config.
  /// </summary>
  private IEnumerator ExecuteNodeTrailEffect(GameObject trailEffect, KeyValuePair<int, int> startNode, KeyValuePair<int, int> endNode) {
    GameObject startStage         = startNode.Key > -1 ? GetStageContainer(startNode.Key) : GetStageContainer(0);
    GameObject startNodeObject    = GetNode(startStage, startNode.Value);
    Vector3 startPosition         = startNode.Value > -1 ? startNodeObject.transform.position : new Vector3(startNodeObject.transform.position.x - startNodeObject.transform.position.x * 0.5f, startNodeObject.transform.position.y - startNodeObject.transform.position.y * 0.5f, startNodeObject.transform.position.z);

    GameObject endStage           = startNode.Key != endNode.Key ? GetStageContainer(endNode.Key) : startStage;
    GameObject endNodeObject      = GetNode(endStage, endNode.Value);
    Vector3 endPosition           = endNodeObject.transform.position;

    float duration                = UIConfig.StageConfigs[endNode.Key].NodeConfigs[endNode.Value].NodeCompletionDuration;
    yield return StartCoroutine(AnimateToActiveNode(startPosition, endPosition, trailEffect.transform, duration));
    yield return null;
  }

  /// <summary>
  /// Runs a trail into node 0 of the stage, marks node 0 active, reports StageStarted with the id
  /// "{AdventureId}_Stage_{n}", plays the intro dialog (node -1) and then shows the buttons. The
  /// trail end and the active marker use _stageIndex even when a stage is passed in.
  /// </summary>
  protected IEnumerator  PlayIntroduction(int? stageIndex = null) {
    //Show Stage Icon (some extravagent effects) -> Play Character Dialog -> Show Trail Effect from start to first target node
    int stage                 = stageIndex.HasValue ? stageIndex.Value : _stageIndex;
    GameObject stageContainer = GetStageContainer(stage);
    GameObject nodeTrail      = CreateNodeTrailEffect(stageContainer.transform);
    nodeTrail.name            = "Node_Trail";
    // Entering stage 2 when stage 1 has 4 nodes starts the trail at (1,3); stage 0 starts from
    // (-1,-1).
    int finalNodeIndex        = stage > 0 ? UIConfig.StageConfigs[stage - 1].NodeConfigs.Length - 1 : 0;
    KeyValuePair<int, int> start      = stage > 0 ? new KeyValuePair<int, int>(stage - 1, finalNodeIndex) : new KeyValuePair<int, int>(-1, -1);
    KeyValuePair<int, int> end        = stage > 0 ? new KeyValuePair<int, int>(_stageIndex, 0) : new KeyValuePair<int, int>(0, 0);
    yield return StartCoroutine(ExecuteNodeTrailEffect(nodeTrail, start, end));
    GameObject.Destroy(nodeTrail);
    SetActiveTargetNode(_stageIndex, 0);
    string stageID            = string.Format("{0}_Stage_{1}", Adventure.AdventureId, stage);
    Adventure.Tracker.StageStarted(String.Empty,stageID, stage, Adventure.AdventureId);
    yield return StartCoroutine(PlayDialog(stageIndex, -1));
    _helpButton.gameObject.SetActive(true);
    _closeButton.gameObject.SetActive(true);
  }

  /// <summary>
  /// Shows a roundel for DialogDuration times 1 plus the bump scalar, which defaults to 0.25 when
  /// not positive: 4 seconds becomes 5. Text comes from the stage's roundel config, chosen by node
  /// below.
  /// </summary>
  protected IEnumerator PlayDialog(int? stageIndex = null, int? nodeIndex = null) {
    //Have character appear and play dialog based on message
    int stage = !stageIndex.HasValue ? _stageIndex : stageIndex.Value;
    int node  = !nodeIndex.HasValue ? Adventure.NodeProgress.NodeIndex : nodeIndex.Value;

    float dialogScalar                = UIConfig.DialogBumpScalar > 0.0f ? UIConfig.DialogBumpScalar : 0.25f;
    float baseDuration                = UIConfig.StageConfigs[stage].DialogDuration;
    float quarterDuration             = UIConfig.StageConfigs[stage].DialogDuration * dialogScalar;
    float duration                    = quarterDuration + baseDuration;
    AdventureQuestCharacterRoundel roundel = CreateCharacterRoundel(UIConfig.StageConfigs[stage].StageRoundel);
    StageRoundelUIConfig characterConfig  = UIConfig.StageConfigs[stage].StageRoundel;
    // With 5 nodes, nodes 0 to 3 get node texts, node 4 and any other value get the outro, and -1
    // gets the intro. In linear mode the text index equals the node, so NodeTexts needs at least
    // node+1 entries.
    bool displayRandomizedText  = node >= 0 && node < UIConfig.StageConfigs[stage].NodeConfigs.Length - 1;
    string dialogText           = string.Empty;
    if (displayRandomizedText) {
      System.Random random      = new System.Random();
      int textIndex             = UIConfig.IsLinearDialog ? node : random.Next(0, characterConfig.NodeTexts.Length);
      dialogText                = characterConfig.NodeTexts[textIndex];
    } else {
      dialogText = node == -1 ? characterConfig.IntroText : characterConfig.OutroText;
    }
    SetDialog(roundel, dialogText);

    while (duration > 0.0f) {
      duration                -= Time.fixedDeltaTime;
      yield return null;
    }
    GameObject.Destroy(roundel.gameObject);
    yield return null;
  }

  /// <summary>
  /// The celebration lasts 1.75 times the stage's completion duration before it is destroyed.
  /// </summary>
  protected IEnumerator PlayAdventureCompleteEffect(int finalIndex) {
    GameObject stageContainer       = GetStageContainer(finalIndex);
    GameObject adventureCompleteEffect = CreateAdventureCompleteCelebration(stageContainer.transform);
    float duration                  = UIConfig.StageConfigs[finalIndex].StageCompletionDuration * 1.75f;
    while (duration > 0.0f) {
      duration                     -= Time.fixedDeltaTime;
      yield return null;
    }

    GameObject.Destroy(adventureCompleteEffect);
    yield return null;
  }

  /// <summary>
  /// Needs CreditsToCollect to have a value for the tracker call. Plays the completion with
  /// collection on the target node, a trail to the next node, moves the active marker there and
  /// plays the dialog for the node just left. If the trail cannot be created, only that step is
  /// skipped.
  /// </summary>
  protected IEnumerator PlayNodeCompletion(int? nodeIndex = null) {
    // Animate node complete effect -> Store node for later collection, update visual pointer -> play dialog status at current stage, node (represents player leaves node X)
    Adventure.Tracker.NodeCompleted(String.Empty,Adventure.NodeProgress.NodeIndex, Adventure.CreditsToCollect.Value, Adventure.AdventureId);
    int targetNode    = nodeIndex.HasValue ? nodeIndex.Value : Adventure.NodeProgress.NodeIndex;
    yield return StartCoroutine(DisplayNodeCompletionEffect(_stageIndex, targetNode, true));

    GameObject stageContainer = GetStageContainer(_stageIndex);
    GameObject nodeTrail      = stageContainer != null ? CreateNodeTrailEffect(stageContainer.transform) : null;
    if (nodeTrail != null) {
      nodeTrail.name          = "Node_Trail";
      KeyValuePair<int, int> start      = new KeyValuePair<int, int>(_stageIndex, targetNode);
      KeyValuePair<int, int> end        = new KeyValuePair<int, int>(_stageIndex, targetNode + 1);
      yield return StartCoroutine(ExecuteNodeTrailEffect(nodeTrail, start, end));
      GameObject.Destroy(nodeTrail);
    } else {
      Trace.TraceWarning("Unable to create and play Node Trail Effect");
    }
    SetActiveTargetNode(_stageIndex, targetNode + 1);
    yield return StartCoroutine(PlayDialog(_stageIndex, targetNode));
    _helpButton.gameObject.SetActive(true);
    _closeButton.gameObject.SetActive(true);
  }

  /// <summary>
  /// Decorates the node if it has no children yet and swaps its art. With collection, the staged
  /// credits are consumed, a collection effect is spawned, and the coroutine waits until its
  /// callback reports true; a false report keeps it waiting.
  /// </summary>
  protected IEnumerator DisplayNodeCompletionEffect(int? stageIndex = null, int? nodeIndex = null, bool withCollection = false) {
    //Show Node Complete -> Show collect animation/effect
    int stage                   = !stageIndex.HasValue ? _stageIndex : stageIndex.Value;
    int node                    = !nodeIndex.HasValue ? Adventure.NodeProgress.NodeIndex : nodeIndex.Value;

    AdventureQuestUINodeConfig nodeConfig     = UIConfig.StageConfigs[stage].NodeConfigs[node];
    GameObject stageContainer   = GetStageContainer(stage);
    GameObject nodeContainer    = GetNode(stageContainer, node);
    bool nodeComplete           = nodeContainer.transform.childCount < 1;
    if (nodeComplete) {
      GameObject nodeCompletionEffect = CreateNodeCompleteEffectPrefab(nodeConfig, nodeContainer.transform);

      if (nodeCompletionEffect == null) {
        Trace.TraceWarning("There was a problem generating the node complete effect on STAGE {0} NODE {1}", stageIndex, node);
      }
    }
    SwapNodeArt(nodeContainer, nodeConfig);

    if (withCollection) {
      bool canContinue = false;
      Action<bool> onAnimationComplete = (bool complete) => {
        canContinue       = complete;
      };
      // Credits are consumed whether or not the collection effect can be created; when it cannot,
      // there is no wait but the completion action still runs.
      long creditsToCollect           = Adventure.ConsumeStagedCredits();
      GameObject completionEffect     = CreateNodeCompleteCollectionEffect(nodeContainer.transform, creditsToCollect);
      if (completionEffect != null) {
        AdventureCollection collectionScript  = completionEffect.GetComponentInChildren<AdventureCollection>();
        collectionScript.RegisterAction(onAnimationComplete);
        while (!canContinue) {
          yield return null;
        }
        GameObject.Destroy(completionEffect);
      }

      if (CompletionEffectAction != null) {
        CompletionEffectAction();
      } else {
        Trace.TraceWarning(" NO COMPLETION ACTION!!!!");
      }
    }
    yield return null;
  }

  /// <summary>
  /// The cards were snapped to the previous stage, so _stageIndex must be at least 1. All nodes of
  /// the previous stage are decorated, its last node plays collection and the outro, then the strip
  /// scrolls to this stage and the introduction plays.
  /// </summary>
  protected IEnumerator PlayStageCompletion() {
    //We cleaned out the world and are ready to move to the next index and play an intro, show completed cards with no collection
    Adventure.Tracker.StageCompleted(String.Empty, _stageIndex, Adventure.CreditsToCollect.Value, Adventure.AdventureId);
    int previousStageIndex  = _stageIndex - 1;
    int finalNodeIndex      = UIConfig.StageConfigs[previousStageIndex].NodeConfigs.Length - 1;
    // Passing the node count walks every node, e.g. 5 covers nodes 0 to 4, so the last node
    // already holds its effects and the next step adds only the collection.
    SetUpCompletedNodes(previousStageIndex, UIConfig.StageConfigs[previousStageIndex].NodeConfigs.Length);
    yield return StartCoroutine(DisplayNodeCompletionEffect(previousStageIndex, finalNodeIndex, true));
    yield return StartCoroutine(PlayDialog(previousStageIndex, finalNodeIndex));
    yield return StartCoroutine(DisplayStageCompleteEffect());
    yield return StartCoroutine(PlayIntroduction(_stageIndex));
  }

  /// <summary>
  /// Without the override it reports StageCompleted, scrolls through the earlier stages, shows all
  /// but the last node of the final stage, pauses, then plays collection, dialog and celebration.
  /// The override path replays from the last configured stage with no tracker call and no
  /// collection, so CompletionEffectAction is not run.
  /// </summary>
  protected IEnumerator PlayAdventureComplete(bool overridePlay = false) {
    //Play any remaining effects with collection at end, show completed stages without collection
    if (!overridePlay) {
      Adventure.Tracker.StageCompleted(String.Empty, _stageIndex, Adventure.CreditsToCollect.Value, Adventure.AdventureId);
      int finalStageIndex     = _stageIndex;
      for (int stageCount = 0; stageCount < finalStageIndex; stageCount++) {
        yield return StartCoroutine(DisplayCompletedStage(stageCount));
      }

      int finalNodeIndex      = UIConfig.StageConfigs[finalStageIndex].NodeConfigs.Length - 1;
      // The limit is the last node's index, so nodes 0 to n-2 appear here and the last node
      // appears after the pause.
      yield return StartCoroutine(DisplayCompletedNodesInStage(finalStageIndex, finalNodeIndex));

      float displayScalar                = UIConfig.SpeedScalar > 0.0f ? UIConfig.SpeedScalar : 0.25f;
      // The pause is the last node's completion duration times the speed scalar, 0.25 by default:
      // 2 seconds becomes 0.5.
      float displayDuration              = UIConfig.StageConfigs[finalStageIndex].NodeConfigs[finalNodeIndex].NodeCompletionDuration * displayScalar;

      while (displayDuration > 0.0f) {
        displayDuration    -= Time.fixedDeltaTime;
        yield return null;
      }
      yield return StartCoroutine(DisplayNodeCompletionEffect(finalStageIndex, finalNodeIndex, true));
      yield return StartCoroutine(PlayDialog(finalStageIndex, finalNodeIndex));

      yield return StartCoroutine(PlayAdventureCompleteEffect(finalStageIndex));
      _helpButton.gameObject.SetActive(true);
      _closeButton.gameObject.SetActive(true);
    } else {
      int finalStageIndex         = UIConfig.StageConfigs.Length - 1;
      for (int stageCount = 0; stageCount < finalStageIndex; stageCount++) {
        yield return StartCoroutine(DisplayCompletedStage(stageCount));
      }

      int finalNodeIndex      = UIConfig.StageConfigs[finalStageIndex].NodeConfigs.Length - 1;
      yield return StartCoroutine(DisplayCompletedNodesInStage(finalStageIndex, finalNodeIndex));

      float displayScalar                = UIConfig.SpeedScalar > 0.0f ? UIConfig.SpeedScalar : 0.25f;
      float displayDuration              = UIConfig.StageConfigs[finalStageIndex].NodeConfigs[finalNodeIndex].NodeCompletionDuration * displayScalar;

      while (displayDuration > 0.0f) {
        displayDuration    -= Time.fixedDeltaTime;
        yield return null;
      }
      yield return StartCoroutine(DisplayNodeCompletionEffect(finalStageIndex, finalNodeIndex, false));
      yield return StartCoroutine(PlayDialog(finalStageIndex, finalNodeIndex));

      yield return StartCoroutine(PlayAdventureCompleteEffect(finalStageIndex));
      _helpButton.gameObject.SetActive(true);
      _closeButton.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Shows every node, pauses for the scaled stage duration, clears the stage's effects and scrolls
  /// to the next card using the same scaling. Stage 0 with an offset of 400 scrolls to x = -400.
  /// </summary>
  protected IEnumerator DisplayCompletedStage(int stageIndex) {
    AdventureQuestUIStageConfig stageConfig     = UIConfig.StageConfigs[stageIndex];
    int nodeLength                              = stageConfig.NodeConfigs.Length;

    yield return StartCoroutine(DisplayCompletedNodesInStage(stageIndex, nodeLength));

    float displayScalar             = UIConfig.SpeedScalar > 0.0f ? UIConfig.SpeedScalar : 0.25f;
    float duration                  = UIConfig.StageConfigs[stageIndex].StageCompletionDuration * displayScalar;
    while (duration > 0.0f) {
      duration                     -= Time.fixedDeltaTime;
      yield return null;
    }

    Vector3 newPosition             = new Vector3((stageIndex + 1) * -CARD_OFFSET, 0.0f, 0.0f);

    ClearEffectsInStage(stageIndex);

    yield return StartCoroutine(ScrollToPosition(_cardsContainer, newPosition, UIConfig.ScrollConfig.ScrollDuration * displayScalar));
  }

  protected IEnumerator DisplayCompletedNodesInStage(int stageIndex, int nodeLimit) {
    AdventureQuestUIStageConfig stageConfig     = UIConfig.StageConfigs[stageIndex];
    // No collection here; a pause follows every node but the last, so a limit of 3 runs node 0,
    // pause, node 1, pause, node 2.
    for (int nodeCount = 0; nodeCount < nodeLimit; nodeCount++) {
      yield return StartCoroutine(DisplayNodeCompletionEffect(stageIndex, nodeCount, false));
      if (nodeCount < nodeLimit - 1) {
        float displayScalar             = UIConfig.SpeedScalar > 0.0f ? UIConfig.SpeedScalar : 0.25f;
        float displayDuration           = UIConfig.StageConfigs[stageIndex].NodeConfigs[nodeCount].NodeCompletionDuration * displayScalar;

        while (displayDuration > 0.0f) {
          displayDuration    -= Time.fixedDeltaTime;
          yield return null;
        }
      }
    }
    yield break;
  }

  /// <summary>
  /// Waits the full stage completion duration, clears the previous stage's effects, scrolls to
  /// _stageIndex and only then starts that stage's effects and audio.
  /// </summary>
  protected IEnumerator DisplayStageCompleteEffect() {
    //Show stage completion effect/animation
    float duration                    = UIConfig.StageConfigs[_stageIndex].StageCompletionDuration;
    while (duration > 0.0f) {
      duration   -= Time.fixedDeltaTime;
      yield return null;
    }

    Vector3 newPosition           = new Vector3(_stageIndex * -CARD_OFFSET, 0.0f, 0.0f);
    //remove stage effects from previous stage
    ClearEffectsInStage(_stageIndex - 1);

    yield return StartCoroutine(ScrollToPosition(_cardsContainer, newPosition, UIConfig.ScrollConfig.ScrollDuration));

    SetStageEffects(_stageIndex);

    yield return null;
  }

  protected override IEnumerator  coAnimateIn() {
    // The open sound plays before the base animate-in starts.
    SoundManager.GetInstance().PlaySoundEffect(UIConfig.AudioConfig.WindowOpen, 0.5f, false);
    yield return StartCoroutine(Base_SliderDialog_coAnimateIn());
  }

  /// <summary>
  /// The body stays inactive at unit scale while the masks are built, then ends active at zero
  /// scale. The frame's DialogMask is pushed to local z 1, and the created window mask is parented
  /// under the frame at z 1 on layer 21.
  /// </summary>
  protected override IEnumerator coCreateDialogMasks() {
    yield return StartCoroutine(Base_SliderDialog_coCreateDialogMasks());

    bodyTransform.gameObject.SetActive(false);
    bodyTransform.localScale            = Vector3.one;

    GameObject dialogMaskGO = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/NP-frame/DialogMask");
    if (dialogMaskGO != null) {
        dialogMaskGO.transform.localPosition = new Vector3(dialogMaskGO.transform.localPosition.x, dialogMaskGO.transform.localPosition.y, 1.0f);
    }

    // create window mask
    Transform frame = transform.Find("Body/NP-uiDialogMask");
    if (frame != null) {
      DialogMask mask  = frame.gameObject.AddComponent<DialogMask>();
      yield return StartCoroutine(mask.coCreate(DialogMask.AnchorType.GAMEOBJECT,
                                                0.0f,
                                                0.0f,
                                                0.0f,
                                                0.0f,
                                                new Vector3(),
                                                delegate(GameObject maskGO) {
                                                  maskGO.name                   = "UIDialogMask";
                                                  maskGO.transform.parent       = frame;
                                                  maskGO.transform.localPosition = new Vector3(maskGO.transform.localPosition.x, maskGO.transform.localPosition.y, 1.0f);
                                                  CameraUtils.SetLayerRecursively(maskGO, 21);
                                                }));
    }

    bodyTransform.localScale    = Vector3.zero;
    bodyTransform.gameObject.SetActive(true);
  }

  /// <summary>
  /// Every audio lookup is null-guarded here; the current stage's looping clip is stopped by name
  /// before the close animation.
  /// </summary>
  protected override IEnumerator  coAnimateOut() {
    SoundManager soundManager = SoundManager.GetInstance();
    AdventureQuestAudioConfig uiConfig = UIConfig != null && UIConfig.AudioConfig != null ? UIConfig.AudioConfig : null;
    if (soundManager != null && uiConfig != null) {
      soundManager.PlaySoundEffect(uiConfig.WindowClosed, 0.5f, false);
      if (uiConfig.StageAudio.Length > _stageIndex && uiConfig.StageAudio[_stageIndex] != null) {
        soundManager.StopSoundEffect(uiConfig.StageAudio[_stageIndex].name);
      }
    }
    yield return StartCoroutine(Base_Dialog_coAnimateOut());
  }

  public override void OnAnimateInComplete() {
    base.OnAnimateInComplete();

    // The stored sequence starts only after the base animate-in handling has run.
    if (_animationCoroutine != null) {
      StartCoroutine(_animationCoroutine);
    }
  }

  /// <summary>
  /// Stops every configured clip by name, skipping nulls. Unlike coAnimateOut, this reads
  /// UIConfig.AudioConfig directly, so both must be set.
  /// </summary>
  public override void OnAnimateOutComplete() {
    SoundManager soundManager = SoundManager.GetInstance();
    AdventureQuestAudioConfig ui = UIConfig.AudioConfig;
    List<AudioClip> audio = new List<AudioClip>() { ui.NodeComplete, ui.NodeIdle, ui.WindowOpen, ui.WindowClosed};

    for( int i = 0; i < ui.StageAudio.Length; i++ ) {
      audio.Add(ui.StageAudio[i]);
    }

    foreach( var clip in audio.Where( clip => clip != null && soundManager != null ) ) {
      soundManager.StopSoundEffect(clip.name);
    }

    base.OnAnimateOutComplete();
  }

  public override void OnClose(BaseButton button) {
    // Input is turned back on if something left it off, before the base close runs.
    if (!GuiWidgetManager.GetInstance().IsInputEnabled()) {
      GuiWidgetManager.GetInstance().EnableInput(true);
    }
    base.OnClose(button);
  }

  /// <summary>
  /// The timer refreshes every frame once SetUpDialog has set Adventure; before that nothing runs.
  /// </summary>
  protected override void Update() {
    // Update is called once per frame
    if (Adventure != null) {
      UpdateFormattedAdventureTimer(SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventureTimeLeftString());
    }
  }
}
