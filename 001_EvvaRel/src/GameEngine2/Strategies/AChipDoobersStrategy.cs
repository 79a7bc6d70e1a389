/*
 * Declares the settings and operations of a chip doober effect: bundle and effect path names, a
 * duration, a coroutine that takes positions and an amount, and effect cleanup.
 */
using System.Collections;

using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class AChipDoobersStrategy : AViewStrategy
    {
		public virtual string BundleName { get; set; }
        public virtual string DooberBurstEffectPathName { get; set; }
        public virtual string DoobersReturnEffectPathName { get; set; }

        public virtual float Duration { get; set; }

		public abstract IEnumerator DooberChips(Vector3[] positions, int amount);
		public abstract void ClearEffects();
	}
}
