/*
 * Request body for an Amazon purchase: purchase token, receipt id, user id and optional Kontagent
 * client info. PurchaseSpinRequestAmazon extends it.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseRequestAmazon
    {
        public PurchaseRequestAmazon()
        { }

        public string PurchaseToken { get; set; }

        public string ReceiptId { get; set; }

        public string UserId { get; set; }

        public KontagentClientInfo KontagentInfo { get; set; }
    }
}

#pragma warning restore 1591
