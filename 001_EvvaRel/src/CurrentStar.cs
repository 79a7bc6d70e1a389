/// <summary>
/// The star a challenge is working towards: its number of completed stars, 0 to 2.
/// </summary>
public enum CurrentStar
{
	Bronze,
	Silver,
	Gold
}
