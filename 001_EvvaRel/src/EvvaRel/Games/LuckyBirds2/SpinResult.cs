/*
 * Turns a server ReelSpinDTO into a slot spin result. The static helpers run first, inside the
 * base constructor call: one builds a SpinResultBuilder from the DTO's common data, reels, events
 * and progressives, and the other supplies an instant free spins bonus component. The constructor
 * body then reads only the first wild feature of the first reel spin event to fill the overlay
 * indices and the multiplier.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Otho;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace EvvaRel.Games.LuckyBirds2
{
    /// <summary>
    /// Extracts PerReelRowIndicesForOverlay from the server wild feature.
    /// </summary>
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        /// <summary>
        /// Stays null unless the first reel spin event has at least one wild feature, in which case
        /// it takes that feature's array reference as is.
        /// </summary>
        public int[][] PerReelRowIndicesForOverlay;
        /// <summary>
        /// Stays 1 when there is no wild feature or its multiplier array is empty; a multiplier
        /// array of [3, 5] sets it to 3.
        /// </summary>
        public int PossibleMultiplier = 1;

        public SpinResult(ReelSpinDTO reelSpinDto)
            : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            if (reelSpinDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",
                    typeof(ReelSpinDTO), GetType()));
            }
            else if (reelSpinDto.ReelSpinEvents != null && reelSpinDto.ReelSpinEvents.Length > 0 &&
                     reelSpinDto.ReelSpinEvents[0].PossibleWildFeature != null && reelSpinDto.ReelSpinEvents[0].PossibleWildFeature.Length > 0)
            {
                // Any later events and extra wild features are ignored.
                var wildFeature = reelSpinDto.ReelSpinEvents[0].PossibleWildFeature[0];
                PerReelRowIndicesForOverlay = wildFeature.PerReelRowIndicesForOverlay;
                if (wildFeature.PossibleMultiplier != null && wildFeature.PossibleMultiplier.Length > 0)
                {
                    PossibleMultiplier = wildFeature.PossibleMultiplier[0];
                }
            }
        }

        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>
            {
                new InstantFreeSpinsSpinResult()
            };
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
        {
            var builder = new SpinResultBuilder(
                reelSpinDto.Common,
                reelSpinDto.ReelIndex,
                reelSpinDto.ReelsBySymbolIndex,
                reelSpinDto.PLW,
                reelSpinDto);

            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each event is serialized to JSON and read back so the builder gets a
                // string-keyed dictionary; null entries stay null, and the as cast gives null if
                // the result is not a dictionary.
                builder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents
                    .Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.Newtonsoft) as IDictionary<string, object>)
                    .ToList());
            }
            if (reelSpinDto.Progressive != null)
            {
                // Progressives go through the same JSON round trip as the events.
                builder.SetProgressives(reelSpinDto.Progressive
                    .Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.Newtonsoft) as IDictionary<string, object>)
                    .ToList());
            }
            return builder;
        }
    }
}
