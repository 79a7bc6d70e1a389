/*
 * Request body for an Apple store purchase, carrying a required receipt string and optional
 * analytics info.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchaseRequestApple
	{
		#region DATACONTRACT

		[DataMember(Name = "purchaseReceipt", IsRequired = true, Order = 1)]
		public string PurchaseReceipt
		{
			get; set;
		}

		[DataMember(Name = "kontagentInfo", Order = 2)]
		public KontagentClientInfo KontagentInfo
		{
			get; set;
		}

		#endregion
	}
}
