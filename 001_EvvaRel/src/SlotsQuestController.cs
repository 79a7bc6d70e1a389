/*
 * Drives slot-game quests. It builds SymbolQuest or RepeatableSymbolQuest objects from player
 * quest state, loads the accumulator prefab for a view, places quest symbols on the reels through
 * QuestSymbolOnReelController, and plays milestone and completion celebrations. UpdateQuests is
 * where new state comes in: the first call creates the analytics tracker and the quests, and later
 * calls compare milestones and queue the completion sequence. That sequence runs through the
 * global suppression queue and waits for questAccumulatorReadyForCompletionDialog, which
 * ShowCompletionDialog sets. The static flags QUESTS_ENABLED and ADVENTURE_ENABLED gate most
 * methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Quests;
using DorveRo.Analytics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class SlotsQuestController : QuestController
{
    /// <summary>
    /// Symbol collection runs only when exactly one of ADVENTURE_ENABLED and QUESTS_ENABLED is on.
    /// </summary>
    public static bool    ADVENTURE_ENABLED;
    public static bool    QUESTS_ENABLED = true;
    
    /// <summary>
    /// Keys for the quest manager: index 0 holds single and fallback quests, and index 1 holds the
    /// repeatable quest read by SetupMysteryBoxes.
    /// </summary>
    public readonly string[] QUEST_TYPE = new string[] { "Single", "Repeatable" };
    
    /// <summary>
    /// Visible symbols per reel times the reel count, for example 3 x 5 = 15. PrepareQuestForView
    /// sets it, and coUpdateForNextMilestone reuses it for each milestone.
    /// </summary>
    protected int numberOfSlotsForCurrentGame;
    protected string currentGame;

    public QuestSymbolOnReelController QuestReelController
    {
        get; protected set;
    }

    public QuestManager Manager
    {
        get { return questManager; }
    }

    private DorveRo.Utilities.QuestAnalyticsTracker _analyticsTracker;

    /// <summary>
    /// Installs the slots celebration factory, so chip waterfall celebrations play the quest-win
    /// effect instead.
    /// </summary>
    protected virtual void Start()
	{
        CelebrationFactory = gameObject.AddComponent<SlotsQuestCelebrationFactory>();
	}

    
    /// <summary>
    /// Queues three steps, each with 500, and then a half-second delay. The steps are: wait for the
    /// accumulator's ready flag, show the completion dialog with optional auto-dismiss, then play
    /// the milestone or quest-complete effect. The quest is captured in a local variable now, so
    /// every queued step acts on that quest object.
    /// </summary>
    protected void prepCompletionDialog(int completedMilestoneIndex, string questKey = "")
    {
        if (!QUESTS_ENABLED || !IsQuestReady())
        {
            return;
        }
        Quest currentQuest = GetCurrentQuest(questKey);

        GlobalEventManager.GetInstance().AddToSuppresionQueue( () => {
            StartCoroutine(coWaitForAccumulator());
        }, 500);

        GlobalEventManager.GetInstance().AddToSuppresionQueue(() =>
        {
            currentQuest.ShowCompletionDialog(completedMilestoneIndex);
            CheckForAutoDismiss(currentQuest);
        }, 500);

        GlobalEventManager.GetInstance().AddToSuppresionQueue(() =>
        {
            // An index below the last milestone is a milestone win, and the last index means the
            // quest is done. For example, with 3 milestones index 1 plays the milestone effect and
            // index 2 the quest-complete effect.
            if (currentQuest.QuestMilestones.Count - 1 > completedMilestoneIndex)
            {
                StartCoroutine(PlayQuestMilestoneCompleteEffect());
            }
            else
            {
                StartCoroutine(PlayQuestCompleteEffect());
                // A repeatable quest resets its accumulator, quest and progress after completion
                // so the next round starts over.
                if (currentQuest.isRepeatable)
                {
                    QuestAccumulator.ResetAccumulatorToQuestStart();
                    currentQuest.ResetQuest();
                    currentQuest.QuestProgress.ResetProgress();
                }
            }
            // Lets the suppression queue move on once the effect step has been started.
            GlobalEventManager.GetInstance().CheckSupressQueue();
        }, 500);

        GlobalEventManager.GetInstance().AddDelayToQueue(0.5f, 500);
    }

    protected void PrepCompletionDialog()
    {
        
    }

    /// <summary>
    /// Polls every frame until ShowCompletionDialog sets the flag, then releases the suppression
    /// queue. It clears the flag so the next completion must be signalled again.
    /// </summary>
    protected IEnumerator coWaitForAccumulator()
    {
        while (!questAccumulatorReadyForCompletionDialog)
        {
            yield return null;
        }

        GlobalEventManager.GetInstance().CheckSupressQueue();
        questAccumulatorReadyForCompletionDialog = false;
    }

    public override void ShowIntroductionDialog(string questKey = "")
    {
        if (!QUESTS_ENABLED || !IsQuestReady())
        {
            return;
        }
        GetCurrentQuest(questKey).ShowIntroductionDialog();
    }

    public override void ShowProgressDialog(string questKey = "")
    {
        if (!QUESTS_ENABLED || !IsQuestReady())
        {
            return;
        }
        GetCurrentQuest(questKey).ShowProgressDialog();
    }

    /// <summary>
    /// No dialog is shown here; it only sets the flag that coWaitForAccumulator waits for, which
    /// lets the queued completion sequence continue.
    /// </summary>
    public override void ShowCompletionDialog(int completedMilestoneIndex, string questKey = "")
    {
        if (!QUESTS_ENABLED || !IsQuestReady())
        {
            return;
        }
        questAccumulatorReadyForCompletionDialog = true;
    }

    /// <summary>
    /// Reuses an existing child named SlotsQuestController if it carries the component, and returns
    /// it without calling SetupQuestController again. Otherwise a new child is created and set up
    /// with the manager.
    /// </summary>
    public static SlotsQuestController CreateSlotsQuestController(GameObject parent, QuestManager man)
    {
        GameObject gob = GameObjectUtils.GetChildGameObjectByName(parent, "SlotsQuestController");
        SlotsQuestController c = null;
        if (gob != null)
        {
            c = gob.GetComponent<SlotsQuestController>();
            if (c == null)
            {
                c = GameObjectUtils.CreateChildObjectWithComponent<SlotsQuestController>(parent, "SlotsQuestController");
                c.SetupQuestController(man);
            }
        }
        else
        {
            c = GameObjectUtils.CreateChildObjectWithComponent<SlotsQuestController>(parent, "SlotsQuestController");
            c.SetupQuestController(man);
        }

        return c;
    }

    public override void StartQuestController(List<PlayerQuestState> state)
    {
        if (!QUESTS_ENABLED)
        {
            return;
        }

        // Quests are built only while the manager has no current quest, so later calls change
        // nothing.
        if (questManager.GetCurrentQuest() == null)
        {
            base.StartQuestController(state);
            Quest newQuest = null;
            foreach (PlayerQuestState quest in state)
            {
                // Single and repeatable states are stored under their type name. Any other type is
                // built as a SymbolQuest through the SymbolXpQuest case and stored under the
                // single key.
                if (quest.QuestType == PlayerQuestType.Repeatable || quest.QuestType == PlayerQuestType.Single)
                {
                    newQuest = DetermineQuestType(quest.QuestType.ToString(), quest);
                    questManager.AddQuest(quest.QuestType.ToString(), newQuest);
                }
                else
                {
                    newQuest = DetermineQuestType("SymbolXpQuest", quest);
                    questManager.AddQuest(QUEST_TYPE[0], newQuest);
                }
            }
        }
    }

    public override void SetupMysteryBoxes(List<MysteryBoxNode> boxes)
    {
        base.SetupMysteryBoxes(boxes);
        // Only the repeatable quest receives the mystery boxes; the cast relies on that key
        // holding the RepeatableSymbolQuest that DetermineQuestType builds for Repeatable.
        Quest repeatableQuest = questManager.GetCurrentQuest(QUEST_TYPE[1]);
        if (repeatableQuest != null)
        {
            ((RepeatableSymbolQuest)repeatableQuest).SetupMysteryBoxes(boxes);
        }
    }

    public override void UpdateQuests(List<PlayerQuestState> state)
    {
        if (!QUESTS_ENABLED)
        {
            return;
        }
        
        // With no current quest, this call creates the tracker from the first state entry (or null
        // for an empty list), hooks game exit, and builds the quests. Later calls read only
        // state[0].
        Quest quest = questManager.GetCurrentQuest();
        if(quest == null)
        {
            IUniversalAnalyticsManager analyticsManager = DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance != null ? DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance : null;
            _analyticsTracker = new DorveRo.Utilities.QuestAnalyticsTracker(state != null && state.Count > 0 ? state[0] : null, analyticsManager);
            EventManager.GameExit += StopTrackingInGameQuestProgress;
            StartQuestController(state);
        }
        else if (state.Count > 0)
        {
            // Progress is recorded before the update so that a crossed milestone or a newly
            // finished quest can be detected.
            bool wasQuestComplete = quest.IsQuestComplete();
            int lastMilestone = quest.QuestProgress.CurrentMilestone();

	        quest.UpdateQuestProgress(state[0]);

            if (_analyticsTracker != null)
            {
                _analyticsTracker.UpdateState(state[0]);
            }

            if (lastMilestone < quest.QuestProgress.CurrentMilestone() || (!wasQuestComplete && quest.IsQuestComplete()))
            {
                // A just-completed quest passes its current milestone index; otherwise the index
                // of the milestone just passed is used, one below the new current one. For
                // example, moving from milestone 1 to 2 passes 1.
                prepCompletionDialog(
                            quest.IsQuestComplete() ? quest.QuestProgress.CurrentMilestone() : quest.QuestProgress.CurrentMilestone() - 1
                            );
                // Pop-ups are switched to suppressed only if they are not suppressed already.
                if (!GlobalEventManager.GetInstance().PopUpEventsSupressed())
                {
                    EventManager.OnSuppressPopup(true);
                }
            }
        }
        else if (_analyticsTracker != null && !_analyticsTracker.IsInGame)
        {
            _analyticsTracker.ToggleTracking();
        }
    }

    public override void StartAdventureTime(AdventureStartupDTO startup)
    {
    }

    public override void UpdateAdventure(AdventureCommonDTO state)
    {
    }

    /// <summary>
    /// Subscribed to GameExit on the first UpdateQuests call. Tracking is toggled only while the
    /// tracker is in game, so repeated exits do not flip it back.
    /// </summary>
    private void StopTrackingInGameQuestProgress(string gameName)
    {
        if (_analyticsTracker != null && _analyticsTracker.IsInGame)
        {
            _analyticsTracker.ToggleTracking();
        }
    }

    /// <summary>
    /// False when quests are off or there is no current quest for the key; otherwise the quest
    /// manager decides.
    /// </summary>
    public override bool IsQuestReady(string key = "")
    {
        if (!QUESTS_ENABLED)
        {
            return false;
        }

        if (GetCurrentQuest(key) == null)
        {
            return false;
        }
        
        return questManager.IsReady(key);
    }

    public override Quest GetCurrentQuest(string questKey = "")
    {
        return base.GetCurrentQuest(questKey);
    }

    /// <summary>
    /// Loads the adventure's UI config first if it is missing. It then instantiates the accumulator
    /// prefab from the main bundle, anchored middle centre at z -150, and initializes it with the
    /// adventure.
    /// </summary>
    public override IEnumerator CreateAdventureAccumulator(ViewController view, AdventureQuest adventure)
    {
        if(!ADVENTURE_ENABLED || adventure == null || (adventure != null && adventure.IsComplete))
        {
            yield break;
        }

        if (adventure.UIConfig == null)
        {
            yield return StartCoroutine(adventure.LoadUIConfig());
        }

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", adventure.GetAccumulatorAssetPath(), (GameObject prefab) =>
        {
            QuestAccumulator = view
                .InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, 0f, -150f))
                .GetComponent<BaseQuestAccumulator>();
            QuestAccumulator.InitWithAdventure(adventure);
        }, false, false, false, true);
    }

    /// <summary>
    /// The quest argument is used without a null check after the ready test. The accumulator is
    /// anchored the same way as the adventure one and initialized with the quest.
    /// </summary>
    public override IEnumerator CreateQuestAccumulator( ViewController view, Quest quest = null )
    {
        if ( !QUESTS_ENABLED || !IsQuestReady() || quest.IsQuestComplete() )
        {
            yield break;
        }

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", quest.GetAccumulatorAssetPath(), (GameObject prefab) =>
        {
            QuestAccumulator = view
                .InstantiateAndAnchorPrefab( prefab, NinePointAnchor.Location.MiddleCenter, new Vector3( 0f, 0f, -150f ) )
                .GetComponent<BaseQuestAccumulator>();
            QuestAccumulator.InitWithQuest( quest );
        }, false, false, false, true);
    }

    /// <summary>
    /// Waits one frame, then places the symbols collected this spin on the reels, or clears the
    /// recorded symbol locations when none were collected.
    /// </summary>
    public override IEnumerator coHandleGameResult()
    {
        yield return null;
        if (QUESTS_ENABLED)
        {
            if ( !IsQuestReady() || QuestAccumulator == null )
            {
                yield break;
            }

            int currentQuestAccumulation = GetCurrentQuest().SymbolAccumulator.SymbolsCollectedThisSpin;
            if (currentQuestAccumulation > 0)
            {
                QuestReelController.AddSymbolToReels(currentQuestAccumulation);
            }
            else
            {
                QuestReelController.ClearSymbolLocations();
            }
        }
        yield break;
    }

    public override IEnumerator coProcessSymbolCollection()
    {
        bool questsActive = QUESTS_ENABLED && IsQuestReady() && !ADVENTURE_ENABLED && QuestAccumulator != null;
        bool adventureActive = !QUESTS_ENABLED && ADVENTURE_ENABLED && QuestAccumulator != null;

        if (!questsActive && !adventureActive)
        {
            yield break;
        }

        // Only the quest path does work here; adventure mode passes the check above but runs
        // nothing.
        if (questsActive && !adventureActive)
        {
            yield return StartCoroutine(QuestReelController.coIterateList());
        }

        yield break;
    }

    /// <summary>
    /// Runs the base preparation first. It then creates the reel controller once per view and
    /// initializes reel symbols from the current milestone's insert object, fly effect and burst
    /// effect.
    /// </summary>
    public override IEnumerator PrepareQuestForView( SubViewController view, string key = "" )
    {
        if ( !QUESTS_ENABLED || GetCurrentQuest(key) == null || GetCurrentQuest(key).IsQuestComplete() )
        {
            yield break;
        }

        yield return StartCoroutine( Base_QuestController_PrepareQuestForView( view, key ) );
        // The view, key or this controller may be gone once the base coroutine has yielded, so the
        // method stops here in that case.
        if ( view == null || this == null || key == null)
        {
            Trace.TraceError( "SlotsQuestController -- went away during PrepareQuestForView, so aborting." );
            yield break;
        }

        // A leftover reel controller means the previous view did not destroy it; the old one is
        // kept and only a warning is logged.
        if (QuestReelController == null )
        {
            QuestReelController = gameObject.AddComponent<QuestSymbolOnReelController>();

            EvvaRel.Framework.SlotsSubView slotsView = view as EvvaRel.Framework.SlotsSubView;

            Quest currentQuest = GetCurrentQuest(key);

            // An inactive quest gets a reel controller but no reel symbols, and the cached slot
            // count and game name stay unchanged.
            if (currentQuest.isActive)
            {
				numberOfSlotsForCurrentGame = slotsView.getVisibleSymbolsPerReel() * slotsView.GetNumberReels();
                currentGame = slotsView.GameName();

                yield return StartCoroutine(QuestReelController.coInitializeReelSymbols(this,
                    numberOfSlotsForCurrentGame,
					currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].InsertObject.GetValueFromFieldOfType("CustomUIGameObject") as CustomUIGameObject,
					currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].SymbolFlyEffect,
					currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CurrentMilestone()].BurstEffect,
					currentGame
                ));
            }
        }
        else
        {
            Trace.TraceWarning( "PrepareQuestForView() - Quest reel controller not null.  Last slots sub view failed to destroy the quest reel controller." );
        }
    }

    /// <summary>
    /// Destroys the reel controller and clears the reference so the next PrepareQuestForView builds
    /// a new one.
    /// </summary>
    public override void CleanUpQuestAssets()
    {
        Destroy(QuestReelController);
        QuestReelController = null;
    }

    private void CheckForAutoDismiss(Quest currentQuest)
    {
        if (DialogManager.GetInstance().shouldAutoDismissDialogs)
        {
            StartCoroutine(AutoDismissDialog(currentQuest));
        }
    }

    private void CheckForAutoDismiss(AdventureQuest currentAdventure)
    {
        if (DialogManager.GetInstance().shouldAutoDismissDialogs)
        {
            StartCoroutine(AutoDismissDialog(currentAdventure));
        }
    }

    /// <summary>
    /// Sums TimeManager delta time up to 5.5 seconds, or 8 seconds for a completed repeatable
    /// quest, then raises the auto-dismiss event.
    /// </summary>
    private IEnumerator AutoDismissDialog(Quest currentQuest)
    {
        float elapsedTime = 0f;
        float duration = 5.5f;
        if (currentQuest.isRepeatable && currentQuest.IsQuestComplete())
        {
            duration = 8.0f;
        }
        while (elapsedTime < duration)
        {
            elapsedTime += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }

        EventManager.OnAutoDismissDialog();
    }

    /// <summary>
    /// Same timing as the quest version, but 8 seconds applies to any repeatable adventure, without
    /// a completion check.
    /// </summary>
    private IEnumerator AutoDismissDialog(AdventureQuest currentAdventure)
    {
        float elapsedTime = 0f;
        float duration = 5.5f;
        if (currentAdventure.IsRepeatable)
        {
            duration = 8.0f;
        }
        while (elapsedTime < duration)
        {
            elapsedTime += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }

        EventManager.OnAutoDismissDialog();
    }

    /// <summary>
    /// SymbolXpQuest and Single build a SymbolQuest, Repeatable builds a RepeatableSymbolQuest, and
    /// any other name returns null.
    /// </summary>
    public Quest DetermineQuestType(string type, PlayerQuestState quest)
    {
        Quest q = null;
        switch (type)
        {
            case "SymbolXpQuest":
            case "Single":
                q = new SymbolQuest(quest);
                break;
            case "Repeatable":
                q = new RepeatableSymbolQuest(quest);
                break;
            default:
                return null;
        }
        return q;
    }

    /// <summary>
    /// Rebuilds reel symbols from the given milestone's config, where -1 means the current
    /// milestone, then updates the symbol texture for it. It reuses the slot count and game name
    /// cached by PrepareQuestForView.
    /// </summary>
    public override IEnumerator coUpdateForNextMilestone(int milestone = -1, string key="")
    {
        Quest currentQuest = GetCurrentQuest(key);
        if (milestone == -1)
        {
            milestone = currentQuest.QuestProgress.CurrentMilestone();
        }

        yield return StartCoroutine(QuestReelController.coInitializeReelSymbols(this,
                    numberOfSlotsForCurrentGame,
					currentQuest.UIConfig.MilestoneConfig[milestone].InsertObject.GetValueFromFieldOfType("CustomUIGameObject") as CustomUIGameObject,
					currentQuest.UIConfig.MilestoneConfig[milestone].SymbolFlyEffect,
					currentQuest.UIConfig.MilestoneConfig[milestone].BurstEffect,
					currentGame
				    )
                );

        QuestReelController.UpdateSymbolTextureForMilestone(milestone);
    }

    /// <summary>
    /// Returns the reel controller's burst prefab, or null when no reel controller exists.
    /// </summary>
    public override GameObject GetMilestoneTransitionPrefab()
    {
        if (QuestReelController != null)
        {
            return QuestReelController.burstPrefab;
        }
        return null;
    }

    public override void PlayAccumulatorResetSound()
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_reels_anticipation, 0.33f, 0, false, true, null, null);
    }

    public override IEnumerator PlayQuestMilestoneCompleteEffect()
    {
        Quest currentQuest = GetCurrentQuest();
        if (currentQuest != null) 
        {
            // The accumulator milestone is treated as one past the milestone just reached, so 2
            // gives index 1. An index outside the quest's milestones logs a warning and skips the
            // celebration.
            int milestoneIndex = QuestAccumulator.GetCurrentAccumulatorMilestome() - 1;
            if (milestoneIndex < 0 || milestoneIndex >= currentQuest.QuestMilestones.Count)
            {
                Trace.TraceWarning("PlayQuestMilestoneCompleteEffect: Quest ["+ currentQuest.QuestId +"] Milestone Index of " + milestoneIndex + " is out of bounds; skipping celebration.");
            }
            else
            {
                int totalWinnings = currentQuest.QuestMilestones[milestoneIndex].PrizeAmount;
                yield return StartCoroutine(CelebrationFactory.PlayCelebrationEffect(
                    GetCurrentQuest().UIConfig.MilestoneCelebrationType,
                    totalWinnings));
            }
        }
        yield return null;
    }

    /// <summary>
    /// Maps the adventure's node celebration type onto the factory's type, with StandardChipDoober
    /// as the fallback, and plays it with the consumed staged credits converted to int.
    /// </summary>
    public void PlayNodeCompleteEffect()
    {
        AdventureQuest quest = GetCurrentAdventure();
        if (quest.CreditsToCollect != null)
        {
            int amount = Convert.ToInt32(quest.ConsumeStagedCredits());

            SlotsQuestCelebrationFactory cf = gameObject.GetComponent<SlotsQuestCelebrationFactory>();
            QuestCelebrationFactory.CelebrationType type = QuestCelebrationFactory.CelebrationType.StandardChipDoober;

            switch (quest.UIConfig.NodeCelebrationType)
            {
                case AdventureCelebrationType.ChipFlyEffect:
                    type = QuestCelebrationFactory.CelebrationType.ChipFlyEffect;
                    break;
                case AdventureCelebrationType.ChipWaterfallBig:
                    type = QuestCelebrationFactory.CelebrationType.ChipWaterfallBig;
                    break;
                case AdventureCelebrationType.ChipWaterfallSmall:
                    type = QuestCelebrationFactory.CelebrationType.ChipWaterfallSmall;
                    break;
                case AdventureCelebrationType.StandardChipDoober:
                default:
                    type = QuestCelebrationFactory.CelebrationType.StandardChipDoober;
                    break;
            }

            StartCoroutine(cf.PlayCelebrationEffect(type, amount));
        }
    }

    public override IEnumerator PlayQuestCompleteEffect()
    {
        Quest currentQuest = GetCurrentQuest();
		if (currentQuest != null) 
		{
            // Same index rule as the milestone effect, but the quest-complete celebration type is
            // used for the prize.
            int milestoneIndex = QuestAccumulator.GetCurrentAccumulatorMilestome() - 1;
            if (milestoneIndex < 0 || milestoneIndex >= currentQuest.QuestMilestones.Count)
            {
                Trace.TraceWarning("PlayQuestCompleteEffect: Quest ["+ currentQuest.QuestId +"]  Milestone Index of " + milestoneIndex + " is out of bounds; skipping celebration.");
            }
            else
            {
                int totalWinnings = currentQuest.QuestMilestones[milestoneIndex].PrizeAmount;
                yield return StartCoroutine(CelebrationFactory.PlayCelebrationEffect(
                    GetCurrentQuest().UIConfig.QuestCompleteCelebrationType,
                    totalWinnings));
            }
		}
        yield return null;
    }
}
