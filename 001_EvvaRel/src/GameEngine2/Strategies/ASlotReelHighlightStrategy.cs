using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Base for strategies that highlight a reel showing configured symbols, with an optional sound
    /// and delayed display.
    /// </summary>
    public abstract class ASlotReelHighlightStrategy : AViewStrategy
    {
        // <summary>
        // The name of the symbols to be highlighted.
        // <summary>
        public virtual List<string> SymbolNames { get; set; }

        // <summary>
        // The highlight asset bundle name.
        // <summary>
        public virtual string HighlightBundleName { get; set; }

        // <summary>
        // The hightlight path name.
        // <summary>
        public virtual string HighlightPathName { get; set; }
        
        // <summary>
        // The sound to play when we determine that the reel is highlighted.
        // <summary>
        public virtual string HighlightSoundName { get; set; }

        // <summary>
        // The time that we must wait to display the high light once determined.
        // <summary>
        public virtual float HighlightDisplayDelay { get; set; }

        // <summary>
        /// Executes the main logic comprised by this instance of ASlotReeHighlighLStrategy.
        // <summary>
        // <param name="slotReel">The symbols to evaluate for highlight.</param>
        public abstract void HighlightReel(ASlotReelStrategy slotReel);
    }
}
