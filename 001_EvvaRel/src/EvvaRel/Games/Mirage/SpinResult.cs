/*
 * Turns a Mirage spin response into the shared spin result model. A builder carries the common
 * data, reel positions, symbols and line wins. Three components attach free-spin accumulation and
 * the pick and wheel bonus triggers, and both triggers report to
 * BonusModelUpdater.ActivateAndInitBonus.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_002;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_002;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.Mirage
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(ReelSpinDTO<WheelMiniGameEntryDTO,PickMiniGameEntryDTO> reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
        }

        /// <summary>
        /// Builds new component instances for every result, so no component object is shared
        /// between spins.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>()
            {
                new AccumulatedFreeSpinsSpinResult(),
                new PickBonusTriggeredComponent("Mirage", BonusModelUpdater.ActivateAndInitBonus),
                new WheelBonusTriggeredComponent("Mirage", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO<WheelMiniGameEntryDTO,PickMiniGameEntryDTO> reelSpinDto)
        {
            SpinResultBuilder resultBuilder =  new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);

            // Event and progressive entries are serialized with Json.NET and parsed back by JsonFx
            // into string-keyed dictionaries. A null entry stays null at its position, and an
            // absent list leaves the matching setter uncalled.
            if(reelSpinDto.ReelSpinEvents != null)
            {
                resultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => ( entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string,object>)).ToList());
            }

            if(reelSpinDto.Progressive != null)
            {
                resultBuilder.SetProgressives(reelSpinDto.Progressive.Select(entry => ( entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string,object>)).ToList());
            }
            
            return resultBuilder;
        }
    }
}
