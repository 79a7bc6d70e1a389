/*
 * Runs the free-spin bonus round of a slot game. HandleBonusResult finds a triggered free-spin
 * component, records the award and wager, and calls BeginFreeSpins, which locks the view, restyles
 * the spin button and sends the first server request. Each SendFreeSpinRequest lowers the
 * remaining count and starts the reel animation through Spin. Its server callback applies the
 * result to the stored slots state and runs HandleFreeSpinResult, which stops the reels, shows
 * wins, flies accumulated bonus symbols and then either requests again or ends the round.
 * Initialize restores an interrupted batch and PlayOpeningAnimation restarts it. Activate must run
 * first, because every spin path uses the reels, popsicle, spin button and accumulator it caches.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;


namespace EvvaRel.Games.VALRALIN
{
    public class VALRALINFreeSpinController : MonoBehaviour, EvvaRel.Framework.ISpinController
    {
        /// <summary>
        /// Minimum seconds between spin start and stopping the reels in HandleSpinResult, and also
        /// the delay before WaitBeforeRestartingFreeSpins restarts a recovered round.
        /// </summary>
        protected const float MIN_SPIN_TIME = 1.0f;
        /// <summary>
        /// Seconds that SpinHelper keeps the reels primed before it starts them spinning.
        /// </summary>
        protected const float MIN_FREESPIN_TIME = 0.5f;
        protected const float MIN_AUTOSPIN_TIME = 0.5f;
        protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1.0f;
        protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1.0f;
        protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
        protected const float MPF_SCALE_INTERVAL = 4.5f;
        protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2.0f;

        protected const float REEL_SPACING = 328;
        protected const float REELS_X_OFFSET = -657;
        protected const float REELS_Y_OFFSET = 626;
        protected const string PAYLINE_KEY = "payline";
        protected const string REEL_INDICIES_KEY = "reelIndicies";
        protected const string WIN_AMOUNT_KEY = "winAmount";
        protected const float SPIN_BUTTON_HIDING_X = 160;
        protected const float SPIN_BUTTON_HIDING_Y = -150;
        protected const float SPIN_BUTTON_HIDING_Z = -150;
        protected const float SPIN_BUTTON_VISIBLE_X = -138;
        protected const float SPIN_BUTTON_VISIBLE_Y = 85;
        protected const float SPIN_BUTTON_VISIBLE_Z = -150;
        protected const float STRIP_BUTTON_HIDING_X = 300;
        protected const float STRIP_BUTTON_HIDING_Y = 355;
        protected const float STRIP_BUTTON_HIDING_Z = -150;
        protected const float STRIP_BUTTON_VISIBLE_X = -20;
        protected const float STRIP_BUTTON_VISIBLE_Y = 355;
        protected const float STRIP_BUTTON_VISIBLE_Z = -150;
        protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

        /// <summary>
        /// Set by Initialize. Several methods cast it to ValralinSlotsSubView, so at runtime it
        /// must be that type or those casts throw.
        /// </summary>
        protected EvvaRel.Framework.SlotsSubView SubView;
        /// <summary>
        /// These four references are cached by Activate and stay null until it runs.
        /// </summary>
        protected Popsicle popsicle;
        protected SpinButtonBase spinButton;
        protected EvvaRel.Framework.SlotReel[] slotReels;
        protected VALRALINAccumulator accumulator;

        protected int NUMBER_OF_PAYLINES = 40;

        /// <summary>
        /// Time.time stamped by SetSpinning(true). HandleSpinResult measures MIN_SPIN_TIME from it.
        /// </summary>
        protected float spinStartTime;
        protected bool isSpinning;

        /// <summary>
        /// Set by Initialize when the saved state holds a free-spin batch in progress.
        /// </summary>
        protected bool recoveringFreeSpinMode = false;
        /// <summary>
        /// True from BeginFreeSpins until an end routine runs. While it is set, DisplaySpinResults
        /// adds payouts to freeSpinWinTotal and keeps the button and view locked.
        /// </summary>
        protected bool freespinMode = false;
        protected bool willEnterBonusGame = false;
        /// <summary>
        /// SendFreeSpinRequest lowers this before the result arrives, so a value of 0 while a
        /// result is handled means that result was the batch's last spin. Example:
        /// BeginFreeSpins(3) sets 3, and three requests bring it to 2, 1 and then 0, at which point
        /// HandleFreeSpinResult ends the round.
        /// </summary>
        protected int remainingFreeSpinCount = 0;
        protected int remainingAutoSpinCount;
        /// <summary>
        /// Sent with every free-spin request; HandleBonusResult replaces it on each trigger.
        /// </summary>
        protected long requiredFreeSpinWager = 0;
        /// <summary>
        /// Award sizes of the current batch, one entry per trigger. The whole list is sent with
        /// each request and replaced by an empty list when the round ends.
        /// </summary>
        protected List<int> freeSpinsGiven = new List<int>();
        /// <summary>
        /// Sum of payouts over the round, shown by the end routines and then reset to 0.
        /// </summary>
        protected long freeSpinWinTotal = 0;

        protected float reelSpacing = REEL_SPACING;
        protected float reelsXOffset = REELS_X_OFFSET;
        protected float reelsYOffset = REELS_Y_OFFSET;

        //  Some values need to change based on where we are wage.  I created a
        //  material specifically for that.
        protected Material paylineMaterial;

        /// <summary>
        /// Incremented once per SpinHelper run.
        /// </summary>
        protected int resultIndex = 0;
        /// <summary>
        /// Set true by the SuppressionQueueDrained event; DrainSuppressionQueueHelper polls it.
        /// </summary>
        protected bool suppressionQueueDrained;


        protected int wrongGameSpinCounter;

        public float VariableReelStopTime { get; set; }

        /// <summary>
        /// Count restored from the saved accumulated-free-spins component, or -1 when the state has
        /// none.
        /// </summary>
        public int freeSpinSymbolsAccumulated { get; private set; }

        /// <summary>
        /// Yields one frame, then schedules WaitBeforeRestartingFreeSpins, which calls
        /// BeginFreeSpins with the current count after MIN_SPIN_TIME seconds. This coroutine
        /// returns without waiting for that restart.
        /// </summary>
        public IEnumerator PlayOpeningAnimation()
        {
            yield return null;
            StartCoroutine(WaitBeforeRestartingFreeSpins());
        }

        /// <summary>
        /// Restores only the first FreeSpinState entry. AddRange appends, so a second call would
        /// add the given counts to the list again. The drained-queue handler is subscribed on every
        /// call.
        /// </summary>
        public virtual void Initialize(EvvaRel.Framework.SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SubView = subview;
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
                requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
                freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
                freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
                recoveringFreeSpinMode = true;
            }

            // The component's symbol count is stored when it is present; otherwise -1 marks it
            // absent.
            if (slotsState.getComponent<EvvaRel.Framework.AccumulatedFreeSpinsStateModel>() != null)
            {
                freeSpinSymbolsAccumulated = slotsState.getComponent<EvvaRel.Framework.AccumulatedFreeSpinsStateModel>().FreeSpinAccumulatorSymbols;
            }
            else
            {
                freeSpinSymbolsAccumulated = -1;
            }



        }

        void OnSuppressionQueueDrained()
        {
            suppressionQueueDrained = true;
        }

        /// <summary>
        /// Must run before Spin, BeginFreeSpins or any result handling. The accumulator is fetched
        /// through the sub view's GameSidebarController.
        /// </summary>
        public void Activate()
        {
            slotReels = SubView.SlotReels;
            popsicle = SubView.GetPopsicle();
            spinButton = SubView.spinButton;
            accumulator = SubView.GetComponent<GameSidebarController>().GetSideItem<VALRALINAccumulator>();
        }

        /// <summary>
        /// Hook run at the end of DisplaySpinResults and 4 s after a round ends. Here it only
        /// yields one frame.
        /// </summary>
        public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
        {
            yield return null;
        }

        /// <summary>
        /// spinResult is ignored. Only enabling stamps spinStartTime, so disabling keeps the
        /// previous start time.
        /// </summary>
        public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
        {
            isSpinning = spinEnabled;
            if (spinEnabled == true)
            {
                spinStartTime = Time.time;
            }
        }

        public bool IsSpinning()
        {
            return isSpinning;
        }

        /// <summary>
        /// Restores the plain SPIN label and shows the sub view's spin cost as the amount.
        /// </summary>
        public void SetNormalSpinButton()
        {
            SubView.spinButton.SetTypeText(string.Empty);
            SubView.spinButton.SetSpinText("SPIN");

            SubView.spinButton.SetAmount(SubView.GetSpinCost());
        }

        public void SpinButtonPressed() { }
        /// <summary>
        /// Starts only the visual spin; SendFreeSpinRequest sends the server request just before
        /// calling this. Popup suppression set here is released later by
        /// DrainSuppressionQueueHelper. SpinHelper and the effect clearing run in parallel.
        /// </summary>
        public void Spin()
        {
            SetSpinning(true);
            SubView.OnSpinStart();
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
            SlotsEventManager.OnSpinStart();
            // No reason to keep the events as separate instances of logging events. We have a single event we need to log from here.
            // But I am keeping all these trigger events as it might be needed for BrinoRex
            EventManager.OnWagerStart();
            SubView.StopCoroutine("LoopIdleMessages");
            popsicle.SetMessage(GetFreeSpinMessage());
            StartCoroutine(SpinHelper());
            StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
        }

        /// <summary>
        /// Kills the payline cycle, primes every reel, and waits until accumulated deltaTime first
        /// exceeds MIN_FREESPIN_TIME before spinning every reel. With 0.2 s frames it waits three
        /// frames (0.2, 0.4, 0.6), since 0.4 still passes the &lt;= check.
        /// </summary>
        public IEnumerator SpinHelper()
        {
            resultIndex++;
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            foreach (EvvaRel.Framework.SlotReel sr in slotReels)
            {
                sr.PrimeReel();
            }
            // delay the reels to spin from before
            float dtime = Time.deltaTime;
            float elapsedTime = 0.0f;
            while (elapsedTime <= MIN_FREESPIN_TIME)
            {
                yield return null;
                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }

            foreach (EvvaRel.Framework.SlotReel sr in slotReels)
            {
                sr.Spin();
            }
        }

        /// <summary>
        /// Returns the Coroutine so a caller can yield on it until suppressed events are flushed.
        /// </summary>
        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        /// <summary>
        /// Samples whether suppressed events are pending before popups are released. If none are
        /// pending, it ends at once; otherwise it waits for the drained event to set the flag.
        /// </summary>
        protected IEnumerator DrainSuppressionQueueHelper()
        {
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
            EventManager.OnSuppressPopup(false);
            while (!suppressionQueueDrained)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Starts reel stops from left to right, 0.3 s apart, and sends a stop alert for each.
        /// reelsBySymbolIndex needs one row per reel. The stop coroutines run in parallel, so
        /// WaitForReelSpinCompletion is what actually waits for them; five reels, for example, take
        /// 1.5 s just to start their stops.
        /// </summary>
        public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            for (int i = 0; i < slotReels.Length; i++)
            {
                EvvaRel.Framework.SlotReel sr = slotReels[i];
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(0.3f);
            }

            yield return StartCoroutine(WaitForReelSpinCompletion());
        }

        /// <summary>
        /// Yields a frame before each check, so it always takes at least one frame even when every
        /// reel has already stopped.
        /// </summary>
        public IEnumerator WaitForReelSpinCompletion()
        {
            bool allReelsStopped = false;
            //while the all reels stopped variable is false
            while (!allReelsStopped)
            {
                yield return null;
                allReelsStopped = true;
                //iterate through each of the reels
                for (int i = 0; i < slotReels.Length; i++)
                {
                    EvvaRel.Framework.SlotReel sr = slotReels[i];
                    //If the reel is spinning then move on to the next thing
                    if (sr.isSpinning)
                    {
                        allReelsStopped = false;
                    }
                }
            }
        }

        public bool IsFreeSpinMode()
        {
            return freespinMode;
        }

        public void SetFreeSpinMode(bool isFreeSpinMode)
        {
            freespinMode = isFreeSpinMode;
        }

        IEnumerator WaitBeforeRestartingFreeSpins()
        {
            yield return new WaitForSeconds(MIN_SPIN_TIME);
            RestartFreeSpins();
        }

        /// <summary>
        /// The request carries the count before this spin is deducted: with 3 remaining it sends 3
        /// and leaves 2 locally. Decrementing, updating the button, spinning and logging all happen
        /// without waiting for the reply. The reply's callback runs the common events when flagged,
        /// stores the result, applies it to the stored SlotsState when one exists and then handles
        /// it.
        /// </summary>
        public void SendFreeSpinRequest()
        {
            DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(),
            (spinResult) =>
            {
                if (spinResult.ShouldTriggerCommonEvents)
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                }
                SubView.mostRecentResult = spinResult;
                State state = (State)SubView.metaData.GetState("SlotsState");
                if (state != null)
                {
                    state.ApplySpinResult(spinResult);
                }
                StartCoroutine(HandleFreeSpinResult(spinResult));
            },
            () =>
            {
            },
            SubView.GameID);
            remainingFreeSpinCount--;
            UpdateRemainingFreeSpins(remainingFreeSpinCount);

            Spin();

            // Logs one free-spin analytics event per request with value "0".
            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                            ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
                            new Dictionary<string, string> {
                                    { "st2", SubView.GameID },
                                    { "v", "0" }
                                },
                                null);
        }

        /// <summary>
        /// Outside free-spin mode this starts a round: it locks the view and popsicle, sets the
        /// count, restyles the button, enters free-spin mode, plays the intro banner and then sends
        /// the first request. Inside free-spin mode this is a retrigger: it only adds to the count,
        /// for example 2 left plus 5 gives 7, and the running request loop uses the extra spins.
        /// </summary>
        public virtual IEnumerator BeginFreeSpins(int freespins)
        {
            SubView.ClearPayLines(true);
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());

            if (!IsFreeSpinMode())
            {
                Trace.TraceInformation("VALRALIN FREE SPINS");
                EventManager.OnLockView(true); //retarded but needed, doesn't lock unless spin starts
                popsicle.Lock();

                if (IsAutoSpinMode())
                {
                    StopAutoSpin(preserve: true);
                }


                // Assigned rather than added, since no round is active on this path.
                remainingFreeSpinCount = freespins;
                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);

                UpdateRemainingFreeSpins(freespins);

                SetFreeSpinMode(true);

                yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
                EvvaRel.Framework.SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);

                yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPIN\nBONUS", GetFreeSpinPayoutValue(), 0.7f, 0.7f, 3.5f));

                // A count of 0, such as a restored batch with nothing left, goes straight to the
                // end sequence with no result.
                if (remainingFreeSpinCount > 0)
                {
                    SendFreeSpinRequest();
                }
                else
                {
                    StartCoroutine(EndFreeSpinsCustom());
                }
            }
            else
            {
                remainingFreeSpinCount += freespins;
                yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+ " + freespins, "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
            }
        }

        /// <summary>
        /// Recovery path: it recolours the button and reruns BeginFreeSpins with the restored
        /// count, so the count is reassigned to its own value.
        /// </summary>
        private void RestartFreeSpins()
        {
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
            StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
        }

        /// <summary>
        /// Shows the round total, leaves free-spin mode and clears the round data, then chooses the
        /// next step by song number, which cycles 0, 1, 2, 0 through modulo 3. On song 2 with a
        /// game-over entry, it opens the game-over dialog and wraps to song 0 without a state
        /// transition. With no SpinResult, or when the reply's NextSongId equals the current song,
        /// it returns to SPIN. Otherwise it advances the song, for example from 1 to 2, loads that
        /// level and returns to SPIN.
        /// </summary>
        public virtual IEnumerator EndFreeSpinsCustom(ISpinResult spinResult = null)
        {
            if (GameDataManager.UsingGenericPayline(SubView.GameID))
            {
                // This should always be true anyway.
                SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
            }

            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, EvvaRel.Framework.SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4));

            SetFreeSpinMode(false);
            freeSpinWinTotal = 0;

            EvvaRel.Framework.SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

            freeSpinsGiven = new List<int>();

            if (((ValralinSlotsSubView)SubView).CurrentSongNumber == 2 && spinResult as SpinResult != null && (spinResult as SpinResult).GameOver.Count > 0)
            {
                StartCoroutine(SubView.GetComponent<ValralinSlotsSubView>().ShowGameOverDialog());
                ((ValralinSlotsSubView)SubView).CurrentSongNumber = (((ValralinSlotsSubView)SubView).CurrentSongNumber + 1) % 3; //aww yea
            }
            else if (spinResult as SpinResult == null || (spinResult as SpinResult).NextSongId == ((ValralinSlotsSubView)SubView).CurrentSongNumber)
            {
                SubView.SpinCompleteHandler.TransitionToState(EvvaRel.Framework.SpinCompleteHandler.SpinState.SPIN);
            }
            else
            {
                ((ValralinSlotsSubView)SubView).CurrentSongNumber = (((ValralinSlotsSubView)SubView).CurrentSongNumber + 1) % 3; //aww yea
                ((ValralinSlotsSubView)SubView).ChangeLevel(((ValralinSlotsSubView)SubView).CurrentSongNumber);
                SubView.SpinCompleteHandler.TransitionToState(EvvaRel.Framework.SpinCompleteHandler.SpinState.SPIN);
            }
        }

        /// <summary>
        /// Same ending as EndFreeSpinsCustom, but it decides only from the song number. Song 2
        /// opens the game-over dialog and wraps to 0. Any other song advances one step, changes
        /// level and returns to SPIN.
        /// </summary>
        public virtual IEnumerator EndFreeSpins()
        {
            if (GameDataManager.UsingGenericPayline(SubView.GameID))
            {
                // This should always be true anyway.
                SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
            }
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, EvvaRel.Framework.SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4));
            SetFreeSpinMode(false);
            freeSpinWinTotal = 0;

            EvvaRel.Framework.SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

            freeSpinsGiven = new List<int>();

            if (((ValralinSlotsSubView)SubView).CurrentSongNumber == 2)
            {
                StartCoroutine(SubView.GetComponent<ValralinSlotsSubView>().ShowGameOverDialog());
                ((ValralinSlotsSubView)SubView).CurrentSongNumber = (((ValralinSlotsSubView)SubView).CurrentSongNumber + 1) % 3; //aww yea
            }
            else if (((ValralinSlotsSubView)SubView).CurrentSongNumber == 2)
            {
                SubView.SpinCompleteHandler.TransitionToState(EvvaRel.Framework.SpinCompleteHandler.SpinState.SPIN);
            }
            else
            {
                ((ValralinSlotsSubView)SubView).CurrentSongNumber = (((ValralinSlotsSubView)SubView).CurrentSongNumber + 1) % 3; //aww yea
                ((ValralinSlotsSubView)SubView).ChangeLevel(((ValralinSlotsSubView)SubView).CurrentSongNumber);
                SubView.SpinCompleteHandler.TransitionToState(EvvaRel.Framework.SpinCompleteHandler.SpinState.SPIN);
            }
        }

        /// <summary>
        /// Returns the spin handler to SPIN; the game-over paths of the end routines make no
        /// transition of their own.
        /// </summary>
        public void GameOverTapped()
        {
            SubView.SpinCompleteHandler.TransitionToState(EvvaRel.Framework.SpinCompleteHandler.SpinState.SPIN);
        }

        /// <summary>
        /// Relabels the spin button as FREE SPINS and shows the given count as its amount.
        /// </summary>
        protected void UpdateRemainingFreeSpins(int remaining)
        {
            spinButton.SetTypeText("FREE");
            spinButton.SetSpinText("SPINS");
            spinButton.SetAmount(remaining);
        }

        /// <summary>
        /// Second line of the intro banner in BeginFreeSpins; empty unless overridden.
        /// </summary>
        public virtual string GetFreeSpinPayoutValue()
        {
            return string.Empty;
        }

        public virtual string GetFreeSpinMessage()
        {
            return "Bonus spins in FREE SPIN Bonus";
        }

        /// <summary>
        /// Logs a win event when anything is paid, using the progressive event if progressive is
        /// qualified. It then flags blocking bonuses and holds until MIN_SPIN_TIME has passed since
        /// the spin start, so a reply after 0.4 s waits about 0.6 s more. After that it stops the
        /// reels, completes the spin, waits for suppressed popups to drain and shows the results.
        /// </summary>
        public IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            if (spinResult.TotalPayout > 0)
            {
                if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
                {
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(
                         ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
                         new Dictionary<string, string> {
                                    { "st2", SubView.GameID },
                                    { "v", spinResult.TotalPayout.ToString() }
                                },
                                null);
                }
                else
                {
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(
                         ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
                         new Dictionary<string, string> {
                                    { "st2", SubView.GameID },
                                    { "v", spinResult.TotalPayout.ToString() }
                                },
                                null);
                }
            }
            SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);
            while (Time.time - spinStartTime < MIN_SPIN_TIME)
            {
                yield return null;
            }
            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
            SubView.OnSpinComplete();
            if (spinResult.Common.ChallengeCompletedEvent != null)
            {
                Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, !false);
            }

            yield return DrainSuppressionQueue();
            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        /// <summary>
        /// Once the full result sequence finishes, it refreshes the chip display and either
        /// requests the next spin or, when the count is 0, starts the end sequence. In that case it
        /// waits 4 s, without joining the end sequence, before running SpinResultHelper.
        /// </summary>
        public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
        {
            yield return StartCoroutine(HandleSpinResult(spinResult));
            EventManager.OnUpdateChipDisplay(true, true);

            if (remainingFreeSpinCount > 0)
            {
                SendFreeSpinRequest();
            }
            else
            {
                StartCoroutine(EndFreeSpinsCustom(spinResult));
                yield return new WaitForSeconds(4.0f);
                StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        /// <summary>
        /// Casts to SpinResult, so a result of another type throws here. Effects are cleared,
        /// doobers fly and the sub view's accumulator advances only when the result has a positive
        /// symbol count and an accumulator was found.
        /// </summary>
        public IEnumerator Accumulate(ISpinResult spinResult)
        {
            yield return null;
            int accumulatedSymbols = ((SpinResult)spinResult).BonusAccumulatedSymbols;
            if (accumulatedSymbols > 0 && accumulator != null)
            {
                yield return StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());
                yield return StartCoroutine(DisplayFreeSpinDoober(spinResult));
                (SubView as ValralinSlotsSubView).Accumulate();
            }
            yield break;
        }


        /// <summary>
        /// Requests the Doober and RoundelBurst prefabs for the current song number; CreateDoober
        /// uses the element at index 1. prefabs stays empty unless the load callback runs.
        /// </summary>
        public virtual IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
        {
            yield return null;

            int target = (SubView as ValralinSlotsSubView).CurrentSongNumber;
            List<GameObject> prefabs = new List<GameObject>();
            yield return AssetBundleManager.GetAssetsFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valralin"),
                new List<string> { "FX/DooberVALRALIN_" + target, "FX/RoundelBurstVALRALIN_" + target },
                (List<GameObject> gos) =>
                {
                    prefabs = gos;
                });


            List<GameObject> bonusSymbols = (SubView as ValralinSlotsSubView).getBonusSymbol(spinResult);
            yield return StartCoroutine(CreateDoober(bonusSymbols, prefabs));

        }

        /// <summary>
        /// For each symbol whose active symbol is named Bonus, MegaBonus or SuperBonus, launches a
        /// doober toward the accumulator from each transform under its Doobers child, 0.2 s apart,
        /// then pauses 3 s. GetComponentsInChildren also returns the Doobers transform itself,
        /// which the ID check skips. A holder with three children therefore takes 0.6 s plus 3 s.
        /// </summary>
        private IEnumerator CreateDoober(List<GameObject> bonusSymbols, List<GameObject> prefabs)
        {
            foreach (GameObject bSym in bonusSymbols)
            {
                Trace.TraceInformation("BSYM: " + bSym.GetComponent<EvvaRel.Framework.SlotSymbolController>().GetActiveSymbol().name);
                if (bSym.GetComponent<EvvaRel.Framework.SlotSymbolController>().GetActiveSymbol().name == "Bonus" || bSym.GetComponent<EvvaRel.Framework.SlotSymbolController>().GetActiveSymbol().name == "MegaBonus" || bSym.GetComponent<EvvaRel.Framework.SlotSymbolController>().GetActiveSymbol().name == "SuperBonus")
                {
                    Transform doobersList = bSym.GetComponent<EvvaRel.Framework.SlotSymbolController>().GetActiveSymbol().transform.Find("Doobers");
                    Transform[] doobers = doobersList.GetComponentsInChildren<Transform>();
                    foreach (Transform i in doobers)
                    {
                        if (i.GetInstanceID() == doobersList.GetInstanceID())
                        {
                            continue;
                        }
                        StartCoroutine((SubView as ValralinSlotsSubView).CreateDoober(i.gameObject, prefabs[1], bSym.gameObject.transform, accumulator.gameObject.transform.position));
                        yield return new WaitForSeconds(0.2f);
                    }
                    yield return new WaitForSeconds(3.0f);
                }
            }
        }

        /// <summary>
        /// Adds the payout to the round total in free-spin mode and runs accumulation. Only when
        /// neither a blocking bonus nor free-spin mode is active does it unlock the button,
        /// popsicle and message, and it unlocks the view only when no bonus game is pending. It
        /// then clears the spinning flag, shows all paylines when something was paid, and runs
        /// bonus events before firing spin complete.
        /// </summary>
        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            if (IsFreeSpinMode())
            {
                freeSpinWinTotal += spinResult.TotalPayout;
            }

            // Accumulate
            yield return StartCoroutine(Accumulate(spinResult));

            if (SubView.SpinCompleteHandler.blockingBonusInProgress == false &&
                IsFreeSpinMode() == false)
            {

                spinButton.SetButtonEnabled(true);

                popsicle.Unlock();
                if (spinResult.TotalPayout == 0)
                {
                    SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
                }

                if (!willEnterBonusGame)
                {
                    EventManager.OnUnlockView();
                }
            }

            SetSpinning(false, spinResult);

            if (spinResult.TotalPayout > 0)
            {
                SubView.CalculateOffset();
                yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
            }

            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
            SlotsEventManager.OnSpinComplete(spinResult);

            yield return StartCoroutine(SpinResultHelper(spinResult));
        }

        /// <summary>
        /// For each triggered free-spin component, it plays the sound, highlights the symbols,
        /// pauses 0.6 s, records the award and wager, and then waits for BeginFreeSpins to start or
        /// extend the round.
        /// </summary>
        public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            yield return null;
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is EvvaRel.Framework.BonusFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    EvvaRel.Framework.BonusFreeSpinsSpinResult fsComponent = (EvvaRel.Framework.BonusFreeSpinsSpinResult)component;

                    SubView.handleFreeSpinInstantSound();

                    yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                    yield return new WaitForSeconds(0.6f);

                    //  We only get one free spin event but we may use multiple server
                    //  calls to get chunks of that pool of free spins
                    freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
                    requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
                    yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
                }
            }
        }

        /// <summary>
        /// The lifecycle and autospin members below meet ISpinController with empty bodies or
        /// false, so this controller reports no autospin.
        /// </summary>
        public void Enter()
        {
        }

        public void Exit()
        {
        }

        public void Suspend()
        {
        }

        public void Resume()
        {
        }

        public bool TryStartAutoSpin(int autospins)
        {
            return false;
        }

        public bool IsAutoSpinMode()
        {
            return false;
        }

        public void StopAutoSpin(bool preserve = false)
        {
        }

        public void RestartAutoSpins()
        {
        }

        public void EndAutoSpins()
        {
        }

        public bool WillExitAutoSpinMode()
        {
            return false;
        }

        public void OnViewWillDisappear()
        {
        }
    }
}
