/*
 * Declares the abstract contract for controlling overlay symbols over a reel set. SymbolEnabled
 * holds a jagged boolean array, and subclasses supply Init, lookup of the overlay symbol at a reel
 * and row, and enabling or disabling named symbols on one or several rows.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public abstract class AOverlayControllerStrategy : AViewStrategy
	{
		public bool[][] SymbolEnabled;

		protected AOverlayControllerStrategy()
		{
		}

		public AReelSetStrategy ReelSet { get; set; }
		public virtual List<ASlotSymbolStrategy> OverlaySymbolStrategies { get; set; }

		public abstract void Init();
		public abstract ASlotSymbolStrategy GetOverlaySlotSymbol(int reel, int row);
		public abstract ASlotSymbolStrategy[] ActivateSymbols(int reel, string symbolName, int[] rows, bool enable);
		public abstract ASlotSymbolStrategy ActivateSymbol(int reel, int row, string symbolName, bool enable);
	}
}
