using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GameEngine2.ModelStrategies;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Progressive Pick Game Match increment symbol manager
  /// </summary>
  public class PPGMatchIncrementSymbolManager : APPGMatchIncrementSymbolManager
  {
    #region APMIGPickGameMatchIncrementSymbolManager members

    /// <summary>
    /// Gets the activated.
    /// </summary>
    /// <returns>The activated.</returns>
    /// <param name="pickDefinitions">Pick definitions.</param>
    /// <param name="pickHistory">Pick history.</param>
    public override List<AGE2MatchDisplaySymbol> GetActivated (PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory)
    {
      if (DebugOutput)
      {
        Trace.TraceInformation (string.Format ("PPGMatchIncrementSymbolManager.GetActivated"));
      }

      if (MatchIncrementSymbols != null) 
      {
        if (((pickDefinitions != null) && (pickDefinitions.Length > 0)) && 
          ((pickHistory != null) && (pickHistory.Length > 0)))
        {
          int pickCount = 0;

          for (int i = 0; i < pickHistory.Length; i++)
          {
            // PickIndex indexes into pickDefinitions; a history entry without a value, or one out
            // of range, throws here.
            PickDefinition pickDefinition = pickDefinitions[pickHistory[i].PickIndex.Value];

            // If one of the pick definitions, matches, we'll light up a match, count the match    
            var retrievedPicks = pickDefinition.PickValues.Where(value => value.Alternate == this.MatchCategory).ToList();
            // Counts history entries, not values: a pick holding several values of this category
            // still adds only one.
            if ((retrievedPicks != null) && (retrievedPicks.Count > 0))
            {
              pickCount++;
            }
          }

          // Exact match only, e.g. two matching picks return just the symbols whose MatchCount is
          // 2. The list may be empty.
          return MatchIncrementSymbols.Where(symbol => symbol.MatchCount == pickCount).ToList();
        }
      }

      // Null, not an empty list, when there are no match increment symbols.
      return null;
    }
    #endregion APMIGPickGameMatchIncrementSymbolManager members
  } // PPGMatchIncrementSymbolManager
}// GameEngine2.Strategies
