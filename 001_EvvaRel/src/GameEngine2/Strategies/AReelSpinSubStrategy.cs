/*
 * Base class for reel-spin hooks. Init keeps the reel spin strategy in the protected baseStrategy
 * field. Each spin phase is a coroutine that gets the strategy again as a parameter and, unless
 * overridden, only yields null, which waits one frame and does nothing else. Subclasses override
 * only the phases they act on and inherit this one-frame no-op for the rest.
 */
using UnityEngine;
using System.Collections;

namespace GameEngine2.Strategies
{
	public abstract class AReelSpinSubStrategy : AViewStrategy
	{
		protected AReelSpinStrategy baseStrategy;

		public virtual void Init(AReelSpinStrategy baseStrategy)
		{
			this.baseStrategy = baseStrategy;
		}

		public virtual IEnumerator StartSpin(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}

		public virtual IEnumerator ContinueSpin(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}

		public virtual IEnumerator StopSpin(AReelSpinStrategy baseStrategy, int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
		{
			yield return null;
		}

		public virtual IEnumerator DoSpinBeginning(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}
		
		public virtual IEnumerator DoSpinMiddle(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}
		
		public virtual IEnumerator DoSpinEnding(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}

		public virtual IEnumerator DoEndingDelay(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}

		public virtual IEnumerator PlayIntro(AReelSpinStrategy baseStrategy)
		{
			yield return null;
		}
	}

}
