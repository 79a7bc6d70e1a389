/*
 * Turns either of two server contracts into one holder of balance-of-fortune values. The offer
 * contract supplies the screen flag and the chip range, and the state contract supplies the free
 * spin count and the money left. Any property a constructor does not fill keeps its default of 0
 * or false.
 */
using DorveRo.Network.Models.Games.Garvetra.LionFestival;
using Trace = System.Diagnostics.Trace;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class BalanceOfFortuneAvailable
	{
		public long MinChips { get; private set; }

		public long MaxChips { get; private set; }

		public bool BScreen { get; private set; }

		public int BasisFreeSpinCount { get; private set; }

		public long MoneyLeft { get; private set; }

		public BalanceOfFortuneAvailable(BalanceOfFortuneAvailableDTO balanceOfFortuneAvailableDto)
		{
			if (balanceOfFortuneAvailableDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(BalanceOfFortuneAvailableDTO), GetType()));
				// A null contract leaves every property at its default after the warning is
				// traced.
				return;
			}
			BScreen = balanceOfFortuneAvailableDto.BScreen;
			MinChips = balanceOfFortuneAvailableDto.MinChips;
			MaxChips = balanceOfFortuneAvailableDto.MaxChips;
		}

		public BalanceOfFortuneAvailable(BalanceOfFortuneState balanceOfFortuneState)
		{
			if (balanceOfFortuneState == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(BalanceOfFortuneState), GetType()));
				return;
			}
			BasisFreeSpinCount = balanceOfFortuneState.BasisFreeSpinCount;
			// MoneyLeft from the state contract is cast to long here; the offer constructor never
			// sets it, so offers built from a DTO keep 0.
			MoneyLeft = (long)balanceOfFortuneState.MoneyLeft;
		}
	}
}
