using System;
using GameEngine2.ModelStrategies;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Holds per-reel transform values; no processing is done here.
	/// </summary>
	public class TransformSymbolPerReelModelStrategy : AModelStrategy
	{
		/*Index 0 is reel index, and the array is that reel's values*/
		public int[][] PerColumnTransform {get;set;}
		
		public TransformSymbolPerReelModelStrategy ()
		{
		}
	}
}
