namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// One round of a pick match game: the match categories it pays and the matches made so far.
	/// </summary>
	public class MatchRoundInfo : PickRoundInfo
	{
		public PickRequiredInfo MatchSetCounters { get; set; }
		public MatchValues[] MatchInfo { get; set; }
		public PickMatch[] MatchHistory { get; set; }
	}
}
