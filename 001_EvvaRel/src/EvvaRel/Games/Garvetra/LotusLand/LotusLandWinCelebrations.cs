/*
 * Gives this game the shared Garvetra win celebration; its constructor passes every argument,
 * defaults included, unchanged to the base.
 */
using System;
using EvvaRel.Games.Garvetra.Common;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	public class LotusLandWinCelebrations : GarvetraWinCelebrations
	{
		public LotusLandWinCelebrations(string level, long totalWin, bool isFreeSpin = false, long claimID = Int64.MinValue, bool playSFX = true) : base(level, totalWin, isFreeSpin, claimID, playSFX)
		{
		}
	}
}
