using System;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Adds each scatter's chips to the running payout and keeps the unique positions contributing
	/// to it.
	/// </summary>
	public class ScatterPayModelStrategy : AModelStrategy
	{
		public int[][][] Scatter {get;set;}
		public List<SingleScatterPayModelStrategy> ProcessedScatter = new List<SingleScatterPayModelStrategy>();
		
		public ScatterPayModelStrategy () {}
		
		//used to check of the "position" reel and row of a scatter is unique, do NOT remove this because we need this when scatters move around
		private bool IsADuplicate(List<int[]> ReelRows, int[] newReelRow)
		{
			bool isDouplicate = false;
			foreach(int[] reelRow in ReelRows)
			{
				if(reelRow.Length == newReelRow.Length)
				{
					int matches = 0;
					
					for(int i = 0; i < reelRow.Length; i++)
					{
						if(reelRow[i] == newReelRow[i])
						{
							matches++;
						}
					}
					
					if(matches == reelRow.Length)
					{
						isDouplicate = true;
					}
				}
			}
			
			return isDouplicate;
		}
		
		public override void processData()
		{
			// Cleared first so that reprocessing does not duplicate scatters.
			ProcessedScatter.Clear();
			
			//Get the current payout
			Int64 totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<Int64>("TotalPayout", (Int64) 0);
			
			foreach(int[][] singleScatter in Scatter)
			{
			    SingleScatterPayModelStrategy newSingleScatter = new SingleScatterPayModelStrategy();
			    List<int[]> parsedReelRows = new List<int[]>();

				foreach(int[] scatterItem in singleScatter)
				{					
					// Entries of length 2 or more are positions. A length-1 entry is a chip
					// amount, and empty entries are skipped.
					if(scatterItem.Length > 1)
					{
						if(IsADuplicate(parsedReelRows, scatterItem) == false)
						{
                        	parsedReelRows.Add(scatterItem);
			           	}
					}
					else if(scatterItem.Length == 1)
					{
						//Add the chips to the counter
						newSingleScatter.Chips += scatterItem[0];
					}
				}
				
				newSingleScatter.ReelRowsContributing = parsedReelRows.ToArray();
				
				//Save the package
				ProcessedScatter.Add(newSingleScatter);
					
				totalPayout += newSingleScatter.Chips;
			}
			
			//Set the Payout Value
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<Int64>("TotalPayout", totalPayout);
		}
	}
}
