/*
 * Currency kinds for deltas, with Unknown fixed at zero as the default.
 */
namespace DorveRo.Network.Models
{
    public enum DeltaCurrencyType
    {
        Unknown = 0,
        Credits = 1,
        Experience = 2,
        Loyalty = 3
    }
}
