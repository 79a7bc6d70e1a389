/*
 * Result of a bonus collect: credits and tokens gained, and the time the next hourly bonus opens.
 */
using System;

namespace DorveRo.Network.Models.Bonus
{
    public class CollectResult
    {
        public decimal CreditsCollected { get; set; }
        public decimal TokenCollected { get; set; }
        public DateTime NextHourlyBonusCollectAt { get; set; }
    }
}
