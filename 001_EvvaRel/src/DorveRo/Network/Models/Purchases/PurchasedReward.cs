/*
 * Describes a reward the player has bought, exposed through IPurchasedReward: transaction id,
 * display and location text, links, cost, redemption code and instructions, expiry and status
 * flags.
 */
#pragma warning disable 1591

using DorveRo.Rewards;
using System;

namespace DorveRo.Network.Models.Purchases
{
    public class PurchasedReward : IPurchasedReward
    {
        public PurchasedReward()
        { }

        public int TypeId { get; set; }

        public int TransactionId { get; set; }

        public string Name { get; set; }

        public string NameShort { get; set; }

        public string Description { get; set; }

        public string LocationName { get; set; }

        public string PropertyName { get; set; }

        public string OutletName { get; set; }

        public string ImageThumbUrl { get; set; }

        public string LinkUrl { get; set; }

        public string LinkLabel { get; set; }

        public string LinkDescription { get; set; }

        public decimal Cost { get; set; }

        public string RedemptionCode { get; set; }

        /// <summary>
        /// Not nullable, so if it is never set it holds DateTime.MinValue.
        /// </summary>
        public DateTime Expires { get; set; }

        public bool UserCanCancel { get; set; }

        public string RedemptionHours { get; set; }

        public string RedemptionInstructionsExtended { get; set; }

        public string RedemptionPhone { get; set; }

        public string RefundPolicy { get; set; }

        public string TermsAndConditionsExtended { get; set; }

        /// <summary>
        /// The five status flags are separate booleans. Nothing in this class keeps them exclusive,
        /// so several of them may be true at once.
        /// </summary>
        public bool IsReserved { get; set; }

        public bool IsRedeemed { get; set; }

        public bool IsExpired { get; set; }

        public bool IsRefunded { get; set; }

        public bool IsCanceled { get; set; }
    }
}

#pragma warning restore 1591
