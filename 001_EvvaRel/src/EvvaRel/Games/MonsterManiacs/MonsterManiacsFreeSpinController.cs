/*
 * Stops the reels during free spins one at a time, deciding before each stop whether to play a
 * bonus anticipation effect, and plays a closing sound when free spins end. The subview captured
 * in Initialize supplies the bonus-symbol tests, symbol height, game name and stop alerts.
 * StopSpin is a coroutine: for each reel it scans the visible symbols of the spin result and
 * checks counts gathered from the reels to its left. It may show an effect and wait, then starts
 * that reel's stop and pauses before moving to the next reel.
 */
using System.Collections;
using EvvaRel.Framework;
using EvvaRel.Games.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.MonsterManiacs
{
    public class MonsterManiacsFreeSpinController : GenericFreeSpinController
    {
        /// <summary>
        /// Typed view of the subview passed to Initialize; the cast there throws if it is not a
        /// GenericSlotsSubView.
        /// </summary>
        private GenericSlotsSubView GenericSubView;

        public override void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            GenericSubView = (GenericSlotsSubView) subview;

            base.Initialize(subview, slotsState);
        }

        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            // Each kind (wheel, pick, free spin) has a running count of earlier reels that showed
            // it and a 0/1 flag for the current reel, so a reel with two matching symbols still
            // adds only one.
            int bonusSymbolsWheel = 0;
            int bonusInReelWheel = 0;
            int bonusSymbolsPick = 0;
            int bonusInReelPick = 0;
            int bonusSymbolsFs = 0;
            int bonusInReelFs = 0;

            for (var i = 0; i < slotReels.Length; i++)
            {
                var sr = slotReels[i];

                for (int j = 0; j < SubView.getVisibleSymbolsPerReel(); j++)
                {
                    if (GenericSubView.IsCardWheelBonus(spinResult.ReelsBySymbolIndex[i][j])) bonusInReelWheel = 1;
                    if (GenericSubView.IsCardPickBonus(spinResult.ReelsBySymbolIndex[i][j])) bonusInReelPick = 1;
                    if (GenericSubView.IsCardFreeSpinBonus(spinResult.ReelsBySymbolIndex[i][j])) bonusInReelFs = 1;
                }

                SlotReel.AnticipationState wheelState = SlotReel.AnticipationState.NONE;
                SlotReel.AnticipationState pickState = SlotReel.AnticipationState.NONE;
                SlotReel.AnticipationState fsState = SlotReel.AnticipationState.NONE;

                // Wheel anticipation is checked only on reel index 4, when exactly two earlier
                // reels held a wheel symbol and at most two held a pick symbol. For example, wheel
                // symbols on reels 0 and 2 give a count of 2 here, and a wheel symbol on reel 4
                // then makes it a hit.
                if (bonusSymbolsWheel == 2 && bonusSymbolsPick <= 2 && (i == 4))
                {
                    if (bonusInReelWheel > 0)
                    {
                        wheelState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                    }
                    else
                    {
                        wheelState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                    }
                }

                // Pick anticipation is checked on reel index 2, so reels 0 and 1 must both have
                // shown a pick symbol.
                if (bonusSymbolsPick == 2 && bonusSymbolsWheel <= 2 && (i == 2))
                {
                    if (bonusInReelPick > 0)
                    {
                        pickState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                    }
                    else
                    {
                        pickState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                    }
                }

                // Free-spin anticipation also sits on reel index 4, needing exactly two earlier
                // reels with a free-spin symbol.
                if (bonusSymbolsFs == 2 && bonusSymbolsPick <= 2 && (i == 4))
                {
                    if (bonusInReelFs > 0)
                    {
                        fsState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                    }
                    else
                    {
                        fsState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                    }
                }

                Vector3 effectPos = sr.transform.position + Vector3.up*GenericSubView.SymbolHeight()*2;

                // A hit on any kind wins over a fail on another. Either outcome sets the reel's
                // state, spawns the effect two symbol heights above the reel and holds for two
                // seconds before that reel stops.
                if (wheelState == SlotReel.AnticipationState.ANTICIPATION_HIT ||
                    pickState == SlotReel.AnticipationState.ANTICIPATION_HIT ||
                    fsState == SlotReel.AnticipationState.ANTICIPATION_HIT)
                {
                    sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                    SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GenericSubView.GameName(), effectPos);
                    yield return new WaitForSeconds(2.0f);
                }
                else if (wheelState == SlotReel.AnticipationState.ANTICIPATION_FAIL ||
                         pickState == SlotReel.AnticipationState.ANTICIPATION_FAIL ||
                         fsState == SlotReel.AnticipationState.ANTICIPATION_FAIL)
                {
                    sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                    SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GenericSubView.GameName(), effectPos);
                    yield return new WaitForSeconds(2.0f);
                }

                // Counts grow only after the decision, so a reel's own symbols never count toward
                // its own anticipation.
                bonusSymbolsWheel += bonusInReelWheel;
                bonusInReelWheel = 0;

                bonusSymbolsPick += bonusInReelPick;
                bonusInReelPick = 0;

                bonusSymbolsFs += bonusInReelFs;
                bonusInReelFs = 0;

                // The reel stop runs as its own coroutine with the parameter's symbol indices,
                // while the scan above reads spinResult.ReelsBySymbolIndex; the 0.3 second wait
                // then staggers the stops.
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                GenericSubView.SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(0.3f);
            }
        }

        public override IEnumerator EndFreeSpins()
        {
            // Plays the end sound at half volume, then waits for the accumulated free-spin base
            // end sequence to finish.
            SoundManager.GetInstance()
                .PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.monster_freespin_end,
                    0.5f);
            yield return
                StartCoroutine(Base_AccumulatedFreeSpinController_EndFreeSpins());
        }
    }
}
