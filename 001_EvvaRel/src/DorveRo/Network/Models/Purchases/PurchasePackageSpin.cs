/*
 * Result of a package purchase spin: updated balances, the wheel that was shown, the nested Result
 * with its multiplier, credit gains and VIP info, a VIP event, and a flag marking a previously
 * stored result.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchasePackageSpin
    {
        public PurchasePackageSpin()
        { }

        public Balances Balances { get; set; }

        public Wheel PurchaseWheel { get; set; }

        public PurchasePackageSpin.Result PurchaseWheelResult { get; set; }

        public bool IsPreviousResult { get; set; }

        public VIPEvent VipEvent { get; set; }

        /// <summary>
        /// Nested type, referred to from outside as PurchasePackageSpin.Result.
        /// </summary>
        public class Result
        {
            public Result()
            { }

            public int SpinMultiplier { get; set; }

            public decimal TotalCreditsGained { get; set; }

            public decimal SpinCreditsGained { get; set; }

            public int VipTierAtTimeOfPurchase { get; set; }

            public VIPBonusInfo VipBonusInfo { get; set; }
        }
    }
}

#pragma warning restore 1591
