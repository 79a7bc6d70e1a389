/*
 * Builds a Frontier slots spin result from a reel spin DTO. A static helper fills a
 * SpinResultBuilder from the DTO, and a second helper supplies the bonus components that are
 * passed with it to the base constructor. Reel spin events and progressives are converted entry by
 * entry into string-keyed dictionaries before they are set on the builder.
 */
using System.Linq;

namespace EvvaRel.Games.Frontier
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(DorveRo.Network.Models.Games.Frontier.ReelSpinDTO reelSpinDto)
            : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents()) { }

        /// <summary>
        /// Each call returns a new list of three components; both bonus-triggered ones share the
        /// "Frontier" name and the ActivateAndInitBonus callback.
        /// </summary>
        static System.Collections.Generic.List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent> GetBonusComponents()
        {
            return new System.Collections.Generic.List<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent>
            {
                new EvvaRel.Framework.AccumulatedFreeSpinsSpinResult(),
                new EvvaRel.Framework.PickBonusTriggeredComponent("Frontier", BonusModelUpdater.ActivateAndInitBonus),
                new HiLoBonusTriggeredComponent("Frontier", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        /// <summary>
        /// Static so it can run inside the base constructor call, before this instance exists.
        /// </summary>
        static DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder GetSpinResultBuilder(DorveRo.Network.Models.Games.Frontier.ReelSpinDTO reelSpinDto)
        {
            var spinResultBuilder = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder(
                reelSpinDto.Common,
                reelSpinDto.ReelIndex,
                reelSpinDto.ReelsBySymbolIndex,
                reelSpinDto.PLW,
                reelSpinDto);

            // Without events the setter is skipped. Each entry round-trips through JSON text; null
            // entries stay null, as does any result that is not a string-keyed dictionary, so list
            // positions match the DTO.
            if (reelSpinDto.ReelSpinEvents != null)
            {
                spinResultBuilder.SetReelSpinEvents(
                reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null :
                  DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry), DorveRo.Network.JSONWrapper.JSONLibrary.Json_NET) as
                  System.Collections.Generic.IDictionary<string, object>)
                .ToList());
            }

            // Progressives use the same conversion and null handling.
            if (reelSpinDto.Progressive != null)
            {
                spinResultBuilder.SetProgressives(
                    reelSpinDto.Progressive.Select(entry => entry == null ? null :
                        DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry), DorveRo.Network.JSONWrapper.JSONLibrary.Json_NET) as
                        System.Collections.Generic.IDictionary<string, object>)
                    .ToList());
            }

            return spinResultBuilder;
        }
    }
}
