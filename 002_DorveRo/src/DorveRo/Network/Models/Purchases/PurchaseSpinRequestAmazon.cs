/*
 * Adds a required encrypted token to the Amazon purchase request; base members still serialize
 * first.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
    public class PurchaseSpinRequestAmazon : PurchaseRequestAmazon
	{
		[DataMember(Name = "encryptedToken", IsRequired = true, Order = 0)]
		public string EncryptedToken
		{
			get; set;
		}
	}
}
