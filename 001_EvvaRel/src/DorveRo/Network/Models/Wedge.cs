/*
 * One wheel segment with a type string and a decimal value, used by Wheel and PurchaseSpinInfo.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    public class Wedge
    {
        public Wedge()
        { }

        public string WedgeType { get; set; }

        public decimal Value { get; set; }
    }
}

#pragma warning restore 1591
