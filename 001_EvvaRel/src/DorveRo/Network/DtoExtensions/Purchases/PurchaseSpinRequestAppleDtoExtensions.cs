/*
 * Builds a spin purchase request from an Apple receipt by reusing
 * PurchaseRequestApple.UpdateFromReceipt, so an empty receipt throws the same ArgumentException.
 * It then adds the encrypted token.
 */
namespace DorveRo.Network.DtoExtensions.Purchases
{
    using DorveRo.Network.Models.Purchases;
    using DorveRo.Network.Models;

    public static class PurchaseSpinRequestAppleDtoExtensions
    {
        public static PurchaseSpinRequestApple UpdateFromReceipt(this PurchaseSpinRequestApple purchaseSpinRequestApple, string purchaseReceipt, KontagentClientInfo kontagentInfo, string encryptedToken)
        {
            var purchaseRequestApple = new PurchaseRequestApple().UpdateFromReceipt(purchaseReceipt, kontagentInfo);

            // Only the receipt and client info come from the intermediate request, and
            // encryptedToken is copied unchecked.
            purchaseSpinRequestApple = new PurchaseSpinRequestApple
            {
                PurchaseReceipt = purchaseRequestApple.PurchaseReceipt,
                KontagentInfo = purchaseRequestApple.KontagentInfo,
                EncryptedToken = encryptedToken,
            };
            return purchaseSpinRequestApple;
        }
    }
}
