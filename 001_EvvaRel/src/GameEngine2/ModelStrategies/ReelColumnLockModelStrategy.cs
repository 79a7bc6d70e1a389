/*
 * Holds lock values for each reel and answers two queries: which reels have any values, and a
 * single value by reel and position.
 */
using System;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class ReelColumnLockModelStrategy : AModelStrategy
	{
		/*Index 0 is reel index, and the array is that reel's values*/
		public int[][] PossibleColumnLocks {get;set;}
		
		public ReelColumnLockModelStrategy ()
		{
		}
		
		public List<int> GetOverlayReels()
		{
				// A reel counts when its array is non-empty: {{}, {2}, {3,5}} yields reels 1 and
				// 2.
				List<int> overlayReels = new List<int>();
			
			    if(PossibleColumnLocks != null)
				{
			        for(int mainIndex = 0; mainIndex < PossibleColumnLocks.Length; mainIndex++)
					{
			            int[] subArray = PossibleColumnLocks[mainIndex];
			            if(subArray.Length > 0)
						{
			                overlayReels.Add(mainIndex);
			            }
			        }
			    }
			    return overlayReels;
		}
		
		public int GetOverlayReelIndexMultiplier(int reelIndex, int multiplierIndex) 
		{
			// An out-of-range reel or position returns 0, so a result of 0 can also mean there is
			// no value.
			if(PossibleColumnLocks != null && PossibleColumnLocks.Length > reelIndex && PossibleColumnLocks[reelIndex].Length > multiplierIndex)
			{
				return PossibleColumnLocks[reelIndex][multiplierIndex];
			}
			
			//Shouldn't Ever Happen
			return 0;
		}
	}
}
