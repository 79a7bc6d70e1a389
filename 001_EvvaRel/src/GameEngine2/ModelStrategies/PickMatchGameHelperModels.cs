using System.Collections.Generic;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Read access to the match state of a pick match game.
	/// </summary>
	public interface IGE2PickMatchGameHelperGameModel
	{
		/// <summary>
		/// Matches are counted per round and as a game total, in the same way as picks.
		/// </summary>
		int GetMatchesRequired(int currentRound);
		int GetMatchesComplete(int currentRound);
		int GetTotalMatchesComplete();
		int GetTotalMatchesRequired();
		MatchValues[] GetMatchInfo(int currentRound);
		PickMatch[] GetMatchHistory(int currentRound);
	}

	/// <summary>
	/// Read and write access to the match state of a pick match game.
	/// </summary>
	public interface IGE2PickMatchGameHelperWritableModel
	{
		int GetTotalMatchesComplete();
		void SetTotalMatchesComplete(int matchesComplete);
		int GetTotalMatchesRequired();
		void SetTotalMatchesRequired(int matchesRequired);
		int GetTotalMatchesRemaining();
		void SetTotalMatchesRemaining(int matchesRemaining);
		int GetMatchesComplete(int currentRound);
		void SetMatchesComplete(int currentRound, int matchesComplete);
		int GetMatchesRemaining();
		void SetMatchesRemaining(int matchesRemaining);
		int GetMatchesRequired(int currentRound);
		void SetMatchesRequired(int currentRound, int matchesRequired);
		PickMatch[] GetMatchHistory(int currentRound);
		void SetMatchHistory(int currentRound, PickMatch[] matchHistory);
		/// <summary>
		/// Outer key is an int and inner key a string, each leading to a PickMatch record.
		/// </summary>
		Dictionary<int, Dictionary<string, PickMatch>> GetMatchAccounting();
		void SetMatchAccounting(Dictionary<int, Dictionary<string, PickMatch>> matchAccounting);
	}
}
