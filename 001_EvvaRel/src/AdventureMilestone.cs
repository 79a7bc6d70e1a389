/// <summary>
/// A quest milestone that also records goal progress, goal target and stage index; ResetProgress
/// zeroes only the accrued amount, keeping target and stage, and the parameterless constructor
/// leaves all three at zero.
/// </summary>
public class AdventureMilestone : QuestMilestone
{
	#region Contructors

	public AdventureMilestone()
	{
	}

	public AdventureMilestone(string milestoneId, int goalAccrued, int goalTarget, string prizeType, int prizeAmount, int stageIndex, int index) : base(milestoneId, prizeType, prizeAmount, index)
	{
		GoalAccrued = goalAccrued;
		GoalTarget = goalTarget;
		StageIndex = stageIndex;
	}

	#endregion

	public int GoalAccrued { get; private set; }
	public int GoalTarget { get; private set; }
	public int StageIndex { get; protected set; }

	public void ResetProgress()
	{
		GoalAccrued = 0;
	}
}
