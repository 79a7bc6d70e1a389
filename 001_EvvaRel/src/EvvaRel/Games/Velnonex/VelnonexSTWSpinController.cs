using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using UnityEngine;
using DorveRo.Analytics;

namespace EvvaRel.Games.Velnonex
{
    /// <summary>
    /// Controller for the spin-until-win mode: it requests one server spin at a time and keeps
    /// going until a result reports SpinsToWinEnd, then hands control back through EndFreeSpins.
    /// </summary>
    public class VelnonexSTWSpinController : MonoBehaviour, ISpinController
    {
        /// <summary>
        /// HandleSpinResult holds the reels for at least this many seconds after SetSpinning(true),
        /// so a fast server reply still shows a full second of spinning.
        /// </summary>
        protected const float MIN_SPIN_TIME = 1f;

        protected VelnonexSlotsSubView SubView;
        protected Popsicle popsicle;
        protected SpinButton spinButton;
        protected SlotReel[] slotReels;

        protected float spinStartTime;
        protected bool isSpinning;
        protected bool recoveringSTWSpinMode;
        protected bool STWSpinMode;
        /// <summary>
        /// Set by the SuppressionQueueDrained event and polled by DrainSuppressionQueueHelper; it
        /// is reset only when a drain starts.
        /// </summary>
        protected bool suppressionQueueDrained;

        public float VariableReelStopTime { get; set; }
        public long SpinWinTotal { get; protected set; }

        /*********************************************
         * Method: PlayOpeningAnimation
         * Description:
         *		A method that holds reel animation that plays when the slot machine begin its opening animation
         */
        public IEnumerator PlayOpeningAnimation()
        {
            //animate the opening animations for the reels
            yield return null;

            //after opening animation, if interrupted restart free spins
            StartCoroutine(WaitBeforeRestartingFreeSpins());
        }

        /********************************************
         * Method: init
         * Description:
         *		A function called when the game is first initializing
         *
         ********************************************/
        public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SubView = (VelnonexSlotsSubView)subview;
            // The handler is added here and never removed in this class, so calling Initialize
            // twice on one instance would set the flag twice per event.
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
        }

        /********************************************
         *	Method: onSuppressionQueueDrained
         * Description:
         *		callback for suppression queue
         *
         ********************************************/
        private void OnSuppressionQueueDrained()
        {
            suppressionQueueDrained = true;
        }

        /********************************************
         * Method: activate
         * Description:
         *		A function called when the game is first initializing, after init and after the
         *		state has been initialized but prior to the Enter() function being called
         *
         ********************************************/
        public void Activate()
        {
            // These references are taken from the subview here, not in Initialize, so Spin,
            // StopSpin and BeginFreeSpins must not run before Activate.
            slotReels = SubView.SlotReels;
            popsicle = SubView.GetPopsicle();
            spinButton = SubView.spinButton;
        }

        /********************************************
         * Method: SpinResultHelper
         * Description:
         *		A function that does additional stuff after spin
         *
         ********************************************/
        public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
        {
            yield return null;
        }

        public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
        {
            isSpinning = spinEnabled;

            if (spinEnabled)
            {
                // This start time is what the MIN_SPIN_TIME wait in HandleSpinResult measures
                // against.
                spinStartTime = Time.time;
            }
        }

        public bool IsSpinning()
        {
            return isSpinning;
        }

        public void SetNormalSpinButton()
        {
            SubView.spinButton.SetTypeText(string.Empty);
            SubView.spinButton.SetSpinText("SPIN");
            SubView.spinButton.SetAmount(SubView.GetSpinCost());
        }

        public void Spin()
        {
            SetSpinning(true);

            SubView.OnSpinStart();
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
            SlotsEventManager.OnSpinStart();
            EventManager.OnWagerStart();

            // LoopIdleMessages is stopped by its string name, so it must have been started by name
            // on the subview, as DisplaySpinResults does.
            SubView.StopCoroutine("LoopIdleMessages");
            // The spin request in SendFreeSpinRequest is already sent before this, so the server
            // reply can arrive while the reels are still priming.
            StartCoroutine(SpinHelper());
            SlotsEffectsManager.GetInstance().ClearAllEffects();
        }

