using System.Runtime.Serialization;

namespace DorveRo.Network.Models
{
	/// <summary>
	/// One wheel segment. DorveRo.Network.Wedge copies its two values into a read-only IWedge.
	/// </summary>
	[DataContract]
	public class Wedge
	{
		[DataMember(Name = "wedgeType", IsRequired = true, Order = 1)]
		public string WedgeType
		{
			get; set;
		}

		[DataMember(Name = "value", IsRequired = true, Order = 2)]
		public decimal Value
		{
			get; set;
		}
	}
}
