using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace GameEngine2.Strategies
{
    // <summary>
    // Used in a ReelStopSoundStrategy strategy to make it easier to 
    // configure sounds that should occur on reel stops.
    // </summary>
    public class ReelStopSoundConfiguration : AViewStrategy
    {
        // <summary>
        // The name of the sound that should play.
        // </summary>
        private string soundName = string.Empty;

        // <summary>
        // This is the index where this sound effect is valid. This is used
        // in slot games where different sound effects can be configured for 
        // the first reel stop, second reel stop, any last reel stop, etc.
        // </summary>      
        private List<int> validIndices = new List<int>();

        // <summary>
        // The minimum number of symbols on the reel that must be shown to play
        // the sound. This is used in slot games to determine better/lesser than
        // symbol counts on the reel.
        // </summary>       
        protected float minimumSymbolCount = 1;

        /// <summary>
        /// Matched against the reel's symbol count when the owning configuration index points at
        /// this entry, so an empty name shows whatever that count returns for an empty symbol.
        /// </summary>
        public string SoundName
        {
            set 
            { 
                this.soundName = value; 
            }
            get 
            { 
                return this.soundName;  
            }
        }

        /// <summary>
        /// A stop index that appears in no configuration never plays this sound, and an empty list
        /// makes the entry unreachable.
        /// </summary>
        public List<int> ValidIndices
        {
            set 
            { 
                this.validIndices = value; 
            }
            get 
            { 
                return this.validIndices;  
            }
        }

        /// <summary>
        /// Compared with an integer symbol count using &gt;=, so a fractional value such as 2.5
        /// behaves like 3 and zero or below always passes.
        /// </summary>
        public float MinimumSymbolCount
        {
            set 
            { 
                this.minimumSymbolCount = value; 
            }
            get 
            { 
                return this.minimumSymbolCount;  
            }
        }
    }
}
