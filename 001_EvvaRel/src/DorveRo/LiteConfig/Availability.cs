/*
 * Lists the availability states an item can have, from available to hidden.
 */
namespace DorveRo.LiteConfig
{
	public enum Availability
	{
		Available,
		New,
		ComingSoon,
		Featured,
		Hidden,
		CrossPromo
	}
}
