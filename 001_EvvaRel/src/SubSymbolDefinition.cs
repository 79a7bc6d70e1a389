/*
 * Records where a group of quest symbols belongs on the reels, by reel and symbol index, and how
 * many symbols it stands for. consumeSymbolDefinition returns TotalSymbols only the first time;
 * later calls log an error and return 0.
 */
using UnityEngine;

public class SubSymbolDefinition
{
    public SubSymbolDefinition(int ReelIndex, int SymbolIndex, int TotalSymbols)
    {
        this.ReelIndex = ReelIndex;
        this.SymbolIndex = SymbolIndex;
        this.TotalSymbols = TotalSymbols;
    }

    public GameObject Origin;
    
    public bool hasBeenDisplayed { get; protected set; }
    public int ReelIndex { get; protected set; }
    public int SymbolIndex { get; protected set; }
    public int TotalSymbols { get; protected set;}

    public int consumeSymbolDefinition()
    {
        if (!hasBeenDisplayed)
        {
            hasBeenDisplayed = true;
            return TotalSymbols;
        }
        else
        {
            System.Diagnostics.Trace.TraceError("SymbolOnReelController:SymbolDefinition Attempted to consume symbols twice");
        }
        return 0;
    }
    
}
