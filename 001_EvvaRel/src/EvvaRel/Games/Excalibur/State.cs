/*
 * Builds the Excalibur base-game State from the game-state DTO. It passes the shared base class a
 * StateBuilder plus components that restore accumulated free spins and resume pick or wheel
 * bonuses already in progress.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_001;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_001;
using DorveRo.Network.Models.Games.Tiberius;
using EvvaRel.Framework;

namespace EvvaRel.Games.Excalibur
{
	public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
		public State(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport> gameStateDto)
			: base(GetStateBuilder(gameStateDto), GetModelComponents())
		{
		}

		/// <summary>
		/// Creates a new list per call, with ActivateAndInitBonus given to both in-progress bonus
		/// components.
		/// </summary>
		private static List<ISlotsModelComponent> GetModelComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new AccumulatedFreeSpinsStateModel(),
				new PickBonusInProgressComponent("Excalibur", BonusModelUpdater.ActivateAndInitBonus),
				new WheelBonusInProgressComponent("Excalibur", BonusModelUpdater.ActivateAndInitBonus)
			};
		}
		/// <summary>
		/// The DTO must be non-null; MetaData constructs State only after its own null check.
		/// </summary>
		private static StateBuilder GetStateBuilder(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport> gameStateDto)
		{
			var stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);

			// Each free-spin entry is wrapped in the shared FreeSpinState model; a null array is
			// passed on as null, and null entries stay null in place.
			stateBuilder.SetFreeSpinState(gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinState(entry)).ToArray());

			return stateBuilder;
		}
	}
}
