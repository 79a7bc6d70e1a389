namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// A counter of a pick match game that must reach a required number: the match sets.
	/// </summary>
	public class PickRequiredInfo
	{
		public PickRequiredInfo()
		{
		}

		public PickRequiredInfo(int required, int complete)
		{
			Required = required;
			Complete = complete;
		}

		public int? Required { get; set; }
		public int? Complete { get; set; }
	}
}
