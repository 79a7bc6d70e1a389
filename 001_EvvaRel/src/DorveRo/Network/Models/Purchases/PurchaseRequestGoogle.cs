/*
 * Request body for a Google purchase: data and signature strings plus Kontagent client info.
 * PurchaseSpinRequestGoogle extends it.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseRequestGoogle
    {
        public PurchaseRequestGoogle()
        { }

        public string Data { get; set; }

        public string Signature { get; set; }

        public KontagentClientInfo KontagentInfo { get; set; }
    }
}

#pragma warning restore 1591
