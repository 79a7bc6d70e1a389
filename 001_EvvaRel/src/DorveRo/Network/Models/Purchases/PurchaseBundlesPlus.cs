/*
 * Groups offered bundles into a Basic list and a Bonus list, along with the player's last purchase
 * amount in US dollars.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseBundlesPlus
    {
        public PurchaseBundlesPlus()
        { }

        public List<PurchaseBundle> Basic { get; set; }

        public List<PurchaseBundle> Bonus { get; set; }

        public decimal LastPurchaseUSD { get; set; }
    }
}

#pragma warning restore 1591
