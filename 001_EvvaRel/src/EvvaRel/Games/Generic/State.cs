/*
 * Adapts three game-specific state DTOs, Luxor, MonsterManiacs and PiratesCove, to the shared
 * slots State base class. Each constructor hands the base a StateBuilder made from its DTO and a
 * fresh list of model components tied to the game id. The helpers are static because they run in
 * the constructor initializer, before the base part of the object exists. The three builder
 * methods differ only in the DTO type they accept.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Generic
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(DorveRo.Network.Models.Games.Luxor.GameStateDTO gameStateDto, string gameId) : base(GetStateBuilder(gameStateDto), GetModelComponents(gameId)) { }

        public State(DorveRo.Network.Models.Games.MonsterManiacs.GameStateDTO gameStateDto, string gameId) : base(GetStateBuilder(gameStateDto), GetModelComponents(gameId)) { }

        public State(DorveRo.Network.Models.Games.PiratesCove.GameStateDTO gameStateDto, string gameId) : base(GetStateBuilder(gameStateDto), GetModelComponents(gameId)) { }

        /// <summary>
        /// Makes a new list for each State. The three bonus-in-progress components all get the game
        /// id and the same BonusModelUpdater.ActivateAndInitBonus callback, and
        /// AccumulatedFreeSpinsStateModel is placed first.
        /// </summary>
        private static List<ISlotsModelComponent> GetModelComponents(string gameId)
        {
            return new List<ISlotsModelComponent> {
                new AccumulatedFreeSpinsStateModel(),
                new PickBonusInProgressComponent(gameId, BonusModelUpdater.ActivateAndInitBonus),
                new WheelBonusInProgressComponent(gameId, BonusModelUpdater.ActivateAndInitBonus),
                new RingBonusInProgressComponent(gameId, BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        private static StateBuilder GetStateBuilder(DorveRo.Network.Models.Games.Luxor.GameStateDTO gameStateDto)
        {
            // Passes five parts of the DTO, then the whole DTO as the last argument; free-spin
            // state is attached afterwards through SetFreeSpinState.
            var output = new StateBuilder(
                gameStateDto.Common, 
                gameStateDto.SymbolsAtIndexPosition, 
                gameStateDto.ValidPaylineWagers, 
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);
            // A null FreeSpinState list stays null and null entries stay null, so positions are
            // kept; for example, [a, null] becomes [FreeSpinState(a), null].
            output.SetFreeSpinState(gameStateDto.FreeSpinState == null
              ? null
              : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry)).ToArray());
            return output;
        }

        private static StateBuilder GetStateBuilder(DorveRo.Network.Models.Games.MonsterManiacs.GameStateDTO gameStateDto)
        {
            var output = new StateBuilder(
                gameStateDto.Common, 
                gameStateDto.SymbolsAtIndexPosition, 
                gameStateDto.ValidPaylineWagers, 
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);
            // Same mapping as for Luxor: a null list gives null, and each non-null entry is
            // wrapped in its own FreeSpinState.
            output.SetFreeSpinState(gameStateDto.FreeSpinState == null
                ? null
                : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry)).ToArray());
            return output;
        }

        private static StateBuilder GetStateBuilder(DorveRo.Network.Models.Games.PiratesCove.GameStateDTO gameStateDto)
        {
            var output = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.StateBuilder(
                gameStateDto.Common, 
                gameStateDto.SymbolsAtIndexPosition, 
                gameStateDto.ValidPaylineWagers, 
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);
            // Same null-preserving mapping again, now for the PiratesCove DTO's free-spin entries.
            output.SetFreeSpinState(gameStateDto.FreeSpinState == null
                ? null
                : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry)).ToArray());
            return output;
        }
    }
}
