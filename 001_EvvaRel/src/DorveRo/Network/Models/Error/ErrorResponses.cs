/*
 * Error payload shapes for three requests. Coupon redemption and reward purchase report which
 * conditions held as separate bool flags, so several can be true at once. Startup adds one flag to
 * the shared ErrorResponse base.
 */
using System;
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models.Error
{
    public class CouponRedemptionErrorResponse
    {
        public bool AlreadyRedeemed
        {
            get;
            set;
        }

        public bool CouponExpired
        {
            get;
            set;
        }

        public bool CouponLimitReached
        {
            get;
            set;
        }

        public bool CouponUnknown
        {
            get;
            set;
        }

        public bool ApplicationMismatch
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Satisfies the rewards error interface with one bool per refusal reason, plus an optional
    /// date.
    /// </summary>
    public class RewardPurchaseErrorResponse : DorveRo.Rewards.IRewardPurchaseErrorResponse
    {
		public bool DailyLimitReached
		{
			get;
			set;
		}

		public bool DuplicatePlayerEmail
		{
			get;
			set;
		}

		public bool InsufficientLoyalty
		{
			get;
			set;
		}

		/// <summary>
		/// Nullable, so a missing date stays distinct from a default DateTime.
		/// </summary>
		public DateTime? NextRoomReservationDate
		{
			get;
			set;
		}

		public bool PlayerLimitReached
		{
			get;
			set;
		}

		public bool PlayerRoomLimitReached
		{
			get;
			set;
		}

		public bool PurchaseRestricted
		{
			get;
			set;
		}

		public bool RewardQuantityReached
		{
			get;
			set;
		}
    }

    /// <summary>
    /// Carries everything ErrorResponse has, plus whether a new account should be made.
    /// </summary>
    public class StartupErrorResponse : ErrorResponse
    {
        public bool ShouldCreateNewAccount
        {
            get;
            set;
        }
    }
}
