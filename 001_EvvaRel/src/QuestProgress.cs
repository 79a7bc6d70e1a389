/*
 * Base for tracking a quest's milestone progress. Each constructor stores the owning quest and
 * then calls the virtual InitializeWithProgress overload for its state type. Subclasses supply the
 * progress calculations and updates.
 */
using System.Collections.Generic;
using DorveRo.Network.Models;
using DorveRo.Utilities;

public abstract class QuestProgress
{
    protected Quest Quest { get; private set; }

    public List<bool> MilestoneProgress { get; protected set; }
    public int CompletedMilestones { get; protected set; }

    public QuestProgress(Quest quest, PlayerQuestState progress) 
        : base()
    {
        MilestoneProgress = new List<bool>();
        Quest = quest;
        // This virtual call runs a subclass override before that subclass's constructor body, so
        // the override can rely only on fields set by initializers.
        InitializeWithProgress(progress);
    }

    public QuestProgress(Quest quest, AdventureStateDTO progress)
        : base()
    {
        MilestoneProgress = new List<bool>();
        Quest = quest;
        InitializeWithProgress(progress);
    }

    /// <summary>
    /// Needs Quest.QuestMilestones filled before construction. A quest with three milestones starts
    /// at [false, false, false].
    /// </summary>
    protected virtual void InitializeWithProgress(PlayerQuestState progress)
    {
        // assume nothing complete, nothing earned at first
        for (int i = 0; i < Quest.QuestMilestones.Count; i++)
            MilestoneProgress.Add(false);
        
        // ask to establish progress
        EstablishProgress(progress);
    }

    protected virtual void InitializeWithProgress(AdventureStateDTO progress)
    {
    }

    protected virtual void EstablishProgress(PlayerQuestState progress)
    {
    }

    protected virtual void EstablishProgress(AdventureNodeProgressDTO progress)
    {
    }
    
    public virtual void ResetProgress()
    {
    }

    public abstract float OverallProgress();
    public abstract float CurrentMilestoneProgress();
    public abstract float OverallMilestoneProgress();
    public abstract void UpdateQuestProgress(PlayerQuestState progress);
    public abstract void UpdateAdventureProgress(AdventureCommonDTO progress);
    public abstract int CurrentMilestone();
    public abstract bool IsQuestComplete();
}
