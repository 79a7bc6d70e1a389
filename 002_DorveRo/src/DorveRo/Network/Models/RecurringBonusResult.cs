/*
 * Result of collecting a recurring bonus: the balances afterward and the time when the next
 * collection opens.
 */
using System;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models
{
	[DataContract]
	public class RecurringBonusResult
	{
		[DataMember(Name = "balances", IsRequired = true, Order = 1)]
		public Balances Balances
		{
			get; set;
		}

		[DataMember(Name = "nextCollectAt", IsRequired = true, Order = 2)]
		public DateTime NextCollectAt
		{
			get; set;
		}
	}
}
