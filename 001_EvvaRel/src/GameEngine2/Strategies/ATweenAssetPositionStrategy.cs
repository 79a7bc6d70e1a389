/*
 * Abstract contract for moving one TweenObject. It declares init, play, move-to-outcome-position,
 * reset and clear coroutines, plus access to the current reveal outcome model.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies {
    public abstract class ATweenAssetPositionStrategy : AViewStrategy {
        #region Properties
        public virtual GameObject TweenObject { get; set; }
        #endregion

        #region Abstract Methods
        public abstract IEnumerator Init();
        public abstract IEnumerator Play();
        public abstract IEnumerator PlayToRevealOutcomePosition(string[] param);
        public abstract IEnumerator ResetPosition();
        public abstract IEnumerator Clear();
        public abstract RevealOutcomesModelStrategy GetRevealOutcomeResult();
        #endregion
    }
}
