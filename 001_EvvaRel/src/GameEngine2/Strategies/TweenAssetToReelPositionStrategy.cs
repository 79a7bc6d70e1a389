/*
 * Moves the parent of TweenObject to the centre of the first reel that has overlay rows in the
 * reveal outcome's first possible wild feature. ReelPosition picks that reel from ReelSet.
 * PlayToRevealOutcomePosition then tweens or snaps the parent's world position there, keeping the
 * tween object's own z.
 */
using System;
using System.Collections;
using UnityEngine;
using GameEngine2.ModelStrategies;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
    public class TweenAssetToReelPositionStrategy : TweenAssetPositionStrategy
    {
        
        #region Properties
        public ReelSetStrategy ReelSet { get; set; }
        #endregion
        public TweenAssetToReelPositionStrategy ()
        {
        }
        protected Vector3 ReelPosition (RevealOutcomesModelStrategy result)
        {
            // Stays at zero when no ReelSet, no wild feature or no reel with overlay rows is
            // found; the caller then moves the parent toward x and y zero.
            Vector3 newPos = Vector3.zero;
            if(ReelSet == null || result.PossibleWildFeature == null || 
               result.PossibleWildFeature.Length == 0)
            {
                Trace.TraceError("[ReelPosition] Reveal Outcome Result does not exist.");
                return newPos;
            }
            int[][] PerReelRowIndicesForOverlay = result.PossibleWildFeature[0].PerReelRowIndicesForOverlay;
            if(result.PossibleWildFeature[0].PerReelRowIndicesForOverlay != null)
            {
                for(int iter = 0; iter < PerReelRowIndicesForOverlay.Length; iter++)
                {
                    if(PerReelRowIndicesForOverlay[iter].Length != 0)
                    {
                        // Overlay array index i is taken as ReelSet reel i.
                        ASlotReelStrategy reel = ReelSet.SlotReelStrategies[iter];
                        newPos = reel.CenterPosition;
                        break;
                    }
                }
            }
            return newPos;
        }
        
		public override IEnumerator PlayToRevealOutcomePosition (string[] param)
        {
        	if(TweenObject == null)
            {
                Trace.TraceError("[PlayWithRevealOutcome] Tween Object has no reference");
                yield break; 
            }
            RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
            if(result == null)
            {
                Trace.TraceError("[PlayWithRevealOutcome] Reveal Outcome Result does not exist.");
                yield break; 
            }
            Vector3 position = ReelPosition(result);
            //we won't want to move along the z axis
            position = new Vector3(position.x, position.y, TweenObject.transform.position.z);
            // Duration and the zero-or-less snap rule follow the base class. Unlike Play, this
            // moves the parent in world space rather than TweenObject locally, so ResetPosition
            // does not undo it.
            if(Duration > 0)
            {
                yield return StartCoroutine(TweenObject.transform.parent.positionTo(Duration, position).waitForCompletion());
            }
            else
            {
                TweenObject.transform.parent.position = position;
            }
            yield return null;
        }
    }
}
