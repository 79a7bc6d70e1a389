/*
 * Pairs a device type with a sender id string, both settable after construction.
 */
namespace DorveRo.Network.Models
{
	public class KontagentClientInfo
	{
		#region Constructors

		public KontagentClientInfo() { }

		#endregion


		#region Properties

		public DeviceType DeviceType { get; set; }

		public string SenderId { get; set; }

		#endregion
	}
}
