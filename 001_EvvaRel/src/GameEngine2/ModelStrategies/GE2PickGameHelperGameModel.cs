/*
 * Reads the server's pick game state as counters and round data. Every getter fetches the model
 * strategy named modelName from GE2GameManager's component model afresh, casts it to
 * IGE2PickGameModelStrategy and reads its PickGameInfo or PickRoundInfo array. Round-level getters
 * go through GetRound, which checks the index, and counters go through Complete and Max. A missing
 * strategy, info, round or counter gives null or 0 instead of an exception.
 */
namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Reads the pick game state the server sent, from the pick model strategy the game's translation
	/// gives (by default GE2PickGameModelStrategy). Counters the model leaves unset read as 0.
	/// </summary>
	public class GE2PickGameHelperGameModel : IGE2PickGameHelperGameModel
	{
		protected string modelName;

		public GE2PickGameHelperGameModel(string modelName = "GE2PickGameModelStrategy")
		{
			this.modelName = modelName;
		}

		public AModelStrategy GetGameModelStrategy()
		{
			// Looked up on every call rather than kept, so each read sees the strategy the game
			// model holds now.
			return GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<AModelStrategy>(modelName);
		}

		public PickGameInfo GetPickGameInfo()
		{
			// A strategy that is not a pick strategy, or null, gives null.
			IGE2PickGameModelStrategy model = GetGameModelStrategy() as IGE2PickGameModelStrategy;
			return model != null ? model.GetPickGameInfo() : null;
		}

		public PickRoundInfo[] GetPickRounds()
		{
			IGE2PickGameModelStrategy model = GetGameModelStrategy() as IGE2PickGameModelStrategy;
			return model != null ? model.GetPickRounds() : null;
		}

		protected PickRoundInfo GetRound(int currentRound)
		{
			PickRoundInfo[] rounds = GetPickRounds();
			// A negative or too large round index gives null rather than throwing.
			return (rounds != null && currentRound >= 0 && currentRound < rounds.Length) ? rounds[currentRound] : null;
		}

		protected static int Complete(PickLimitInfo counter)
		{
			// A missing counter or an unset value reads as 0.
			return (counter != null && counter.Complete.HasValue) ? counter.Complete.Value : 0;
		}

		protected static int Max(PickLimitInfo counter)
		{
			return (counter != null && counter.Max.HasValue) ? counter.Max.Value : 0;
		}

		/// <summary>
		/// The round after the rounds complete, within the rounds there are.
		/// </summary>
		public int GetCurrentRound()
		{
			PickGameInfo info = GetPickGameInfo();
			int round = (info != null) ? Complete(info.RoundCounters) : 0;
			// Clamped to the last round and never below 0. With 3 of 3 rounds complete the result
			// is min(3, 2) = 2, and with no rounds known min(x, -1) is lifted back to 0.
			return System.Math.Max(0, System.Math.Min(round, GetTotalRounds() - 1));
		}

		public int GetTotalRounds()
		{
			PickGameInfo info = GetPickGameInfo();
			PickRoundInfo[] rounds = GetPickRounds();
			// RoundCounters.Max wins when set; otherwise the count is the number of rounds sent,
			// or 0 without them.
			return (info != null && info.RoundCounters != null && info.RoundCounters.Max.HasValue) ? info.RoundCounters.Max.Value : (rounds != null ? rounds.Length : 0);
		}

		public int GetTotalPicksComplete()
		{
			PickGameInfo info = GetPickGameInfo();
			return info != null ? Complete(info.PickCounters) : 0;
		}

		public int GetMaxPicks()
		{
			PickGameInfo info = GetPickGameInfo();
			return info != null ? Max(info.PickCounters) : 0;
		}

		public int GetPicksComplete(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? Complete(round.PickCounters) : 0;
		}

		public int GetMaxPicks(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? Max(round.PickCounters) : 0;
		}

		public int GetCollectsComplete()
		{
			PickGameInfo info = GetPickGameInfo();
			return info != null ? Complete(info.CollectCounters) : 0;
		}

		public int GetMaxCollects()
		{
			PickGameInfo info = GetPickGameInfo();
			return info != null ? Max(info.CollectCounters) : 0;
		}

		public int GetCollectsComplete(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? Complete(round.CollectCounters) : 0;
		}

		public int GetMaxCollects(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? Max(round.CollectCounters) : 0;
		}

		public long GetTotalPayout()
		{
			PickGameInfo info = GetPickGameInfo();
			// An unset total reads as 0.
			return (info != null && info.TotalPayout.HasValue) ? info.TotalPayout.Value : 0L;
		}

		/// <summary>
		/// The round's pick order gives the pick revealed at each position of the round; without one,
		/// the picks come in their own order.
		/// </summary>
		public int GetPickIndex(int currentRound, int currentPick)
		{
			int[] pickOrder = GetPickOrder(currentRound);
			// With pick order {4, 1, 3}, pick 2 gives 3, while pick 5 lies past the order and
			// gives 5 unchanged.
			return (pickOrder != null && currentPick < pickOrder.Length) ? pickOrder[currentPick] : currentPick;
		}

		public PickIndexPair[] GetPickHistory(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? round.PickHistory : null;
		}

		public int[] GetPickOrder(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? round.PickOrder : null;
		}

		public int[] GetDisplayPositions(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? round.DisplayPositions : null;
		}

		public PickDefinition[] GetPicks(int currentRound)
		{
			PickRoundInfo round = GetRound(currentRound);
			return round != null ? round.Picks : null;
		}

		public PickDefinition GetPickDefinition(int currentRound, int pickIndex)
		{
			PickDefinition[] picks = GetPicks(currentRound);
			// An index outside the round's picks gives null.
			return (picks != null && pickIndex >= 0 && pickIndex < picks.Length) ? picks[pickIndex] : null;
		}

		public PickIndexPair GetLastHistoryPick(int currentRound)
		{
			PickIndexPair[] history = GetPickHistory(currentRound);
			// The newest pick is the history's last entry; an empty or missing history gives null.
			return (history != null && history.Length > 0) ? history[history.Length - 1] : null;
		}
	}
}
