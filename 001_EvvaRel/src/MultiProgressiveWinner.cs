using DorveRo.Social;
using UnityEngine;

public class MultiProgressiveWinner : ProgressiveWinner
{
    /// <summary>
    /// Only available on the MasterVault Top wins
    /// This will set the symbol based on the level the jackpot was won in
    /// </summary>
    public tk2dSprite ProgressiveTierSymbol;

    /// <summary>
    /// Call on elements that are part of award celebration,
    /// will set the elements based on the FBId, Amount Wond, and Tier
    /// </summary>
    /// <param name="FBId"></param>
    /// <param name="amount"></param>
    /// <param name="tier"></param>
    public void SetupWinner(string FBId, long amount, int tier)
    {
        // Sets portrait, name and amount first, then the tier icon.
        SetupWinner(FBId, amount);

        string sprite = "greenJackpotSymbol";
        // Only tier 1 gets the red symbol. Tier 2 and every other tier fall back to green.
        switch (tier)
        {
            case 2:
                sprite = "greenJackpotSymbol";
                break;
            case 1:
                sprite = "redJackpotSymbol";
                break;
            default:
                sprite = "greenJackpotSymbol";
                break;
        }
        ProgressiveTierSymbol.SetSprite(sprite);
    }
}
