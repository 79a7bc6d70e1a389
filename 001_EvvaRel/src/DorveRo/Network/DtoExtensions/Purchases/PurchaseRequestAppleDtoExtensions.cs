/*
 * Wraps a receipt string and client info into a new PurchaseRequestApple, throwing
 * ArgumentException for a null or empty receipt.
 */
namespace DorveRo.Network.DtoExtensions.Purchases
{
    using System;

    using DorveRo.Network.Models;
    using DorveRo.Network.Models.Purchases;

    public static class PurchaseRequestAppleDtoExtensions
    {
        public static PurchaseRequestApple UpdateFromReceipt(this PurchaseRequestApple purchaseRequestApple, string purchaseReceipt, KontagentClientInfo kontagentInfo)
        {
            if (string.IsNullOrEmpty(purchaseReceipt))
            {
                throw new System.ArgumentException("Purchase receipt is null or empty.", "purchaseReceipt");
            }

            // The receiver is discarded, and the receipt text is stored as given with no further
            // checks on its content.
            purchaseRequestApple = new PurchaseRequestApple
            {
                PurchaseReceipt = purchaseReceipt,
                KontagentInfo = kontagentInfo,
            };

            return purchaseRequestApple;
        }
    }
}
