/*
 * Newtonsoft.Json bindings for a configuration payload: test in-app purchase products keyed by
 * store product id, plus a purchase retry interval and a transaction ping interval.
 */
using Newtonsoft.Json;

namespace DorveRo.MyVegas.Mobile.Network.Models
{
    public class IapTestProduct
    {
        [JsonProperty(PropertyName = "buyButtonKey")]
        public string BuyButtonKey { get; set; }

        [JsonProperty(PropertyName = "chips")]
        public int Chips { get; set; }

        [JsonProperty(PropertyName = "descriptionKey")]
        public string DescriptionKey { get; set; }
    }

    /// <summary>
    /// Each property binds one fixed product-id key. A product missing from the JSON leaves its
    /// property null.
    /// </summary>
    public class IapTestProducts
    {
        [JsonProperty(PropertyName = "com.dorvero.myvegas.test1000")]
        public IapTestProduct Comdorveromyvegastest1000 { get; set; }

        [JsonProperty(PropertyName = "com.dorvero.myvegas.test10000")]
        public IapTestProduct Comdorveromyvegastest10000 { get; set; }

        [JsonProperty(PropertyName = "com.dorvero.myvegas.test100000")]
        public IapTestProduct Comdorveromyvegastest100000 { get; set; }

        [JsonProperty(PropertyName = "com.dorvero.myvegas.test5000")]
        public IapTestProduct Comdorveromyvegastest5000 { get; set; }
    }

    public class Configuration
    {
        public Configuration()
        {
            // This runs before deserialization fills the properties, so the config default
            // survives whenever the payload leaves out IAP_Purchase_Retry_Interval.
            // TransactionPingInterval gets no such default and stays 0.
            IapPurchaseRetryInterval = ConfigManager.Config.IAP_PURCHASE_RETRY_INTERVAL_DEFAULT;
        }

        [JsonProperty(PropertyName = "IAP_Products")]
        public IapTestProducts IapProducts { get; set; }

        [JsonProperty(PropertyName = "IAP_Purchase_Retry_Interval")]
        public int IapPurchaseRetryInterval { get; set; }

        [JsonProperty(PropertyName = "TRANSACTION_Ping_Interval")]
        public int TransactionPingInterval { get; set; }
    }
}
