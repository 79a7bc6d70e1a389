/*
 * Contract for strategies that drive Unity Animator playback as coroutines. The properties name a
 * target object or list, the completion and cue-point event suffixes, and the cue names to react
 * to. Most methods take string parameters whose layout each subclass defines.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies {
    public abstract class AAnimationControllerStrategy : AViewStrategy {
        #region Properties

        public virtual List<GameObject> AnimationObjectList { get; set; }
        public virtual GameObject AnimationObject { get; set; }
        public virtual string AnimationCompleteEventName { get; set; }
        public virtual string CuePointEventName { get; set; }
        public virtual List<string> CuePointTriggerNames { get; set; }
        #endregion

        #region Public Methods
        public abstract IEnumerator Init();
        public abstract IEnumerator Play(string[] parameters);
        public abstract IEnumerator PlayGroup(string[] parameters);
        public abstract IEnumerator CrossFade(string[] parameters);
        public abstract IEnumerator CrossFadeGroup(string[] parameters);
        public abstract IEnumerator Stop();
        /// <summary>
        /// Receives cue-point event strings; the base listener forwards only names listed in
        /// CuePointTriggerNames.
        /// </summary>
        public abstract void HandleCuePointStrategies(string value);
        #endregion
    }
}
