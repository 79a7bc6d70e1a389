/*
 * Request body for an Amazon store purchase: token, receipt id and user id are required strings,
 * and the analytics info is optional.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchaseRequestAmazon
	{
		#region DATACONTRACT

		[DataMember(Name = "purchaseToken", IsRequired = true, Order = 1)]
		public string PurchaseToken
		{
			get; set;
		}

		[DataMember(Name = "receiptId", IsRequired = true, Order = 2)]
		public string ReceiptId
		{
			get; set;
		}

		[DataMember(Name = "userId", IsRequired = true, Order = 3)]
		public string UserId
		{
			get; set;
		}

		/// <summary>
		/// IsRequired defaults to false, so this member may be absent or null.
		/// </summary>
		[DataMember(Name = "kontagentInfo", Order = 4)]
		public KontagentClientInfo KontagentInfo
		{
			get; set;
		}

		#endregion
	}
}
