/*
 * Defines the base for reel sub-strategies: each is initialized with its owning reel strategy and
 * supplies coroutines for reel start and reel stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public abstract class ASlotReelSubStrategy : AViewStrategy
	{
        public virtual ASlotReelStrategy SlotReelStgy
        {
				get;
				set;
		}

		public abstract void Init(ASlotReelStrategy slotReelStrategy);
		public abstract IEnumerator OnReelStart();
		public abstract IEnumerator OnReelStop();
	}
}
