/*
 * Builds the Sheerluck Hound slots state from a GameStateDTO by passing a StateBuilder and a
 * one-item component list to the base State. The free-spin states and the pick-game entries are
 * converted from the DTO element by element. A null list stays null, and a null entry stays null
 * at its position.
 */
using System.Collections.Generic;
using System.Linq;

using DorveRo.Network;
using DorveRo.Network.Models.Games.Nero;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using OnReelChoiceBasedFreeSpinModel = EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;

namespace EvvaRel.Games.SheerluckHound
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        /// <summary>
        /// Null when the DTO or its PickGameState is null; otherwise it has one entry per DTO
        /// entry, in the same order.
        /// </summary>
        public List<OnReelChoiceBasedFreeSpinModel.PickGameData> PickGameInformation;

        /// <summary>
        /// The base constructor runs first and reads gameStateDto through GetStateBuilder before
        /// this body's null check.
        /// </summary>
        public State(GameStateDTO gameStateDto)
            : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
            if (gameStateDto != null)
            {
                PickGameInformation = gameStateDto.PickGameState == null
                    ? null
                    : gameStateDto.PickGameState.Select(entry => entry == null ? null : new OnReelChoiceBasedFreeSpinModel.PickGameData(entry)).ToList();
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
            }
        }

        /// <summary>
        /// Prepare components to be sent to the StateBuilder. This is the definitive list of components that are active for this game,
        /// Please take the time to define each and their properties.
        /// </summary>
        /// <returns></returns>
        private static List<ISlotsModelComponent> GetModelComponents()
        {
            // The only active component is OnReelChoiceBasedFreeSpinModel; the spin-complete
            // handler searches a result's components for it to detect free spins.
            List<ISlotsModelComponent> components = new List<ISlotsModelComponent>();

            components.Add(new OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel());

            return components;
        }

        /// <summary>
        /// Builds the state builder from the game state, including its free spin states.
        /// </summary>
        /// <returns></returns>
        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            // Basic properties
            var stateBuilder = new StateBuilder(
                gameStateDto.Common, 
                gameStateDto.SymbolsAtIndexPosition, 
                gameStateDto.ValidPaylineWagers, 
                gameStateDto.ReelsBySymbolIndex, 
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);

            // Free spins
            var clientFreeSpinStates = gameStateDto.FreeSpinState == null
                ? null
                : gameStateDto.FreeSpinState.Select(entry => entry == null
                    ? null
                    : new FreeSpinState(
                        entry.AmountWonInBatchSoFar,
                        entry.NumRemainingFreeSpins,
                        entry.OriginalTotalFreeSpins,
                        entry.RequiredWager,
                        entry.SampleCompliantFreeSpinWagers)).ToArray();
            // This may be null, when the DTO has no free-spin states. The array otherwise keeps
            // the DTO's order, and null entries map to null.
            stateBuilder.SetFreeSpinState(clientFreeSpinStates);

            return stateBuilder;
        }
    }
}
