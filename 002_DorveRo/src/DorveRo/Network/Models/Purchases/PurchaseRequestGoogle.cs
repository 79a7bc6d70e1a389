/*
 * Request body for a Google store purchase: the purchase data and its signature are both required
 * strings, and analytics info may be omitted.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchaseRequestGoogle
	{
		#region DATACONTRACT

		[DataMember(Name = "data", IsRequired = true, Order = 1)]
		public string Data
		{
			get; set;
		}

		[DataMember(Name = "signature", IsRequired = true, Order = 2)]
		public string Signature
		{
			get; set;
		}

		[DataMember(Name = "kontagentInfo", Order = 3)]
		public KontagentClientInfo KontagentInfo
		{
			get; set;
		}

		#endregion
	}
}
