/*
 * Cycles the scatter, ways and payline wins once, then waits for any win celebration to finish
 * before firing the pending next-scene event.
 */
using System.Collections;
using UnityEngine;
using EvvaRel.Framework;
using GameEngine2;
using GameEngine2.Strategies;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{
    public class NorviroWinCyclerStrategy : WinCyclerStrategy
    {
        public AWinCelebrationStrategy WinCelebrationStrategy { get; set; }

        public override IEnumerator CycleSingleOutcomes(int loop = -1)
        {
            yield return StartCoroutine(CycleSingleOutcomesScatterWaysPaylines(loop));

            // Wait until the WIN Scatter teeny tiny animation is finished
            while (WinCelebrationStrategy != null && WinCelebrationStrategy.IsPlaying)
            {
                // Polls no more often than every 0.1 s, even when CycleGapWaitTime is zero or
                // negative.
                yield return new WaitForSeconds(System.Math.Max(0.1f, CycleGapWaitTime));
            }

            if (nextEventActive && !string.IsNullOrEmpty(NextEvent))
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.LOAD_NEW_SCENE, NextEvent);
                // Cleared so the scene load is dispatched only once until the flag is set again.
                nextEventActive = false;
            }

            yield return null;
        }
    }
}
