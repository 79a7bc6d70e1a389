/*
 * Read-only contract for a reward property: a numeric id plus two image URL strings.
 */
namespace DorveRo.Network
{
    public interface IRewardPropertyData
    {
        int Id { get; }
        string PropertyImageUrl { get; }
        string LogoImageUrl { get; }
    }
}
