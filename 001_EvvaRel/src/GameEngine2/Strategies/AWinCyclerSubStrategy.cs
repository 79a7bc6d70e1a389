/*
 * Defines one visual layer of win cycling. Init hands it the reels, the resolve speed and the wait
 * time, and the coordinator then calls its show, hide, end and bonus highlight coroutines along
 * with per-outcome hooks for payline, scatter and ways wins. Every hook here yields once and does
 * nothing by default, so a subclass overrides only the outcome kinds it draws. WaitTime and
 * BonusSymbolName can also be set from event text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class AWinCyclerSubStrategy : AViewStrategy
    {
        public abstract IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime);
        public abstract IEnumerator ShowOutcomes();
        public abstract IEnumerator HideOutcomes();
        public abstract IEnumerator EndCycleOutcomes();
        public abstract IEnumerator ShowBonusHighlight();
        public abstract IEnumerator HideBonusHighlight();

        public virtual string EvalType
        {
            get;
            set;
        }

        public virtual float ResolveSpeed
        {
            get;
            set;
        }

        public virtual float WaitTime
        {
            get;
            set;
        }

        public virtual string BonusSymbolName
        {
            get;
            set;
        }

        /// <summary>
        /// Non-virtual storage shared by every subclass; Init overrides assign it, and the cycling
        /// coroutines that index reels need it set first.
        /// </summary>
        public List<ASlotReelStrategy> SlotReelStrategies
        {
            get;
            set;
        }

        public virtual IEnumerator CleanUp()
        {
            yield return null;
        }

        public virtual IEnumerator PrePaylineEvent(int[][] reelRowsContributing)
        {
            yield return null;
        }

        /// <summary>
        /// winParameters is the raw per-line win record; BlockingPanelStrategy reads index 0 as the
        /// payline index and index 2 as the reel mask.
        /// </summary>
        public virtual IEnumerator CyclePaylineOutcome(long[] winParameters)
        {
            yield return null;
        }

        public virtual IEnumerator CycleScatterPayOutcome(GameEngine2.ModelStrategies.SingleScatterPayModelStrategy dto)
        {
            yield return null;
        }

        public virtual IEnumerator CycleWaysWinOutcome(GameEngine2.ModelStrategies.SingleWaysModelStrategy dto)
        {
            yield return null;
        }

        public virtual IEnumerator HighlightSymbols(int[][] reelRowsContributing)
        {
            yield return null;
        }

        /// <summary>
        /// This function is used by Class = "ImplicitFunctionEvent" to implement early serialization in PrePlay function
        /// </summary>
        public virtual void SetWaitTime(string[] parameters)
        {
            // Null or empty input keeps the current WaitTime; the first entry is parsed with
            // invariant culture and throws if it is not numeric.
            if (parameters != null && parameters.Length > 0)
            {
                WaitTime = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// This function is used by Class = "ImplicitFunctionEvent" to implement early serialization in PrePlay function
        /// </summary>
        public virtual void SetBonusSymbolName(string[] parameters)
        {
            if (parameters != null && parameters.Length > 0)
            {
                // Null or empty input keeps the current bonus symbol name.
                BonusSymbolName = parameters[0];
            }
        }
    }
}
