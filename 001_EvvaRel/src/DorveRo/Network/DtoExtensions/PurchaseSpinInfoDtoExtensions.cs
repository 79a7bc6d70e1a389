/*
 * Formats a spin purchase's SpinToken into a single tab-indented, newline-terminated debug line
 * through a ToString extension method.
 */
namespace DorveRo.Network.DtoExtensions
{
    using DorveRo.Network.Models.Purchases;

    /// <summary>
    /// Useful <see cref="PurchaseSpinInfo"/> extension methods.
    /// </summary>
    public static class PurchaseSpinInfoDtoExtensions
    {
        private readonly static string toStringFormat = "\t\tGiftingToken: {0}\n";

        public static string ToString(this PurchaseSpinInfo purchaseSpinInfo)
        {
            return string.Format(toStringFormat, purchaseSpinInfo.SpinToken);
        }
    }
}
