/*
 * Turns a ReelSpinDTO into a Melribex spin result by handing a prepared SpinResultBuilder and a
 * list of bonus components to the base SpinResult constructor. The builder gets the common fields,
 * reel index, symbol layout, PLW and the DTO itself; reel-spin events and progressives, when
 * present, are converted into dictionaries by a JSON round trip. Both helpers are static because
 * they run inside the base constructor call, before this instance exists.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_003;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_003;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Tiberius;
using Newtonsoft.Json;

namespace EvvaRel.Games.Melribex
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        /// <summary>
        /// Everything happens in the base call; a null DTO throws a NullReferenceException in
        /// GetSpinResultBuilder.
        /// </summary>
        public SpinResult(ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO> reelSpinDto)
            : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
        }
        
        /// <summary>
        /// A new list is built on every call, so no two spin results share component instances; the
        /// pick and wheel components receive the game name and
        /// BonusModelUpdater.ActivateAndInitBonus.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>
                   {
                       new AccumulatedFreeSpinsSpinResult(),
                       new PickBonusTriggeredComponent("Melribex", BonusModelUpdater.ActivateAndInitBonus),
                       new WheelBonusTriggeredComponent("Melribex", BonusModelUpdater.ActivateAndInitBonus)
                   };
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO> reelSpinDto)
        {
            var builder = 
                new SpinResultBuilder(
                    reelSpinDto.Common, 
                    reelSpinDto.ReelIndex, 
                    reelSpinDto.ReelsBySymbolIndex, 
                    reelSpinDto.PLW, 
                    reelSpinDto);

            // When ReelSpinEvents is null the setter is skipped and the builder keeps whatever it
            // holds by default.
            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each event is serialized with Newtonsoft and parsed back with JsonFx; null
                // entries stay null, and the as cast also yields null when the parse result is not
                // a dictionary.
                builder.SetReelSpinEvents(
                    reelSpinDto.ReelSpinEvents.Select(
                        entry => entry == null ? null : 
                        JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), 
                           JSONWrapper.JSONLibrary.JsonFxDotNet) as IDictionary<string, object>).ToList());
            }

            // Progressives go through the same round trip and null rules as the events above.
            if (reelSpinDto.Progressive != null)
            {
                builder.SetProgressives(
                    reelSpinDto.Progressive.Select(
                        entry => entry == null ?
                        null : 
                        JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), 
                           JSONWrapper.JSONLibrary.JsonFxDotNet) as IDictionary<string, object>).ToList());
            }

            return builder;
        }
    }
}
