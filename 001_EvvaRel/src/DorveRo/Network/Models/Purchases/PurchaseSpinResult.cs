/*
 * Outcome of a purchase spin: the index of the winning wedge, the multiplier applied, and the
 * total and spin credit gains.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseSpinResult
    {
        public PurchaseSpinResult()
        { }

        public int WinningWedgeIndex { get; set; }

        public int SpinMultiplier { get; set; }

        public decimal TotalCreditsGained { get; set; }

        public decimal SpinCreditsGained { get; set; }
    }
}

#pragma warning restore 1591
