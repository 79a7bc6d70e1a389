/*
 * Declares a view strategy that wraps a chip doober strategy with X and Y offset multipliers, a Z
 * value and an epic chip count, and is set up through a coroutine Init.
 */
using System.Collections;

namespace GameEngine2.Strategies
{
    public abstract class AProgressiveChipDoobersStrategy : AViewStrategy
    {
        public virtual AChipDoobersStrategy ChipDoobers { get; set; }
		public virtual float ChipDoobersXOffsetMultiplier { get; set; }
		public virtual float ChipDoobersYOffsetMultiplier { get; set; }
		public virtual float ChipDoobersZ { get; set; }
		public virtual int EpicChipsToDoober { get; set; }

		public abstract IEnumerator Init();
	}
}
