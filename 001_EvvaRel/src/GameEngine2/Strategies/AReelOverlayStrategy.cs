/*
 * Declares an abstract view strategy with Init, Run and Hide coroutines and an overridable list of
 * AReelOverlaySubStrategy objects for implementations to drive in turn.
 */
using GameEngine2;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies {
    public abstract class AReelOverlayStrategy : AViewStrategy {
        public abstract IEnumerator Init();
        public abstract IEnumerator Run();
        public abstract IEnumerator Hide();

        public virtual List<AReelOverlaySubStrategy> ReelOverlaySubStrategies {
            get;
            set;
        }
    }//public abstract class AReelOverlayStrategy : AViewStrategy
}//namespace GameEngine2.Strategies
