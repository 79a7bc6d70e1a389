namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// A match category of a pick match game: what it pays and how many picks of it make a match.
	/// </summary>
	public class MatchValues
	{
		public string MatchCategory { get; set; }
		public long? MatchValue { get; set; }
		public int? MatchCount { get; set; }

		public MatchValues Copy()
		{
			return new MatchValues { MatchCategory = MatchCategory, MatchValue = MatchValue, MatchCount = MatchCount };
		}
	}
}
