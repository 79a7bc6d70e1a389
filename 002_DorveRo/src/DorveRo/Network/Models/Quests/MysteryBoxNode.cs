/*
 * Data contract for one mystery box node within a quest, keyed by string quest and node ids, with
 * its collection count, award amount, award kind and name.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Quests
{
	[DataContract]
	public class MysteryBoxNode
	{
		[DataMember(Name = "questId", IsRequired = true, Order = 0)]
		public string QuestId
		{
			get; set;
		}

		[DataMember(Name = "id", IsRequired = true, Order = 1)]
		public string Id
		{
			get; set;
		}

		[DataMember(Name = "timesCollected", IsRequired = true, Order = 2)]
		public int TimesCollected
		{
			get; set;
		}

		/// <summary>
		/// The amount alone has no unit; AwardType gives its CurrencyType.
		/// </summary>
		[DataMember(Name = "award", IsRequired = true, Order = 3)]
		public decimal Award
		{
			get; set;
		}

		[DataMember(Name = "awardType", IsRequired = true, Order = 4)]
		public CurrencyType AwardType
		{
			get; set;
		}

		[DataMember(Name = "name", IsRequired = true, Order = 5)]
		public string Name
		{
			get; set;
		}
	}
}
