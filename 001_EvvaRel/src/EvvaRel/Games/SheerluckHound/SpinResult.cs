/*
 * Builds the game's spin result from a ReelSpinDTO. A SpinResultBuilder is filled from the DTO's
 * common data, reel index, symbol grid, PLW, optional spin events, optional progressives and
 * transform target index. The result is passed to the base class together with one
 * OnReelChoiceBasedFreeSpinModel component.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Nero;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace EvvaRel.Games.SheerluckHound
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(ReelSpinDTO reelSpinDto)
            : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        { 
        }

        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            return new List<ISlotsModelComponent>()
            {
                new OnReelChoiceBasedFreeSpinModel()
            };
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
        {
            SpinResultBuilder builder = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);

            // A null event list is skipped, which leaves the builder without reel spin events.
            // Progressives are handled the same way below.
            if (reelSpinDto.ReelSpinEvents != null)
            {
                // Each entry is serialised with Json.NET and parsed back through the JsonFx
                // wrapper into a dictionary. Null entries stay null so list positions are kept. A
                // parse result that is not a dictionary also becomes null through "as".
                builder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>).ToList());
            }

            if (reelSpinDto.Progressive != null)
            {
                builder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>).ToList());
            }
            
            // The transform target index is set on every build, whether or not events or
            // progressives exist.
            builder.SetTransformTargetSymbolIndex(reelSpinDto.TransformSymbolTargetIndex);

            return builder;
        }   
    }
}
