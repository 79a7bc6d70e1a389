/*
 * Builds the Velnonex slots State from the server's game state DTO. The shared fields go into a
 * StateBuilder, the free spin and spin-til-win arrays are converted into client models, and the
 * instant free spins and spin-til-win components are attached.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Galba;

namespace EvvaRel.Games.Velnonex
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(DorveRo.Network.Models.Games.Galba.GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
        }

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            return new List<ISlotsModelComponent>()
            {
                new InstantFreeSpinsState(),
                new SpinTilWinState()
            };
        }


        private static StateBuilder GetStateBuilder(DorveRo.Network.Models.Games.Galba.GameStateDTO gameStateDto)
        {
            var stateBuilder = new StateBuilder(
                gameStateDto.Common,
                gameStateDto.SymbolsAtIndexPosition,
                gameStateDto.ValidPaylineWagers,
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);

            // A null FreeSpinState array passes through as null, and null entries stay null. Every
            // other entry is copied field by field, with the last constructor argument always
            // null.
            var freespins = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select((entry) => entry == null ? null : new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinState(
                entry.AmountWonInBatchSoFar,
                entry.NumRemainingFreeSpins,
                entry.OriginalTotalFreeSpins,
                entry.RequiredWager,
                entry.SampleCompliantFreeSpinWagers,
                null)).ToArray();
            stateBuilder.SetFreeSpinState(freespins);

            // Each spin-til-win entry is wrapped whole in a SpinTilWinPackage, with the same null
            // handling as the free spin array.
            stateBuilder.SetSpinTilWinPackage(gameStateDto.SpinTilWinState == null ? null : gameStateDto.SpinTilWinState.Select((entry) => entry == null ? null : new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinTilWinPackage(entry)).ToArray());
            return stateBuilder;
        }
    }
}
