/*
 * Adds an EncryptedToken string to the Amazon purchase request fields it inherits.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseSpinRequestAmazon : PurchaseRequestAmazon
    {
        public PurchaseSpinRequestAmazon()
        { }

        public string EncryptedToken { get; set; }
    }
}

#pragma warning restore 1591
