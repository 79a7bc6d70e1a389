/*
 * Describes a purchase spin offer: a spin token and the collection of wedges on the wheel.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace DorveRo.Network.Models.Purchases
{
    public class PurchaseSpinInfo
    {
        public PurchaseSpinInfo()
        { }

        public string SpinToken { get; set; }

        public ICollection<Wedge> Wedges { get; set; }
    }
}

#pragma warning restore 1591
