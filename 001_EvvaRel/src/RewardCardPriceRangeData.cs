using UnityEngine;

/// <summary>
/// Defines a reward category's card data
/// </summary>
public class RewardCardPriceRangeData : MenuCardDynamicData
{
	/// <summary>
	/// One price-range texture per range, chosen by the range string in RewardPriceRangeCard.
	/// </summary>
	public Texture2D zeroToTenK;
	public Texture2D tenKToTwentyK;
	public Texture2D twentyKToFiftyK;
	public Texture2D fiftyKPlus;
}
