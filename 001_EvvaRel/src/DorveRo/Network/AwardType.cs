namespace DorveRo.Network
{
	///<summary>
	///Defines the possible models for wheel wedge awards
	///</summary>
	public enum AwardType
	{
		Credits,
		Loyalty,
		Collectible,
		DoubleXP,
		Random
	}
}
