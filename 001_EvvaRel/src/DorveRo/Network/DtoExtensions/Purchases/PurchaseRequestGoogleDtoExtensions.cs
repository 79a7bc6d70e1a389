/*
 * Copies the json and signature strings of a receipt dictionary into a new PurchaseRequestGoogle
 * along with the client info. ValidateDictionary first confirms that both are non-empty strings.
 */
namespace DorveRo.Network.DtoExtensions.Purchases
{
    using System;
    using System.Collections.Generic;
    using DorveRo.Network.Models;
    using DorveRo.Network.Models.Purchases;

    public static class PurchaseRequestGoogleDtoExtensions
    {
        private const string JsonKey = "json";
        private const string SignatureKey = "signature";

        public static PurchaseRequestGoogle UpdateFromReceiptDictionary(this PurchaseRequestGoogle purchaseRequestGoogle, Dictionary<string, object> receiptDict, KontagentClientInfo kontagentInfo)
        {
            ValidateDictionary(receiptDict);

            // Validation guarantees that both keys exist, so neither indexer throws
            // KeyNotFoundException and neither property ends up null.
            purchaseRequestGoogle = new PurchaseRequestGoogle
            {
                Data = receiptDict[JsonKey] as string,
                Signature = receiptDict[SignatureKey] as string,
                KontagentInfo = kontagentInfo,
            };

            return purchaseRequestGoogle;
        }

        private static void ValidateDictionary(Dictionary<string, object> receiptDict)
        {
            // A value that is present but not a string counts as empty, since the as-cast yields
            // null. Json is checked before signature, so a dictionary missing both reports json.
            if (!receiptDict.ContainsKey(JsonKey) || string.IsNullOrEmpty(receiptDict[JsonKey] as string))
            {
                throw new System.ArgumentException("json is null or empty.", "data");
            }

            if (!receiptDict.ContainsKey(SignatureKey) || string.IsNullOrEmpty(receiptDict[SignatureKey] as string))
            {
                throw new System.ArgumentException("signature is null or empty.", "data");
            }
        }
    }
}
