using System.Linq;
using System.Collections.Generic;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Beanstalk;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using EvvaRel.Framework;
using Trace = System.Diagnostics.Trace;

namespace EvvaRel.Games.Beanstalk
{
	public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
		/// <summary>
		/// GetStateBuilder reads gameStateDto before this body runs, so a null DTO fails there and
		/// the null check below is never reached.
		/// </summary>
		public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
		{
			if (gameStateDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), this.GetType()));
				return;
			}
		}

		// Model components instantiated here and are added to the same List whose
		// reference is passed into the base constructor; consider this when writing
		// any class with similar components
		static List<ISlotsModelComponent> GetModelComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new InstantFreeSpinsState(),
				new RespinsState()
			};
		}

		public override void ApplySpinResult(ISpinResult result)
		{
			LastSpinResult = result;

			// Each spin during free spins uses one spin from the first batch. When the count
			// reaches 0, FreeSpinState is cleared, which ends the free-spin mode.
			if (HasFreeSpinActive())
			{
				// Any bonus game other than free spins would need different decrement behavior
				FreeSpinState[0].applyFreeSpinDelta(-1);

				// Any bonus game that can effectively end with triggering another bonus game
				// on its last bonus spin needs adjusting--this isn't true with currently-implemented
				// free spins or respins
				if (FreeSpinState[0].NumRemainingFreeSpins == 0)
				{
					FreeSpinState = null;
				}
			} 
			else if (HasRespinActive())
			{
			}
		}

		static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
		{
			var stateBuilder = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);

			// Null entries are kept in place so array positions still match the server's batches.
			var freeSpinState = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry =>
				entry == null ? null :new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers)
				).ToArray();
			stateBuilder.SetFreeSpinState(freeSpinState);

			stateBuilder.SetSpinResultPaddingBefore(gameStateDto.SpinResultPaddingBefore);
			stateBuilder.SetSpinResultPaddingAfter(gameStateDto.SpinResultPaddingAfter);

			// Same shape as the free-spin array: null stays null and entries keep their indices.
			var respinModeState = gameStateDto.RespinModeState == null ? null : gameStateDto.RespinModeState.Select(entry =>
				entry == null ? null : new RespinModeState(entry)
				).ToArray();
			stateBuilder.SetRespinModeState(respinModeState);

			return stateBuilder;
		}
	}
}
