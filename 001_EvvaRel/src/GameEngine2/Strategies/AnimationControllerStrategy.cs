/*
 * Drives a single Animator, or a list of them, through coroutines that wait for an animation to
 * finish. Init resolves the Animator and AnimationEvents from AnimationObject. Play and CrossFade
 * subscribe HandleStringEventListener to those events, start the state, and poll until the event
 * named animationName plus AnimationCompleteEventName arrives. The group variants walk an index
 * range of AnimationObjectList. All these methods share animator, animationEvents, animationName
 * and animationComplete, so a second playback started before the first completes overwrites what
 * the first waits on.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Diagnostics;
using System.Globalization;

namespace GameEngine2.Strategies {
    public class AnimationControllerStrategy : AAnimationControllerStrategy {
        #region Private Members

        /// <summary>
        /// Set by Init from AnimationObject and replaced per object by PlayGroup, so after a group
        /// run it points at the last object played. Stop disables whichever one it holds.
        /// </summary>
        protected Animator animator;
        protected AnimationEvents animationEvents;
        protected List<string> cuePointTriggerNames;

        protected string animationName = string.Empty;
        protected string lastAnimationStateName = string.Empty;

        /// <summary>
        /// True when idle. WaitForAnimationComplete clears it, and the completion event sets it
        /// again.
        /// </summary>
        protected bool animationComplete = true;

        protected string cuePointEventName = "_CuePoint";
        protected string animationCompleteEventName = "_AnimationCompleted";

        #endregion

        public AnimationControllerStrategy() {
        }
        #region Init

        public override IEnumerator Init() {
            // Only a configuration with neither target is an error. A list-only configuration
            // skips the lookup, since the group methods resolve components per object.
            if (AnimationObject == null && AnimationObjectList == null) {
                Trace.TraceError("[Init]Animation Object has no reference.");
                yield break;
            }
            if (AnimationObject == null) {
                yield break;
            }
            animator = FindOnObjectOrChildren<Animator>(AnimationObject);
            animationEvents = FindOnObjectOrChildren<AnimationEvents>(AnimationObject);

        }

        // The component on the object itself, else the first one found on its children.
        static T FindOnObjectOrChildren<T>(GameObject o) where T : Component {
            T found = o.GetComponent<T>();
            if (found == null) {
                found = o.GetComponentInChildren<T>();
            }
            return found;
        }
        #endregion

        #region Handle Events

        protected virtual IEnumerator WaitForAnimationComplete() {
            // Without an AnimationEvents component no completion event can arrive, so the
            // coroutine returns at once instead of waiting forever.
            if (animationEvents == null) {
                yield break;
            }
            animationComplete = false;
            while (!animationComplete) {
                yield return null;
            }
        }

        protected void HandleStringEventListener(string value) {
            // Example: with animationName "Spin" and the default suffix, "Spin_AnimationCompleted"
            // ends the wait. The listener is removed only here; Play and CrossFade add it again on
            // each call.
            if (String.Compare(value, animationName + AnimationCompleteEventName) == 0) {
                animationComplete = true;
                if (animationEvents != null) {
                    animationEvents.StringEventListener -= HandleStringEventListener;
                }
            }
            // Any event, including the completion one, reaches the cue handler when it is listed
            // in CuePointTriggerNames.
            if (CuePointTriggerNames != null && CuePointTriggerNames.Contains(value)) {
                HandleCuePointStrategies(value);
            }
        }

        protected bool CheckIfAnimationReplay() {
            // Only CrossFade calls this, so lastAnimationStateName tracks the last cross-faded
            // name and Play calls leave it unchanged.
            if (animationName.CompareTo(lastAnimationStateName) == 0) {
                return true;
            }
            lastAnimationStateName = animationName;
            return false;
        }
        #endregion

        #region Properties
        public override string CuePointEventName {
            get { return cuePointEventName; }
            set { cuePointEventName = value; }

        }

        public override string AnimationCompleteEventName {
            get { return animationCompleteEventName; }
            set { animationCompleteEventName = value; }
        }

        public override List<string> CuePointTriggerNames {
            get { return cuePointTriggerNames; }
            set { cuePointTriggerNames = value; }
        }

        #endregion
        #region Play Animation

        public override IEnumerator Play(string[] parameters) {
            // parameters[0] is the state name; with an empty array the previous animationName is
            // reused.
            if (parameters.Length > 0) {
                animationName = parameters [0];
            }

            if (animator == null) {
                Trace.TraceError("[Play] Animator has no reference.");
                yield break;
            }

            if (animationName == null) {
                Trace.TraceError("[Play] No Animation name to play specified.");
                yield break;
            }

            if (animationEvents != null) {
                animationEvents.StringEventListener += HandleStringEventListener;
            }

            animator.enabled = true;
            // If layer 0 is already in that state, the coroutine ends without restarting or
            // waiting.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
                yield break;
            } else {
                animator.Play(animationName, 0, 0f);
            }
            yield return StartCoroutine(WaitForAnimationComplete());
        }

        public override IEnumerator PlayGroup(string[] parameters) {
            if (parameters.Length > 0) {
                animationName = parameters [0];
            }

            if (AnimationObjectList == null) {
                Trace.TraceError("[PlayGroup] AnimationObjectList has no reference.");
                yield break;
            }

            if (animationName == null) {
                Trace.TraceError("[PlayGroup] No Animation name to play specified.");
                yield break;
            }

            // Parameters are [name, first index, last index]; the range is inclusive and defaults
            // to the whole list. Example: ["Win","1","3"] plays objects 1, 2 and 3. int.Parse
            // throws on a non-numeric index, and an index outside the list makes the indexer
            // throw.
            int startRange = 0;

            if (parameters.Length > 1) {
                startRange = int.Parse(parameters [1]);
            }

            int endRange = AnimationObjectList.Count - 1;
            if (parameters.Length > 2) {
                endRange = int.Parse(parameters [2]);
            }

            //allows us to play animations like an envelope for sets of objects 
            for (int iter = startRange; iter <= endRange; iter++) {
                GameObject obj = AnimationObjectList [iter];
                animator = FindOnObjectOrChildren<Animator>(obj);
                // Replaced only when the object has one; otherwise the AnimationEvents from Init
                // or an earlier object stays in use for the wait.
                AnimationEvents objectEvents = FindOnObjectOrChildren<AnimationEvents>(obj);
                if (objectEvents != null) {
                    animationEvents = objectEvents;
                }
                // Each object's Play is awaited before the next starts, so the objects animate one
                // after another.
                yield return StartCoroutine(Play(parameters));

            }
            yield return null;
        }

        public override IEnumerator CrossFade(string[] parameters) {
            if (parameters.Length > 0) {
                animationName = parameters [0];
            }
            // Parameters are [name, seconds]. The invariant culture makes "0.25" parse the same on
            // any locale.
            float transitionDuration = 0f;
            if (parameters.Length > 1) {
                transitionDuration = float.Parse(parameters [1], CultureInfo.InvariantCulture);
            }

            if (animator == null) {
                Trace.TraceError("[CrossFade] Animator has no reference.");
                yield break;
            }

            if (animationName == null) {
                Trace.TraceError("[CrossFade] No Animation name to play specified.");
                yield break;
            }

            if (animationEvents != null) {
                animationEvents.StringEventListener += HandleStringEventListener;
            }

            animator.enabled = true;
            // Repeating the last cross-faded name restarts it at once from the beginning; a new
            // name blends from the current state over transitionDuration.
            if (CheckIfAnimationReplay()) {
                animator.Play(animationName, 0, 0f);
            } else {
                animator.CrossFade(animationName, transitionDuration, 0, 0f);
            }
            yield return StartCoroutine(WaitForAnimationComplete());
        }

        public override IEnumerator CrossFadeGroup(string[] parameters) {
            if (parameters.Length > 0) {
                animationName = parameters [0];
            }
            float transitionDuration = 0f;
            if (parameters.Length > 1) {
                transitionDuration = float.Parse(parameters [1], CultureInfo.InvariantCulture);
            }

            if (AnimationObjectList == null) {
                Trace.TraceError("[CrossFadeGroup] AnimationObjectList has no reference.");
                yield break;
            }

            if (animationName == null) {
                Trace.TraceError("[CrossFadeGroup] No Animation name to play specified.");
                yield break;
            }

            // Parameters are [name, seconds, first index, last index], with the range inclusive as
            // in PlayGroup. Unlike PlayGroup, this reads only each object's own Animator,
            // subscribes to no events and does not wait, so every object in the range starts
            // blending in the same frame.
            int startRange = 0;

            if (parameters.Length > 2) {
                startRange = int.Parse(parameters [2]);
            }

            int endRange = AnimationObjectList.Count - 1;
            if (parameters.Length > 3) {
                endRange = int.Parse(parameters [3]);
            }

            //allows us to play animations like an envelope for sets of objects 
            for (int iter = startRange; iter <= endRange; iter++) {
                GameObject obj = AnimationObjectList [iter];
                Animator objectAnimator = obj.GetComponent<Animator>();
                if (objectAnimator != null) {
                    objectAnimator.CrossFade(animationName, transitionDuration);
                }
            }
            yield return null;
        }

        #endregion

        #region Stop Animation
        public override IEnumerator Stop() {
            if (animator == null) {
                Trace.TraceError("[Stop] Animator has no reference.");
                yield break;
            }
            // Disabling freezes the animator until the next Play or CrossFade enables it again.
            animator.enabled = false;
            yield return null;
        }
        #endregion

        /// <summary>
        /// No-op here; subclasses override it to act on cue points forwarded by
        /// HandleStringEventListener.
        /// </summary>
        public override void HandleCuePointStrategies(string value) {
        }
    }
}
