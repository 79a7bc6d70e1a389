/*
 * Maps a symbol at a reel and row position to an outcome string.
 */
namespace GameEngine2.Strategies
{
    public interface IGetSymbolSpinOutcome
    {
        string GetSymbolSpinOutcome( string symbolName, int reelIndex, int rowIndex );
    }
}
