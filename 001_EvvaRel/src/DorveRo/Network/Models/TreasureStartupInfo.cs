/*
 * Treasure event startup data: optional start and end times, the running event id, a FTUE flag and
 * a list of TreasureInfo entries. Each entry is a treasure id with an integer multiplier.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class TreasureStartupInfo
    {
        public TreasureStartupInfo()
        {
        }

        public Nullable<DateTime> EventStart { get; set; }

        public Nullable<DateTime> EventEnd { get; set; }

        public string CurrentlyRunningEventID { get; set; }

        public bool FTUE { get; set; }

        public List<TreasureInfo> Treasures { get; set; }
    }

    public class TreasureInfo
    {
        public TreasureInfo()
        {
        }

        public int Multiplier { get; set; }

        public string TreasureID { get; set; }
    }
}

#pragma warning restore 1591
