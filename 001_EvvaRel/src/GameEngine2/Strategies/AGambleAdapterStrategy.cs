/*
 * Declares the gamble adapter base, with overridable slots for the win celebration, win cycler and
 * sidebar strategies, and an Init that does nothing by default.
 */
using DorveRo.Meta.Gamble;

namespace GameEngine2.Strategies
{
	public abstract class AGambleAdapterStrategy : AViewStrategy
	{
		public virtual AWinCelebrationStrategy       WinCelebrationStrategy { get; set; }
		public virtual AWinCyclerStrategy            WinCyclerStrategy { get; set; }
		public virtual ASidebarCollectionStrategy    SidebarCollectionStrategy { get; set; }

		public virtual void Init(){}
	}
}
