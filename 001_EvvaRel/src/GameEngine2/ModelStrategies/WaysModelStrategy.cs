using System;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Works like the scatter strategy, but each group holds ways wins.
	/// </summary>
	public class WaysModelStrategy : AModelStrategy
	{
		public int[][][] Ways {get;set;}
		public List<SingleWaysModelStrategy> ProcessedWays = new List<SingleWaysModelStrategy>();
		
		public WaysModelStrategy () {}
		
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
			ProcessedWays.Clear();
			
			//Get the current payout
			Int64 totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<Int64>("TotalPayout", (Int64) 0);
			
			foreach(int[][] singleWays in Ways)
			{
			    SingleWaysModelStrategy newSingleWays = new SingleWaysModelStrategy();
			    List<int[]> parsedReelRows = new List<int[]>();

				foreach(int[] WaysItem in singleWays)
				{					
					// Entries of length 2 or more are positions, a length-1 entry is chips, and
					// empty entries are skipped.
					if(WaysItem.Length > 1)
					{
						if(IsADuplicate(parsedReelRows, WaysItem) == false)
						{
                        	parsedReelRows.Add(WaysItem);
			           	}
					}
					else if(WaysItem.Length == 1)
					{
						//Add the chips to the counter
						newSingleWays.Chips += WaysItem[0];
					}
				}
				
				newSingleWays.ReelRowsContributing = parsedReelRows.ToArray();
				
				//Save the package
				ProcessedWays.Add(newSingleWays);
					
				// Chips are summed as int per group before being added to the Int64 total.
				totalPayout += newSingleWays.Chips;
			}
			
			//Set the Payout Value
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<Int64>("TotalPayout", totalPayout);
		}
	}
}
