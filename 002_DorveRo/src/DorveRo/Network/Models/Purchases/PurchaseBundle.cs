/*
 * Data contract describing one purchasable credit bundle as sent by the server, with its ids,
 * credit amounts, bonus, loyalty, decoration, pricing and spin flag.
 */
using System;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchaseBundle
	{
		[DataMember(Name = "analyticsId", IsRequired = true, Order = 1)]
		public string AnalyticsId
		{
			get; set;
		}

		[DataMember(Name = "type", IsRequired = true, Order = 2)]
		public short Type
		{
			get; set;
		}

		[DataMember(Name = "id", IsRequired = true, Order = 3)]
		public short Id
		{
			get; set;
		}

		/// <summary>
		/// Taken as sent: nothing here derives CreditsTotal from BaseCredits and
		/// BonusCreditsPercent, so changing one does not update the others.
		/// </summary>
		[DataMember(Name = "creditsTotal", IsRequired = true, Order = 4)]
		public int CreditsTotal
		{
			get; set;
		}

		[DataMember(Name = "baseCredits", IsRequired = true, Order = 5)]
		public int BaseCredits
		{
			get; set;
		}

		[DataMember(Name = "bonusCreditsPercent", IsRequired = true, Order = 6)]
		public short BonusCreditsPercent
		{
			get; set;
		}

		[DataMember(Name = "loyalty", IsRequired = true, Order = 7)]
		public int Loyalty
		{
			get; set;
		}

		[DataMember(Name = "decorationType", IsRequired = true, Order = 8)]
		public short DecorationType
		{
			get; set;
		}

		/// <summary>
		/// Money amounts use decimal, so a price such as 4.99 is kept exactly rather than rounded
		/// as a binary float would be.
		/// </summary>
		[DataMember(Name = "usdAmount", IsRequired = true, Order = 9)]
		public decimal USDAmount
		{
			get; set;
		}

		[DataMember(Name = "usdOriginalValue", IsRequired = true, Order = 10)]
		public decimal USDOriginalValue
		{
			get; set;
		}

		[DataMember(Name = "spinEnabled", IsRequired = true, Order = 11)]
		public bool SpinEnabled
		{
			get; set;
		}
	}
}
