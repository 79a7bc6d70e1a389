/*
 * Data contract for one reward offered to the player, filled from keyed server fields; the wire
 * keys do not all match the property names, so the DataMember Name decides each mapping.
 */
using System.Runtime.Serialization;

namespace DorveRo.Network.Models
{
	[DataContract]
	public class AvailableReward : IAvailableReward
	{
		[DataMember(Name = "id", IsRequired = true, Order = 1)]
		public int Id
		{
			get; set;
		}

		/// <summary>
		/// The wire key "property" fills TypeId, while "partnerId" fills PropertyId below.
		/// </summary>
		[DataMember(Name = "property", IsRequired = true, Order = 2)]
		public int TypeId
		{
			get; set;
		}

		[DataMember(Name = "partnerId", IsRequired = true, Order = 3)]
		public int PropertyId
		{
			get; set;
		}

		[DataMember(Name = "name", IsRequired = true, Order = 4)]
		public string Name
		{
			get; set;
		}

		[DataMember(Name = "nameShort", IsRequired = true, Order = 5)]
		public string NameShort
		{
			get; set;
		}

		[DataMember(Name = "partnerName", IsRequired = true, Order = 7)]
		public string PartnerName
		{
			get; set;
		}

		/// <summary>
		/// The wire key "displayName" fills PropertyName, separate from "partnerName" above.
		/// </summary>
		[DataMember(Name = "displayName", IsRequired = true, Order = 8)]
		public string PropertyName
		{
			get; set;
		}

		[DataMember(Name = "imageThumbUrl", IsRequired = true, Order = 9)]
		public string ImageThumbUrl
		{
			get; set;
		}

		[DataMember(Name = "value", IsRequired = true, Order = 10)]
		public decimal Value
		{
			get; set;
		}

		[DataMember(Name = "featured", IsRequired = true, Order = 11)]
		public bool Featured
		{
			get; set;
		}
		
		/// <summary>
		/// Not required, and with EmitDefaultValue false a null count is left out when serialized;
		/// a missing key deserializes as null.
		/// </summary>
		[DataMember(Name = "quantityRemaining", Order = 12, EmitDefaultValue = false)]
		public int? QuantityRemaining
		{
			get; set;
		}

		[DataMember(Name = "rewardLimitedByDailyLimit", IsRequired = true, Order = 13)]
		public bool IsQuantityLimitedByDailyLimit
		{
			get; set;
		}
	}

	
	
}
