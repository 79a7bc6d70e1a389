/*
 * Moves TweenObject by a fixed local offset and can return it to where it started. Init records
 * the local position. Play tweens by ToPositionOffset over Duration seconds, or snaps when
 * Duration is not positive. ResetPosition puts the recorded position back. The reveal outcome
 * lookup is shared with subclasses that move to reel positions.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class TweenAssetPositionStrategy : ATweenAssetPositionStrategy
    {
        /// <summary>
        /// Captured once in Init, and ResetPosition restores this value, so Init must run before
        /// the first Play.
        /// </summary>
        protected Vector3 initialPosition;
        protected float duration;
        protected Vector3 toPositionOffset = Vector3.zero;
        protected bool resetPositionOnStop = true;

        public TweenAssetPositionStrategy ()
        {
        }
        public override IEnumerator Init()
        {
            if(TweenObject == null)
            {
                Trace.TraceError("[Init] Tween Object has no reference");
                yield break;
            }
            initialPosition = TweenObject.transform.localPosition;
            yield return null;
        }
        
        #region Properties
        
        public float Duration 
        {
            get { return duration; }
            set { duration = value; }
        }
        
        public Vector3 ToPositionOffset 
        {
            get { return toPositionOffset; }
            set { toPositionOffset = value; }
        }
        
        public bool ResetPositionOnStop 
        {
            get { return resetPositionOnStop; }
            set { resetPositionOnStop = value; }
        }
        #endregion
        
        public override IEnumerator Play()
        {
            if(TweenObject == null)
            {
                Trace.TraceError("[Play] Tween Object has no reference");
                yield break; 
            }
            // The offset is added to the current position, so two Plays without a reset move the
            // object twice: offset (0,1,0) from (0,0,0) ends at (0,2,0).
            Vector3 newPosition = TweenObject.transform.localPosition + ToPositionOffset;
            if(Duration > 0)
            {
                yield return StartCoroutine(TweenObject.transform.localPositionTo(Duration, newPosition).waitForCompletion());
            }
            else
            {
                TweenObject.transform.localPosition = newPosition;
            }
            yield return null;
        }
        
        /// <summary>
        /// Yields one frame and does nothing else here; TweenAssetToReelPositionStrategy overrides
        /// it.
        /// </summary>
        public override IEnumerator PlayToRevealOutcomePosition (string[] param)
        {
            yield return null;
        }
        
        public override IEnumerator ResetPosition()
        {
            TweenObject.transform.localPosition = initialPosition;
            yield return null;
        }
        public override IEnumerator Clear()
        {
            yield return null;
        }
        
        public override RevealOutcomesModelStrategy GetRevealOutcomeResult()
        {
            // Null when the model is missing or has no PossibleWildFeature.
            RevealOutcomesModelStrategy result = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
            if(result != null && result.PossibleWildFeature!= null)
            {
                return result;
            }
            return null;
        }
    }
}
