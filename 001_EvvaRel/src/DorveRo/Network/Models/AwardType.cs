/*
 * Award kinds numbered from zero: chips, XP, LP and collectibles.
 */
namespace DorveRo.Network.Models
{
	public enum AwardType
	{
		Chips = 0,
		XP,
		LP,
		Collectibles,
	}
}
