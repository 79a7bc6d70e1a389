/*
 * Purchase bundle kinds with explicit values, where Normal is zero and the default.
 */
namespace DorveRo.Network
{
    public enum PurchaseBundlesType
    {
        Normal = 0,
        StarterPack = 1
    }
}
