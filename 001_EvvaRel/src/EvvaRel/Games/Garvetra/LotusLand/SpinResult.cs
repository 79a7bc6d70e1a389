/*
 * Turns a Lotus Land ReelSpinDTO into the shared SpinResult model. The base constructor receives a
 * builder filled from the DTO and an instant free spins component. The constructor body then
 * copies the per-reel multipliers and scatter pay wins and folds the first scatter win into
 * TotalPayout.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Garvetra.LotusLand;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace EvvaRel.Games.Garvetra.LotusLand
{
    public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
        public SpinResult(ReelSpinDTO reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            if (reelSpinDto == null)
            {
                PSLog.LogWarning($"DataContract {typeof(ReelSpinDTO)} should not be null when constructing {GetType()}");
                return;
            }
            PossiblePerReelMultipliers = reelSpinDto.PossiblePerReelMultipliers;
            PossibleScatterPayWin = reelSpinDto.PossibleScatterPayWin;
            if (PossibleScatterPayWin != null && PossibleScatterPayWin.Length > 0)
            {
                // Only the first entry counts: scatter wins of 500 and 300 raise TotalPayout by
                // 500.
                TotalPayout += PossibleScatterPayWin[0].Chips;
            }
        }
        
        public int[][] PossiblePerReelMultipliers { get; protected set; }
        public ScatterPayWinDTO[] PossibleScatterPayWin { get; protected set; }
        
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            // A new list per call gives each result its own component instance.
            return new List<ISlotsModelComponent> {new InstantFreeSpinsSpinResult()
            };
        }

        private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
        {
            var spinResult = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
            // Each event is serialized with Newtonsoft and read back as a dictionary. Null entries
            // stay null in place, so list positions match the DTO. When the collection is null,
            // the setter is never called.
            if (reelSpinDto.ReelSpinEvents != null)
                spinResult.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>).ToList());
            if (reelSpinDto.Progressive != null)
                spinResult.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>).ToList());
            return spinResult;
        }
    }
}
