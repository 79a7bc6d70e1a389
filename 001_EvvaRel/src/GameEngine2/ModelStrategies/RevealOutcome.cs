/*
 * Data holder for one reveal: row index arrays per reel, possible multipliers and auxiliary
 * strings.
 */
namespace GameEngine2.ModelStrategies
{
	public class RevealOutcome
	{
		public RevealOutcome (){}
		
		public int[][] PerReelRowIndicesForOverlay {get;set;}

		public int[][] PerReelDisplayRowIndices {get;set;}
		
		public int[] PossibleMultiplier{ get; set; }
		
		public string[] Aux{ get; set; }
		
	}
}
