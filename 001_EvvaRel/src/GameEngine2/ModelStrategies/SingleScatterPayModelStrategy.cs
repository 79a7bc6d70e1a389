/*
 * Result for one scatter: the reel and row positions that contributed, and the chips won.
 */
using System;

namespace GameEngine2.ModelStrategies
{
	public class SingleScatterPayModelStrategy
	{
		public SingleScatterPayModelStrategy () {}

		public int[][] ReelRowsContributing {get;set;}
		
		public Int64 Chips {get;set;}
	}
}
