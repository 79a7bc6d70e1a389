/*
 * Decoration tags for IAP products, numbered explicitly from NONE at zero up to five.
 */
namespace DorveRo.Network
{
    public enum IapProductDecorationTypes
    {
        NONE = 0,
        MOST_POPULAR = 1,
        BEST_VALUE = 2,
        SPECIAL_EVENT = 3,
        FIRST_PAYER_NONMON = 4,
        FIRST_PAYER_LAPSEMON = 5,
    }
}
