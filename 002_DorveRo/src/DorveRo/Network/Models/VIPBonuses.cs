/*
 * Holds a list of per-tier bonuses, which stays null until assigned.
 */
using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class VIPBonuses
    {
        public VIPBonuses() { }

        public List<VIPTierBonus> TierBonuses { get; set; }

    }
}
