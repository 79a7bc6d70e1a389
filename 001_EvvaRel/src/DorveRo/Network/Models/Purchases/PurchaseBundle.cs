/*
 * Describes one purchasable credit bundle as offered to the player: ids and type codes, credit
 * amounts and bonus percent, price in US dollars with an original value, loyalty and VIP awards,
 * and spin and multiplier options.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseBundle
    {
        public PurchaseBundle()
        { }

        public string AnalyticsId { get; set; }

        public short Type { get; set; }

        public short Id { get; set; }

        public long CreditsTotal { get; set; }

        public long BaseCredits { get; set; }

        public short BonusCreditsPercent { get; set; }

        public int Loyalty { get; set; }

        public short DecorationType { get; set; }

        public decimal USDAmount { get; set; }

        public decimal USDOriginalValue { get; set; }

        public bool SpinEnabled { get; set; }

        /// <summary>
        /// Held as text, not as a TimeSpan or a number.
        /// </summary>
        public string ExperienceMultiplierDuration { get; set; }

        public VIPBonusInfo VipBonusInfo { get; set; }

        public decimal VipPointsAwardedTotal { get; set; }

        /// <summary>
        /// Seconds a starter pack stays on offer.
        /// </summary>
        public long StarterpackTimeLimit { get; set; }
    }
}

#pragma warning restore 1591
