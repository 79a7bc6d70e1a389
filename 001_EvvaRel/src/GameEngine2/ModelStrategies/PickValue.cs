namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// One award of a pick: its kind, its amount, and the text shown instead of the amount (a
	/// multiplier such as "2x", or the match category of a match game).
	/// </summary>
	public class PickValue
	{
		public PickAwardType AwardType { get; set; }
		public long? Value { get; set; }
		public string Alternate { get; set; }
	}
}
