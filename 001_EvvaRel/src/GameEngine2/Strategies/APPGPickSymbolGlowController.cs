using UnityEngine;

namespace GameEngine2.Strategies
{
  /// <summary>
  /// Abstract progressive pick game pick symbol glow controller
  /// </summary>
  public abstract class APPGPickSymbolGlowController : AViewStrategy
  {
    /// <summary>
    /// Show the specified show.
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public abstract void Show(bool show);

    /// <summary>
    /// Shows the level.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="show">If set to <c>true</c> show.</param>
    public abstract void ShowLevel(string level, bool show);
  } // APPGPickSymbolGlowController
}// GameEngine2.Strategies
