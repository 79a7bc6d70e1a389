/*
 * Plays a named Animator state on a tagged object when an animation cue point fires. Init maps
 * every object in the GameObjectsList strategy to its Animator and then runs the base Init. The
 * base event listener calls HandleCuePointStrategies for names in CuePointTriggerNames. That
 * method optionally asks a condition, splits the cue on underscores into a tag and a state name,
 * and plays the state on the object whose TagComponent matches. Reset returns all mapped animators
 * to the idle state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
    public class AnimateObjectOnCuePointStrategy : AnimationControllerStrategy
    {
        #region Private Members
        protected AGameObjectListStrategy gameObjectsList;
        protected Dictionary<GameObject, Animator> animators;
        protected AAnimationCuePointCondition cuePointsCondition;
        protected string idleAnimationName = "Idle";
        #endregion

        public AnimateObjectOnCuePointStrategy()
        {
        }
        
        #region Properties
        
        public AGameObjectListStrategy GameObjectsList 
        {
            get { return gameObjectsList; }
            set { gameObjectsList = value; }
        }
        
        public AAnimationCuePointCondition CuePointsCondition 
        {
            get { return cuePointsCondition; }
            set { cuePointsCondition = value; }
        }
        
        public string IdleAnimationName 
        {
            get { return idleAnimationName; }
            set { idleAnimationName = value; }
        }
        #endregion
        #region Public Methods
        
        public override IEnumerator Init()
        {
            // Rebuilt on each Init; Reset and HandleCuePointStrategies read it, so Init must run
            // first. A duplicate object in the list makes Add throw.
            animators = new Dictionary<GameObject, Animator>();
            gameObjectsList.GameObjects.ForEach(g => {
                        animators.Add(g, g.GetComponent<Animator>());
                    });
            yield return StartCoroutine(base.Init());
        }
        
        public void Reset()
        {
            foreach (var animator in animators)
            {
                if (animator.Value != null) animator.Value.Play(IdleAnimationName);
            }
        }
        
        public override void HandleCuePointStrategies(string value)
        {
            if(cuePointsCondition != null && !cuePointsCondition.ShouldHandleCuePoint(value))
            {
                return;
            }
            // Example: "Door_Open" plays state "Open" on the object tagged "Door"; parts after the
            // second are ignored.
            string[] subs = value.Split('_');
            if(subs.Length < 2)
            {
                Trace.TraceError("Not enought parameters in cue point for object state");
                return;
            }
            GameObject obj = gameObjectsList.GameObjects.Find((GameObject g) => { 
                TagComponent tagComponent = g.GetComponent<TagComponent>();
                return tagComponent.Tag == subs[0]; 
            });
            // Unity's bool conversion on the Animator is false for an object that has none.
            if(obj != null && animators[obj])
            {
                animators[obj].Play(subs[1]);
            }
            else
            {
                Trace.TraceError("No object or animator found for string [" + subs[0] + "]");
                return;
            }
        }
        #endregion
        
    }
}
