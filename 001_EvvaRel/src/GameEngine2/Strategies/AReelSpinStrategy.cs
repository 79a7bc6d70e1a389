using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Drives symbol movement for one reel through beginning, middle and ending phases, plus an
    /// ending delay.
    /// </summary>
    public abstract class AReelSpinStrategy : AViewStrategy
    {
        // <summary>
        // The parent slot reel that this spin strategy belongs to.
        // <summary>
        public virtual ASlotReelStrategy SlotReelStrategy { get; set; }

        // <summary>
        // The reel spin configuration that this strategy will delegate to 
        // for evaluating what kind of memory footprint should be used.
        // <summary>
        public virtual ReelSpinConfiguration ConfigurationData { get; set; }

        // <summary>
        // The sub strategies used to support spinning.
        // <summary>
        public virtual List<AReelSpinSubStrategy> SubStrategies { get; set; }

        // <summary>
        // The virtual reel that is used to drive the symbols on
        // the actual reel.
        // <summary>
        public virtual List<int> ReelStrip { get; set; }

        // <summary>
        // The index of the reel strip that is currently showing. This
        // index is based off of the ReelStrip.
        // <summary>
        public virtual int ReelStripIndex { get; set; }

        // <summary>
        // Determines if the reel is spinning to allow the iteration to be controlled.
        // <summary>        
        public virtual bool IsSpinning { get; set; }

        // <summary>
        // Determines if this is the last move spin so that the ending attributes
        // can be used in the move logic.
        // <summary>        
        public virtual bool IsLastMove { get; set; }

        // <summary>
        // Determines if the reel has stopped. This attribute is set once
        // the reel has stopped.
        // <summary>               
        public bool isReelStopped;

        // <summary>
        // The symbol position delta that symbols to move in the watch method.
        // The configration determines this deltas amount, but the beginning spin
        // strategy uses this delat amount to determine how quickly the symbols
        // should be iterated through.
        // <summary> 
        public virtual float SymbolPositionDelta { get; set; }

        public abstract void Init(ASlotReelStrategy slotReelStrategy, List<int> reelStrip);        

        public abstract IEnumerator StartSpin();

        public abstract IEnumerator ContinueSpin();

        public abstract IEnumerator StopSpin(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter);

        public abstract void DisplayOutcome(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter);

        public abstract IEnumerator DoSpinBeginning();

        public abstract IEnumerator DoSpinMiddle();

        public abstract IEnumerator DoSpinEnding();

        public abstract IEnumerator DoEndingDelay();

        /// <summary>
        /// These two rotate the symbol list so a symbol scrolling off one end is reused at the
        /// other end.
        /// </summary>
        public abstract void MakeLastSlotSymbolFirst();

        public abstract void MakeFirstSlotSymbolLast();

        /// <summary>
        /// The -1 defaults act as "not specified" markers for the symbol, reel and row.
        /// </summary>
        public abstract void SetFirstSlotSymbol(int symbolIndex = -1, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true);

        public abstract void SetLastSlotSymbol(int symbolIndex = -1, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true);

        public abstract void SetSlotSymbol(int index, int symbolIndex = -1, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true);

        public abstract void PositionForIntro();

        public abstract IEnumerator PlayIntro();
        
        public abstract void SetReelStrip(List<int> reelStrip);        

        public abstract IEnumerator Nudge();

        /// <summary>
        /// nudgeAmount is in symbols; startYPositions holds each symbol's Y position when the nudge
        /// begins, and movement is measured from there.
        /// </summary>
        public abstract IEnumerator DoNudge(int nudgeAmount, float duration, List<float> startYPositions);
    }
}
