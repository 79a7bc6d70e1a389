/*
 * Tracks an in-progress pick bonus: the first pick's identifier and index, the chip prize series
 * index, a chip factor and progress through the series. The constructor reads a typed DTO, and
 * Update rereads the same fields from a raw dictionary with matching defaults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Frontier;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace EvvaRel.Games.Frontier
{
    public sealed class PickBonusState : BonusState
    {

        public string firstPickID { get; private set; }
        public int firstPickIndex { get; private set; }
        public int chipPrizeSeriesIndex { get; private set; }
        public long chipFactor { get; private set; }
        public int progress { get; private set; }

        public PickBonusState(PickGameInPlayDTO pickGameInPlayDto)
        {
            // Type is assigned before the null check, so a null DTO still yields a pick-bonus
            // state, with firstPickID null and firstPickIndex 0 rather than -1.
            Type = ConfigManager.Config.GetGameName("Frontier", CommonConfig.CommonGameTypes.PickBonus);

            if (pickGameInPlayDto == null)
            {
                Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(PickGameInPlayDTO), GetType());                
                return;
            }

            this.chipFactor = pickGameInPlayDto.ChipFactor;
            this.chipPrizeSeriesIndex = pickGameInPlayDto.ChipPrizeSeriesIndex;
            // There are three cases: no FirstPick entries leaves firstPickID null, a null or empty
            // first entry gives "Wild", and otherwise the entry's first string is used.
            if (pickGameInPlayDto.FirstPick != null && pickGameInPlayDto.FirstPick.Length> 0)
            {
                if (pickGameInPlayDto.FirstPick[0] != null && pickGameInPlayDto.FirstPick[0].Length > 0)
                {
                    this.firstPickID = pickGameInPlayDto.FirstPick[0][0];
                }
                else
                {
                    this.firstPickID = "Wild";
                }                
            }
            
            // -1 is used when FirstPickIndex is null or empty, which keeps it apart from index 0.
            this.firstPickIndex = pickGameInPlayDto.FirstPickIndex == null || pickGameInPlayDto.FirstPickIndex.Length == 0 ? -1 : pickGameInPlayDto.FirstPickIndex[0];
            this.progress = pickGameInPlayDto.ProgressThroughChipPrizeSeries;
        }

        public void Update(IDictionary<string, object> dictionary)
        {
            var firstPick = dictionary.GetEnumerable("FirstPick")
                .Select(x => x.AsEnumerable().Select(y => y.AsString()).ToArray()).ToArray();

            // An empty FirstPick array leaves the previous firstPickID untouched, whereas
            // firstPickIndex below is reset to -1.
            if (firstPick.Length > 0)
            {
                if (firstPick[0].Length > 0)
                {
                    this.firstPickID = firstPick[0][0];
                }
                else
                {
                    this.firstPickID = "Wild";
                }
            }
            var firstPickIndex = dictionary.GetEnumerable("FirstPickIndex")
                .Select(x => x.AsInt()).ToArray();
            this.firstPickIndex = firstPickIndex.Length > 0 ? firstPickIndex[0] : -1;
            this.chipPrizeSeriesIndex = dictionary.GetInt("ChipPrizeSeriesIndex");
            // ChipFactor is read with GetInt and widened into the long property.
            this.chipFactor = dictionary.GetInt("ChipFactor");
            this.progress = dictionary.GetInt("ProgressThroughChipPrizeSeries");
        }

    }
}
