/*
 * Data contract for a reward the player has already bought, combining catalog text, redemption
 * details, cost and a set of status flags returned by the server.
 */
using System;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchasedReward : IPurchasedReward
	{
		#region DATACONTRACT
		
		/// <summary>
		/// The wire key "property" fills TypeId and "id" fills TransactionId, unlike
		/// AvailableReward where "id" fills Id.
		/// </summary>
		[DataMember(Name = "property", IsRequired = true, Order = 1)]
		public int TypeId
		{
			get; set;
		}

		[DataMember(Name = "id", IsRequired = true, Order = 2)]
		public int TransactionId
		{
			get; set;
		}

		[DataMember(Name = "name", IsRequired = true, Order = 3)]
		public string Name
		{
			get; set;
		}

		[DataMember(Name = "nameShort", IsRequired = true, Order = 4)]
		public string NameShort
		{
			get; set;
		}

		[DataMember(Name = "description", IsRequired = true, Order = 5)]
		public string Description
		{
			get; set;
		}

		/// <summary>
		/// The short keys "location", "partner" and "outlet" are used here, not the "locationName"
		/// or "partnerName" style of the catalog types; "partner" fills PropertyName.
		/// </summary>
		[DataMember(Name = "location", IsRequired = true, Order = 6)]
		public string LocationName
		{
			get; set;
		}

		[DataMember(Name = "partner", IsRequired = true, Order = 7)]
		public string PropertyName
		{
			get; set;
		}

		[DataMember(Name = "outlet", IsRequired = true, Order = 8)]
		public string OutletName
		{
			get; set;
		}

		[DataMember(Name = "imageThumbUrl", IsRequired = true, Order = 9)]
		public string ImageThumbUrl
		{
			get; set;
		}

		/// <summary>
		/// The three link fields and RedemptionCode are optional, so each may be null after
		/// deserialization.
		/// </summary>
		[DataMember(Name = "linkUrl", IsRequired = false, Order = 10)]
		public string LinkUrl
		{
			get; set;
		}

		[DataMember(Name = "linkLabel", IsRequired = false, Order = 11)]
		public string LinkLabel
		{
			get; set;
		}
		
		[DataMember(Name = "linkDescription", IsRequired = false, Order = 12)]
		public string LinkDescription
		{
			get; set;
		}
		
		[DataMember(Name = "cost", IsRequired = true, Order = 13)]
		public decimal Cost
		{
			get; set;
		}

		[DataMember(Name = "redemptionCode", IsRequired = false, Order = 14)]
		public string RedemptionCode
		{
			get; set;
		}

		/// <summary>
		/// Optional but a non-nullable DateTime: when the key is missing the property keeps
		/// default(DateTime), which is DateTime.MinValue, so callers cannot tell a missing key from
		/// that value.
		/// </summary>
		[DataMember(Name = "expires", IsRequired = false, Order = 15)]
		public DateTime Expires
		{
			get; set;
		}

		[DataMember(Name = "userCanCancel", IsRequired = true, Order = 16)]
		public bool UserCanCancel
		{
			get; set;
		}

		[DataMember(Name = "redemptionHours", IsRequired = true, Order = 17)]
		public string RedemptionHours
		{
			get; set;
		}

		[DataMember(Name = "redemptionInstructionsExtended", IsRequired = true, Order = 18)]
		public string RedemptionInstructionsExtended
		{
			get; set;
		}

		[DataMember(Name = "redemptionPhone", IsRequired = true, Order = 19)]
		public string RedemptionPhone
		{
			get; set;
		}

		[DataMember(Name = "refundPolicy", IsRequired = true, Order = 20)]
		public string RefundPolicy
		{
			get; set;
		}

		[DataMember(Name = "termsAndConditionsExtended", IsRequired = true, Order = 21)]
		public string TermsAndConditionsExtended
		{
			get; set;
		}

		/// <summary>
		/// Five independent flags; nothing here keeps them mutually exclusive, so a reward could
		/// arrive marked both redeemed and expired.
		/// </summary>
		[DataMember(Name = "isReserved", IsRequired = true, Order = 22)]
		public bool IsReserved
		{
			get; set;
		}

		[DataMember(Name = "isRedeemed", IsRequired = true, Order = 23)]
		public bool IsRedeemed
		{
			get; set;
		}

		[DataMember(Name = "isExpired", IsRequired = true, Order = 24)]
		public bool IsExpired
		{
			get; set;
		}

		[DataMember(Name = "isRefunded", IsRequired = true, Order = 25)]
		public bool IsRefunded
		{
			get; set;
		}

		[DataMember(Name = "isCanceled", IsRequired = true, Order = 26)]
		public bool IsCanceled
		{
			get; set;
		}

		#endregion
	}

}
