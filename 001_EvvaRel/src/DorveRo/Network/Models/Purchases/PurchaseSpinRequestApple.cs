/*
 * Adds an EncryptedToken string to the Apple purchase request fields it inherits.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseSpinRequestApple : PurchaseRequestApple
    {
        public PurchaseSpinRequestApple()
        { }

        public string EncryptedToken { get; set; }
    }
}

#pragma warning restore 1591
