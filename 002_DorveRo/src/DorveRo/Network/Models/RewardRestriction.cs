/*
 * Data contract for per-partner reward limits: a cooldown length in days and counts of total,
 * occupied and cooling-down slots.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models
{
	[DataContract]
	public class RewardRestriction : IRewardRestriction
	{
		#region Datacontract

		[DataMember(Name = "partnerId", IsRequired = true, Order = 1)]
		public int PartnerId
		{
			get; set;
		}

		[DataMember(Name = "partnerName", IsRequired = true, Order = 2)]
		public string PartnerName
		{
			get; set;
		}

		[DataMember(Name = "cooldownDurationDays", IsRequired = true, Order = 3)]
		public int CooldownDurationDays
		{
			get; set;
		}

		/// <summary>
		/// The three slot counts are independent ints; nothing here checks that occupied plus
		/// cooldown stays within the total.
		/// </summary>
		[DataMember(Name = "slotTotalCount", IsRequired = true, Order = 4)]
		public int SlotTotalCount
		{
			get; set;
		}

		[DataMember(Name = "slotOccupiedCount", IsRequired = true, Order = 5)]
		public int SlotOccupiedCount
		{
			get; set;
		}

		[DataMember(Name = "slotCooldownCount", IsRequired = true, Order = 6)]
		public int SlotCooldownCount
		{
			get; set;
		}
		
		#endregion
	}

}
