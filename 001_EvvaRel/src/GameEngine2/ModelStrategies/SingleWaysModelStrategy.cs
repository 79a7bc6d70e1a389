/*
 * Result for one ways win: the contributing positions and their chips.
 */
namespace GameEngine2.ModelStrategies
{
	public class SingleWaysModelStrategy
	{
		public SingleWaysModelStrategy () {}

		public int[][] ReelRowsContributing {get;set;}
		
		public int Chips {get;set;}
	}
}
