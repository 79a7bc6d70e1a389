/*
 * Describes a tier by number, duration in days, and decimal retain and tier-up amounts, like
 * VIPStatus but without times or a current amount.
 */
namespace DorveRo.Network.Models
{
    public class VIPTier : VIPModel
    {
        public VIPTier() { }

        public int Tier { get; set; }
        public int DurationDays { get; set; }
        public decimal RetainAmount { get; set; }
        public decimal TierUpAmount { get; set; }
    }

}
