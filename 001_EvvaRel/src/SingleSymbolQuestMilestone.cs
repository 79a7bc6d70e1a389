/*
 * Adds to QuestMilestone an accrued and a target symbol count, both set in the constructor;
 * ResetProgress zeroes only the accrued count and keeps the target.
 */
using UnityEngine;

using DorveRo.Network.Models;

public class SingleSymbolQuestMilestone : QuestMilestone
{
	public SingleSymbolQuestMilestone(string milestoneId, int goalAccrued, int goalTarget, string prizeType, int prizeAmount, int index) : base(milestoneId, prizeType, prizeAmount, index)
	{
		GoalAccrued = goalAccrued;
		GoalTarget = goalTarget;
	}
	
	public int GoalAccrued
	{
		get;
		private set;
	}
	
	public int GoalTarget
	{
		get;
		private set;
	}

	public void ResetProgress()
	{
		GoalAccrued = 0;
	}
}
