/*
 * Wedge kinds, where Credits is zero and so the default.
 */
namespace DorveRo.Network.Models
{
    public enum WedgeType
    {
        Credits,
        Loyalty
    }
}
