/*
 * Data contract for a prize wheel: a sponsor label, the chosen wedge index and the ordered list of
 * wedges.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models
{
	[DataContract]
	public class Wheel
	{
		[DataMember(Name = "broughtToYouBy", IsRequired = true, Order = 1)]
		public string BroughtToYouBy
		{
			get; set;
		}

		/// <summary>
		/// Index into Wedges; nothing here checks it against Wedges.Count.
		/// </summary>
		[DataMember(Name = "selectedWedgeIndex", IsRequired = true, Order = 2)]
		public int SelectedWedgeIndex
		{
			get; set;
		}

		[DataMember(Name = "wedges", IsRequired = true, Order = 3)]
		public List<Wedge> Wedges
		{
			get; set;
		}
	}
}
