/*
 * Spin data attached to a purchase response: a required token string and the collection of wedges
 * that make up the wheel.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Purchases
{
	[DataContract]
	public class PurchaseSpinInfo
	{
		[DataMember(Name = "spinToken", IsRequired = true, Order = 1)]
		public string SpinToken
		{
			get; set;
		}

		[DataMember(Name = "wedges", IsRequired = true, Order = 2)]
		public ICollection<Wedge> Wedges
		{
			get; set;
		}
	}
}
