/*
 * Builds this game's slot state from the server's MBNGameStateDTO. It passes the DTO's common
 * data, symbols at index positions, valid payline wagers, reels and win celebration thresholds to
 * the engine StateBuilder, then converts its free-spin entries. One InstantFreeSpinsState is
 * registered as the model component, and ClearFreeSpinState drops the free-spin data.
 */
using Network=DorveRo.Network;
using NetworkModDTO = DorveRo.Network.Models.Games.Garvetra.MaskedBallNights;
using EngineSlotsState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;
using StateBuilder = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.StateBuilder;
using EngineFreeSpinState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinState;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Collections.Generic;
using System.Linq;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
    public class State : EngineSlotsState
    {
        public State(NetworkModDTO.MBNGameStateDTO mbnGameStateDto)
            : base(GetStateBuilder(mbnGameStateDto), GetModelComponents())
        {
		}

        public void ClearFreeSpinState()
        {
                FreeSpinState = null;
        }

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            var result = new List<ISlotsModelComponent>();

            // Pairs with the InstantFreeSpinsSpinResult that SpinResult registers.
            result.Add(new InstantFreeSpinsState());
            return result;
        }

        /// <summary>
        /// Create a DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.StateBuilder from game specific properties
        /// </summary>
        private static StateBuilder GetStateBuilder(NetworkModDTO.MBNGameStateDTO gameStateDto)
        {
            var result = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
            // A null array stays null, and null entries stay null. Every other entry keeps its
            // amount won so far, its remaining and original spin counts, its required wager and
            // its sample wagers, with null as the last argument.
            EngineFreeSpinState[] freeSpinState = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select<NetworkModDTO.ClientFreeSpinState, EngineFreeSpinState>(entry =>
            {
				return entry == null ? null : new EngineFreeSpinState(
					 entry.AmountWonInBatchSoFar,
					 entry.NumRemainingFreeSpins,
					 entry.OriginalTotalFreeSpins,
					 entry.RequiredWager,
					 entry.SampleCompliantFreeSpinWagers,
					 null
					 );
			}).ToArray();
            result.SetFreeSpinState(freeSpinState);
            return result;
        }
    }
}
