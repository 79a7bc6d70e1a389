/*
 * Device form factors with fixed codes: Phone is 0 and Tablet is 1.
 */
namespace DorveRo.Network.Models
{
	public enum DeviceType
	{
		Phone = 0,
		Tablet = 1,
	}
}
