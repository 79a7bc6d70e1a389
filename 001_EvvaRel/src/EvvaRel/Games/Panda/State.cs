/*
 * Builds the Panda game state from a GameStateDTO. GetStateBuilder passes the DTO's reel,
 * payline-wager and win-threshold data to a StateBuilder and converts its free-spin states.
 * GetModelComponents supplies the in-progress components for choice-based free spins, the wheel
 * bonus and the missile bonus.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Panda;
using Newtonsoft.Json;

namespace EvvaRel.Games.Panda
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
    {
        public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
		{			
		}

        /// <summary>
        /// Builds a new list on each construction, so no state shares component instances.
        /// </summary>
        private static List<ISlotsModelComponent> GetModelComponents()
        {
            return new List<ISlotsModelComponent>
			{
				new ChoiceBasedAccumFreeSpinModel(),
				new WheelBonusInProgressComponent(
					"Panda",                                // Game Id
					BonusModelUpdater.ActivateAndInitBonus  // Callback
				),
				new MissileBonusInProgressComponent(
					"Panda",                                // Game Id
					BonusModelUpdater.ActivateAndInitBonus  // Callback
				)
			};
        }

        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            var stateBuilder = new StateBuilder(gameStateDto.Common,
                gameStateDto.SymbolsAtIndexPosition,
                gameStateDto.ValidPaylineWagers,
                gameStateDto.ReelsBySymbolIndex,
                gameStateDto.WinCelebrationThresholds,
                gameStateDto);

			// A null list stays null, and null entries stay null in the resulting array.
			var freeSpinStates = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry =>
            {
                if (entry == null)
                {
                    return null;
                }

                // The DTO holds a single selection string, which is wrapped in a one-item list
                // because FreeSpinState takes a list.
                return new FreeSpinState(
                    entry.AmountWonInBatchSoFar,
                    entry.NumRemainingFreeSpins,
                    entry.OriginalTotalFreeSpins,
                    entry.RequiredWager,
                    entry.SampleCompliantFreeSpinWagers,
                    selection: new List<string> { entry.Selection });
            }).ToArray();

            stateBuilder.SetFreeSpinState(freeSpinStates);

            return stateBuilder;
        }
    }
}
