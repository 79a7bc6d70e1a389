/*
 * Defines the settings and lifecycle for an effect that celebrates a qualifying line win.
 * Subclasses supply the reels, the effect and fade durations, a payline mask, and the Init, Reset,
 * Play and CleanUp steps. Virtual properties hold the symbol, sound, asset and threshold settings.
 * SetSymbolEffectDuration lets event text override the symbol effect length.
 */
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public abstract class ANOfAKindStrategy : AViewStrategy
    {
        public abstract List<ASlotReelStrategy> SlotReelStrategies { get; set; }
        public abstract float SymbolEffectDuration { get; set; }
        public abstract float CelebrationEffectDuration { get; set; }
        public abstract float MusicFadeDuration { get; set; }
        /// <summary>
        /// Bit mask with one bit per reel, read by subclasses to decide which reels a qualifying
        /// payline must cover.
        /// </summary>
        public abstract int PaylineMaskTemplate { get; set; }

        public abstract void Init();
        public abstract void Reset();
        public abstract IEnumerator Play();
        public abstract void CleanUp();

        public virtual List<string> SymbolNames { get; set; }
        public virtual string SymbolEffectName { get; set; }
        public virtual string CelebrationBundleName { get; set; }
        public virtual string CelebrationPathName { get; set; }
        public virtual float WinMultiplierThreshold { get; set; }
        public virtual List<string> CelebrationSoundNames { get; set; }
        public virtual string SymbolSoundName { get; set; }
        public virtual float MinimumMusicVolume { get; set; }

        /// <summary>
        /// This function is used by Class = "ImplicitFunctionEvent" to implement early serialization in PrePlay function
        /// If you change the name Please also update the SL MethodName in Event
        /// </summary>
        public virtual void SetSymbolEffectDuration(string[] parameters)
        {
            // A null or empty array leaves SymbolEffectDuration unchanged, and only the first
            // entry is read.
            if ((parameters != null) && (parameters.Length > 0))
            {
                // Invariant culture makes "2.5" parse as 2.5 in every locale; text that is not a
                // number makes float.Parse throw.
                SymbolEffectDuration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
            }
        }
    }
}
