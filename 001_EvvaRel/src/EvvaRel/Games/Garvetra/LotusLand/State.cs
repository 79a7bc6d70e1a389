/*
 * Builds the shared State model from a LotusLandGameStateDTO. The StateBuilder takes the common
 * data, symbol positions, valid wagers, reel strips and win celebration thresholds, and free spin
 * state is then attached. The base constructor also receives an instant free spins component.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Garvetra.LotusLand;

namespace EvvaRel.Games.Garvetra.LotusLand
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(LotusLandGameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
        }

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            // A new list per call, so each State gets its own component instance.
            return new List<ISlotsModelComponent> {new InstantFreeSpinsState()
            };
        }

        private static StateBuilder GetStateBuilder(LotusLandGameStateDTO gameStateDto)
        {
            var stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds, gameStateDto);
            // Each DTO entry maps to a FreeSpinState whose last argument is always null. Null
            // entries stay null, and a null array passes null to SetFreeSpinState.
            var freeSpins = gameStateDto.FreeSpinState == null
                ? null
                : gameStateDto.FreeSpinState.Select(entry => entry == null
                    ? null
                    : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager,
                        entry.SampleCompliantFreeSpinWagers, null)).ToArray();
            stateBuilder.SetFreeSpinState(freeSpins);
            return stateBuilder;
        }
    }
}
