/*
 * Google purchase request plus a required encrypted token; data contract ordering puts it after
 * inherited members.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
    public class PurchaseSpinRequestGoogle : PurchaseRequestGoogle
	{
		[DataMember(Name = "encryptedToken", IsRequired = true, Order = 0)]
		public string EncryptedToken
		{
			get; set;
		}
	}
}
