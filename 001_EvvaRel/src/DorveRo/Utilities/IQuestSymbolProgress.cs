/*
 * Reports symbol quest progress: the symbol count against the goal, per-milestone counts and
 * totals, float progress values, and completion.
 */
namespace DorveRo.Utilities
{
	public interface IQuestSymbolProgress
	{
		int SymbolCount { get; }
		int SymbolGoal { get; }
		int CurrentMilestoneSymbolProgress();
		int CurrentMilestoneSymbolTotal();
		int PreviousMilestoneSymbolTotal();
		int SymbolsToNextMilestone();
		int CurrentMilestone();
		float OverallMilestoneProgress();
		float OverallProgress();
		float CurrentMilestoneProgress();
		bool IsQuestComplete();
	}
}
