/*
 * Result of collecting a recurring bonus: updated balances and the time of the next collect.
 */
#pragma warning disable 1591

using System;

namespace DorveRo.Network.Models
{
    public class RecurringBonusResult
    {
        public RecurringBonusResult()
        { }

        public Balances Balances { get; set; }

        public DateTime NextCollectAt { get; set; }
    }
}

#pragma warning restore 1591
