/*
 * Wraps server win-celebration threshold data as an array of CelebrationThreshHolds, one per
 * entry.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Tiberius;
using System.Diagnostics;
using System.Linq;

namespace EvvaRel.Games.CrystalPlanet
{
	public class WinCelebrationThreshHolds
	{
		public WinCelebrationThreshHolds(WinCelebrationThresholdData winCelebrationThresholdData)
		{
			// A null input logs a warning and leaves Entries null.
			if (winCelebrationThresholdData == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(WinCelebrationThresholdData), GetType()));
				return;
			}

			// Null entries stay null at the same index, and a null Entries list stays null.
			Entries = winCelebrationThresholdData.Entries == null ? null : winCelebrationThresholdData.Entries.Select((entry) => (entry == null) ? null : new CelebrationThreshHolds(entry)).ToArray();
		}

		public CelebrationThreshHolds[] Entries { get; set; }
	}
}
