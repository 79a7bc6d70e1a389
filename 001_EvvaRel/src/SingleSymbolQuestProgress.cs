/*
 * Turns a quest's SingleSymbolQuestMilestone list into progress figures. EstablishProgress
 * rebuilds the summed symbol counts, the per-milestone MilestoneProgress flags and
 * CompletedMilestones. The ratio and "current milestone" queries then read those flags, and index
 * Quest.QuestMilestones in the same order. UpdateQuestProgress simply reruns EstablishProgress.
 */
using UnityEngine;
using DorveRo.Utilities;



using DorveRo.Network.Models;

public class SingleSymbolQuestProgress : QuestProgress, IQuestSymbolProgress
{
	public SingleSymbolQuestProgress(Quest quest, PlayerQuestState progress) : base(quest, progress)
	{
	
	}
	
	public int SymbolCount
	{
		get;
		protected set;
	}
	
	public int SymbolGoal
	{
		get;
		protected set;
	}

	/// <summary>
	/// Returns the first index whose flag is false, or the last index when all are true:
	/// [true,false,false] gives 1, [true,true,true] gives 2. An empty list gives -1.
	/// </summary>
	private int CurrentMilestoneIndex()
	{
		int i = 0;
		for(i = 0; i < MilestoneProgress.Count; i++)
		{
			if(!MilestoneProgress[i])
			{
				break;
			}
		}	
		if(i < MilestoneProgress.Count)
		{
			return i;
		}
		return MilestoneProgress.Count - 1;
	}
	
	protected override void EstablishProgress(PlayerQuestState progress)
	{
		SymbolCount = 0;
		SymbolGoal = 0;
		CompletedMilestones = 0;
		int i = 0;
		MilestoneProgress.Clear();
		// The foreach casts every milestone to SingleSymbolQuestMilestone, so any other milestone
		// type throws here. Flags are added in milestone order, which keeps MilestoneProgress
		// parallel to Quest.QuestMilestones.
		foreach(SingleSymbolQuestMilestone milestone in Quest.QuestMilestones)
		{
			SymbolCount += milestone.GoalAccrued;
			SymbolGoal += milestone.GoalTarget;
			if (milestone.GoalAccrued >= milestone.GoalTarget)
			{
				MilestoneProgress.Add(true);
				CompletedMilestones++;
			}
			else
			{
				MilestoneProgress.Add(false);
			}
			i++;
		}
	}
	
	protected override void InitializeWithProgress(PlayerQuestState progress)
	{
		base.InitializeWithProgress(progress);
	}
	
	public virtual int CurrentMilestoneSymbolProgress()
	{
		int i = CurrentMilestoneIndex(); 
		return ((SingleSymbolQuestMilestone) Quest.QuestMilestones[i]).GoalAccrued;
	}
	
	public virtual int CurrentMilestoneSymbolTotal()
	{
		int i = CurrentMilestoneIndex();
		return ((SingleSymbolQuestMilestone) Quest.QuestMilestones[i]).GoalTarget;
	}
	
	/// <summary>
	/// Returns the target of the milestone before the current one, or 0 when the current one is the
	/// first.
	/// </summary>
	public virtual int PreviousMilestoneSymbolTotal()
	{
		int i = CurrentMilestoneIndex() - 1;
		if(i >= 0 && i < Quest.QuestMilestones.Count)
		{
			return ((SingleSymbolQuestMilestone) Quest.QuestMilestones[i]).GoalTarget;
		}
		return 0;
	}
	
	/// <summary>
	/// With no milestones this is 0 / 0f, which gives NaN rather than throwing.
	/// </summary>
	public override float OverallMilestoneProgress()
	{
		int totalMilestones = Quest.QuestProgress.MilestoneProgress.Count;
		return CompletedMilestones / (float) totalMilestones;
	}
	
	public override float OverallProgress()
	{		
		float overallSymbolProgress = 0;
		// Targets 10, 20 and 30 with 15 symbols accrued give 15 / 60f = 0.25. The result is not
		// clamped.
		overallSymbolProgress = SymbolCount / (float) SymbolGoal;
		
		return overallSymbolProgress;
	}
	
	public override float CurrentMilestoneProgress() 
	{
		return CurrentMilestoneSymbolProgress() / (float) CurrentMilestoneSymbolTotal();
	}
	
	public override void UpdateQuestProgress(PlayerQuestState progress)
	{
		EstablishProgress(progress);
	}
	
	protected override void EstablishProgress(DorveRo.Network.Models.AdventureNodeProgressDTO progress)
	{
		//No implementation for Adventures
	}
	
	protected override void InitializeWithProgress(DorveRo.Network.Models.AdventureStateDTO progress)
	{
		//No implementation for Adventures
	}
	
	public override void UpdateAdventureProgress(DorveRo.Network.Models.AdventureCommonDTO progress)
	{
		//DO NOTHING, the is no adventure progress for this type of quest!
	}

	/// <summary>
	/// Completion depends only on the last milestone's flag. This throws on an empty list.
	/// </summary>
	public override bool IsQuestComplete()
	{	
		bool progress = MilestoneProgress[MilestoneProgress.Count - 1];
		return progress;
	}
	
	/// <summary>
	/// A current milestone at 5 of 20 leaves 15. Once all milestones are done, the last one is
	/// current, so the result can be 0 or negative.
	/// </summary>
	public int SymbolsToNextMilestone()
	{
		int totalSymbols = CurrentMilestoneSymbolTotal() - CurrentMilestoneSymbolProgress();
		return totalSymbols;
	}

	public override int CurrentMilestone()
	{
		return CurrentMilestoneIndex();
	}

	/// <summary>
	/// Only the flags and the count are cleared. SymbolCount, SymbolGoal and each milestone's
	/// GoalAccrued stay as they are, and the next EstablishProgress recomputes the flags from the
	/// milestones.
	/// </summary>
	public override void ResetProgress()
	{
		for(int i = 0; i < MilestoneProgress.Count; i++)
		{
			MilestoneProgress[i] = false;
		}
		CompletedMilestones = 0;
	}
}
