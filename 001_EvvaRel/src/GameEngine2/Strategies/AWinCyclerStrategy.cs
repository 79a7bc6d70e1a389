/*
 * Declares the coordinator that shows, cycles and hides win outcomes on the reels. It reads the
 * payline, ways and scatter results named by the model name properties and hands the drawing to a
 * list of sub strategies. Most steps are coroutines that subclasses implement, while
 * PreCycleEvents and CleanUp by default finish after one frame. The two setters let event text
 * change the next event and the wait time, and the wait time is pushed down to every sub strategy
 * so the coordinator and its helpers use the same hold.
 */
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class AWinCyclerStrategy : AViewStrategy
    {
        public abstract List<AWinCyclerSubStrategy> SubStrategies { get; set; }
        public abstract List<ASlotReelStrategy> SlotReelStrategies { get; set; }
        public abstract float ShowOutcomesDelay { get; set; }
        public abstract float ResolveSpeed { get; set; }
        public abstract float WaitTime { get; set; }
        public abstract bool HighlightSymbolsOnShowOutcomes { get; set; }
        public abstract string NextEvent { get; set; }
        public abstract string PaylineModelName { get; set; }
        public abstract string WaysModelName { get; set; }
        public abstract string ScatterModelName { get; set; }

        public abstract IEnumerator Init();
        public abstract void Reset();
        public abstract IEnumerator FetchData();
        public abstract IEnumerator ShowOutcomes();
        public abstract IEnumerator HideOutcomes();
        public abstract void HighlightAllWinningSymbols();
        public abstract void CycleOutcomes();
        public abstract IEnumerator CycleOutcomesOnce();
        public abstract IEnumerator EndCycleOutcomes();
        public abstract IEnumerator ShowBonusHighlight();
        public abstract IEnumerator HideBonusHighlight();

        public virtual IEnumerator PreCycleEvents()
        {
            yield return null;
        }

        public virtual IEnumerator CleanUp()
        {
            yield return null;
        }

        /// <summary>
        /// This function is used by Class = "ImplicitFunctionEvent" to implement early serialization in PrePlay function
        /// </summary>
        public virtual void SetNextEvent(string[] parameters)
        {
            // Null or empty input leaves NextEvent unchanged.
            if ((parameters != null) && parameters.Length > 0)
            {
                NextEvent = parameters[0];
            }
        }

        /// <summary>
        /// This function is used by Class = "ImplicitFunctionEvent" to implement early serialization in PrePlay function
        /// </summary>
        public virtual void SetWaitTime(string[] parameters)
        {
            if (parameters != null && parameters.Length > 0)
            {
                // Parsed with invariant culture, so a decimal point is expected; non-numeric text
                // throws here, before any sub strategy is touched.
                WaitTime = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
                // SubStrategies must be non-null at this point, and each entry re-parses the same
                // text into its own WaitTime.
                foreach (AWinCyclerSubStrategy subStrategy in SubStrategies)
                {
                    subStrategy.SetWaitTime(parameters);
                }
            }
        }
    }
}
