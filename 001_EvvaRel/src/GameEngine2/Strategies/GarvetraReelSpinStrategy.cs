/*
 * A reel spin strategy with linear easing at the start of the spin and its own spin ending. The
 * ending starts each sub-strategy's ending coroutine, eases the slot symbols from their spinning
 * start positions down by one symbol step over the configured ending time, then snaps them to the
 * final eased positions. Two helpers move a single symbol: one puts it at the front of the reel's
 * symbol list, one step above the current first symbol. The other slides a symbol down by a number
 * of slot positions over a given duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class GarvetraReelSpinStrategy : ReelSpinStrategy
	{
        //============================================
        // METHODS
        //============================================
        public GarvetraReelSpinStrategy() { }

        protected override float BeginningEasing(float t, float b, float c, float d)
        {
            // Linear easing replaces the base curve, so the value changes at a constant rate.
            return global::GoEaseLinear.EaseNone(t, b, c, d);
        }

        public override IEnumerator DoSpinEnding()
        {
            float currentTime = 0f;
            float internalEndingSpinTime = ConfigurationData.EndingSpinTime;

            // Sub-Strategy spin-ending
            if (currentTime < internalEndingSpinTime && SubStrategies != null)
            {
                foreach (AReelSpinSubStrategy substrategy in SubStrategies)
                {
                    // The sub-strategy ending coroutines are started once, in the frame of the
                    // loop's first pass, and not when the loop does not run.
                    StartCoroutine(substrategy.DoSpinEnding(this));
                }
            }

            while (currentTime < internalEndingSpinTime)
            {
                easeSlotSymbols(
                    currentTime,
                    spinningStartYPositions,
                    -SymbolPositionDelta,
                    internalEndingSpinTime,
                    EndingEasing);

                // smoothDeltaTime means a single slow frame advances the ending less than the raw
                // frame delta would.
                float timeDelta = Time.smoothDeltaTime;
                currentTime += timeDelta;
                yield return null;
            }

            // Passing t equal to d (1 and 1) makes the easing return its end value, so symbols
            // land exactly one step lower wherever the loop stopped. This also holds when
            // EndingSpinTime is 0 or less and the loop never ran.
            easeSlotSymbols(
                1f,
                spinningStartYPositions,
                -SymbolPositionDelta,
                1f,
                EndingEasing);


            yield return null;
        }
        
        /// <summary>
        /// Needs at least one symbol on the reel. With delta 200 and the first symbol at y 400, the
        /// symbol goes to y 600. Remove then Insert(0) moves it to the front, and a symbol that was
        /// not in the list is simply added there.
        /// </summary>
        public void MakeSlotSymbolFirst(ASlotSymbolStrategy slotSymbol)
        {
            // We will make this slotSymbol the FIRST SLOT SYMBOL
            ASlotSymbolStrategy currSymbol = this.SlotReelStrategy.SlotSymbolStrategies[0];
            var newPos = currSymbol.LocalPosition;
            newPos.y += SymbolPositionDelta;

            slotSymbol.LocalPosition = newPos;

            this.SlotReelStrategy.SlotSymbolStrategies.Remove(slotSymbol);
            this.SlotReelStrategy.SlotSymbolStrategies.Insert(0, slotSymbol);
        }


        public IEnumerator MoveDownSlotSymbol(ASlotSymbolStrategy slotSymbol, int numberOfSlotPositions, float duration)
        {
            float startY = slotSymbol.LocalPosition.y;
            // A start at y 300 with delta 100 and 2 positions gives endY 100.
            float endY = slotSymbol.LocalPosition.y - (SymbolPositionDelta * numberOfSlotPositions);
            float currentTime = 0f;
            
            
            while(currentTime < duration)
            {
                Vector3 pos = slotSymbol.LocalPosition;
                pos.y = Mathf.Lerp(startY, endY, Mathf.Clamp01(currentTime / duration) );
                slotSymbol.LocalPosition = pos;

                currentTime += Time.deltaTime;
                yield return null;
            }

            // The last loop frame stops short of endY, so this sets it exactly. With a duration of
            // 0 or less the loop is skipped and the symbol jumps straight there.
            Vector3 newPosition = slotSymbol.LocalPosition;
            newPosition.y = endY;
            slotSymbol.LocalPosition = newPosition;
            

            yield break;
        }
    }
}
