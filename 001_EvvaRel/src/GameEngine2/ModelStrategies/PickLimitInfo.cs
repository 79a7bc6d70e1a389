namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// A counter of a pick game that runs up to a limit: picks, rounds or collects.
	/// </summary>
	public class PickLimitInfo
	{
		public PickLimitInfo()
		{
		}

		public PickLimitInfo(int max, int complete)
		{
			Max = max;
			Complete = complete;
		}

		public int? Max { get; set; }
		public int? Complete { get; set; }
	}
}
