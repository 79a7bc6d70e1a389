/*
 * Read-only contract for a failed reward purchase reply: boolean flags, one per failure condition,
 * plus one optional date.
 */
using System;

namespace DorveRo.Network
{
    public interface IRewardPurchaseErrorResponse
    {
        bool DailyLimitReached { get; }
        bool DuplicatePlayerEmail { get; }
        bool InsufficientLoyalty { get; }
        bool PlayerLimitReached { get; }
        bool PurchaseRestricted { get; }
        bool RewardQuantityReached { get; }
        bool PlayerRoomLimitReached { get; }
        /// <summary>
        /// Nullable, so an implementation can leave it without a value.
        /// </summary>
        DateTime? NextRoomReservationDate { get; }
    }
}
