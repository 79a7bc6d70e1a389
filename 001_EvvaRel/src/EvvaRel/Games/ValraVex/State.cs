/*
 * Builds the game's slot state from the game-state response. It adds a wheel-bonus-in-progress
 * component and the instant-free-spins state to the base model. Spin results are passed on to the
 * base state unchanged.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Framework;
using DorveRo.Network.Models.Games.ValraVex;

namespace EvvaRel.Games.ValraVex
{

	/// <summary>
	/// Valravex state contains our Wheel bonus info
	/// </summary>
	public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{

		/// <summary>
		/// The builder and the component list are both produced by static helpers, because they
		/// must exist before the base constructor runs.
		/// </summary>
		public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents()) {
		}

		public override void ApplySpinResult(ISpinResult result) {
			SpinResult mbspinresult = (result as SpinResult);
			if(mbspinresult.RSE != null) {
			}
			base.ApplySpinResult(result);
		}
		private static List<ISlotsModelComponent> GetModelComponents() {
			List<ISlotsModelComponent> list = new List<ISlotsModelComponent>() 
			{
				new EvvaRel.Framework.WheelBonusInProgressComponent("Valravex", BonusModelUpdater.ActivateAndInitBonus),
				new InstantFreeSpinsState()
			};
			return list;
		}
		
		private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto) {
			var stateBuilder = new StateBuilder(
				gameStateDto.Common, 
				gameStateDto.SymbolsAtIndexPosition, 
				gameStateDto.ValidPaylineWagers, 
				gameStateDto.ReelsBySymbolIndex, 
				gameStateDto.WinCelebrationThresholds, 
				gameStateDto
			);

			// Padding rows around the visible reels come straight from the response.
			stateBuilder.SetSpinResultPaddingBefore(gameStateDto.SpinResultPaddingBefore);
			stateBuilder.SetSpinResultPaddingAfter(gameStateDto.SpinResultPaddingAfter);

			return stateBuilder;
		}
	}
}
