/*
 * Wraps this game's server state DTO in the shared slots State. The base receives a StateBuilder
 * carrying the common data, reels, wagers and converted free-spin entries, along with a single
 * instant free-spins component. The constructor then fills BOFA, the balance-of-fortune
 * availability list that MetaData checks for the B screen. GetStateBuilder and GetModelComponents
 * run as base-constructor arguments, before the body below.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections.Generic;
using System.Linq;
using FreeSpinState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinState;
using DorveRo.Network.Models.Games.Garvetra.LionFestival;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
		public BalanceOfFortuneAvailable[] BOFA;

		public State(LionFestivalGameStateDTO gameStateDto)
			: base(GetStateBuilder(gameStateDto), GetModelComponents())
		{
			if (null == gameStateDto)
			{
				System.Diagnostics.Trace.TraceWarning(string.Format(
					"DataContract {0} should not be null when constructing {1}",
					typeof(LionFestivalGameStateDTO),
					GetType()));
				return;
			}
			if (gameStateDto.FreeSpinState != null)
			{
				// BOFA comes from the first free-spin entry's availability list when present, and
				// otherwise from BalanceOfFortuneState. With no FreeSpinState array at all, BOFA
				// stays null even if balance entries exist.
				if (gameStateDto.FreeSpinState.Length > 0 && gameStateDto.FreeSpinState [0].BalanceOfFortuneAvailable != null)
				{
					// Null entries stay null in the copy, so the count and positions match the
					// source array.
					BOFA = gameStateDto.FreeSpinState [0].BalanceOfFortuneAvailable.Select(entry => entry == null ? null : new BalanceOfFortuneAvailable(entry)).ToArray ();
				}
				else if (gameStateDto.BalanceOfFortuneState != null)
				{
					BOFA = gameStateDto.BalanceOfFortuneState.Select(entry => entry == null ? null : new BalanceOfFortuneAvailable(entry)).ToArray ();
				}
			}
		}

		public void ClearFreeSpinState()
		{
			// Drops the free-spin state held by the base; BOFA is left as it was.
			FreeSpinState = null;
		}

		private static List<ISlotsModelComponent> GetModelComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new InstantFreeSpinsState()
			};
		}

		private static StateBuilder GetStateBuilder(LionFestivalGameStateDTO gameStateDto)
		{

			StateBuilder sb = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
			// Each DTO entry becomes a FreeSpinState built from its won amount, remaining and
			// original counts, required wager and sample wagers; null entries and a null array are
			// kept as null.
			FreeSpinState[] ffs = gameStateDto.FreeSpinState == null ? null : gameStateDto.FreeSpinState.Select(entry => entry == null ? null : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins, entry.OriginalTotalFreeSpins, entry.RequiredWager, entry.SampleCompliantFreeSpinWagers)).ToArray();
			sb.SetFreeSpinState(ffs);
			return sb;
		}
	}
}
