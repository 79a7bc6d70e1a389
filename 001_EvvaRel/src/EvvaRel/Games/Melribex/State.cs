/*
 * Builds the Melribex game state from a GameStateDTO in the same pattern as SpinResult: a static
 * helper prepares a StateBuilder from the DTO's common data, symbol positions, wagers, reel layout
 * and win thresholds, and a second helper supplies the model components. Free-spin states are
 * wrapped one by one before the builder reaches the base State constructor.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_003;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_003;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.Melribex
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {            
        public State(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport> gameStateDto)
            : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {            
        }

        /// <summary>
        /// These are the in-progress counterparts of the triggered components that SpinResult uses,
        /// with the same game name and callback.
        /// </summary>
        private static List<ISlotsModelComponent> GetModelComponents()
        {
            return new List<ISlotsModelComponent>
                   {
                       new AccumulatedFreeSpinsStateModel(),
                       new PickBonusInProgressComponent("Melribex", BonusModelUpdater.ActivateAndInitBonus),
                       new WheelBonusInProgressComponent("Melribex", BonusModelUpdater.ActivateAndInitBonus)
                   };
        }

        private static StateBuilder GetStateBuilder(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport> gameStateDto)
        {
            var stateBuilder = new StateBuilder(
                gameStateDto.Common,
                gameStateDto.SymbolsAtIndexPosition,
                gameStateDto.ValidPaylineWagers,
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);

            // A null FreeSpinState array is passed on as null, null elements stay null, and every
            // other element is wrapped in a FreeSpinState.
            stateBuilder.SetFreeSpinState(gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry)).ToArray());            
            
            return stateBuilder;
        }        
    }
}
