/*
 * Restriction on rewards from one partner: partner id and name, cooldown length in days, and
 * total, occupied and cooling-down slot counts.
 */
#pragma warning disable 1591

using DorveRo.Rewards;

namespace DorveRo.Network.Models
{
    public class RewardRestriction : IRewardRestriction
    {
        public RewardRestriction()
        { }

        public int PartnerId { get; set; }

        public string PartnerName { get; set; }

        public int CooldownDurationDays { get; set; }

        public int SlotTotalCount { get; set; }

        public int SlotOccupiedCount { get; set; }

        public int SlotCooldownCount { get; set; }
    }
}

#pragma warning restore 1591
