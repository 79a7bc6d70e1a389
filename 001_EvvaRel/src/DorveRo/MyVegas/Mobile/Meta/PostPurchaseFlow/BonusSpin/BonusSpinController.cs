/*
 * Declares an internal class with no members in the bonus-spin namespace.
 */
namespace DorveRo.MyVegas.Mobile.Meta.PostPurchaseFlow.BonusSpin
{
    internal class BonusSpinController
    {
    }
}
