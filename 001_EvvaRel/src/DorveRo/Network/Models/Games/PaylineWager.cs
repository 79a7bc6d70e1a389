/*
 * Pairs a payline index with a wager and a currency type.
 */
using System;

namespace DorveRo.Network.Models.Games
{
    public class PaylineWager
    {
        public PaylineWager()
        { }

        public int PaylineIndex { get; set; }
        Int64 Wager { get; set; }
        public string CurrencyType { get; set; }
    }
}
