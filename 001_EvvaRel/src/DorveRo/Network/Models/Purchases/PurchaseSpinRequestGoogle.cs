/*
 * Adds an EncryptedToken string to the Google purchase request fields it inherits.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseSpinRequestGoogle : PurchaseRequestGoogle
    {
        public PurchaseSpinRequestGoogle()
        { }

        public string EncryptedToken { get; set; }
    }
}

#pragma warning restore 1591
