/*
 * Extends the slots State for Atw. It builds the base StateBuilder from the GameStateDTO,
 * including its free-spin entries, and registers the free spin trigger model and the hog bonus
 * in-progress component. ApplySpinResult keeps the latest GameOver and NonGameOver lists before
 * the base applies the result. ApplyHogBonusCompletion turns a finished hidden-object game's free
 * spins into a FreeSpinPackage.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Atw;

namespace EvvaRel.Games.Atw
{
    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
		public List<GameOverDTO> GameOver { get; set; }

        public List<NonGameOverDTO> NonGameOver { get; set; }

		public State(GameStateDTO gameState, List<GameOverDTO> gameOver) : base(GetStateBuilder(gameState), GetModelComponents())
		{
			GameOver = gameOver;
		}

        public override void ApplySpinResult(ISpinResult result)
        {
            // result must be a SpinResult. A null list keeps the earlier value, so a spin without
            // game-over data does not clear it.
            if ((result as SpinResult).GameOver != null)
            {
                GameOver = (result as SpinResult).GameOver;
            }
            if ((result as SpinResult).NonGameOver != null)
            {
                NonGameOver = (result as SpinResult).NonGameOver;
            }

            base.ApplySpinResult(result);
        }

		public void ApplyHogBonusCompletion(HiddenObjectGameCompleteResponseDTO completionData)
		{
            ApplyFreeSpinPackageToState(new FreeSpinPackage(completionData.FreeSpins));
		}

        private static List<ISlotsModelComponent> GetModelComponents()
		{
            return new List<ISlotsModelComponent>()
            {
                new BonusTriggeredFreeSpinStateModel(),
                new HogBonusInProgressComponent("Atw", BonusModelUpdater.ActivateAndInitBonus)
            };
		}

		private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
		{
            var state = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
		    // A null FreeSpinState array is passed on as null, and null entries stay null at their
		    // index. Each other entry becomes a FreeSpinState whose last argument is null.
		    var freeSpinStateBuilderArray = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers, null)).ToArray();
            state.SetFreeSpinState(freeSpinStateBuilderArray);
		    return state;
		}
	}
}
