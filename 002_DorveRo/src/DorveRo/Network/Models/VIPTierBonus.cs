/*
 * Per-tier perks: decimal multipliers for daily and hourly bonuses and purchase bundles, two
 * support flags, and strings for personal support and tier color. Unset multipliers read 0m, so
 * multiplying by them gives zero.
 */
namespace DorveRo.Network.Models
{
    public class VIPTierBonus
    {
        public VIPTierBonus() { }

        public int Tier { get; set; }
        public decimal DailyBonusMultiplier { get; set; }
        public decimal HourlyBonusMultiplier { get; set; }
        public decimal PurchaseBundleMultiplier { get; set; }
        public bool HasPrioritySupport { get; set; }
        public bool HasPersonalHost { get; set; }
        public string PersonalSupport { get; set; }
        public string TierColor { get; set; }
    }
}
