/*
 * Server reply to an hourly bonus collect: common data, three credit amounts, the next collect
 * time, the VIP tier at collect time, and VIP event and bonus info.
 */
#pragma warning disable 1591

using System;

namespace DorveRo.Network.Models.Responses
{
    public class HourlyBonusCollectResponse
    {
        public HourlyBonusCollectResponse()
        { }

        public Common Common { get; set; }

        public decimal CreditsCollected { get; set; }

        public decimal BaseCreditsCollected { get; set; }

        public decimal TotalCreditsCollected { get; set; }

        public DateTime NextHourlyBonusCollectAt { get; set; }

        public int VipTierAtTimeOfCollect { get; set; }

        public VIPEvent VIPEvent { get; set; }

        public VIPBonusInfo VipBonusInfo { get; set; }
    }
}

#pragma warning restore 1591
