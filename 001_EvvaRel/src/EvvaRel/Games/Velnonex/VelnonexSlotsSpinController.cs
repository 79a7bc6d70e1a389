using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using DorveRo.Analytics;

namespace EvvaRel.Games.Velnonex
{
    /// <summary>
    /// Base-game controller: anticipation effects on the reels, progressive-aware win analytics,
    /// quest and journey updates, and autospin continuation.
    /// </summary>
    public class VelnonexSlotsSpinController : SlotsSpinController
    {
        [SerializeField]
        protected float ACP_OFFSET_Y = 650f;

        protected override bool SlamStopEnable
        {
            get {
                return true;
            }
        }

        /*
         * @method willResumeAutoSpin
         * @desc Determines whether or not the machine will need to resume autospin due to an interruption
         * @returns bool - whether or not the machine will resume autospin
         */
        public static bool WillResumeAutoSpin()
        {
            // A positive count left by an interrupted autospin run makes coEnter restart autospin
            // instead of unlocking the controls.
            return static_RESUME_AUTOSPIN_COUNT > 0;
        }

        /*
         * @method enter
         * @desc behavior to be performed when this state is entered
         * @returns void
         */
        public override void Enter()
        {
            StartCoroutine(coEnter());
        }

        private IEnumerator coEnter()
        {
            EventManager.OnUnlockView();
            popsicle.gameObject.SetActive(true);
            spinButton.SetTypeText(string.Empty);
            spinButton.SetSpinText("SPIN");
            spinButton.SetAmount(SubView.GetSpinCost());
            spinButton.SetButtonEnabled(false);
            ((VelnonexSlotsSubView)SubView).PlayMPFReturnMusic(1f);

            //intro animation for reels
            for (int reelIndex = 0; reelIndex < 5; reelIndex++)
            {
                StartCoroutine(slotReels[reelIndex].IntroAnimation());
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.5f);
            spinButton.GetComponent<HUDItem>().Show(0.25f);

            // Only resume auto spin if we were previously in auto-spin mode
            if (static_RESUME_AUTOSPIN_COUNT > 0)
            {
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            }
            else
            {
                popsicle.Unlock();
                spinButton.SetButtonEnabled(true);
            }
        }

        protected override IEnumerator SpinHelper()
        {
            yield return StartCoroutine(base.SpinHelper());

            // After returning from STW play, games with a progressive wait an extra 1.5 s once the
            // reels are spinning.
            if (((VelnonexSlotsSubView)SubView).JustReturnedFromSTWSpin)
            {
                if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                {
                    yield return new WaitForSeconds(1.5f);
                }
            }
        }

        public override void Exit()
        {
            if (IsAutoSpinMode())
            {
                StopAutoSpin(true);
                EndAutoSpins();
            }
        }

