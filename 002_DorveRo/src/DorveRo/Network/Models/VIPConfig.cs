/*
 * VIP model carrying a list of tier entries, null until assigned.
 */
using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class VIPConfig : VIPModel
    {
        public VIPConfig() { }

        public List<VIPTier> TierEntries { get; set; }
    }
}
