/*
 * Response to a completed purchase, holding the new balances, what was bought and its price,
 * optional gift and purchase-spin data, and the VIP total.
 */
using System;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchaseResponse
	{
		#region DATACONTRACT

		[DataMember(Name = "balances", IsRequired = true, Order = 1)]
		public Balances Balances
		{
			get; set;
		}

		[DataMember(Name = "type", IsRequired = true, Order = 2)]
		public short Type
		{
			get; set;
		}

		[DataMember(Name = "id", IsRequired = true, Order = 3)]
		public int Id
		{
			get; set;
		}

		/// <summary>
		/// Decimal here, unlike the int BaseCredits in PurchaseBundle, so fractional amounts are
		/// kept.
		/// </summary>
		[DataMember(Name = "baseCredits", IsRequired = true, Order = 4)]
		public decimal BaseCredits
		{
			get; set;
		}

		[DataMember(Name = "bonusCreditsPercent", IsRequired = true, Order = 5)]
		public short BonusCreditsPercent
		{
			get; set;
		}

		[DataMember(Name = "usdAmount", IsRequired = true, Order = 6)]
		public decimal USDAmount
		{
			get; set;
		}

		/// <summary>
		/// Not required, so GiftInfo and PurchaseSpinInfo below may be null after deserialization.
		/// </summary>
		[DataMember(Name = "giftInfo", Order = 7)]
		public GiftingDataInfo GiftInfo
		{
			get; set;
		}

		[DataMember(Name = "purchaseSpinInfo", Order = 8)]
		public PurchaseSpinInfo PurchaseSpinInfo
		{
			get; set;
		}

		[DataMember(Name = "vipValueTotal", IsRequired = true, Order = 9)]
		public decimal VipValueTotal
		{
			get; set;
		}

		#endregion
	}
}
