/*
 * Builds a spin purchase request from a Google receipt dictionary. It first runs the dictionary
 * through PurchaseRequestGoogle parsing, which throws ArgumentException when json or signature is
 * missing or empty.
 */
namespace DorveRo.Network.DtoExtensions.Purchases
{
    using System.Collections.Generic;

    using DorveRo.Network.Models.Purchases;
    using DorveRo.Network.Models;

    public static class PurchaseSpinRequestGoogleDtoExtensions
    {
        public static PurchaseSpinRequestGoogle UpdateFromReceiptDictionary(this PurchaseSpinRequestGoogle purchaseSpinRequestGoogle, Dictionary<string, object> receiptDict, KontagentClientInfo kontagentInfo, string encryptedToken)
        {
            var purchaseRequestGoogle = new PurchaseRequestGoogle().UpdateFromReceiptDictionary(receiptDict, kontagentInfo);

            // Data, Signature and client info are copied from the validated intermediate request,
            // and encryptedToken is added as passed.
            purchaseSpinRequestGoogle = new PurchaseSpinRequestGoogle
            {
                Data = purchaseRequestGoogle.Data,
                Signature = purchaseRequestGoogle.Signature,
                KontagentInfo = purchaseRequestGoogle.KontagentInfo,
                EncryptedToken = encryptedToken,
            };

            return purchaseSpinRequestGoogle;
        }
    }

}
