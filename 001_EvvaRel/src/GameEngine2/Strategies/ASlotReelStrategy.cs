using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class ASlotReelStrategy : AViewStrategy
    {
        /// <summary>
        /// Invoked by StopSpin implementations once the reel has finished stopping.
        /// </summary>
        public delegate void StopSpinCompleteCallback(ASlotReelStrategy slotReel);

        // <summary>
        // Represents the sub strategies that should be applied when the reel starts, stops, etc.
        // <summary>
        public virtual List<ASlotSymbolStrategy> SlotSymbolStrategies { get; set; }

        // <summary>
        // Represents the sub strategies that should be applied when the reel starts, stops, etc.
        // <summary>
        public virtual List<ASlotReelSubStrategy> SlotReelSubStrategies { get; set; }

        // <summary>
        // The reel spin strategy that the slot symbols will delegate to for spinning
        // and stopping on outcome.
        // <summary>
        public virtual AReelSpinStrategy ReelSpinStrategy { get; set; }

        // <summary>
        // The 0 based index of the reel in the XML configuration. Of course it's up
        // to the configuration of the game as to how it works.
        // <summary>
        public virtual int ReelIndex { get; set; }

        // <summary>
        // The reel stop order for this reel. This may be different than when the 
        // reel actually stops spinning if there is animation that occurs.
        // <summary>
        public virtual int StopSpinReelOrderIndex { get; set; }

        // <summary>
        // The number of symbols within the reel outcome.
        // <summary>
        public virtual int OutcomeSymbolsCount { get; set; }

        // <summary>
        // The symbols that came before the reel outcome.
        // <summary>
        public virtual int BeforeOutcomeSymbolsCount { get; set; }

        // <summary>
        // The symbols that come after the reel outcome.
        // <summary>
        public virtual int AfterOutcomeSymbolsCount { get; set; }

        // <summary>
        // The index of the symbols by reel to output on the reel.
        // <summary>
        public virtual int[] ReelBySymbolIndex { get; set; }

        // <summary>
        // The center position of the slot reel.
        // <summary>
        public virtual Vector3 CenterPosition { get; set; }

        // <summary>
        // Used to determine if the reel stop sound has already been triggered.
        // This would be by some reel stop sound strategy that is utilized on 
        // the slot reel.
        // <summary>
        public virtual bool ReelStopSoundTriggered { get; set; }        

        /// <summary>
        /// The padding arrays give the symbol counts shown before and after the outcome rows for
        /// each reel.
        /// </summary>
        public abstract void Init(int reelIndex, int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter, List<int> reelStrip);

        public abstract void DisplayOutcome(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter);

        public abstract void DisplaySymbols(string[] symbolsNames);

        public abstract List<ASlotSymbolStrategy> VisibleSymbols();

        public abstract void Reset();

        public abstract IEnumerator StartSpin();

        /// <summary>
        /// A coroutine; the callback lets the caller learn when the stop finishes without polling
        /// IsReelStopped.
        /// </summary>
        public abstract IEnumerator StopSpin(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter, StopSpinCompleteCallback stopSpinCompleteCallback);

        public abstract ASlotSymbolStrategy GetSlotSymbol(int index);        

        public abstract bool Contains(string symbolName);

        /// <summary>
        /// The reel stop sound compares this count with MinimumSymbolCount, so it must count only
        /// the symbols that should qualify.
        /// </summary>
        public abstract int SymbolCount(string symbolName);        

        public abstract bool IsReelStopped();

        public abstract void PositionForIntro();

        public abstract IEnumerator PlayIntro();

        public abstract IEnumerator Fade(string[] parameters);
    }
}
