/*
 * Holds a wager amount and an integer multiplier for a treasure hunt trigger.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    public class TreasureHuntTrigger
    {
        public TreasureHuntTrigger()
        {
        }

        public decimal Wager { get; set; }

        public int Multiplier { get; set; }
    }
}

#pragma warning restore 1591
