/*
 * Extends the reward summary with description, link, redemption, duration and limit fields for a
 * detailed view, while the base AvailableReward members are still read and written alongside them.
 */
using System;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models
{
	[DataContract]
	public class AvailableRewardDetails : AvailableReward, IAvailableRewardDetails
	{
		/// <summary>
		/// Data contract ordering places all base-class members before derived ones, so these Order
		/// values reuse 10 to 13 without clashing with the base's Value, Featured and later
		/// members.
		/// </summary>
		[DataMember(Name = "description", IsRequired = true, Order = 10)]
		public string Description
		{
			get; set;
		}

		[DataMember(Name = "details", IsRequired = true, Order = 11)]
		public string Details
		{
			get; set;
		}

		[DataMember(Name = "locationName", IsRequired = true, Order = 12)]
		public string LocationName
		{
			get; set;
		}

		[DataMember(Name = "outletName", IsRequired = true, Order = 13)]
		public string OutletName
		{
			get; set;
		}

		[DataMember(Name = "linkUrl", IsRequired = true, Order = 14)]
		public string LinkUrl
		{
			get; set;
		}

		[DataMember(Name = "linkLabel", IsRequired = true, Order = 15)]
		public string LinkLabel
		{
			get; set;
		}
		
		[DataMember(Name = "linkDescription", IsRequired = true, Order = 16)]
		public string LinkDescription
		{
			get; set;
		}

		/// <summary>
		/// A non-nullable DateTime, so the key must carry a value the serializer can read as a
		/// date.
		/// </summary>
		[DataMember(Name = "redemptionEndDate", IsRequired = true, Order = 17)]
		public DateTime RedemptionEndDate
		{
			get; set;
		}

		[DataMember(Name = "redemptionInstructionsSummary", IsRequired = true, Order = 18)]
		public string RedemptionInstructionsSummary
		{
			get; set;
		}

		[DataMember(Name = "termsAndConditionsExtended", IsRequired = true, Order = 19)]
		public string TermsAndConditionsExtended
		{
			get; set;
		}
		
		[DataMember(Name = "durationDays", IsRequired = true, Order = 20)]
		public int DurationDays
		{
			get; set;
		}

		[DataMember(Name = "nonRefundable", IsRequired = true, Order = 21)]
		public bool NonRefundable
		{
			get; set;
		}

		[DataMember(Name = "playerLimit", IsRequired = true, Order = 22)]
		public int PlayerLimit
		{
			get; set;
		}

		/// <summary>
		/// Nullable, so a null value in the payload comes through as null instead of failing an int
		/// conversion.
		/// </summary>
		[DataMember(Name = "unlockLevel", IsRequired = true, Order = 23, EmitDefaultValue = false)]
		public int? UnlockLevel
		{
			get; set;
		}
	}
}
