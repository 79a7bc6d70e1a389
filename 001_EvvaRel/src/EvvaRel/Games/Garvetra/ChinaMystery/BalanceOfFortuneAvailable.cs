/*
 * Wraps balance-of-fortune data from either of two sources. The DTO constructor fills only the
 * chip range and BScreen, while the state constructor fills only the free-spin count and remaining
 * money, so each instance leaves the other group at default values. A null argument logs a trace
 * warning and leaves every property at its default.
 */
using System.Diagnostics;
using DorveRo.Network.Models.Games.Garvetra.ChinaMystery;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
  public class BalanceOfFortuneAvailable
  {
    public BalanceOfFortuneAvailable(BalanceOfFortuneAvailableDTO balanceOfFortuneAvailableDto)
    {
      if (balanceOfFortuneAvailableDto == null)
      {
        Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(BalanceOfFortuneAvailableDTO), this.GetType()));
        return;
      }

      this.BScreen = balanceOfFortuneAvailableDto.BScreen;
      this.MinChips = balanceOfFortuneAvailableDto.MinChips;
      this.MaxChips = balanceOfFortuneAvailableDto.MaxChips;
    }

    public BalanceOfFortuneAvailable(BalanceOfFortuneState balanceOfFortuneState)
    {
      if (balanceOfFortuneState == null)
      {
        Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(BalanceOfFortuneState), this.GetType()));
        return;
      }

      this.BasisFreeSpinCount = balanceOfFortuneState.BasisFreeSpinCount;
      // Explicit cast so the value fits the long MoneyLeft property.
      this.MoneyLeft = (long)balanceOfFortuneState.MoneyLeft;
    }

    public long MinChips { get; private set; }
    public long MaxChips { get; private set; }
    public bool BScreen { get; private set; }
    public int BasisFreeSpinCount { get; private set; }
    public long MoneyLeft { get; private set; }
  }
}
