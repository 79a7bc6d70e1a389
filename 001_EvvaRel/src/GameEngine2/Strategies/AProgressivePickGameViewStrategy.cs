using UnityEngine;
using System.Collections;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Abstract progressive pick game view strategy
  /// </summary>
  public abstract class AProgressivePickGameViewStrategy : GE2PickMatchGameViewStrategy
  {
    /// <summary>
    /// Waits for dialog close.
    /// </summary>
    /// <returns>The for dialog close.</returns>
    public abstract IEnumerator WaitForDialogClose();
  } // AProgressivePickGameViewStrategy
}// GameEngine2.Strategies
