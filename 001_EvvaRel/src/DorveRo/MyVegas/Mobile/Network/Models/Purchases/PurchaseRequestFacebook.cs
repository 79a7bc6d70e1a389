/*
 * Builds the request body for a Facebook purchase. The constructor stores a receipt string and
 * optional Kontagent client info, and ToJson turns the object into JSON text through JSONWrapper
 * with the JsonFx library.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.MyVegas.Mobile.Network.Models.Purchases
{
    public class PurchaseRequestFacebook : IJsonSerializable, IPurchaseRequestFacebook
    {
		public PurchaseRequestFacebook(string purchaseReceipt, KontagentClientInfo kontagentInfo)
        {
            PurchaseReceipt = purchaseReceipt;
            KontagentInfo = kontagentInfo;
        }

        public string PurchaseReceipt { get; private set; }

        public KontagentClientInfo KontagentInfo { get; private set; }

        public string ToJson()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();

			if (KontagentInfo != null)
            {
				// KontagentInfo is serialized to its own JSON text first, so the outer dictionary
				// holds that text as a string value under this key.
				fields.Add("KontagentInfo", JSONWrapper.Serialize(KontagentInfo, JSONWrapper.JSONLibrary.JsonFx));
            }

			return JSONWrapper.Serialize(fields, JSONWrapper.JSONLibrary.JsonFx);
        }
    }
}

#pragma warning restore 1591
