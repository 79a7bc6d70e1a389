/*
 * Server reply to a completed purchase: new balances, bundle type and id, base, bonus and total
 * credits, price, gift and spin info, VIP values and tier, and an optional experience multiplier
 * end time.
 */
#pragma warning disable 1591

using System;

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseResponse
    {
        public PurchaseResponse()
        { }

        public Balances Balances { get; set; }

        public short Type { get; set; }

        /// <summary>
        /// Here Id is an int and credit amounts are decimals, while PurchaseBundle uses short and
        /// long for the matching fields.
        /// </summary>
        public int Id { get; set; }

        public decimal BaseCredits { get; set; }

        public short BonusCreditsPercent { get; set; }

        public decimal TotalCredits { get; set; }

        public decimal USDAmount { get; set; }

        public GiftingDataInfo GiftInfo { get; set; }

        public PurchaseSpinInfo PurchaseSpinInfo { get; set; }

        public decimal VipValueTotal { get; set; }

        public decimal LTDUSDPurchaseAmount { get; set; }

        public Nullable<System.DateTime> ExperienceMultiplierUntil { get; set; }

        public int VipTierAtTimeOfPurchase { get; set; }

        public float VipBonusCreditsMultiplier { get; set; }

        public VIPEvent VIPEvent { get; set; }

        public VIPBonusInfo VipBonusInfo { get; set; }
    }
}

#pragma warning restore 1591
