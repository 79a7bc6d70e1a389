/*
 * Builds a slots state from this game's state DTO through the static GetStateBuilder and
 * GetModelComponents, which run before the base constructor. It then fills BOFA from the first
 * free-spin entry or, failing that, from the DTO's BalanceOfFortuneState. LastSpinResult hides the
 * base property with a typed view, and ClearFreeSpinState drops the free-spin state.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections.Generic;
using System.Linq;
using FreeSpinState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinState;
using DorveRo.Network.Models.Games.Garvetra.ChinaMystery;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	/// <summary>
	/// Slots state that also keeps the available balance-of-fortune entries; the last spin result
	/// is this game's, which carries them too.
	/// </summary>
	public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
		public BalanceOfFortuneAvailable[] BOFA;

		public State(ChinaMysteryGameStateDTO gameStateDto)
			: base(GetStateBuilder(gameStateDto), GetModelComponents())
		{
			// The first free-spin entry's list wins over BalanceOfFortuneState; with neither, BOFA
			// stays null.
			if (gameStateDto.FreeSpinState != null && gameStateDto.FreeSpinState.Length > 0 && gameStateDto.FreeSpinState[0].BalanceOfFortuneAvailable != null)
			{
				// Null entries keep their place as null.
				BOFA = gameStateDto.FreeSpinState[0].BalanceOfFortuneAvailable.Select(entry => entry == null ? null : new BalanceOfFortuneAvailable(entry)).ToArray();
			}
			else if (gameStateDto.BalanceOfFortuneState != null)
			{
				BOFA = gameStateDto.BalanceOfFortuneState.Select(entry => entry == null ? null : new BalanceOfFortuneAvailable(entry)).ToArray();
			}
		}

		public new SpinResult LastSpinResult
		{
			// Null when the last result is not this game's SpinResult.
			get { return base.LastSpinResult as SpinResult; }
		}

		public void ClearFreeSpinState()
		{
			FreeSpinState = null;
		}

		private static List<ISlotsModelComponent> GetModelComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new InstantFreeSpinsState()
			};
		}

		private static StateBuilder GetStateBuilder(ChinaMysteryGameStateDTO gameStateDto)
		{
			StateBuilder sb = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
			// Each free-spin entry is copied field by field into a FreeSpinState; null entries
			// stay null.
			sb.SetFreeSpinState(gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers)).ToArray());
			return sb;
		}
	}
}