        private IEnumerator SpinHelper()
        {
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            foreach (SlotReel sr in slotReels)
            {
                if (sr.gameObject.activeSelf)
                    sr.PrimeReel();
            }

            float dtime = Time.deltaTime;
            float elapsedTime = 0.0f;
            // About half a second of priming passes before the reels start. The wait counts frame
            // deltas, so it ends on the first frame past 0.5 s, not exactly at 0.5 s.
            while (elapsedTime <= 0.5)
            {
                yield return null;
                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }

            foreach (SlotReel sr in slotReels)
            {
                if (sr.gameObject.activeSelf)
                    sr.Spin();
            }
        }

        /*
        * @method
        * @desc wrapper for EventManager's suppression queue drain function
        * @returns coroutine
        */
        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        /*
        * @method
        * @desc logic for using EventManager's suppression queue drain function
        * @returns IEnumerator
        */
        protected IEnumerator DrainSuppressionQueueHelper()
        {
            // If nothing is pending, the flag is set to true at once so the loop below does not
            // wait for an event that would never fire. The check happens before popups are
            // released on the next line.
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();

            // Releasing popups is what lets the queue drain; the SuppressionQueueDrained event
            // then ends the wait.
            EventManager.OnSuppressPopup(false);

            while (!suppressionQueueDrained)
            {
                yield return null;
            }
        }

        //do the stop spin sequence for all reels
        public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            // Reels stop left to right, 0.3 s apart; inactive reels get no stop call but still
            // receive their stop alert and the delay.
            for (int i = 0; i < slotReels.Length; i++)
            {
                SlotReel sr = slotReels[i];

                if (sr.gameObject.activeSelf)
                {
                    //trigger the reel spin to stop
                    StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                }

                // The full result grid is passed with the reel index so the subview can judge this
                // reel's stop against the symbols around it.
                SubView.SendStopAlert(i, reelsBySymbolIndex);

                //always delay stopping the reel if we're continuing after a feature
                yield return new WaitForSeconds(0.3f);
            }

