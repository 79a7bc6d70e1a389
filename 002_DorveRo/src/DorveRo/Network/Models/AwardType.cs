/*
 * Award kinds with implicit values, so Chips is zero and the default.
 */
namespace DorveRo.Network.Models
{
    public enum AwardType
    {
        Chips,
        XP,
        LP,
        Collectibles
    }
}
