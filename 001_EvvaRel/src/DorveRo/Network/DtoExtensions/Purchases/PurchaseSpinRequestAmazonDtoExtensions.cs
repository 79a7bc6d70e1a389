/*
 * Builds a spin purchase request for the Amazon store from a receipt dictionary. It first runs the
 * receipt through PurchaseRequestAmazon parsing, which validates it and may throw
 * ArgumentException, then copies those fields and adds the encrypted token.
 */
namespace DorveRo.Network.DtoExtensions.Purchases
{
    using System.Collections.Generic;

    using DorveRo.Network.Models.Purchases;
    using DorveRo.Network.Models;

    public static class PurchaseSpinRequestAmazonDtoExtensions
    {
        public static PurchaseSpinRequestAmazon UpdateFromReceiptDictionary(this PurchaseSpinRequestAmazon purchaseSpinRequestAmazon, Dictionary<string, object> receiptDict, KontagentClientInfo kontagentInfo, string encryptedToken)
        {
            var purchaseRequestAmazon = new PurchaseRequestAmazon().UpdateFromReceiptDictionary(receiptDict, kontagentInfo);

            // Only the receipt fields are validated; encryptedToken is copied as passed.
            purchaseSpinRequestAmazon = new PurchaseSpinRequestAmazon
            {
                PurchaseToken = purchaseRequestAmazon.PurchaseToken,
                ReceiptId = purchaseRequestAmazon.ReceiptId,
                UserId = purchaseRequestAmazon.UserId,
                KontagentInfo = purchaseRequestAmazon.KontagentInfo,
                EncryptedToken = encryptedToken,
            };

            return purchaseSpinRequestAmazon;
        }
    }
}
