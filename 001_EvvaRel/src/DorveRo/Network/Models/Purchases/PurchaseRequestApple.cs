/*
 * Request body for an Apple purchase: a receipt string plus Kontagent client info.
 * PurchaseSpinRequestApple extends it.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseRequestApple
    {
        public PurchaseRequestApple()
        { }

        public string PurchaseReceipt { get; set; }

        public KontagentClientInfo KontagentInfo { get; set; }
    }
}

#pragma warning restore 1591
