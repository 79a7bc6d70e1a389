namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// The game-wide state of a pick game: its counters, whether it is complete and what it paid.
	/// </summary>
	public class PickGameInfo
	{
		public string GameName { get; set; }
		public string Version { get; set; }
		public PickLimitInfo PickCounters { get; set; }
		public PickLimitInfo RoundCounters { get; set; }
		public PickLimitInfo CollectCounters { get; set; }
		public bool? GameComplete { get; set; }
		public long? TotalPayout { get; set; }
	}
}
