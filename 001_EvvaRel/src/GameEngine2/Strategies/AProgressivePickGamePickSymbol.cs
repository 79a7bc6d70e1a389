namespace GameEngine2.Strategies
{
  /// <summary>
  /// Abstract progressive pick game pick symbol
  /// </summary>
  public abstract class AProgressivePickGamePickSymbol : GE2PickSymbol
  {
    /// <summary>
    /// Gets/Sets the diamond controller
    /// </summary>
    /// <value>The diamond controller.</value>
    public abstract APPGPickSymbolDiamondController DiamondController { get; set; }

    /// <summary>
    /// Gets/Sets the glow controller
    /// </summary>
    /// <value>The glow controller.</value>
    public abstract APPGPickSymbolGlowController GlowController { get; set; }
  } // AProgressivePickGamePickSymbol
}// GameEngine2.Strategies
