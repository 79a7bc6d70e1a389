/*
 * Declares the configuration and entry points of a win celebration. It holds sound names, effect
 * asset paths and placement offsets for the small, medium, huge and epic tiers, along with chip
 * counts for doobers, timing values and a nested chip doober strategy. The class holds no logic of
 * its own; subclasses supply Init, Play and the two clean-up calls. Init is synchronous, while
 * Play returns an enumerator for coroutine use.
 */
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
    public abstract class AWinCelebrationStrategy : AViewStrategy
    {
        /// <summary>
        /// This is a separate strategy with its own bundle, effect paths and duration; the doober
        /// offsets and Z declared below belong to this class, not to that one.
        /// </summary>
        public virtual AChipDoobersStrategy ChipDoobersStrategy { get; set; }

        public virtual string ChipWinSmallSoundName { get; set; }
        public virtual string ChipWinMediumSoundName { get; set; }
        public virtual string ChipWinHugeSoundName { get; set; }
        public virtual string ChipWinEpicSoundName { get; set; }
        public virtual string EpicWindowAppearSoundName { get; set; }        

        public virtual string BundleName { get; set; }
        public virtual string SmallWinExplosionEffectPathName { get; set; }
        public virtual string SmallWinTextEffectPathName { get; set; }
        public virtual string MediumWinExplosionEffectPathName { get; set; }
        public virtual string MediumWinTextEffectPathName { get; set; }
        public virtual string HugeWinExplosionEffectPathName { get; set; }
        public virtual string HugeWinTextEffectPathName { get; set; }
        public virtual string EpicWinExplosionEffectPathName { get; set; }
        public virtual string EpicWinTextEffectPathName { get; set; }
        public virtual float TextEffectZOffset { get; set; }
        public virtual float ChipEffectZOffset { get; set; }
        public virtual float TextEffectScaleDuration { get; set; }

        public virtual string ChipWaterfallPathName { get; set; }
        public virtual string ChipColliderPathName { get; set; }
        public virtual string FireworksEffectPathName { get; set; }

        public virtual float UpdateChipDisplayDuration { get; set; }
        public virtual List<string> SmallWinSoundNames { get; set; }
        public virtual List<string> MediumWinSoundNames { get; set; }
        public virtual List<string> LargeWinSoundNames { get; set; }
        public virtual List<string> EpicWinSoundNames { get; set; }        

        public virtual float ChipDoobersXOffsetMultiplier { get; set; }
        public virtual float ChipDoobersYOffsetMultiplier { get; set; }
        public virtual float ChipDoobersZ { get; set; }
        public virtual float ChipWaterfallZ { get; set; }
        public virtual float ChipColliderYOffset { get; set; }
        public virtual float ChipColliderYOffsetMultiplier { get; set; }
        public virtual float ChipColliderZ { get; set; }

        /// <summary>
        /// Chip counts exist for the medium, huge and epic tiers only; no count is declared for
        /// small wins.
        /// </summary>
        public virtual int MediumChipsToDoober { get; set; }
        public virtual int HugeChipsToDoober { get; set; }
        public virtual int EpicChipsToDoober { get; set; }

        public virtual float HideTextDelay { get; set; }
        public virtual float UpdateChipsDelay { get; set; }        

        public virtual float HugeWinTextDuration { get; set; }
        public virtual float EpicWinTextDuration { get; set; }

        public virtual float HugeChipWaterfallEmissionRate { get; set; }
        public virtual float EpicChipWaterfallEmissionRate { get; set; }
        public virtual float ChipWaterfallDuration { get; set; }

        /// <summary>
        /// A plain settable flag with no logic here; keeping it in step with Play is left to
        /// implementations.
        /// </summary>
        public virtual bool IsPlaying { get; set; }

		public abstract void Init();
		public abstract IEnumerator Play();
        /// <summary>
        /// There are two separate clean-up calls, one for all effects and one for the epic win
        /// effects alone.
        /// </summary>
        public abstract void ClearEffects();
        public abstract void ClearEpicWinEffects();
    }
}
