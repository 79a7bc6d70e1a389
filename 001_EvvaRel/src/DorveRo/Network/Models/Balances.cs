/*
 * Data model for player currency totals (credits, experience and loyalty), plus a list of Delta
 * entries. Each Delta gives an amount, a currency type and a reason for a change.
 */
using System.Collections.Generic;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models
{
  public class Balances
  {
    public decimal Credits { get; set; }
    public decimal Experience { get; set; }
    public decimal Loyalty { get; set; }
    public List<Delta> Deltas { get; set; }
    public class Delta
    {
      public decimal Amount { get; set; }
      public DeltaCurrencyType CurrencyType { get; set; }
      public DeltaReason Reason { get; set; }
    }
  }
}
