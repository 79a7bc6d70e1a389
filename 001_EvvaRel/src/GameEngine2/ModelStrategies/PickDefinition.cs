namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// What one pick holds: one or more awards.
	/// </summary>
	public class PickDefinition
	{
		public PickValue[] PickValues { get; set; }
	}
}
