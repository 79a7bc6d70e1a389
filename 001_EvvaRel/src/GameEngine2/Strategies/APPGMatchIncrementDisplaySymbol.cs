using UnityEngine;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Abstract progressive pick game match increment display symbol
  /// </summary>
  public abstract class APPGMatchIncrementDisplaySymbol : GE2MatchDisplaySymbol
  {
    /// <summary>
    /// Resets the reveal parent.
    /// </summary>
    public abstract void ResetRevealParent();

    /// <summary>
    /// Sets the reveal parent.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public abstract void SetRevealParent (Transform parent);
  } // APPGMatchIncrementDisplaySymbol
}// GameEngine2.Strategies
