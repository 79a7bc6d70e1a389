/*
 * Abstract base for per-reel landing handling: react to a landed reel, undo effects on Reset,
 * named symbols.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public abstract class AReelLandingStrategy : AViewStrategy
	{
        public abstract void OnLand(ASlotReelStrategy slotReel);

        public abstract void Reset();

        public virtual List<string> SymbolNames { get; set; }
	}
}
