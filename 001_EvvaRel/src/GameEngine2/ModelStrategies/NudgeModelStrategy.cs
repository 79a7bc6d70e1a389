/*
 * A model strategy with the eOverwriteClear overwrite type that only carries the jagged
 * PossibleNudge array.
 */
namespace GameEngine2.ModelStrategies
{
	public class NudgeModelStrategy : AModelStrategy 
	{
		protected override eOverwriteType overwriteType { get { return eOverwriteType.eOverwriteClear; } }

		public int[][] PossibleNudge { get; set; }
	}
}
