/*
 * Reasons a reward purchase was refused, with one boolean per cause, plus an optional date when
 * another room can be reserved.
 */
namespace DorveRo.Rewards
{
	using System;

	public interface IRewardPurchaseErrorResponse
	{
		bool DailyLimitReached { get; }
		bool DuplicatePlayerEmail { get; }
		bool InsufficientLoyalty { get; }
		bool PlayerLimitReached { get; }
		bool PurchaseRestricted { get; }
		bool RewardQuantityReached { get; }
		bool PlayerRoomLimitReached { get; }
		DateTime? NextRoomReservationDate { get; }
	}
}
