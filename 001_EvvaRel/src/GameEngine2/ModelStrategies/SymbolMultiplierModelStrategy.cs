/*
 * Flattens the groups in PossibleMultipliers into processedMultipliers, one entry per triple of
 * multiplier, reel and row.
 */
using System.Collections.Generic;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class SymbolMultiplierModelStrategy : AModelStrategy
	{
		public int[][][] PossibleMultipliers {get;set;}
		public List<SingleMultiplierModelStrategy> processedMultipliers = new List<SingleMultiplierModelStrategy>();
		
		public SymbolMultiplierModelStrategy ()
		{
		}
		
		public override void processData()
		{
			// The list is cleared first, so repeated calls do not pile up old entries.
			processedMultipliers.Clear();
			
			foreach(int[][] unSerialized in PossibleMultipliers)
			{
				foreach(int[] oneMultiplier in unSerialized)
				{
					SingleMultiplierModelStrategy newSingle = new SingleMultiplierModelStrategy();
					
					// {4,1,2} gives multiplier 4 at reel 1, row 2. A shorter array still adds an
					// entry, with every field null.
					if(oneMultiplier.Length >= 3)
					{
						newSingle.Multiplier = oneMultiplier[0];
						newSingle.ReelIndex = oneMultiplier[1];
						newSingle.RowIndex = oneMultiplier[2];
					}
					
					processedMultipliers.Add(newSingle);
				}
			}
		}
	}
}
