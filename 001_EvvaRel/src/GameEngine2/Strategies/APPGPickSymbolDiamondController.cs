using UnityEngine;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Abstract progressive pick game pick symbol diamond controller
  /// </summary>
  public abstract class APPGPickSymbolDiamondController : AViewStrategy
  {
    /// <summary>
    /// Gets the diamond game object for the level supplied.
    /// </summary>
    /// <returns>The diamond.</returns>
    /// <param name="level">Level.</param>
    public abstract GameObject GetDiamond(string level);

    /// <summary>
    /// Shows all the diamonds
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public abstract void ShowAll(bool show);

    /// <summary>
    /// Shows the level diamond.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="show">If set to <c>true</c> show.</param>
    public abstract void ShowLevel(string level, bool show);
  } // APPGPickSymbolDiamondController
}// GameEngine2.Strategies
