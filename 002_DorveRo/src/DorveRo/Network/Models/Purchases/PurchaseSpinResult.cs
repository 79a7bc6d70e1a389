/*
 * Outcome of a purchase spin: the winning wedge position together with the multiplier and the
 * credit amounts it produced.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchaseSpinResult
	{
		#region DATACONTRACT

		/// <summary>
		/// A position, not a wedge; this type carries no wedges itself, and no bound check happens
		/// here.
		/// </summary>
		[DataMember(Name = "winningWedgeIndex", IsRequired = true, Order = 1)]
		public int WinningWedgeIndex
		{
			get; set;
		}

		[DataMember(Name = "spinMultiplier", IsRequired = true, Order = 2)]
		public int SpinMultiplier
		{
			get; set;
		}

		[DataMember(Name = "totalCreditsGained", IsRequired = true, Order = 3)]
		public decimal TotalCreditsGained
		{
			get; set;
		}

		[DataMember(Name = "spinCreditsGained", IsRequired = true, Order = 4)]
		public decimal SpinCreditsGained
		{
			get; set;
		}

		#endregion
	}
}
