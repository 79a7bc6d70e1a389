/*
 * Builds this game's slots state from the server DTO and attaches one model component for instant
 * free spins. GetStateBuilder copies the DTO's reel, payline, wager and threshold data into a
 * StateBuilder and converts the free-spin entries. Both helpers are static because they run as
 * arguments to the base constructor.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Otho;
using ISlotsModelComponent = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent;

namespace EvvaRel.Games.LuckyBirds2
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(GameStateDTO gameStateDto)
            : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
        }

        static List<ISlotsModelComponent> GetModelComponents()
        {
            return new List<ISlotsModelComponent>()
            {
                new InstantFreeSpinsState()
            };
        }

        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            StateBuilder stateBuilder = new StateBuilder(
                gameStateDto.Common, 
                gameStateDto.SymbolsAtIndexPosition, 
                gameStateDto.ValidPaylineWagers, 
                gameStateDto.ReelsBySymbolIndex, 
                gameStateDto.WinCelebrationThresholds, 
                gameStateDto);

            // A null array stays null and null entries stay null; every other entry is wrapped in
            // FreeSpinState in the same order, so index 0 is still the first batch.
            stateBuilder.SetFreeSpinState(
                gameStateDto.FreeSpinState == null ? null : 
                    gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry)).ToArray());

            return stateBuilder;
        }
    }
}
