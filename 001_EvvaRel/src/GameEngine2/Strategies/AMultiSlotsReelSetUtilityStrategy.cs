/*
 * Declares an abstract view strategy for layouts with several reel sets: subclasses supply an Init
 * coroutine that takes a reel count, conversions between reel, payline and reel-set indices, the
 * two set counts, a per-symbol check, and an overridable container-list property.
 */
using GameEngine2;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies {
    public abstract class AMultiSlotsReelSetUtilityStrategy : AViewStrategy {
        public abstract IEnumerator Init(int reelCount);
        public abstract int ActivePlayfieldIndexFromPaylineIndex(int index);
        public abstract int GetPlayfieldIndexFromReelIndex(int index);
        public abstract int GetSinglePaylineIndex(int index);
        public abstract int TotalReelSets();
        public abstract int TotalReelsPerReelSet();
        public abstract bool HasSymbolPlayfieldExtension(ASlotSymbolStrategy symbol);


        public virtual AGameObjectListStrategy GameObjectContainerList {
            get;
            set;
        }
    }//public abstract class AMultiSlotsReelSetUtilityStrategy : AViewStrategy
}//namespace GameEngine2.Strategies
