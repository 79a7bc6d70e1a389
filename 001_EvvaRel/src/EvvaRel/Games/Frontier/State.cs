/*
 * Frontier's slots state. It gives the base slots State a StateBuilder made from the game-state
 * DTO, together with the model components that parse free spins, in-progress pick bonuses and
 * in-progress hi-lo bonuses.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Frontier;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace EvvaRel.Games.Frontier
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(GameStateDTO gameStateDto)
            : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
        }

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            // A new component list is created for each State, so each instance keeps its own bonus
            // data. The pick and hi-lo components share the BonusModelUpdater activation callback.
            return new List<ISlotsModelComponent>()
            {
                new AccumulatedFreeSpinsStateModel(),
				new PickBonusInProgressComponent("Frontier", BonusModelUpdater.ActivateAndInitBonus ),
                new HiLoBonusInProgressComponent("Frontier", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            var stateBuilder = new StateBuilder(
                gameStateDto.Common,
                gameStateDto.SymbolsAtIndexPosition,
                gameStateDto.ValidPaylineWagers,
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);

            // Free spin entries map one to one: null entries stay null, and a null array is passed
            // on as null.
            stateBuilder.SetFreeSpinState(
                gameStateDto.FreeSpinState == null ?
                    null :
                    gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry)).ToArray());

            return stateBuilder;
        }
    }
}
