namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// The request helper of a pick match game (a pick game whose picks count toward match sets).
	/// </summary>
	public abstract class GE2PickMatchGameNetworkModelHelper : GE2PickGameNetworkModelHelper
	{
	}
}
