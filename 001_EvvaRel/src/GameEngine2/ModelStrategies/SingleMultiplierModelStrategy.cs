/*
 * Holds one multiplier with its reel and row; each field may be null.
 */
namespace GameEngine2.ModelStrategies
{
	public class SingleMultiplierModelStrategy
	{
		public int? ReelIndex {get;set;}
		
		public int? RowIndex {get;set;}
		
		public int? Multiplier {get;set;}
		
		public SingleMultiplierModelStrategy (){}
	}
}
