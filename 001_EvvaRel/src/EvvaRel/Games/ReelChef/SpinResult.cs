/*
 * Builds ReelChef spin results from paid or free spin responses by filling a SpinResultBuilder and
 * adding components that handle free-spin choices and wheel or pick bonus triggers. The bonus
 * components get BonusModelUpdater.ActivateAndInitBonus, so a bonus triggered by a spin updates
 * the registered MetaData and its GameToLaunch.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.ReelChef;
using System.Linq;
using DorveRo.Network.Models.Games.TypicalDTO;
using EvvaRel.Framework;

namespace EvvaRel.Games.ReelChef
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(ReelSpinDTO_Paid reelSpinDtoPaid)
            : base(GetSpinResultBuilder(reelSpinDtoPaid), GetBonusComponents())
        {
        }
        
        public SpinResult(ReelSpinDTO_Free reelSpinDtoFree)
            : base(GetSpinResultBuilder(reelSpinDtoFree), GetBonusComponents())
        {
        }

        /// <summary>
        /// A new component list is built for each result, so no component instance is shared
        /// between spins.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            var list = new List<ISlotsModelComponent>
            {
                new ChoiceBasedAccumFreeSpinResult(),
                new WheelBonusTriggeredComponent("Reelchef", BonusModelUpdater.ActivateAndInitBonus),
                new PickBonusTriggeredComponent("Reelchef", BonusModelUpdater.ActivateAndInitBonus)
            };
            return list;
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO_Paid reelSpinDtoPaid)
        {
            SpinResultBuilder stateBuilder = new SpinResultBuilder(reelSpinDtoPaid.Common, reelSpinDtoPaid.ReelIndex, reelSpinDtoPaid.ReelsBySymbolIndex, reelSpinDtoPaid.PLW, reelSpinDtoPaid);
            if (reelSpinDtoPaid.ReelSpinEvents != null)
            {
                // Each event DTO is turned into a JsonFx dictionary by serializing it with
                // Newtonsoft. Null entries stay null, so list positions still match the server's.
                stateBuilder.SetReelSpinEvents(reelSpinDtoPaid.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>).ToList());
            }
            
            // Progressives are taken only from paid spins. The free-spin builder never sets them.
            if (reelSpinDtoPaid.Progressive != null)
            {
                stateBuilder.SetProgressives(reelSpinDtoPaid.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>).ToList());
            }

            return stateBuilder;
        }
        
        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO_Free reelSpinDtoFree)
        {
            SpinResultBuilder stateBuilder = new SpinResultBuilder(reelSpinDtoFree.Common, reelSpinDtoFree.ReelIndex, reelSpinDtoFree.ReelsBySymbolIndex, reelSpinDtoFree.PLW, reelSpinDtoFree);
            if (reelSpinDtoFree.ReelSpinEvents != null)
            {
                stateBuilder.SetReelSpinEvents(reelSpinDtoFree.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>).ToList());
            }
            return stateBuilder;
        }
    }
}