            yield return StartCoroutine(WaitForReelSpinCompletion());
        }

        public IEnumerator WaitForReelSpinCompletion()
        {
            //use a bool forloop to determine if all reels are finished spinning
            bool allReelsStopped = false;
            // The reels are checked after yielding a frame, so this always takes at least one
            // frame, even when every reel has already stopped.
            while (!allReelsStopped)
            {
                yield return null;

                allReelsStopped = true;
                for (int i = 0; i < slotReels.Length; i++)
                {
                    SlotReel sr = slotReels[i];
                    // Inactive reels are counted here too, so a reel left spinning while hidden
                    // would keep this loop waiting.
                    if (sr.isSpinning)
                    {
                        allReelsStopped = false;
                    }
                }
            }
        }

        /// <summary>
        /// This mode never reports free-spin mode, so the free-spin check in DisplaySpinResults
        /// never blocks the reset; only STW mode does.
        /// </summary>
        public bool IsFreeSpinMode()
        {
            return false;
        }

        public void SetFreeSpinMode(bool isFreeSpinMode)
        {
        }

        public void SpinButtonPressed()
        {
        }

        public bool IsSTWSpinMode()
        {
            return STWSpinMode;
        }

        public void SetSTWSpinMode(bool isSTWSpinMode)
        {
            STWSpinMode = isSTWSpinMode;
        }

        private IEnumerator WaitBeforeRestartingFreeSpins()
        {
            yield return new WaitForSeconds(1.0f);
            RestartFreeSpins();
        }

        public void SendFreeSpinRequest()
        {
            // The counter is raised 2.2 s later in a separate coroutine, so it does not hold up
            // the request below.
            if (IsSTWSpinMode())
            {
                StartCoroutine(updateTextBeforeFreeSpin());
            }

            // One request per spin. The success callback records the result, applies it to the
            // stored SlotsState if there is one, and then runs HandleFreeSpinResult, which may
            // call this method again.
            DotNetMobileServer.GetInstance().Slots_SpinTilWinSpin(SubView.GameName(),
                spinResult =>
                {
                    if (spinResult.ShouldTriggerCommonEvents)
                    {
                        TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                    }

                    SubView.mostRecentResult = spinResult;

                    var slotsState = (State)SubView.metaData.GetState("SlotsState");

                    if (slotsState != null)
                    {
                      slotsState.ApplySpinResult(spinResult);
                    }

                    StartCoroutine(HandleFreeSpinResult(spinResult));
                },
                () =>
                {
                    // On failure only an error is logged. No further request is made and the reels
                    // started below get no result to stop on.
                    PSLog.LogError("Failed SpinTilWinSpin", true);
                });

            // The argument is ignored; the button always reads SPIN / UNTIL / WIN.
            UpdateRemainingFreeSpins(1);

            Spin();

            // Each STW spin is logged with value "0", because it costs the player no wager.
            var dict = new System.Collections.Generic.Dictionary<string, string> { { "st2", SubView.GameID }, { "v", "0" } };
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), dict);
        }

        private IEnumerator updateTextBeforeFreeSpin()
        {
            SlotsEffectsManager.GetInstance().ClearAllEffects();
            yield return new WaitForSeconds(2.2f);
            SubView.freeSpinsCount++;
        }

        public IEnumerator BeginFreeSpins(int freespins)
        {
            SubView.ClearPayLines(true);
            SlotsEffectsManager.GetInstance().ClearAllEffects();

            SpinWinTotal = 0;

            // The first entry sets the mode up and sends the first request. If the mode is already
            // on, this is a retrigger, and only the "+N MORE FREE SPINS" text is shown.
            if (!IsSTWSpinMode())
            {
                // If migrating during autospin, kill it.
                if (IsAutoSpinMode())
                {
                    StopAutoSpin(true);
                }

                SubView.StartCoroutine(SubView.ActivateStackWild(true));

                EventManager.OnLockView(true);

                //stop progressive live updates during stw
                if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                {
                    MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
                    MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
                }
                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
                UpdateRemainingFreeSpins(freespins);
                // The mode is switched on before the fountain wait, so SendFreeSpinRequest sees
                // STW mode and raises freeSpinsCount.
                SetSTWSpinMode(true);
                popsicle.gameObject.SetActive(false);
                SubView.StartFountainAnimSeq();
                // The first request goes out only after the fountain animation has played for its
                // full length.
                yield return new WaitForSeconds(SubView.SECS_OF_FOUNTAIN_SHOW);
                SendFreeSpinRequest();
            }
            else
            {
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins.ToString(), "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
            }

            yield return null;
        }

        private void RestartFreeSpins()
        {
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
            // Resuming an interrupted STW session uses a count of 1; the count only feeds the
            // button text and the retrigger label.
            StartCoroutine(BeginFreeSpins(1));
        }

        public IEnumerator EndFreeSpins()
        {
            SubView.ClearPayLines(true);
            SlotsEffectsManager.GetInstance().ClearAllEffects();

            SubView.freeSpinsCount = 0;
            // The returned state is not used here.
            GameManager.GetInstance().GetMetaData().GetState("SlotsState");

            // This object is parented to the middle anchor and never destroyed in this method, so
            // every call leaves one more GameObject in the scene.
            GameObject transRootGO = new GameObject();
            transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
            transRootGO.transform.localPosition = Vector3.zero;
            // The payline cycle restarts unless the previous state was FREESPIN.
            if (SubView.SpinCompleteHandler.PreviousSpinState != SpinCompleteHandler.SpinState.FREESPIN)
            {
                StartCoroutine(SubView.StartPaylineCycle(SubView.mostRecentResult));
            }
            // The mode is cleared before ExitCurrentState, so anything that runs on exit sees
            // normal mode.
            SetSTWSpinMode(false);
            StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            if (SubView.SpinCompleteHandler.PreviousSpinState == SpinCompleteHandler.SpinState.SPIN)
            {
                // The popsicle hidden in BeginFreeSpins comes back only when the previous state
                // was the base game.
                popsicle.gameObject.SetActive(true);
            }

            SubView.SpinCompleteHandler.ExitCurrentState();
            yield return null;
        }

        protected void UpdateRemainingFreeSpins(int remaining)
        {
            spinButton.SetTypeText("SPIN");
            spinButton.SetSpinText("UNTIL");
            spinButton.SetAmount("WIN");
        }

        /********************************************
         * Method: HandleSpinResult
         * Description:
         *		A function that handles the spin results
         *      with sound and animations
         *
         ********************************************/
        public IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            //player has won something - fire an analytics event
            if (spinResult.TotalPayout > 0)
            {
                var dict = new System.Collections.Generic.Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } };
                UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), dict);
            }

      
            //blocking bonuses suppress the idle animation in DisplaySpinResults, so check for blocking bonus events now
            SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            //wait for spin time to run out
            while (Time.time - spinStartTime < MIN_SPIN_TIME)
            {
                yield return null;
            }

            //trigger the reels to stop
            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

            SubView.OnSpinComplete();

            //if the spin results in a completed challenge, log it
            if(spinResult.Common.ChallengeCompletedEvent != null)
            {
                PSLog.Log("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: "
                            + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);

            }

            // Popups held back during the spin are let out and waited on before the results are
            // shown, so win display does not overlap them.
            yield return DrainSuppressionQueue();
  
            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
        {
            yield return StartCoroutine(HandleSpinResult(spinResult));
            EventManager.OnUpdateChipDisplay(true, true);
            DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult res = spinResult as DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult;
            // The cast result is used without a null check, so the spin result must be the
            // concrete SpinResult type.
            if (!res.SpinsToWinEnd)
            {
                SendFreeSpinRequest();
            }
            else
            {
                // The final winning spin stays on screen for 4 s before the mode ends and control
                // goes back.
                yield return new WaitForSeconds(4f);
                StartCoroutine(EndFreeSpins());
                // SpinResultHelper also ran at the end of DisplaySpinResults, so on the final spin
                // it runs twice.
                StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        /*
         * @method displaySpinResults
         * @desc Displays the results from the spin reels before handling free spins or big wins
         * @returns void
         */
        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            if (IsSTWSpinMode())
            {
                // Payouts add up across the whole session. BeginFreeSpins resets the total to 0
                // when a session starts or is retriggered.
                SpinWinTotal += spinResult.TotalPayout;
            }

            //Reset the top box and spin button if there are no effects needing to show up
            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsSTWSpinMode() && !IsFreeSpinMode())
            {
                spinButton.SetButtonEnabled(true);
                popsicle.Unlock();

                if (spinResult.TotalPayout == 0)
                    SubView.StartCoroutine("LoopIdleMessages");
                else
                    popsicle.SetMessage("Total Win: " + Util.formatNumber(spinResult.TotalPayout));

                EventManager.OnUnlockView();
            }

            // The spinning flag is cleared before the win display and bonus handling, so those
            // steps see the controller as idle.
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

            // Triggers effects for bonuses
            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

            SlotsEventManager.OnSpinComplete(spinResult);
            yield return StartCoroutine(SpinResultHelper(spinResult));
        }

        public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            yield return null;

            foreach (var component in spinResult.BonusComponents)
            {
                // A bonus component both of type SpinTilWinSpinResult and triggered starts STW
                // with a count of 1. Each matching component starts it again, one after another.
                if (component is SpinTilWinSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    yield return new WaitForSeconds(0.6f);
                    yield return StartCoroutine(BeginFreeSpins(1));
                }
            }
        }

        /*
         * @method enter
         * @desc behavior to be performed when this state is entered
         * @returns void
         */
        public void Enter()
        {
        }

        /*
         * @method exit
         * @desc behavior to be performed when this state is exited
         * @returns void
         */
        public void Exit()
        {
            // The base controller reads this flag to re-activate the stack wild and to add a
            // progressive delay after STW play.
            SubView.JustReturnedFromSTWSpin = true;
        }

        /*
         * @method suspend
         * @desc behavior to be performed when the SSM is suspended
         * @returns void
         */
        public void Suspend()
        {
        }

        /*
         * @method resume
         * @desc behavior to be performed when the SSM is resumed
         * @returns void
         */
        public void Resume()
        {
        }

        /*
         * @method tryStartAutoSpin
         * @desc attempted to run autospin and returns success/failure
         * @returns bool - success/failure
         */
        public bool TryStartAutoSpin(int autospins)
        {
            return false;
        }

        /*
         * @method IsAutoSpinMode
         * @desc whether or not this mode allows autospin
         * @returns false
         */
        public bool IsAutoSpinMode()
        {
            return false;
        }

        /*
         * @method stopAutoSpin
         * @desc stops autospin mode
         * @returns void
         */
        public void StopAutoSpin(bool preserve = false)
        {
        }

        /*
         * @method restartAutoSpins
         * @desc restart autospins
         * @returns void
         */
        public void RestartAutoSpins()
        {
        }

        /*
         * @method endAutoSpins
         * @desc end autospins
         * @returns void
         */
        public void EndAutoSpins()
        {
        }

        /*
         * @method willExitAutoSpinMode
         * @desc whether or not to exit autospin mode
         * @returns bool
         */
        public bool WillExitAutoSpinMode()
        {
            return false;
        }

        /*
         * @method onViewWillDisappear
         * @desc called when the Slot game will disappear
         * @returns void
         */
        public void OnViewWillDisappear()
        {
        }
    }
}
