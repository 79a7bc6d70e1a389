/*
 * Data contract listing what the player has unlocked: game ids, autospin values, line bet amounts,
 * and whether the strip is open.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models
{
	[DataContract]
	public class Unlocks
	{
		[DataMember(Name = "games", IsRequired = true, Order = 1)]
		public List<string> Games
		{
			get; set;
		}

		[DataMember(Name = "autospins", IsRequired = true, Order = 2)]
		public List<int> Autospins
		{
			get; set;
		}

		/// <summary>
		/// Decimal list, so fractional bet values are kept exact.
		/// </summary>
		[DataMember(Name = "lineBets", IsRequired = true, Order = 3)]
		public List<decimal> LineBets
		{
			get; set;
		}

		[DataMember(Name = "strip", IsRequired = true, Order = 4)]
		public bool Strip
		{
			get; set;
		}
	}
}
