namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// One round of a pick game: the picks it holds (by pick index), the order they are revealed
	/// in, where they are shown, and the picks made so far.
	/// </summary>
	public class PickRoundInfo
	{
		public PickGameTypes PickType { get; set; }
		public PickLimitInfo PickCounters { get; set; }
		public PickLimitInfo CollectCounters { get; set; }
		public long? TotalPayout { get; set; }
		public PickDefinition[] Picks { get; set; }
		public int[] PickOrder { get; set; }
		public int[] DisplayPositions { get; set; }
		public PickIndexPair[] PickHistory { get; set; }
	}
}
