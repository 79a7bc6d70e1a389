/*
 * Describes unlock data: autospins and line bets each hold a list of unlock levels and a list of
 * values, alongside a strip level.
 */
using System.Collections.Generic;

namespace DorveRo.Network.Models
{
  public class Unlockables
  {
    public Unlockable<int> Autospins { get; set; }
    public Unlockable<int> LineBets { get; set; }
    public int StripLevelUnlocked { get; set; }

    public class Unlockable<TValue>
    {
      public List<int> LevelsUnlocked { get; set; }
      public List<TValue> Values { get; set; }
    }
  }
}
