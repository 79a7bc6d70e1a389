/*
 * Builds the store product id string for a purchase bundle from its type and id, and tells whether
 * an id names a bonus credit product. The bundle's numeric Type is cast to IapProductProductTypes
 * to choose the prefix. Only the credit type distinguishes bonus from plain.
 */
namespace DorveRo.MyVegas.Mobile.Network.DtoExtensions.Purchases
{
    using DorveRo.MyVegas;
    using DorveRo.Network;
    using DorveRo.Network.Models.Purchases;
    using System;

    public static class PurchaseBundleDtoExtensions
    {
        /// <summary>
        /// Product ids are the prefix for the product type plus the bundle id, for example Id 5 as
        /// a bonus credit gives "com.dorvero.myvegas.creditplus.5".
        /// </summary>
        public static string ProductId(this PurchaseBundle purchaseBundle, bool isBonusProduct)
        {
            switch ((IapProductProductTypes)purchaseBundle.Type)
            {
                case IapProductProductTypes.CREDITS:
                    return isBonusProduct ? "com.dorvero.myvegas.creditplus." + purchaseBundle.Id : "com.dorvero.myvegas.credit." + purchaseBundle.Id;
                case IapProductProductTypes.CHALLENGE_SKIP:
                    return "com.dorvero.myvegas.stripskip." + purchaseBundle.Id;

                case IapProductProductTypes.STARTER_PACK: return "com.dorvero.myvegas.starterpack." + purchaseBundle.Id;
                // Any other type value, including one outside the enum, throws instead of
                // producing an id.
                default:
                    throw new InvalidOperationException(string.Format("Unknown product type. Type={0}", purchaseBundle.Type));
            }
        }
        /// <summary>
        /// This is a plain substring test, so any id containing that text counts as bonus; it
        /// matches the bonus credit prefix chosen above.
        /// </summary>
        public static bool IsProductIDABonus(string productID) => productID.Contains("creditplus");
    }
}
