/*
 * Plays one animation on several reel overlay objects at once and waits until every one has
 * finished. PlayAnimationsAtOutcomeReels reads the first possible wild feature of the reveal
 * outcome and activates the AnimationObjectList entry for each reel that has overlay rows. It then
 * starts the named state on each of those entries. HandleAnimatorStringEvent removes and hides
 * each object as its completion event arrives. It turns every other event into a symbol swap,
 * taking the reel from the object's tag and the row from the event text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GameEngine2.ModelStrategies;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
    public class MultiOutcomeAnimationControllerStrategy : OutcomeAnimationControllerStrategy
    {
        /// <summary>
        /// Objects still running; the wait in WaitForAnimationComplete ends when the last one is
        /// removed.
        /// </summary>
        private List<GameObject> objsAnimating = new List<GameObject>();
        /// <summary>
        /// Prefix stripped from each object's TagComponent.Tag to get its reel index.
        /// </summary>
        public string preTagName = "ReelWild";
        
        public MultiOutcomeAnimationControllerStrategy()
        {
        }

        public override IEnumerator Init()
        {
            // Does not call the base Init, so animator and animationEvents stay unset; this class
            // works only through the list.
            if(AnimationObjectList == null)
            {
                Trace.TraceError ("[Init]Animation object has no reference");
                yield break;
            }
        }

        public IEnumerator PlayAnimationsAtOutcomeReels(string[] param)
        {
            RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
            if(result == null || result.PossibleWildFeature == null)
            {
                Trace.TraceError("[PlayAnimationAtOutcomeReelPosition] Reveal Outcome doesn't exist.");
                yield break;
            }
            if(result.PossibleWildFeature.Length == 0)
            {
                yield break;
            }
            objsAnimating.Clear();
            int[][] reelIndicesForOverlay =  result.PossibleWildFeature[0].PerReelRowIndicesForOverlay;
            int reelIndex = 0;

            int animationListCount = AnimationObjectList.Count;

            
            // List index i stands for reel i; entries past the end of the overlay array are left
            // as they are.
            while(reelIndex < animationListCount)
            {
                if(reelIndex < reelIndicesForOverlay.Length && 
                   reelIndicesForOverlay[reelIndex].Length > 0)
                {
                    AnimationObjectList[reelIndex].SetActive(true);
                    objsAnimating.Add(AnimationObjectList[reelIndex]);                  
                }
                
                reelIndex++;
            }
            
            if(param.Length == 0)
            {
                Trace.TraceError("[PlayAnimationsAtOutcomeReels]No animation name given.");
                yield break;
            }
            
            animationName = param[0];
            foreach(GameObject obj in objsAnimating)
            {
                // Each active object needs both an AnimationEvents and an Animator component.
                obj.GetComponent<AnimationEvents>().AnimatorStringEventListener += HandleAnimatorStringEvent;
                obj.GetComponent<Animator>().Play(animationName);
            }
            
            // With no overlay reels nothing would ever complete, so the method returns instead of
            // waiting.
            if(objsAnimating.Count == 0)
            {
                yield break;
            }
            yield return StartCoroutine(WaitForAnimationComplete() );
        }
        protected void HandleAnimatorStringEvent(Animator anim, string value)
        {
            if(String.Compare(value, animationName + AnimationCompleteEventName) == 0)
            {
                anim.gameObject.GetComponent<AnimationEvents>().AnimatorStringEventListener -= HandleAnimatorStringEvent;
                objsAnimating.Remove(anim.gameObject);
                anim.gameObject.SetActive(false);
                animationComplete = objsAnimating.Count == 0;
            }
            else
            {
                // Example with the defaults: tag "ReelWild2" and event "_CuePoint1" give reel 2
                // and row 1. Both values are cut by prefix length, not by matching text, and
                // int.Parse throws on anything non-numeric.
                string objTag = objsAnimating.Find(obj => obj == anim.gameObject).GetComponent<TagComponent>().Tag;
                int reelIndex = int.Parse(objTag.Substring(preTagName.Length, objTag.Length - preTagName.Length));
                int rowIndex = int.Parse(value.Substring(cuePointEventName.Length, value.Length - cuePointEventName.Length));
                if(SwapSymbolStrategy == null)
                {
                    Trace.TraceError("[HandleAnimatorStringEvent]SwapSymbolStrategy not set");
                    return;
                }
                SwapSymbolStrategy.SwapSymbolAtLocation(reelIndex, rowIndex);
            }
        }

        /// <summary>
        /// Skips the base null check on animationEvents, since completion here comes from the
        /// per-object listeners.
        /// </summary>
        protected override IEnumerator WaitForAnimationComplete()
        {
            animationComplete = false;
            while(!animationComplete)
            {
                yield return null;
            }
        }
	}
}
