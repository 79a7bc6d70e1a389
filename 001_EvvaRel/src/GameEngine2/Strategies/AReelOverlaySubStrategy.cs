/*
 * Abstract view step whose Init, Run and Resolve coroutines each receive a
 * ReelColumnLockModelStrategy, while Hide takes none.
 */
using GameEngine2;
using GameEngine2.ModelStrategies;
using UnityEngine;
using System.Collections;


namespace GameEngine2.Strategies {
    public abstract class AReelOverlaySubStrategy : AViewStrategy {
        public abstract IEnumerator Init(ReelColumnLockModelStrategy component);
        public abstract IEnumerator Run(ReelColumnLockModelStrategy component);
        public abstract IEnumerator Resolve(ReelColumnLockModelStrategy component);
        public abstract IEnumerator Hide();

        /// <summary>
        /// Protected slot that subclasses can use to keep a lock model between calls; nothing in
        /// this base reads or writes it.
        /// </summary>
        protected ReelColumnLockModelStrategy PreviousReelLockModel {
            set; 
            get;
        }//protected ReelColumnLockModelStrategy PreviousReelLockModel
    }//public abstract class AReelOverlaySubStrategy : AViewStrategy
}//namespace GameEngine2.Strategies
