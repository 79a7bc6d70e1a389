namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// A pick made: which pick of the round (pick index) was found at which display position.
	/// </summary>
	public class PickIndexPair
	{
		public int? PickIndex { get; set; }
		public int? DisplayPosition { get; set; }

		public PickIndexPair Copy()
		{
			return new PickIndexPair { PickIndex = PickIndex, DisplayPosition = DisplayPosition };
		}
	}
}
