/*
 * Converts a paid or free reel-spin response into this game's spin result. Each constructor hands
 * the base class a builder filled from the DTO, plus a fresh component list holding the dig-bonus
 * trigger detector. It then wraps the first reel spin event as RSE and takes its first accumulated
 * symbol count. State.ApplySpinResult later reads RSE for sector bonus triggers.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.CrystalPlanet;
using DorveRo.Network.Models.Games.TypicalDTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace EvvaRel.Games.CrystalPlanet
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        /// <summary>
        /// Stays 0 when there is no reel spin event or its AccumulatedSymbols list is empty.
        /// </summary>
        public int BonusAccumulatedSymbols { get; set; }

        public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Paid> reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            if (reelSpinDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinDTO<ReelSpinEventDTO_Paid >), GetType()));
                return;
            }

            // Only the first reel spin event is wrapped here; later ones reach the base class only
            // as the dictionaries set on the builder.
            RSE = ((reelSpinDto.ReelSpinEvents == null || reelSpinDto.ReelSpinEvents.Length == 0) ? null : new CrystalPlanetReelSpinEvents(reelSpinDto.ReelSpinEvents[0]));
            if (RSE != null)
            {
                if (RSE.AccumulatedSymbols != null && RSE.AccumulatedSymbols.Count != 0)
                {
                    BonusAccumulatedSymbols = RSE.AccumulatedSymbols[0];
                }
            }
        }

        public CrystalPlanetReelSpinEvents RSE { get; set; }

        /// <summary>
        /// Mirrors the paid constructor; only the event DTO type differs.
        /// </summary>
        public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Free> reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            if (reelSpinDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinDTO<ReelSpinEventDTO_Free >), GetType()));
                return;
            }

            RSE = ((reelSpinDto.ReelSpinEvents == null || reelSpinDto.ReelSpinEvents.Length == 0) ? null : new CrystalPlanetReelSpinEvents(reelSpinDto.ReelSpinEvents[0]));
            if (RSE != null)
            {
                if (RSE.AccumulatedSymbols != null && RSE.AccumulatedSymbols.Count != 0)
                {
                    BonusAccumulatedSymbols = RSE.AccumulatedSymbols[0];
                }
            }
        }

        /// <summary>
        /// A new list is built per result, so each spin gets its own DigBonusTriggeredComponent and
        /// its stored trigger array.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>
            {
                new DigBonusTriggeredComponent("CrystalPlanet", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        /// <summary>
        /// Generic over the event type, so the paid and free constructors share one builder path.
        /// </summary>
        private static SpinResultBuilder GetSpinResultBuilder<TType>(ReelSpinDTO<TType> reelSpinDto)
        {
            var builder = new SpinResultBuilder(
                reelSpinDto.Common,
                reelSpinDto.ReelIndex,
                reelSpinDto.ReelsBySymbolIndex,
                reelSpinDto.PLW,
                reelSpinDto);

            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each event is serialized and parsed back into a dictionary. Null entries stay
                // null, which keeps positions aligned with ReelSpinEvents, and a parse result that
                // is not a dictionary also becomes null.
                builder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(
                    entry => ((entry == null) ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JSONNet) as IDictionary<string, object>)).ToList());
            }

            // When the array itself is null the setter is skipped, and the builder keeps whatever
            // it already holds.
            if (reelSpinDto.Progressive != null)
            {
                builder.SetProgressives(reelSpinDto.Progressive.Select(
                    entry => ((entry == null) ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JSONNet) as IDictionary<string, object>)).ToList());
            }

            return builder;
        }
    }
}
