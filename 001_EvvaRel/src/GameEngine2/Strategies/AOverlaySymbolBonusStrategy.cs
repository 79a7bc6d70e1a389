/*
 * Abstract base for a view strategy that carries an overridable symbol name; subclasses supply
 * Init, ShowBonusSymbol and CleanUp.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class AOverlaySymbolBonusStrategy : AViewStrategy
	{
		protected AOverlaySymbolBonusStrategy()
		{
		}

		public virtual string SymbolName { get; set; }

		public abstract void ShowBonusSymbol();
		public abstract void Init();
		public abstract void CleanUp();
	}
}
