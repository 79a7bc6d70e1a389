/*
 * Models one quest or adventure. A constructor fills the shared fields from a server state object
 * through FromQuestState or FromAdventureState, and the matching abstract SetProgress method
 * builds QuestProgress first. The lower-cased quest ID also names the asset bundle. The cache
 * check, the loaded check and the view-ready flag combine into Prepared, which QuestManager and
 * QuestController poll while waiting for a quest to become showable. Subclasses report readiness
 * through onAssetsPrepared and fill the empty virtual hooks for dialogs, asset loading and
 * progress updates.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using DorveRo.Network.Models;
using DorveRo.Utilities;

public abstract class Quest 
{
	/// <summary>
	/// Held per Quest instance, so each quest reports only its own assets ready for view.
	/// </summary>
	private bool _assetsAreReadyForView = false;

    public string QuestId { get; protected set; }
    public decimal NumericId { get; protected set; }
    public IList<QuestMilestone> QuestMilestones { get; protected set; }
    public string QuestState { get; protected set; }
	public QuestSymbolAccumulator SymbolAccumulator { get; set; }
	public DateTime EndDate { get; protected set; }
    public bool isRepeatable;
    public bool isActive = true;
	public QuestProgress QuestProgress { get; protected set; }
    public QuestUIConfig UIConfig { get; protected set; }
	/// <summary>
	/// Subclasses call this when their view assets finish loading; it writes this instance's
	/// flag.
	/// </summary>
	protected Action<bool> onAssetsPrepared;

    public Quest()
        : base()
    {
        // Both state constructors chain through this(), so every instance gets this callback bound
        // to its own flag.
        onAssetsPrepared = value => _assetsAreReadyForView = value;
    }
    
    public Quest(PlayerQuestState state)
        : this()
    {
        // Establish base values
        FromQuestState(state);

		// Only non-adventure quests get a symbol accumulator. The as-cast hands it null when the
		// progress built by SetProgressFromQuestState is not a SingleSymbolQuestProgress.
		if (state.QuestType != PlayerQuestType.Adventure) {
			var singleQuestProgress = QuestProgress as SingleSymbolQuestProgress;
			this.SymbolAccumulator = new QuestSymbolAccumulator(singleQuestProgress);
		}
    }

    public Quest(AdventureStateDTO state)
        : this()
    {
        this.FromAdventureState(state);
    }

    public virtual bool AssetsReadyForView
	{
		get { 
            return _assetsAreReadyForView; 
        }
	}

    public virtual bool Prepared
    {
        get
        {
            // Ready only when the bundle is cached, loaded into memory and the view flag is
            // set; any one missing means not prepared.
            if (this.Downloaded && AssetBundleManager.IsBundleLoaded(this.GetAssetBundleName()) && this.AssetsReadyForView)
                return true;
            return false;
        }
    }

    public virtual bool Downloaded
    {
        get
        {
            // This checks only the bundle cache, so Downloaded can be true while Prepared is still
            // false.
            return AssetBundleManager.IsBundleCached(this.GetAssetBundleName());
        }
    }

	public virtual void FromAdventureState(AdventureStateDTO state) 
	{
		// Progress is built before QuestId, NumericId and EndDate are assigned, so an override of
		// SetProgressFromAdventureState still sees their previous values (null and defaults on
		// first construction).
		SetProgressFromAdventureState(state);
        QuestId = state.Id;
        NumericId = 0;
        // A missing end time leaves EndDate at DateTime.MinValue, which QuestController treats as
        // already ended and as zero time left.
        EndDate = state.EndDateTime != default(DateTime) ? state.EndDateTime : new DateTime();
	}

    public virtual void FromQuestState(PlayerQuestState state)
    {
        // Same order as the adventure path: progress first, then identifiers and end date.
        SetProgressFromQuestState(state);
        QuestId = state.QuestId;
        NumericId = state.NumericId;
        EndDate = state.EndTime != null ? state.EndTime.Value : new DateTime();
    }


	public virtual void UpdateQuestProgress(PlayerQuestState progress)
	{
	}

	public virtual void UpdateAdventureProgress(AdventureStateDTO state)
	{
	}
	
	public virtual bool IsQuestComplete()
    {
        // Delegates to QuestProgress, so a subclass must have assigned it before this is called.
        return QuestProgress.IsQuestComplete();
    }

    public virtual void DownloadQuestAssetBundle()
	{
        // Starts a download only for bundle names the manager knows; an unknown name does nothing.
        if (AssetBundleManager.DoesBundleExist(GetAssetBundleName())) {
            AssetBundleManager.StartBundleDownloadIfRequired(GetAssetBundleName(), false, false, false);
        }
	}

    public virtual string GetAssetBundleName()
	{
        // Lower-cases the ID and keeps only the part before the first underscore. For example,
        // "Event_2" becomes "event" and gives "_quests/event", the same bundle as "Event".
        var questName = QuestId.ToLower();

        if (questName.Contains("_"))
        {
            Trace.TraceInformation("Quest ID {0} IS A SEGMENTED QUEST, STRIP OUT SEGMENTING");
            var substringIndex = questName.IndexOf('_');
            questName = questName.Substring(0,substringIndex);
        }

        var fullBundleName = "_quests/" + questName;


        Trace.TraceInformation("QUEST ID {0} RETURNS BUNDLE NAME {1}", questName, fullBundleName);
        return fullBundleName;
	}

    public virtual void LoadAssetsForView()
    {
    }

    public virtual string GetAccumulatorAssetPath()
    {
        return String.Empty;
    }

    public virtual void ShowIntroductionDialog()
    {
	}
	
    public virtual void ShowProgressDialog()
    {
	}

    public virtual void ShowCompletionDialog(int completedMilestoneIndex)
    {
	}

    public virtual void ResetQuest()
    {
    }

    protected abstract void SetProgressFromQuestState(PlayerQuestState state);
    protected abstract void SetProgressFromAdventureState(AdventureStateDTO state);
}
