/*
 * Drives the base-game spin cycle for Sheerluck Hound as a coroutine-based SlotsSpinController.
 * Enter plays the reel intro and then enables the spin button or resumes auto-spins.
 * CoStartSpinReels checks that the player has enough chips, logs analytics, locks the UI and sends
 * the spin request. StopSpin stops the reels one at a time, with anticipation effects once bonus
 * symbols have appeared on two reels. DisplaySpinResults shows wins and hands bonus events to the
 * subview's SpinCompleteHandler, and it finishes the spin only if this controller is still the
 * active one afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using UnityEngine;

namespace EvvaRel.Games.SheerluckHound
{
    public class SheerluckHoundSlotsSpinController : SlotsSpinController
    {
        /// <summary>
        /// Holds symbol objects whose SheerluckHoundButton must be reset before the next spin. The
        /// list is emptied and replaced at the start of each spin in CoStartSpinReels.
        /// </summary>
        public List<GameObject> SymbolsToReset = new List<GameObject>();

        protected override bool SlamStopEnable
        {
            get { return true; }
        }

        /// <summary>
        /// Lets other code ask, without an instance, whether auto-spins are waiting to resume.
        /// </summary>
        public static bool WillResumeAutoSpin()
        {
            return SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0;
        }

        public override void Enter()
        {
            StartCoroutine(coEnter());
        }

        /// <summary>
        /// The timing runs as follows: a 1 s pause, then the five reel intros start 0.1 s apart,
        /// then another 0.5 s before the spin button is shown. The button stays disabled until the
        /// end, when it is either re-enabled or left to the auto-spin restart.
        /// </summary>
        protected IEnumerator coEnter()
        {
            EventManager.OnUnlockView();
            popsicle.gameObject.SetActive(true);

            spinButton.SetTypeText(string.Empty);
            spinButton.SetSpinText("SPIN");
            spinButton.SetAmount(SubView.GetSpinCost());
            spinButton.SetButtonEnabled(false);

            yield return new WaitForSeconds(1.0f);
            for (int reelIndex = 0; reelIndex < 5; ++reelIndex)
            {
                StartCoroutine(slotReels[reelIndex].IntroAnimation());
                yield return new WaitForSeconds(0.1f);
            }
           
            yield return new WaitForSeconds(0.5f);
            spinButton.GetComponent<HUDItem>().Show(0.25f);

            // With a resume count above zero, the popsicle stays locked and the button stays
            // disabled while auto-spins restart.
            if (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0)
            {
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            }
            else
            {
                popsicle.Unlock();
                spinButton.SetButtonEnabled(true);

            }
        }

        public override IEnumerator SpinResultHelper(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // After free spins, only the payline cycle runs and the flag is cleared. In normal
            // play, the base helper also runs after the cycle.
            if ((SubView as SheerluckHoundSlotsSubview).wasInFreeSpinMode)
            {
                yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
                (SubView as SheerluckHoundSlotsSubview).wasInFreeSpinMode = false;
            }
            else
            {
                yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
                yield return StartCoroutine(Base_SlotsSpinController_SpinResultHelper(spinResult));
            }
        }

        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // bonusSymbols counts reels stopped so far that show at least one bonus symbol, and
            // bonusInReel is a 0/1 flag for the current reel. The inner loop breaks on the first
            // hit, so each reel adds at most one.
            int bonusSymbols = 0;
            int bonusInReel = 0;

            for (int i = 0; i < slotReels.Length; i++)
            {
                SheerluckHoundSlotReel sr = (SheerluckHoundSlotReel)slotReels[i];

                for (int j = 0; j < SubView.getVisibleSymbolsPerReel(); j++)
                {
                    // Bonus detection reads spinResult.ReelsBySymbolIndex, while the reel itself
                    // stops on the reelsBySymbolIndex parameter.
                    if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel = 1;
                        break;
                    }
                }

                // The test runs before the current reel is counted, so anticipation starts at the
                // third reel at the earliest. For example, with bonus symbols on reels 0 and 1,
                // reel 2 sees bonusSymbols == 2 and gets HIT if it also has a bonus symbol,
                // otherwise FAIL.
                if (bonusSymbols > 1)
                {
                    // When StopReels is set, the anticipation effect and its 2 s pause are
                    // skipped.
                    if (!StopReels)
                    {
                        // The effect is placed two symbol heights above the reel's position.
                        Vector3 pos = sr.transform.position + Vector3.up * (SubView.SymbolHeight() * 2);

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
                }

                bonusSymbols += bonusInReel;

                SubView.SendStopAlert(i, reelsBySymbolIndex);
                // The flag is always true for reels 0 to 2. For reels 3 and 4, it is true only
                // once at least two reels, including this one, have shown a bonus symbol.
                StartCoroutine(sr.SheerluckStopSpin(reelsBySymbolIndex[i], (bonusSymbols > 1 || i < 3)));
                // The last reel waits a fixed 0.3 s; the others wait VariableReelStopTime.
                if (slotReels.Length - 1 == i)
                {
                    yield return new WaitForSeconds(0.3f);
                }
                else
                {
                    yield return new WaitForSeconds(this.VariableReelStopTime);
                }

                // The flag is reset so the next reel is checked on its own.
                bonusInReel = 0;
            }

            SubView.spinButton.SetSpinText("SPIN");

            yield return StartCoroutine(WaitForReelSpinCompletion());
        }

        /// <summary>
        /// Leaving this controller while auto-spinning stops and ends the auto-spin run.
        /// </summary>
        public override void Exit()
        {
            if (IsAutoSpinMode())
            {
                StopAutoSpin(true);
                EndAutoSpins();
            }
        }

        protected override IEnumerator DisplaySpinResults(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // Unlocking the UI and showing messages are skipped while a blocking bonus is running
            // or during auto-spin. The view is unlocked only when no bonus game is about to start
            // and no progressive was won.
            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode())
            {

                if (MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin() == false)
                {
                    popsicle.Unlock();
                }
                
                if (spinResult.TotalPayout == 0)
                {
                    SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    // For example, a payout of 1,500,000 would be shown in short format with up to
                    // two decimals.
                    popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
                }

                if (!SubView.SpinCompleteHandler.willEnterBonusGame && MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin() == false)
                {
                    EventManager.OnUnlockView();
                }
            }

            // Spinning is cleared before wins are shown, whatever the payout.
            SetSpinning(false, spinResult);

            if (spinResult.TotalPayout > 0)
            {
                // Find the payout offset space
                SubView.CalculateOffset();
                yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
            }

            // This can call TransitionToState and swap in the free-spin controller. That is why
            // the steps below first check which controller is current.
            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode() && MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin() == false)
            {
                spinButton.SetSpinText("SPIN");
                spinButton.SetButtonEnabled(true);
            }

            // The spin is finished, events are fired and auto-spin continues only if no bonus
            // replaced this controller during HandleBonusEvents.
            if (SubView.CurrentSpinController is SheerluckHoundSlotsSpinController)
            {
                if (IsAutoSpinMode())
                {
                    // Auto-spin ends when an exit was requested or no spins remain, for example
                    // when remainingAutoSpinCount reaches 0 after the last spin.
                    if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
                    {
                        EndAutoSpins();
                    }
                }
                SlotsEventManager.OnSpinComplete(spinResult);
                EventManager.OnWagerComplete();
               
                yield return StartCoroutine(SpinResultHelper(spinResult));

                if (IsAutoSpinMode())
                {
                    AutoSpin();
                }
            }
        }
        protected override IEnumerator CoStartSpinReels()
        {
            yield return StartCoroutine(WaitForSubviewToClearStartSpin());
            
            // Each entry must carry a SheerluckHoundButton component.
            foreach(GameObject go in SymbolsToReset)
            {
                go.GetComponent<SheerluckHoundButton>().Reset();
            }

            SymbolsToReset = new List<GameObject>();
            // If the controller is not ready, nothing else happens: no spin, no unlock.
            if (IsReadyToSpin())
            {
                // The wager per line is read from the popsicle before Spin() and Lock() change the
                // UI.
                long wagerPerLine = SubView.GetPopsicle().GetWagerPerLine();

                if (SubView.HasChipsToSpin(false))
                {
                    // The first-spin event is sent at most once per session, because the flag is
                    // set before tracking.
                    if (!PlayerProgressManager.GetInstance().firstSessionSpin)
                    {
                        //Leanplum first session spin
                        PlayerProgressManager.GetInstance().firstSessionSpin = true;
                        LeanplumManager.Instance.Track(LeanplumEventId.LP_SLOT_FIRST_SPIN, new Dictionary<string, object>
                        {
                            {"game", SubView.GameID},
                            {"chips", SubView.GetSpinCost()}
                        });
                    }
                    

                    // Manual-spin analytics and the spin effect are skipped during auto-spin. The
                    // event logged depends on whether the progressive is qualified.
                    if (!IsAutoSpinMode())
                    {
                        SlotsEffectsManager.GetInstance().PlayEffectWhenSpin(SubView.spinButton.gameObject);

                        if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
                        {
                            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                                ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_SpinManualProgreessive),
                                new Dictionary<string, string>{{ "st2", SubView.GameID }, { "v", (SubView.GetSpinCost()).ToString () } });
                        }
                        else
                        {
                            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                                ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_SpinManual),
                                new Dictionary<string, string>{{ "st2", SubView.GameID }, { "v", (SubView.GetSpinCost()).ToString () } });

                        }
                    }

                    Spin();

                    SubView.GetPopsicle().Lock();
                    if (SubView.GetHelpButton() != null)
                    {
                        SubView.GetHelpButton().GetComponent<HUDItem>().Hide(null, 0.25f);
                    }

                    // The request is sent only after the reels start and the popsicle is locked.
                    SendSpinReelsRequest(wagerPerLine);
                }
                else
                {
                    // Without enough chips, auto-spin ends and the UI is restored so the player
                    // can act.
                    EventManager.OnUnlockView();
                    EndAutoSpins();
                    if (SubView.GetHelpButton() != null)
                    {
                        SubView.GetHelpButton().GetComponent<HUDItem>().Show(0.25f);
                    }
                    SubView.GetPopsicle().Unlock();
                    SubView.spinButton.SetButtonEnabled(true);
                }
            }
        }
    }
}
