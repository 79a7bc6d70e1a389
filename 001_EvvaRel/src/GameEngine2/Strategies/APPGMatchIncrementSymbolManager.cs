using System.Collections.Generic;
using GameEngine2.ModelStrategies;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Abstract progressive pick game match increment symbol manager
  /// </summary>
  public abstract class APPGMatchIncrementSymbolManager : GE2MatchIncrementSymbolManager
  {
    /// <summary>
    /// Gets the activated.
    /// </summary>
    /// <returns>The activated.</returns>
    /// <param name="pickDefinitions">Pick definitions.</param>
    /// <param name="pickHistory">Pick history.</param>
    public abstract List<AGE2MatchDisplaySymbol> GetActivated(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory);
  } // APPGMatchIncrementSymbolManager
}// GameEngine2.Strategies
