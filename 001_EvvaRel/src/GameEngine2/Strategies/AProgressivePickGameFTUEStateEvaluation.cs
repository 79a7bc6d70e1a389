using UnityEngine;
using System.Collections;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Abstract progressive pick game FTUE state evaluation
  /// </summary>
  public abstract class AProgressivePickGameFTUEStateEvaluation : AStateEvaluation
  {
    /// <summary>
    /// Init this instance
    /// </summary>
    /// <returns>The init.</returns>
    public abstract IEnumerator Init ();
  } // AProgressivePickGameFTUEStateEvaluation
}// GameEngine2.Strategies
