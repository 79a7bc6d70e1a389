/*
 * Data contract for a purchase-spin outcome: updated balances, the wheel that was shown, the
 * spin's result and the IsPreviousResult flag.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchasePackageSpin
	{
		[DataMember(Name = "balances", IsRequired = true, Order = 1)]
		public Balances Balances
		{
			get; set;
		}

		[DataMember(Name = "purchaseWheel", IsRequired = true, Order = 2)]
		public Wheel PurchaseWheel
		{
			get; set;
		}

		[DataMember(Name = "purchaseWheelResult", IsRequired = true, Order = 3)]
		public Result PurchaseWheelResult
		{
			get; set;
		}

		[DataMember(Name = "isPreviousResult", IsRequired = true, Order = 4)]
		public bool IsPreviousResult
		{
			get; set;
		}

		/// <summary>
		/// Nested result holding the same three values as PurchaseSpinResult minus the winning
		/// wedge index; the Wheel type carries its own SelectedWedgeIndex.
		/// </summary>
		[DataContract]
		public class Result
		{
			[DataMember(Name = "spinMultiplier", IsRequired = true, Order = 1)]
			public int SpinMultiplier
			{
				get; set;
			}

			[DataMember(Name = "totalCreditsGained", IsRequired = true, Order = 2)]
			public decimal TotalCreditsGained
			{
				get; set;
			}

			[DataMember(Name = "spinCreditsGained", IsRequired = true, Order = 3)]
			public decimal SpinCreditsGained
			{
				get; set;
			}
		}
	}
}
