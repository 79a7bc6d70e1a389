/*
 * Exposes queries over pick game state: game info, rounds, pick and collect counts, payout,
 * history, pick order and display positions. No setters appear, so code holding only this
 * interface cannot change the state.
 */
namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Read access to the pick game state held by the game model.
	/// </summary>
	public interface IGE2PickGameHelperGameModel
	{
		AModelStrategy GetGameModelStrategy();
		PickGameInfo GetPickGameInfo();
		PickRoundInfo[] GetPickRounds();
		int GetCurrentRound();
		int GetTotalRounds();
		/// <summary>
		/// Pick and collect counts come as a whole-game form and an overload that takes a round
		/// index.
		/// </summary>
		int GetTotalPicksComplete();
		int GetMaxPicks();
		int GetPicksComplete(int currentRound);
		int GetMaxPicks(int currentRound);
		int GetCollectsComplete();
		int GetMaxCollects();
		int GetCollectsComplete(int currentRound);
		int GetMaxCollects(int currentRound);
		long GetTotalPayout();
		int GetPickIndex(int currentRound, int currentPick);
		PickIndexPair[] GetPickHistory(int currentRound);
		int[] GetPickOrder(int currentRound);
		int[] GetDisplayPositions(int currentRound);
		PickDefinition[] GetPicks(int currentRound);
		PickDefinition GetPickDefinition(int currentRound, int pickIndex);
		PickIndexPair GetLastHistoryPick(int currentRound);
	}
}
