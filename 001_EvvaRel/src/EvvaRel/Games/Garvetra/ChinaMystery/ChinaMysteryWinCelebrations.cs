using System;
using EvvaRel.Games.Garvetra.Common;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	/// <summary>
	/// The shared Garvetra win celebration, kept with the game it plays for.
	/// </summary>
	public class ChinaMysteryWinCelebrations : GarvetraWinCelebrations
	{
		public ChinaMysteryWinCelebrations(string gameId, string level, long totalWin, bool isFreeSpin = false, long claimID = Int64.MinValue, bool playSFX = true) : base(level, totalWin, isFreeSpin, claimID, playSFX)
		{
			GameId = gameId;
		}

		public string GameId { get; private set; }
	}
}
