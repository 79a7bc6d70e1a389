/*
 * Builds the Glee slot state from the server's game-state DTO and adds act tracking for the bonus.
 * The base class receives a builder with the common slot fields and converted free-spin states. It
 * also receives an instant free-spin component and a swipe-bonus in-progress component that
 * reports to BonusModelUpdater.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Glee;

namespace EvvaRel.Games.Glee
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(GameStateDTO gameStateDto)
            : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
            if (gameStateDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof (GameStateDTO), GetType()));
                return;
            }

            // Uses act 1 when the server sends no act number. Only the first entry is read.
            ActNumber = gameStateDto.PossibleCurrentActNumber == null || gameStateDto.PossibleCurrentActNumber.Length == 0 ? 1 : gameStateDto.PossibleCurrentActNumber[0];
            // Reset first, so that without a recently completed bonus the prior act reads as 0 and
            // not won.
            PriorActNumber = 0;
            PriorActPlayerWon = false;
            if (gameStateDto.PossibleRecentlyCompletedMusketeerBonus != null && gameStateDto.PossibleRecentlyCompletedMusketeerBonus.Length > 0)
            {
                // Takes the act and the outcome from the first recently completed bonus only.
                PriorActNumber = gameStateDto.PossibleRecentlyCompletedMusketeerBonus[0].ActIDOfBonusGame;
                PriorActPlayerWon = gameStateDto.PossibleRecentlyCompletedMusketeerBonus[0].PlayerWon;
            }
        }

        public int ActNumber { get; private set; }

        public int PriorActNumber { get; private set; }

        public bool PriorActPlayerWon { get; private set; }

        #region SlotsState Helpers

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            return new List<ISlotsModelComponent>
            {
                new InstantFreeSpinsState(),
                new SwipeBonusInProgressComponent("Glee", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            StateBuilder stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
            // Each non-null entry is copied field by field into a FreeSpinState whose last
            // argument is null. Null entries, and a null array, pass through as null.
            FreeSpinState[] freeSpinStates = gameStateDto.FreeSpinState == null
                                ? null
                                : gameStateDto.FreeSpinState.Select(entry => entry == null
                                                                                 ? null
                                                                                 : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers, null)).ToArray();
            stateBuilder.SetFreeSpinState(freeSpinStates);
            return stateBuilder;
        }

        #endregion  // SlotsState Helpers
    }
}
