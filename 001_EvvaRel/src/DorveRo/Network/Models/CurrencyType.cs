/*
 * Currency kinds with fixed codes from 0 to 4, with Credits first at zero.
 */
namespace DorveRo.Network.Models
{
	public enum CurrencyType
	{
		Credits = 0,
		Experience = 1,
		Loyalty = 2,
		Premium = 3,
		Token = 4,
	}
}
