/*
 * Lists the reasons a balance delta can carry, with explicit codes from 0 to 25. Unknown is 0, so
 * a default-initialized value reads as Unknown rather than as a real reason.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Models
{
	/// <summary>
	/// Types of delta
	/// </summary>
	public enum DeltaReason
	{
		Unknown = 0,
		BlackjackGamePlay = 1,
		BoldPlayBonus = 2,
		BonusGame = 3,
		Challenge = 4,
		CollectiblesCollectionComplete = 5,
		Coupon = 6,
		DailyBonus = 7,
		BonusChest = 8,
		FacebookAssociation = 9,
		HourlyBonus = 10,
		DoubleXpConversionBonus = 11,
		LevelUp = 12,
		ReelSpin = 13,
		Panhandling = 14,
		Purchase = 15,
		ProgressiveJackpot = 16,
		RatingBonus = 17,
		VideoBonus = 18,
		LadyLuckBonus = 19,
		SideBet = 20,
		Quest = 21,
		SlotsGamePlay = 22,
		VideoPokerGamePlay = 23,
		Treasure = 24,
		Adventure = 25
	}
}
