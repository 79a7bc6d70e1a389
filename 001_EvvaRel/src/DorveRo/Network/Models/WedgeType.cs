/*
 * Wedge kinds, credits or loyalty; Credits is the default zero value.
 */
namespace DorveRo.Network.Models
{
	public enum WedgeType
	{
		Credits,
		Loyalty
	}
}
