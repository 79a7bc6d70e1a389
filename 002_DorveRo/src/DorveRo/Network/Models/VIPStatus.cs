/*
 * State of one VIP tier: tier number, duration in days, start and end times, and decimal retain,
 * tier-up and current amounts. Unset DateTime fields hold DateTime.MinValue.
 */
using System;

namespace DorveRo.Network.Models
{
    public class VIPStatus : VIPModel
    {
        public VIPStatus() { }

        public int Tier { get; set; }
        public int DurationDays { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public decimal RetainAmount { get; set; }
        public decimal TierUpAmount { get; set; }
        public decimal CurrentAmount { get; set; }
    }
}
