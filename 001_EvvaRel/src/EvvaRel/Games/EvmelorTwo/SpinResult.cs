/*
 * Builds this game's spin result from the server's ReelSpinDTO. The base SpinResult receives a
 * builder filled from the DTO plus two bonus components: instant free spins and a dice-bonus
 * trigger for Evmelor2 that calls BonusModelUpdater.ActivateAndInitBonus.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Evmelor2;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.EvmelorTwo
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(ReelSpinDTO reelSpinDto)
            : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
        } 

        /// <summary>
        /// Each spin result gets a new list with new component instances.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>
            {
                new InstantFreeSpinsSpinResult(),
                new DiceBonusTriggeredComponent("Evmelor2", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
        {
            var spinResult = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
            // A null list is skipped, so the builder's events are never set rather than set to
            // empty.
            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each entry is written to JSON text with Newtonsoft and parsed back through
                // LitJson into a string-keyed dictionary. Null entries stay null, and an entry
                // that does not parse to a dictionary becomes null through the as cast, so list
                // length and order match the DTO.
                spinResult.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.LitJson) as IDictionary<string, object>).ToList());
            }
            if (reelSpinDto.Progressive != null)
            {
                // Progressive entries go through the same round trip and null handling.
                spinResult.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.LitJson) as IDictionary<string, object>).ToList());
            }
            return spinResult;
        }
    }
}
