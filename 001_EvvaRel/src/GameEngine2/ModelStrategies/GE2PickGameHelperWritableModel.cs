/*
 * Holds the client-side copy of a pick game's state in GE2GameManager's writable model. Get and
 * Set put "PickGame" before every key, and InRound adds "_" and the round index, so picks complete
 * in round 2 live under "PickGamePicksComplete_2". ClearModel deletes every key with that prefix
 * at once. Collect maxima are not stored but summed from complete and remaining counts, and
 * display positions are read from the stored rounds array rather than from a key of their own.
 */
using System.Collections.Generic;
using System.Linq;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Keeps the staging copy of a pick game's state in the game's writable model, under keys
	/// that start with "PickGame"; values of one round carry the round index in their key.
	/// </summary>
	public class GE2PickGameHelperWritableModel : IGE2PickGameHelperWritableModel
	{
		protected const string KeyPrefix = "PickGame";

		public GameEngine2.WritableModel GetWritableModel()
		{
			// Fetched on every call, so the helper always works on the game model current at that
			// moment.
			return GE2GameManager.GetInstance().GameModel.writableModel;
		}

		protected T Get<T>(string name, T def = default(T))
		{
			// def, which is default(T) unless given, is handed over with the prefixed key for the
			// case the key is unset.
			return GetWritableModel().GetTypedElement<T>(KeyPrefix + name, def);
		}

		protected void Set<T>(string name, T value)
		{
			GetWritableModel().SetTypedElement<T>(KeyPrefix + name, value);
		}

		protected static string InRound(string name, int currentRound)
		{
			// Round 3 of "History" becomes "History_3", then "PickGameHistory_3" once Get or Set
			// adds the prefix.
			return name + "_" + currentRound;
		}

		public void ClearModel()
		{
			WritableModel model = GetWritableModel();
			// The matching keys are copied to a list first, so UnsetElement never changes the
			// collection being walked.
			foreach (string key in model.Data.Keys.Where(key => key.StartsWith(KeyPrefix)).ToList())
			{
				model.UnsetElement(key);
			}
		}

		public PickGameInfo GetPickGameInfo() { return Get<PickGameInfo>("Info"); }
		public void SetPickGameInfo(PickGameInfo pickGameInfo) { Set("Info", pickGameInfo); }

		public PickRoundInfo[] GetPickRounds() { return Get<PickRoundInfo[]>("Rounds"); }
		/// <summary>
		/// The array is stored as passed; the ref is never reassigned.
		/// </summary>
		public void SetPickRounds(ref PickRoundInfo[] pickRounds) { Set("Rounds", pickRounds); }

		public int GetTotalRounds() { return Get<int>("TotalRounds"); }
		public void SetTotalRounds(int totalRounds) { Set("TotalRounds", totalRounds); }

		public int GetCurrentRound() { return Get<int>("CurrentRound"); }
		public void SetCurrentRound(int currentRound) { Set("CurrentRound", currentRound); }

		public int GetTotalPicksComplete() { return Get<int>("TotalPicksComplete"); }
		public void SetTotalPicksComplete(int picksComplete) { Set("TotalPicksComplete", picksComplete); }

		public int GetPicksComplete(int currentRound) { return Get<int>(InRound("PicksComplete", currentRound)); }
		public void SetPicksComplete(int currentRound, int picksComplete) { Set(InRound("PicksComplete", currentRound), picksComplete); }

		public int GetMaxPicks() { return Get<int>("MaxPicks"); }
		public void SetMaxPicks(int maxPicks) { Set("MaxPicks", maxPicks); }

		public int GetMaxPicks(int currentRound) { return Get<int>(InRound("MaxPicks", currentRound)); }
		public void SetMaxPicks(int currentRound, int maxPicks) { Set(InRound("MaxPicks", currentRound), maxPicks); }

		public int GetRoundPicksRemaining() { return Get<int>("RoundPicksRemaining"); }
		public void SetRoundPicksRemaining(int picksRemaining) { Set("RoundPicksRemaining", picksRemaining); }

		public int GetGamePicksRemaining() { return Get<int>("GamePicksRemaining"); }
		public void SetGamePicksRemaining(int picksRemaining) { Set("GamePicksRemaining", picksRemaining); }

		public int GetCollectsComplete() { return Get<int>("CollectsComplete"); }
		public void SetCollectsComplete(int collectsRemaining) { Set("CollectsComplete", collectsRemaining); }
		// The collects are kept as complete and remaining (the interface sets no maximum), which add up to it.
		public int GetMaxCollects() { return GetCollectsComplete() + Get<int>("CollectsRemaining"); }
		public void SetCollectsRemaining(int collectsRemaining) { Set("CollectsRemaining", collectsRemaining); }

		public int GetCollectsComplete(int currentRound) { return Get<int>(InRound("CollectsComplete", currentRound)); }
		public void SetCollectsComplete(int currentRound, int collectsComplete) { Set(InRound("CollectsComplete", currentRound), collectsComplete); }
		/// <summary>
		/// Per round the same sum applies: 2 collects complete and 3 remaining give 5.
		/// </summary>
		public int GetMaxCollects(int currentRound) { return GetCollectsComplete(currentRound) + Get<int>(InRound("CollectsRemaining", currentRound)); }
		public void SetCollectsRemaining(int currentRound, int collectsRemaining) { Set(InRound("CollectsRemaining", currentRound), collectsRemaining); }

		public PickIndexPair[] GetPickHistory(int currentRound) { return Get<PickIndexPair[]>(InRound("History", currentRound)); }
		public void SetPickHistory(int currentRound, ref PickIndexPair[] pickHistory) { Set(InRound("History", currentRound), pickHistory); }

		public PickIndexPair GetLastHistoryPick(int currentRound)
		{
			PickIndexPair[] history = GetPickHistory(currentRound);
			// The newest pick is the stored history's last entry; an empty or missing history
			// gives null.
			return (history != null && history.Length > 0) ? history[history.Length - 1] : null;
		}

		/// <summary>
		/// LastPick is its own key, apart from the per-round history.
		/// </summary>
		public PickIndexPair GetLastPick() { return Get<PickIndexPair>("LastPick"); }
		public void SetLastPick(PickIndexPair pickPair) { Set("LastPick", pickPair); }

		public int[] GetDisplayPositions(int currentRound)
		{
			PickRoundInfo[] rounds = GetPickRounds();
			// Read from the Rounds array, not from a per-round key; a round past its end or a null
			// round gives null.
			return (rounds != null && currentRound < rounds.Length && rounds[currentRound] != null) ? rounds[currentRound].DisplayPositions : null;
		}

		/// <summary>
		/// -1 is the default here, so an unset position differs from display position 0.
		/// </summary>
		public int GetPickRequestDisplayPosition() { return Get<int>("RequestDisplayPosition", -1); }
		public void SetPickRequestDisplayPosition(int displayPosition) { Set("RequestDisplayPosition", displayPosition); }

		public string GetPickRequestSymbolName() { return Get<string>("RequestSymbolName"); }
		public void SetPickRequestSymbolName(string pickSymbolName) { Set("RequestSymbolName", pickSymbolName); }

		/// <summary>
		/// The pick request, its display position and its symbol name are kept under separate keys.
		/// </summary>
		public PickIndexPair GetPickRequest() { return Get<PickIndexPair>("Request"); }
		public void SetPickRequest(PickIndexPair pickPair) { Set("Request", pickPair); }
	}
}
