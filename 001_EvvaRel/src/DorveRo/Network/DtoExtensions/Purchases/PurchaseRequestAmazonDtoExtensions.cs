/*
 * Converts a receipt dictionary into a PurchaseRequestAmazon holding the user id, the purchase
 * token and/or receipt id, and the client info. ValidateDictionary runs first and throws
 * ArgumentException on any bad input. Because of that, the copy step can index userId directly and
 * needs only presence checks for the other two keys.
 */
namespace DorveRo.Network.DtoExtensions.Purchases
{
    using System;
    using System.Collections.Generic;
    using DorveRo.Network.Models;
    using DorveRo.Network.Models.Purchases;

    public static class PurchaseRequestAmazonDtoExtensions
    {
        private const string UserIdKey = "userId";
        private const string PurchaseTokenKey = "purchaseToken";
        private const string ReceiptIdKey = "receiptId";

        public static PurchaseRequestAmazon UpdateFromReceiptDictionary(this PurchaseRequestAmazon purchaseRequestAmazon, Dictionary<string, object> receiptDict, KontagentClientInfo kontagentInfo)
        {
            ValidateDictionary(receiptDict);

            // After validation, at least one of the two keys is present with a non-empty string,
            // and the absent one becomes null. For example, userId "u1" with receiptId "r9" yields
            // PurchaseToken null and ReceiptId "r9".
            bool purchaseTokenFound = receiptDict.ContainsKey(PurchaseTokenKey);
            bool receiptIdFound = receiptDict.ContainsKey(ReceiptIdKey);

            purchaseRequestAmazon = new PurchaseRequestAmazon
            {
                UserId = receiptDict[UserIdKey] as string,
                PurchaseToken = purchaseTokenFound ? receiptDict[PurchaseTokenKey] as string : null,
                ReceiptId = receiptIdFound ? receiptDict[ReceiptIdKey] as string : null,
                KontagentInfo = kontagentInfo,
            };

            return purchaseRequestAmazon;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. A non-string value counts as empty
        /// because the as-cast yields null.
        /// </summary>
        private static void ValidateDictionary(Dictionary<string, object> receiptDict)
        {
            // Check if the receipt is null
            if (receiptDict == null)
            {
                throw new System.ArgumentException("receipt dictionary is null.", "data");
            }
            // Check if the user ID is missing
            if (!receiptDict.ContainsKey(UserIdKey) || string.IsNullOrEmpty(receiptDict[UserIdKey] as string))
            {
                throw new System.ArgumentException("userId is null or empty.", "data");
            }

            // Check if either PurchaseTokenKey or ReceiptIdKey is present
            if (!receiptDict.ContainsKey(PurchaseTokenKey) && !receiptDict.ContainsKey(ReceiptIdKey))
            {
                throw new System.ArgumentException("Either purchaseToken or receiptId must be provided.", "data");
            }
            // Check that the purchaseToken, when present, is not empty
            if (receiptDict.ContainsKey(PurchaseTokenKey) && string.IsNullOrEmpty(receiptDict[PurchaseTokenKey] as string))
            {
                throw new System.ArgumentException("purchaseToken is null or empty.", "data");
            }

            // Check that the receiptId, when present, is not empty
            if (receiptDict.ContainsKey(ReceiptIdKey) && string.IsNullOrEmpty(receiptDict[ReceiptIdKey] as string))
            {
                throw new System.ArgumentException("receiptId is null or empty.", "data");
            }
        }
    }
}
