namespace EvvaRel.Games.Melribex
{
  /// <summary>
  /// Card symbol codes passed to MelribexFlipBonusCard.SetResult.
  /// </summary>
  public class MelribexPickBonusValues
  {
    public const int Win = 1;
    public const int BigWin = 2;
    public const int Loss = 0;
  }
}
