/*
 * Turns the spin endpoint's ReelSpinDTO into the engine's spin result for this game. Two static
 * helpers run before the constructor body. GetSpinResultBuilder passes the DTO's Common,
 * ReelIndex, ReelsBySymbolIndex and PLW, plus the DTO itself, to the engine builder.
 * GetBonusComponents supplies one InstantFreeSpinsSpinResult, which the spin-complete handler
 * checks for a free-spin trigger. The body then copies the symbol remaps and scatter wins.
 */
using Network = DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using NetworkModDTO = DorveRo.Network.Models.Games.Garvetra.MaskedBallNights;
using SpinResultBuilder = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder;
using EngineSpinResult = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Collections.Generic;
using System.Linq;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
	public class SpinResult : EngineSpinResult
    {
        public SpinResult(NetworkModDTO.ReelSpinDTO reelSpinDto)
            : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
        {
            if (reelSpinDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",typeof(NetworkModDTO.ReelSpinDTO),GetType()));
                return;
            }
            SymbolRemaps = reelSpinDto.SymbolRemaps;
            PossibleScatterPayWin = reelSpinDto.PossibleScatterPayWin;
			// Only the first scatter entry counts toward the payout: a payout of 500 with a first
			// scatter of 200 chips becomes 700. A null or empty array leaves the payout unchanged.
			if (PossibleScatterPayWin != null && PossibleScatterPayWin.Length > 0)
			{
				TotalPayout += PossibleScatterPayWin[0].Chips;
			}
			
        }

        public NetworkModDTO.ScatterPayWinDTO[] PossibleScatterPayWin { get; protected set; }
        public int[][] SymbolRemaps { get; private set; }

        /// <summary>
        /// Create the list of bonus components used by this game.
        /// </summary>
        private static List<ISlotsModelComponent> GetBonusComponents()
        {
            var result = new List<ISlotsModelComponent>();
            result.Add(new InstantFreeSpinsSpinResult());
            return result;
        }

        /// <summary>
        /// Create a DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder from game specific properties
        /// </summary>
        private static SpinResultBuilder GetSpinResultBuilder(NetworkModDTO.ReelSpinDTO reelSpinDto)
        {
            var result = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
            if (reelSpinDto.ReelSpinEvents !=null)
            {
                // Each event is written to JSON with Newtonsoft and read back through JSONWrapper
                // as a string-keyed dictionary, keeping the original order. Null entries, and
                // results that are not dictionaries, become null.
                result.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry =>  entry == null ? null : DorveRo.Network.JSONWrapper.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(entry), DorveRo.Network.JSONWrapper.JSONLibrary.NewtonsoftJson) as IDictionary<string,object>).ToList());
            }
            return result;
        }
    }
}
