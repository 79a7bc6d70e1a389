namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// The picks made so far of one match category, with that category's values.
	/// </summary>
	public class PickMatch
	{
		public PickIndexPair[] Matches { get; set; }
		public MatchValues MatchInfo { get; set; }
	}
}
