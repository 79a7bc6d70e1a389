/*
 * IAP product categories with explicit values, where UNKNOWN stands apart at 99.
 */
namespace DorveRo.Network
{
    public enum IapProductProductTypes
    {
        CREDITS = 1,
        CHALLENGE_SKIP = 2,
        STARTER_PACK = 3,
        UNKNOWN = 99
    }
}
