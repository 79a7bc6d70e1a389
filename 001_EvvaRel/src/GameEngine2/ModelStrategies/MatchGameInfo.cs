namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// The game-wide state of a pick match game: a pick game that also counts completed match sets.
	/// </summary>
	public class MatchGameInfo : PickGameInfo
	{
		public PickRequiredInfo MatchSetCounters { get; set; }
	}
}
