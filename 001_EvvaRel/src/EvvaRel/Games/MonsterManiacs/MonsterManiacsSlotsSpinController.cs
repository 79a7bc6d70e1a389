/*
 * Stops the reels for a paid spin one at a time, playing an anticipation effect when two earlier
 * reels already show the wheel or pick bonus symbol, and finishes only after the reels have
 * settled. Initialize keeps a typed subview for the bonus-symbol tests, symbol height, game name
 * and stop alerts. StopSpin scans each reel's visible symbols in the spin result, compares counts
 * from the reels to its left, and waits two seconds after any effect. Unlike the free-spin
 * version, only wheel and pick symbols drive anticipation, and the pause between reels is
 * VariableReelStopTime.
 */
using System.Collections;
using EvvaRel.Framework;
using EvvaRel.Games.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.MonsterManiacs
{
    public class MonsterManiacsSlotsSpinController : SlotsSpinController
    {
        /// <summary>
        /// Set from the subview in Initialize; the cast throws if the subview is not a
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
            // Per kind, a running count of earlier reels with the symbol plus a 0/1 flag for the
            // current reel, so several matches on one reel still count once.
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

                // Wheel anticipation: reel index 4, exactly two earlier wheel reels and at most
                // two earlier pick reels. A wheel symbol on reel 4 makes it a hit, otherwise a
                // fail.
                if (bonusSymbolsWheel == 2 && bonusSymbolsPick <= 2 && (i == 4) && (i == 4))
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

                // Pick anticipation: reel index 2, which needs pick symbols on both reel 0 and
                // reel 1.
                if (bonusSymbolsPick == 2 && bonusSymbolsWheel <= 2 && (i == 2) && (i == 2))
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

                Vector3 effectPos = sr.transform.position + Vector3.up*GenericSubView.SymbolHeight()*2;

                // A hit on either kind takes priority over a fail on the other.
                if (wheelState == SlotReel.AnticipationState.ANTICIPATION_HIT || pickState == SlotReel.AnticipationState.ANTICIPATION_HIT)
                {
                    sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                    SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, GenericSubView.GameName(), effectPos);
                    yield return new WaitForSeconds(2.0f);
                }
                else if (wheelState == SlotReel.AnticipationState.ANTICIPATION_FAIL || pickState == SlotReel.AnticipationState.ANTICIPATION_FAIL)
                {
                    sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                    SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, GenericSubView.GameName(), effectPos);
                    yield return new WaitForSeconds(2.0f);
                }

                // Added after the check so the current reel is judged only against the reels
                // before it.
                bonusSymbolsWheel += bonusInReelWheel;
                bonusInReelWheel = 0;

                bonusSymbolsPick += bonusInReelPick;
                bonusInReelPick = 0;

                bonusSymbolsFs += bonusInReelFs;
                bonusInReelFs = 0;

                // The stop uses the parameter's symbol indices, while the scan above reads
                // spinResult.ReelsBySymbolIndex.
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                GenericSubView.SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(VariableReelStopTime);
            }
            // After the last reel's stop has been started, the coroutine waits on
            // WaitForReelSpinCompletion, so anything yielding on StopSpin resumes only when that
            // wait ends.
            yield return StartCoroutine(WaitForReelSpinCompletion());
        }
    }
}
