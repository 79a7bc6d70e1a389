/*
 * Lists unlocked content: game ids, autospin counts, line bet amounts, and whether the Strip is
 * unlocked.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class Unlocks
    {
        public Unlocks()
        { }

        public List<string> Games { get; set; }

        public List<int> Autospins { get; set; }

        public List<decimal> LineBets { get; set; }

        public bool Strip { get; set; }
    }
}

#pragma warning restore 1591
