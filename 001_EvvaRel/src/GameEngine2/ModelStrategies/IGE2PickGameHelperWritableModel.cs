/*
 * Pairs getters with setters over pick game state: game info, rounds, pick and collect counters,
 * pick history, the last pick and the pending pick request. Several counters come as a whole-game
 * form and an overload taking a round index. Picks remaining are kept apart for the round and the
 * whole game.
 */
namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Read and write access to the pick game state held by the writable model.
	/// </summary>
	public interface IGE2PickGameHelperWritableModel
	{
		GameEngine2.WritableModel GetWritableModel();
		void ClearModel();
		PickGameInfo GetPickGameInfo();
		void SetPickGameInfo(PickGameInfo pickGameInfo);
		PickRoundInfo[] GetPickRounds();
		/// <summary>
		/// Takes the array by ref, so an implementation can reassign the caller's variable as well
		/// as read the elements.
		/// </summary>
		void SetPickRounds(ref PickRoundInfo[] pickRounds);
		int GetTotalRounds();
		void SetTotalRounds(int totalRounds);
		int GetCurrentRound();
		void SetCurrentRound(int currentRound);
		int GetTotalPicksComplete();
		void SetTotalPicksComplete(int picksComplete);
		int GetPicksComplete(int currentRound);
		void SetPicksComplete(int currentRound, int picksComplete);
		int GetMaxPicks();
		void SetMaxPicks(int maxPicks);
		int GetMaxPicks(int currentRound);
		void SetMaxPicks(int currentRound, int maxPicks);
		int GetRoundPicksRemaining();
		void SetRoundPicksRemaining(int picksRemaining);
		int GetGamePicksRemaining();
		void SetGamePicksRemaining(int picksRemaining);
		int GetCollectsComplete();
		int GetMaxCollects();
		void SetCollectsComplete(int collectsRemaining);
		void SetCollectsRemaining(int collectsRemaining);
		int GetCollectsComplete(int currentRound);
		int GetMaxCollects(int currentRound);
		void SetCollectsComplete(int currentRound, int collectsComplete);
		void SetCollectsRemaining(int currentRound, int collectsRemaining);
		PickIndexPair[] GetPickHistory(int currentRound);
		/// <summary>
		/// Also by ref, like SetPickRounds, so the caller's array reference may be replaced.
		/// </summary>
		void SetPickHistory(int currentRound, ref PickIndexPair[] pickHistory);
		PickIndexPair GetLastHistoryPick(int currentRound);
		PickIndexPair GetLastPick();
		void SetLastPick(PickIndexPair pickPair);
		int[] GetDisplayPositions(int currentRound);
		/// <summary>
		/// The pending pick request is held as three separate values: display position, symbol name
		/// and the index pair.
		/// </summary>
		int GetPickRequestDisplayPosition();
		void SetPickRequestDisplayPosition(int displayPosition);
		string GetPickRequestSymbolName();
		void SetPickRequestSymbolName(string pickSymbolName);
		PickIndexPair GetPickRequest();
		void SetPickRequest(PickIndexPair pickPair);
	}
}
