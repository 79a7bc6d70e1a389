/*
 * Response to an hourly bonus collection, with shared common data, the credits granted and the
 * next time collection opens.
 */
using System;
using System.Runtime.Serialization;

namespace DorveRo.Network.Models.Responses
{
	[DataContract]
	public class HourlyBonusCollectResponse
	{
		#region DATA CONTRACT

		[DataMember(Name = "common", IsRequired = true, Order = 1)]
		public Common Common
		{
			get; set;
		}

		[DataMember(Name = "creditsCollected", IsRequired = true, Order = 2)]
		public decimal CreditsCollected
		{
			get; set;
		}

		/// <summary>
		/// Same wire key as StartUpInfo.NextHourlyBonusCollectAt.
		/// </summary>
		[DataMember(Name = "nextHourlyBonusCollectAt", IsRequired = true, Order = 3)]
		public DateTime NextHourlyBonusCollectAt
		{
			get; set;
		}

		#endregion
	}
}
