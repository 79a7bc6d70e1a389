/*
 * Passes every celebration argument unchanged to the shared Garvetra base; by default claimID is
 * Int64.MinValue, it is not a free spin and sound effects play.
 */
using System;
using EvvaRel.Framework;
using EvvaRel.Games.Garvetra.Common;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalWinCelebrations : GarvetraWinCelebrations
	{
		public LionFestivalWinCelebrations(string level, long totalWin, bool isFreeSpin = false, long claimID = Int64.MinValue, bool playSFX = true) : base(level, totalWin, isFreeSpin, claimID, playSFX)
		{
		}
	}
}
