/*
 * Builds the Mirage slot state from the game-state DTO. Reel, wager and celebration-threshold data
 * pass through a StateBuilder. Components are attached for accumulated free spins and for pick and
 * wheel bonuses in progress, and both bonus components call back into
 * BonusModelUpdater.ActivateAndInitBonus.
 */
using System.Linq;
using System.Collections.Generic;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_002;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_002;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Framework;

namespace EvvaRel.Games.Mirage
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        /// <summary>
        /// GetStateBuilder reads gameStateDto directly, so a null DTO fails here; MetaData checks
        /// for null before constructing this.
        /// </summary>
        public State(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO,CosmeticSupport> gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
        }

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            return new List<ISlotsModelComponent>()
            {
                new AccumulatedFreeSpinsStateModel(),
                new PickBonusInProgressComponent("Mirage", BonusModelUpdater.ActivateAndInitBonus),
                new WheelBonusInProgressComponent("Mirage", BonusModelUpdater.ActivateAndInitBonus)
            };
        }
            
        private static StateBuilder GetStateBuilder(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO,CosmeticSupport> gameStateDto)
        {
            StateBuilder stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
            // Each free-spin entry is wrapped in a FreeSpinState; a null array passes null, and
            // null entries stay null at their index.
            stateBuilder.SetFreeSpinState(gameStateDto.FreeSpinState == null? null : gameStateDto.FreeSpinState.Select(entry => ( entry == null? null : new FreeSpinState(entry))).ToArray());
            return stateBuilder;
        }
    }
}
