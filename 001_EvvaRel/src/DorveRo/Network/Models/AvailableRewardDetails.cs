/*
 * Extends AvailableReward with the longer description, link, redemption and limit fields of a
 * single reward, so one object serves both the IAvailableReward and IAvailableRewardDetails views.
 */
#pragma warning disable 1591

using DorveRo.Rewards;
using System;

namespace DorveRo.Network.Models
{
    public class AvailableRewardDetails : AvailableReward, IAvailableRewardDetails
    {
        public AvailableRewardDetails()
        { }

        public string Description { get; set; }

        public string Details { get; set; }

        public string LocationName { get; set; }

        public string OutletName { get; set; }

        public string LinkUrl { get; set; }

        public string LinkLabel { get; set; }

        public string LinkDescription { get; set; }

        /// <summary>
        /// Not nullable, so if it is never set it holds DateTime.MinValue rather than an absent
        /// value.
        /// </summary>
        public DateTime RedemptionEndDate { get; set; }

        public string RedemptionInstructionsSummary { get; set; }

        public string TermsAndConditionsExtended { get; set; }

        public int DurationDays { get; set; }

        public bool NonRefundable { get; set; }

        public int PlayerLimit { get; set; }

        /// <summary>
        /// Nullable, so a missing unlock level stays null and is distinct from level 0.
        /// </summary>
        public int? UnlockLevel { get; set; }
    }
}

#pragma warning restore 1591
