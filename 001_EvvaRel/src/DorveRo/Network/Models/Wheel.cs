/*
 * A wheel with sponsor text, a list of Wedge segments and the index of the selected one.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class Wheel
    {
        public Wheel()
        { }

        public string BroughtToYouBy { get; set; }

        public int SelectedWedgeIndex { get; set; }

        public List<Wedge> Wedges { get; set; }
    }
}

#pragma warning restore 1591
