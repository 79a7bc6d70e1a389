using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Hooks for animating a lock carried from a stopped reel to the same column in later games.
    /// The reel set awaits each coroutine before going on.
    /// </summary>
    public abstract class AMultiSlotsReelsLockedStrategy : AViewStrategy
    {
        /// <summary>
        /// Init the specified slotReelStrategies.
        /// </summary>
        public abstract IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies);

        /// <summary>
        /// What happens on spin start
        /// </summary>
        public abstract IEnumerator OnStartSpin();

        /// <summary>
        /// What happens on the spin stop.
        /// </summary>
        public abstract IEnumerator OnStopSpin();

        /// <summary>
        /// What happens when a Reel Stops.
        /// </summary>
        /// <param name="reelIndex">Reel index.</param>
        /// <param name="succeedingIndices">Succeeding indices.</param>
        public abstract IEnumerator OnReelStop(int reelIndex, List<int> succeedingIndices, Sprite symbolSprite);

    }

}
