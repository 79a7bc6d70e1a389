using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace GameEngine2.Strategies
{
    // <summary>
    // When a reel stops, a sound could play based on a certain criteria. This strategy
    // allows the caller to specify (via configuration) what sound should play when the configured
    // criteria is met.
    // </summary>
    public class ReelStopSoundStrategy : AReelStopSoundStrategy
    {
        // <summary>
        // The configuration of sounds to play. Each configuration here defines what sound to play 
        // based on the stop position of the reel and a specific symbol count by symbol name.
        // </summary>
        protected List<ReelStopSoundConfiguration> soundConfigurations;

        // <summary>
        // The current index that is used to iterate through the sound configurations. This attribute
        // is used in conjunction with the "MinimumSymbolCount" on "ReelStopSoundConfiguration" to track
        // how many symbols have been found on a reel.
        // </summary>
        protected int currentSoundConfigurationsIndex;

        // <summary>
        // The symbol name to search for on the reel.
        // </summary>
        protected string symbolName = string.Empty;

        public override string SymbolName
        {
            set 
            { 
                this.symbolName = value; 
            }
            get 
            { 
                return this.symbolName; 
            }
        }

        public override List<ReelStopSoundConfiguration> SoundConfigurations
        {
            set 
            { 
                this.soundConfigurations = value; 
            }
            get 
            { 
                return this.soundConfigurations; 
            }
        }

        public override int CurrentSoundConfigurationsIndex
        {
            set 
            { 
                this.currentSoundConfigurationsIndex = value; 
            }
            get 
            { 
                return this.currentSoundConfigurationsIndex; 
            }
        }

        // <summary>
        // Determines if the sound to play when the reel stops. This is based on
        // the symbol count found on the reel.
        // <summary>
        // <param name="slotReel">The slot reel instance to evaluate for the stroped reel sound.</param>.
        // <returns>Returns the name of the sound that should be played when the reel stops.</returns>
        public override string FindReelStopSoundName(ASlotReelStrategy slotReel)
        {
            // An empty string means no sound; callers should treat it as "play nothing".
            string soundName = string.Empty;
            // Cleared first so the animation handler reacts only to a sound chosen on this stop,
            // never to one left over from an earlier stop.
            slotReel.ReelStopSoundTriggered = false;
            int reelStopIndex =  slotReel.StopSpinReelOrderIndex;

            // If the sound configurations has already been exausted because
            // all sound configurations had valid entries and more reel stops
            // occured, just return an empty sound.
            if (this.CurrentSoundConfigurationsIndex > (this.SoundConfigurations.Count - 1))
            {
                return soundName;
            }

            // Only the entry at the current index is examined; configurations act as an ordered
            // sequence, each consumed at most once until Reset.
            ReelStopSoundConfiguration reelStopSoundConfiguration = this.SoundConfigurations[this.CurrentSoundConfigurationsIndex];

            // If the sound configuration is null or not for the current reel
            // stop, return an empty sound.
            if ((reelStopSoundConfiguration == null) || (!reelStopSoundConfiguration.ValidIndices.Contains(reelStopIndex)))
            {
                // A miss here does not advance the index, so a later stop can still satisfy the
                // same entry.
                return soundName;
            }

            // If the symbol count of winning table symbols on the reel match the
            // minimum symbol count configured in the sound configuration.
            if (slotReel.SymbolCount(this.SymbolName) >= reelStopSoundConfiguration.MinimumSymbolCount)
            {
                // Set the sound name to play as the configured sound
                // name in the sound configuration.
                soundName = reelStopSoundConfiguration.SoundName;

                // Move to the next state sound configuration in the
                // list so the next reel stop can evaluate the next sound
                // configurations.
                this.CurrentSoundConfigurationsIndex += 1;

                // Read by the REEL_STOPPED handler in the animation strategy, so this must be set
                // before that event fires for the reel.
                slotReel.ReelStopSoundTriggered = true;
            }

            // Return the determined stop sound name.
            return soundName;
        }

        /// <summary>
        /// Call between spins; without it, configurations used up in one spin stay used and no stop
        /// sound plays again.
        /// </summary>
        public override void Reset()
        {
            this.CurrentSoundConfigurationsIndex = 0;
        }
    }
}
