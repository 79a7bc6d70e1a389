/*
 * Cue-point condition that lets a cue through only when the reel it names has a possible column
 * lock. The reel number is the single digit after the first case-insensitive "Reel" in the cue
 * name. The locked reels are the indices of the non-empty entries in the reel column lock model's
 * PossibleColumnLocks.
 */
using UnityEngine;
using GameEngine2.ModelStrategies;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using GameEngine2;

namespace GameEngine2.Strategies
{
    public class ReelColumnLockAnimationCondition : AAnimationCuePointCondition
    {
        #region Public Methods
        public ReelColumnLockAnimationCondition ()
        {
        }
        public override bool ShouldHandleCuePoint(string cuepoint)
        {
            // Example: for locks [[], [0], []] this list is [1], so "Reel1_Open" passes and
            // "reel2_Open" does not.
            List<int> reels = GetOverlayReelIndex();
            // Only the first match counts.
            int index = cuepoint.IndexOf("Reel", StringComparison.OrdinalIgnoreCase);
            if(index == -1)
            {
            	Trace.TraceError("Not a valid cuepoint for this condition.");
                return false;
            }
            // A missing or non-digit character gives -1, which the check below rejects.
            int indexVal = (index + 4 < cuepoint.Length && cuepoint[index + 4] >= '0' && cuepoint[index + 4] <= '9') ? cuepoint[index + 4] - '0' : -1;
            if(indexVal == -1)
            {
            	Trace.TraceError("Reel index not found in string: [" + cuepoint + "]");
                return false;
            }
            return reels.Contains(indexVal);	
        }
        #endregion
        #region Private Methods
        protected List<int> GetOverlayReelIndex()
        {
            // Empty when the model or its PossibleColumnLocks is missing, so every cue is then
            // rejected.
            List<int> reels = new List<int>();
            ReelColumnLockModelStrategy reelColumnLock = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ReelColumnLockModelStrategy>(string.Empty, string.Empty, true);
            if(reelColumnLock != null && reelColumnLock.PossibleColumnLocks != null)
            {
                for (var iter = 0; iter < reelColumnLock.PossibleColumnLocks.Length; iter++)
                {
                	int[] locks = reelColumnLock.PossibleColumnLocks[iter];
                    if (locks.Length > 0)
                    {
                        reels.Add(iter);
                    }
                }
            }
            return reels;
        }
        #endregion
    }
}
