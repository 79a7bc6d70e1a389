/*
 * Adds a ToString extension on a spin result that prints its multiplier, total credits and spin
 * credits inside braces, one per line.
 */
namespace DorveRo.Network
{
    public static class PurchaseSpinResultDtoExtensions
    {
        public static string ToString(this Models.Purchases.PurchasePackageSpin.Result result)
        {
            return "{" + string.Format("\n\tSpinMultiplier: {0},\n\tTotalCreditsGained: {1}, \n\tSpinCreditsGained: {2}", result.SpinMultiplier, result.TotalCreditsGained, result.SpinCreditsGained) + "\n}";
        }
    }
}