        /*
         * @method displaySpinResults
         * @desc Displays the results from the spin reels before handling free spins or big wins
         * @returns void
         */
        protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            // Free spins are accumulated first, if that controller exists, before any button or
            // message state is reset.
            if (SubView.GetSpinController<AccumulatedFreeSpinController>() != null)
                yield return StartCoroutine(SubView.GetSpinController<AccumulatedFreeSpinController>().FreeSpinAccumulation(spinResult));
            //Reset the top box and spin button if there are no effects needing to show up (since it has a copy of spin button)
            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode())
            {
                // After a progressive win, the popsicle and view stay locked so the progressive
                // presentation can use them.
                if (!MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
                {
                    popsicle.Unlock();
                }

                if (spinResult.TotalPayout == 0)
                    SubView.StartCoroutine("LoopIdleMessages");
                else
                    popsicle.SetMessage("Total Win: " + Util.formatNumber(spinResult.TotalPayout));

                if (!SubView.SpinCompleteHandler.willEnterBonusGame && !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
                {
                    EventManager.OnUnlockView();
                }
            }

            SetSpinning(false, spinResult);

            if (spinResult.TotalPayout > 0)
            {
                // We need to do that here because on base spin we don't do
                // any "Rapid Result" (aka we don't see the reels blur harshly).
                // This is especially true on full screen's scatter(s).
                // "autospin" mode can stop the reels, but the player doesn't
                // know yet if there's any scatter. If any, we want
                // the Scroller's offset to be correct by the end of base spin.
                SubView.CalculateOffset();

                //display wins
                yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
            }

            // The spin button is enabled only after the payline wins have been shown, and only if
            // nothing else is taking over the screen.
            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode() && !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
            {
                spinButton.SetButtonEnabled(true);
            }

            // Triggers effects for bonuses
            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

            // Completion and autospin continuation run only if this controller is still current; a
            // bonus entered in HandleBonusEvents may have changed it.
            if (SubView.CurrentSpinController is VelnonexSlotsSpinController)
            {
                if (IsAutoSpinMode())
                {
                    // Autospin is ended here, so the IsAutoSpinMode check below decides between
                    // another spin and resetting the button.
                    if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
                    {
                        EndAutoSpins();
                    }
                }

                SlotsEventManager.OnSpinComplete(spinResult);
                EventManager.OnWagerComplete();
                StartCoroutine(SpinResultHelper(spinResult));

                if (IsAutoSpinMode())
                {
                    AutoSpin();
                }
                else
                {
                    spinButton.SetSpinText("SPIN");
                }
            }
        }

        protected override void AutoSpin()
        {
            if (((VelnonexSlotsSubView)SubView).JustReturnedFromSTWSpin)
            {
                // The first spin after STW play, whether from autospin or the spin button, turns
                // the stack wild off before spinning.
                SubView.StartCoroutine(((VelnonexSlotsSubView)SubView).ActivateStackWild(false));
            }
            base.AutoSpin();
        }

        public override IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            if (spinResult.ShouldTriggerCommonEvents)
            {
                TriggerCommonDtoEvents.TriggerMetaEvents(spinResult.Common);
            }

            //player has won something - fire an analytics event
            if (spinResult.TotalPayout > 0)
            {
                if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
                {
                    var dict = new System.Collections.Generic.Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } };

                    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive), dict);
                }
                else
                {
                    var dict = new System.Collections.Generic.Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } };

                    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), dict);
                }
            }

            //blocking bonuses suppress the idle animation in DisplaySpinResults, so check for blocking bonus events now
            SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            //wait for spin time to run out
            while (Time.time - spinStartTime < VariableMinSpinTime)
            {
                yield return null;
            }

            // The quest result is handled before the reels stop; symbol collection runs only after
            // every reel has stopped.
            yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsQuestController.coHandleGameResult());

            //trigger the reels to stop
            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

            // The server's balances, level and meta progress apply once the reels show the result, as in the base sequence.
            if (spinResult.ShouldTriggerCommonEvents)
            {
                TriggerCommonDtoEvents.TriggerEvents(spinResult.Common);
            }

            yield return StartCoroutine(WaitForReelSpinCompletion());

            yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsQuestController.coProcessSymbolCollection());

            SlotsMetaControllers.GetInstance().SlotsProgressiveController.processSpinEnd();

            // A progressive win stops autospin without preserving the remaining count.
            if (SlotsMetaControllers.GetInstance().SlotsProgressiveController.progressiveWonOnSpin())
            {
                StopAutoSpin(false);
            }

            SubView.OnSpinComplete();

            if (spinResult.Common.ChallengeCompletedEvent != null &&
                spinResult.Common.ChallengeCompletedEvent.ChallengeProgress.ChallengeId != 0)
            {
                PSLog.Log("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey +
                            ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars +
                            " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);
            }

            if (spinResult is SpinResult && (spinResult as SpinResult).JourneySummary != null)
            {
                // Update the model with any new journey milestone info
                JourneyManager.GetInstance().setInfoModel((spinResult as SpinResult).JourneySummary);
            }

            yield return DrainSuppressionQueue();

            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        public override void SpinButtonPressed()
        {
            if (((VelnonexSlotsSubView)SubView).JustReturnedFromSTWSpin)
            {
                SubView.StartCoroutine(((VelnonexSlotsSubView)SubView).ActivateStackWild(false));
            }
            base.SpinButtonPressed();
        }

        //do the stop spin sequence for all reels
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            // The number of earlier reels that show at least one card-bonus symbol in their
            // visible rows.
            int bonusSymbols = 0;
            int bonusInReel = 0;
            for (int i = 0; i < slotReels.Length; i++)
            {
                SlotReel sr = slotReels[i];

                for (int j=0; j<SubView.getVisibleSymbolsPerReel();j++)
                {
                    // The server result is read here, not the reelsBySymbolIndex argument; both
                    // are expected to be the same grid.
                    if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel = 1;
                        break;
                    }
                }

                // Anticipation starts on a reel once two or more earlier reels had a bonus. For
                // example, bonuses on reels 0 and 1 give anticipation from reel 2 on, each adding
                // a 2 s hold before that reel stops.
                if ((bonusSymbols > 1) && !StopReels)
                {
                    Vector3 pos = sr.transform.position + Vector3.up * ACP_OFFSET_Y;

                    // The HIT or FAIL state depends on whether this reel itself shows a bonus
                    // symbol.
                    if (bonusInReel > 0)
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
                    }
                    else
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
                    }

                    yield return new WaitForSeconds(2.0f);
                }

                // A reel adds at most one to the count, however many bonus symbols it shows.
                bonusSymbols += bonusInReel;
                bonusInReel = 0;

                //trigger the reel spin to stop
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));

                //stop alert said we hit more symbols of this type on the previous reel, so send stop alert for previous reel to change its status
                SubView.SendStopAlert(i, reelsBySymbolIndex);

                //always delay stopping the reel if we're continuing after a feature
                if (slotReels.Length - 1 == i)
                    yield return new WaitForSeconds(0.3f);
                else
                    yield return new WaitForSeconds(VariableReelStopTime);
            }

            yield return StartCoroutine(WaitForReelSpinCompletion());
        }
    }
}
