/*
 * Drives Glee's free-spin sequence as a Unity component behind ISpinController. A free-spin run
 * starts in one of two ways: from a triggered bonus in HandleBonusResult, or from persisted state
 * read in Initialize and restarted by PlayOpeningAnimation. BeginFreeSpins darkens the scene and
 * calls SendFreeSpinRequest, which asks the server for a result and spins the reels. The server
 * callback runs HandleFreeSpinResult, which stops the reels and shows wins, then requests the next
 * spin or, once the remaining count is zero, runs EndFreeSpins. The remaining count, wager and
 * list of awards are shared fields carried into every request, and Activate must run before any
 * spin because it fills the reel, popsicle and button references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using EvvaRel.Audio;
using Debug = System.Diagnostics.Debug;
using Object = UnityEngine.Object;

namespace EvvaRel.Games.Glee
{
    public class GleeFreeSpinController : MonoBehaviour, ISpinController
    {
        protected const float MIN_SPIN_TIME = 1f;

        // Freespin cycle min spin time
        protected const float MIN_FREESPIN_TIME = 0.5f;

        // Autospin cycle min spin time
        protected const float MIN_AUTOSPIN_TIME = 0.5f;

        // Time to display a single symbol in payline cycle
        protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1f;

        // Time to display all symbols in payline show
        protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1f;

        // Time to display all symbols in payline show with freespins running
        protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;

        // Time between multiplier (5X, 8X) changing in the background
        protected const float MPF_SCALE_INTERVAL = 4.5f;

        // The delay between HUD items sliding in during the first-time intro.
        protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2f;

        protected const float REEL_SPACING = 328f;
        protected const float REELS_X_OFFSET = -657f;
        protected const float REELS_Y_OFFSET = 626f;

        /// <summary>
        /// Layout fields start from the constant defaults above and can be changed per instance.
        /// </summary>
        protected float reelSpacing = REEL_SPACING;

        // Position of leftmost reel, right-justified
        protected float reelsXOffset = REELS_X_OFFSET;
        protected float reelsYOffset = REELS_Y_OFFSET;

        protected int NUMBER_OF_PAYLINES = 30;

        // keys to grab data from GleeJson.Data
        protected const string PAYLINE_KEY = "payline";
        protected const string REEL_INDICIES_KEY = "reelIndicies";
        protected const string WIN_AMOUNT_KEY = "winAmount";

        // Spin Button Positions
        protected const float SPIN_BUTTON_HIDING_X = 160f;
        protected const float SPIN_BUTTON_HIDING_Y = -150f;
        protected const float SPIN_BUTTON_HIDING_Z = -150f;
        protected const float SPIN_BUTTON_VISIBLE_X = -138f;
        protected const float SPIN_BUTTON_VISIBLE_Y = 85f;
        protected const float SPIN_BUTTON_VISIBLE_Z = -150f;

        // Strip Button Positions
        protected const float STRIP_BUTTON_HIDING_X = 300f;
        protected const float STRIP_BUTTON_HIDING_Y = 355f;
        protected const float STRIP_BUTTON_HIDING_Z = -150f;
        protected const float STRIP_BUTTON_VISIBLE_X = -20f;
        protected const float STRIP_BUTTON_VISIBLE_Y = 355f;
        protected const float STRIP_BUTTON_VISIBLE_Z = -150f;

        // Threshold of spins that initiates the switch to the new layout. Or back to the old layout
        protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

        /// <summary>
        /// SubView is set in Initialize, while popsicle, spinButton and slotReels are only filled
        /// by Activate, so they stay null until Activate runs.
        /// </summary>
        protected GleeSlotsSubView SubView;
        protected Popsicle popsicle;
        protected SpinButton spinButton;
        protected SlotReel[] slotReels;

        /// <summary>
        /// Stamped by SetSpinning(true) in Spin; HandleSpinResult uses it to hold the reels for at
        /// least MIN_SPIN_TIME.
        /// </summary>
        protected float spinStartTime;
        protected bool isSpinning;

        // Values related to persisted freespins in progress.
        protected bool recoveringFreeSpinMode;
        protected bool freespinMode;
        protected bool willEnterBonusGame;
        /// <summary>
        /// Decremented once per request in SendFreeSpinRequest and raised by retriggers in
        /// BeginFreeSpins; a result that finds it at zero ends the run.
        /// </summary>
        protected int remainingFreeSpinCount;
        protected int remainingAutoSpinCount;
        protected long requiredFreeSpinWager;
        /// <summary>
        /// Every free-spin award of the run, sent as an array with each request; EndFreeSpins
        /// replaces it with an empty list.
        /// </summary>
        protected List<int> freeSpinsGiven = new List<int>();
        /// <summary>
        /// Sum of payouts made while in free-spin mode, added in DisplaySpinResults and shown then
        /// reset by EndFreeSpins; it starts from AmountWonInBatchSoFar when persisted state is
        /// restored.
        /// </summary>
        protected long freeSpinWinTotal;

        protected Material paylineMaterial;

        // Track autospin to prevent old spin results from killing the autospin cycle.
        protected int resultIndex;
        /// <summary>
        /// Set by the EventManager.SuppressionQueueDrained handler and polled by
        /// DrainSuppressionQueueHelper.
        /// </summary>
        protected bool suppressionQueueDrained;
        protected static int static_RESUME_AUTOSPIN_COUNT = 0;

        public float VariableReelStopTime { get; set; }

        public int freeSpinSymbolsAccumulated { get; private set; }

        protected int wrongGameSpinCounter;

        /// <summary>
        /// Waits one frame, then schedules the free-spin restart one MIN_SPIN_TIME later whatever
        /// remainingFreeSpinCount is; with a count of zero and free-spin mode off, BeginFreeSpins
        /// goes straight to EndFreeSpins.
        /// </summary>
        public IEnumerator PlayOpeningAnimation()
        {
            yield return null;
            StartCoroutine(WaitBeforeRestartingFreeSpins());
        }

        /// <summary>
        /// The direct cast throws InvalidCastException for any other subview type. Only the first
        /// persisted free-spin state is read, and only when it still has spins left; e.g. 4
        /// remaining with original awards [10] restores remainingFreeSpinCount 4 and freeSpinsGiven
        /// [10].
        /// </summary>
        public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SubView = (GleeSlotsSubView)subview;
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                var state = slotsState.FreeSpinState[0];
                if (state.NumRemainingFreeSpins > 0)
                {
                    remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
                    requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
                    freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
                    freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
                    recoveringFreeSpinMode = true;
                }
            }
        }

        private void OnSuppressionQueueDrained()
        {
            suppressionQueueDrained = true;
        }

        public void Activate()
        {
            slotReels = SubView.SlotReels;
            popsicle = SubView.GetPopsicle();
            spinButton = SubView.spinButton;
        }

        // This function is for extending functionality after all spin actions have been completed.
        public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
        {
            yield return null;
        }

        /// <summary>
        /// spinResult is ignored; only a true value restarts the spin timing.
        /// </summary>
        public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
        {
            isSpinning = spinEnabled;

            if (spinEnabled)
            {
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

        public void SpinButtonPressed()
        {
        }

        /// <summary>
        /// Locks the view and suppresses popups for the whole spin; popups are released later by
        /// DrainSuppressionQueueHelper, and the view is unlocked by DisplaySpinResults only outside
        /// free-spin mode.
        /// </summary>
        public void Spin()
        {
            SetSpinning(true);
            SubView.OnSpinStart();
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
            SlotsEventManager.OnSpinStart();
            EventManager.OnWagerStart();
            SubView.StopCoroutine("LoopIdleMessages");
            StartCoroutine(SpinHelper());
            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
        }

        // This function is responsible for all spin related tasks
        protected IEnumerator SpinHelper()
        {
            resultIndex++;

            // Awaited so the previous payline cycle is gone before the reels are primed.
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            foreach (var sr in slotReels)
            {
                sr.PrimeReel();
            }

            var dtime = Time.deltaTime;
            var elapsedTime = 0f;
            // The <= test means the loop runs until more than MIN_FREESPIN_TIME has passed, e.g.
            // about 31 frames at 60 fps, before the reels actually spin.
            while (elapsedTime <= MIN_FREESPIN_TIME)
            {
                yield return null;
                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }

            foreach (var sr in slotReels)
            {
                sr.Spin();
            }
        }

        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        protected IEnumerator DrainSuppressionQueueHelper()
        {
            // Pending state is read before suppression is released, so an already empty queue ends
            // the wait at once; otherwise the loop ends when OnSuppressionQueueDrained fires.
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
            EventManager.OnSuppressPopup(false);
            while (!suppressionQueueDrained)
            {
                yield return null;
            }
        }

        // Populates reels with results
        public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            // bonusSymbols counts earlier reels that show a bonus card, and anticipation starts
            // once two such reels have stopped. E.g. with bonuses on reels 0 and 1, the count is 2
            // after reel 1, so reel 2 and every later reel get a hit or fail effect and a 2 s
            // pause.
            var bonusSymbols = 0;
            var bonusInReel = 0;
            for (var i = 0; i < slotReels.Length; i++)
            {
                var sr = slotReels[i];

                // Bonus detection reads spinResult.ReelsBySymbolIndex while stopping uses the
                // parameter; HandleSpinResult passes the same array for both.
                for (var j = 0; j < SubView.getVisibleSymbolsPerReel(); j++)
                {
                    if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel = 1;
                        // At most one bonus counts per reel, however many visible symbols are
                        // bonus cards.
                        break;
                    }
                }

                if (bonusSymbols > 1)
                {
                    // The effect sits two symbol heights above the reel's position.
                    var pos = sr.transform.position + Vector3.up * (SubView.SymbolHeight() * 2);
                    if (bonusInReel > 0)
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance()
                            .CreateAnticipationEffect(true, SubView.GameName(), pos);
                        yield return new WaitForSeconds(2f);
                    }
                    else
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance()
                            .CreateAnticipationEffect(false, SubView.GameName(), pos);
                        yield return new WaitForSeconds(2f);
                    }
                }

                bonusSymbols += bonusInReel;
                bonusInReel = 0;
                // Reel stops are started, not awaited, 0.3 s apart; the wait for completion below
                // catches the ones still spinning.
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(0.3f);
            }

            // Wait until all reels have finished spinning
            yield return StartCoroutine(WaitForReelSpinCompletion());
        }

        /// <summary>
        /// Polls once per frame until no reel reports isSpinning; the first check comes after a
        /// yield, so this always takes at least one frame.
        /// </summary>
        public IEnumerator WaitForReelSpinCompletion()
        {
            var allReelsStopped = false;
            var i = 0;
            while (!allReelsStopped)
            {
                yield return null;

                allReelsStopped = true;
                for (i = 0; i < slotReels.Length; i++)
                {
                    var sr = slotReels[i];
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


        private IEnumerator WaitBeforeRestartingFreeSpins()
        {
            yield return new WaitForSeconds(MIN_SPIN_TIME);
            RestartFreeSpins();
        }

        // Send request to pull lever while in freespins
        public void SendFreeSpinRequest()
        {
            // The text update runs alongside the request and raises SubView.freeSpinsCount 2.2 s
            // later, after effects are cleared.
            if (IsFreeSpinMode())
            {
                StartCoroutine(updateTextBeforeFreeSpin());
            }

            // Arguments are evaluated before the decrement below, so the server gets the count
            // before this spin (e.g. 3) while the button then shows 2. The success callback stores
            // the result, applies it to the SlotsState and starts HandleFreeSpinResult, which
            // continues the loop; the failure callback does nothing.
            DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager,
                remainingFreeSpinCount, freeSpinsGiven.ToArray(), delegate(ISpinResult spinResult)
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
                }, delegate { }, SubView.GameID);

            UpdateRemainingFreeSpins(--remainingFreeSpinCount);
            Spin();

            // Logs one Slots_FreeSpin tracking event per request with the game ID and a value of
            // "0".
            var universalAnalyticsManager = Singleton<UniversalAnalyticsManager>.Instance;
            var slotAnalyticsConfig = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();
            var slotsTrackingEvent = slotAnalyticsConfig.GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin);
            var extraParams = new Dictionary<string, string> { { "st2", SubView.GameID }, {"v", "0"} };
            universalAnalyticsManager.LogEventWithParameters(slotsTrackingEvent, extraParams);

        }

        private IEnumerator updateTextBeforeFreeSpin()
        {
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            PlayParticlesOnFreeSpinMsg();
            yield return new WaitForSeconds(2.2f);
            SubView.freeSpinsCount++;
        }

        private void PlayParticlesOnFreeSpinMsg()
        {
        }

        // Need to stop auto spin when freespins are triggered
        public IEnumerator BeginFreeSpins(int freespins)
        {
            SubView.ClearPayLines(true);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
            {
                MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
                MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
            }

            // A first award sets up free-spin mode and starts the request loop. A retrigger while
            // already in free-spin mode only adds to the count, e.g. 5 left plus 3 gives 8, and
            // shows "+3 MORE FREE SPINS".
            if (!IsFreeSpinMode())
            {
                if (IsAutoSpinMode())
                {
                    // IsAutoSpinMode always returns false in this class, so this call does not run
                    // here.
                    StopAutoSpin(true);
                }

                EventManager.OnLockView(true);
                remainingFreeSpinCount = freespins;

                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
                UpdateRemainingFreeSpins(freespins);
                SetFreeSpinMode(true);
                popsicle.gameObject.SetActive(false);
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_FreespinFlameUp, 0.5f);
                SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("Glee"), SoundList.SFX_glee_FreespinFireLoop, 0.5f, 0f, true);
                SubView.TurnFreeSpinEffects(true);

                // darken the background
                if (SubView.backGround != null)
                {
                    // Brightness falls by 0.2 per second from 1 and stops once it is at or below
                    // 0.6, which takes about two seconds of frames.
                    float darken = 1;
                    while (darken > 0.60f)
                    {
                        darken -= (0.4f * Time.deltaTime / 2f);
                        tk2dSprite s = SubView.backGround.GetComponent<tk2dSprite>();
                        s.color = new Color(darken, darken, darken, 1);
                        yield return null;
                    }
                }

                // A count of zero, e.g. a restart with nothing left, ends the run at once instead
                // of sending a request.
                if (remainingFreeSpinCount > 0)
                {
                    SendFreeSpinRequest();
                }
                else
                {
                    StartCoroutine(EndFreeSpins());
                }
            }
            else
            {
                remainingFreeSpinCount += freespins;

                yield return StartCoroutine(
                    SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText(
                        "+" + freespins.ToString(), "MORE FREE SPINS"));
            }

            yield return null;
        }

        private void RestartFreeSpins()
        {
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
            StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
        }

        /// <summary>
        /// Takes care of clearning payline and animations that happened during free spin, changes the background,
        /// displays free spin message. and clears free spin components.
        /// </summary>
        public IEnumerator EndFreeSpins()
        {
            // A pending level change is a value of 0 or more, and -1 means none; the field is
            // reset as soon as the transition has started.
            if (SubView.levelChangeAfterFreeSpin >= 0)
            {
                StartCoroutine(SubView.LevelTransition(SubView.levelChangeAfterFreeSpin));
                SubView.levelChangeAfterFreeSpin = -1;
            }

            SubView.ClearPayLines(true);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            SubView.freeSpinBGCreated = false;
            SubView.wasInFreeSpinMode = true;
            SubView.freeSpinsCount = 0;
            var slotsState = GameManager.GetInstance().GetMetaData().GetState("SlotsState");
            
            var transRootGO = new GameObject();
            transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
            transRootGO.transform.localPosition = Vector3.zero;

            // lighten the background
            if (SubView.backGround != null)
            {
                // Brightness rises by 2 per second from 0.6 and is clamped at 1, so the lightening
                // takes about 0.2 s.
                float darken = 0.6f;
                while (darken < 1)
                {
                    darken += (0.4f * Time.deltaTime / 0.2f);
                    darken = Mathf.Min(darken, 1);
                    tk2dSprite s = SubView.backGround.GetComponent<tk2dSprite>();
                    s.color = new Color(darken, darken, darken, 1);
                    yield return null;
                }
            }

            SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.gameName = SubView.GameName();

            // Shows the accumulated win for 4 s; the flag tells it whether an autospin resume is
            // pending in SlotsSpinController.
            yield return StartCoroutine(
                SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4f));
            

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            StartCoroutine(TurnFXOff());
            // Teardown order: the popsicle returns, free-spin mode is cleared before the win
            // effects are cleared, then the total and awards reset and the spin-complete handler
            // leaves its current state.
            popsicle.gameObject.SetActive(true);

            SetFreeSpinMode(false);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller
                .coClearEffects());
            freeSpinWinTotal = 0;
            SlotsEffectsManager.GetInstance()
                .TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
            freeSpinsGiven = new List<int>();
            SubView.SpinCompleteHandler.ExitCurrentState();
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_glee_FreespinFireLoop);
        }
            
        /// <summary>
        /// Plays the outro and turns emission back on for the regular effects, then waits 3.2 s
        /// before turning the free-spin effects off. Transform.Find returns null for an unknown
        /// child name, so both child names must exist under SubView.mpf.
        /// </summary>
        private IEnumerator TurnFXOff()
        {
            var fx = SubView.mpf.transform.Find("GleeFreespinEffects").gameObject;
            var anim = fx.GetComponent<Animator>();
            anim.Play("GleeFSOutro");

            var ps = SubView.mpf.transform.Find("GleeRegularEffects").gameObject;
            var parSysCmpnts = ps.transform.GetComponentsInChildren<ParticleSystem>();
            for(var i = 0; i < parSysCmpnts.Length; i++)
            {
                var em = parSysCmpnts[i].emission;
                em.enabled = true;
            }

            yield return new WaitForSeconds(4.0f - 0.8f);

            SubView.TurnFreeSpinEffects(false);
        }

        // Updates remaining free spins to the spin button
        protected void UpdateRemainingFreeSpins(int remaining)
        {
            spinButton.SetTypeText("FREE");
            spinButton.SetSpinText("SPINS");
            spinButton.SetAmount(remaining);
        }

        // This returns the string used to prompt the player with the info about free spins
        public virtual string GetFreeSpinPayoutValue()
        {
            return "EXTRA WILDS PER SPIN";
        }

        // This returns the message shown in attract mode during free spins
        public virtual string GetFreeSpinMessage()
        {
            return "3X pays in FREE SPIN Bonus";
        }

        // This is responsible for handling payout, jackpots, etc. anything tied to a spin result
        public IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            // Logs a reel-win event only for a positive payout, tagged as progressive when the
            // progressive controller reports qualification.
            if (spinResult.TotalPayout > 0)
            {
                if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
                {
                    Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
                        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>()
                            .GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
                        new Dictionary<string, string>
                        {
                            {"st2", SubView.GameID},
                            {"v", spinResult.TotalPayout.ToString()}
                        }
                    );
                }
                else
                {
                    Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
                        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>()
                            .GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
                        new Dictionary<string, string>
                        {
                            {"st2", SubView.GameID},
                            {"v", spinResult.TotalPayout.ToString()}
                        }
                    );
                }
            }

            // Set before the reels stop so that DisplaySpinResults can decide whether to re-enable
            // the button and unlock the view.
            SubView.SpinCompleteHandler.blockingBonusInProgress =
                SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            // Holds the result until at least MIN_SPIN_TIME has passed since Spin; e.g. a result
            // arriving 0.3 s in waits another 0.7 s.
            while (Time.time - spinStartTime < MIN_SPIN_TIME)
            {
                yield return null;
            }

            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
            SubView.OnSpinComplete();

            if (spinResult.Common.ChallengeCompletedEvent != null)
            {
                System.Diagnostics.Trace.TraceInformation("Challenge Completed: " +
                                       spinResult.Common.ChallengeProgress.ChallengeTitleLocKey +
                                       ", Stars Completed: " +
                                       spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " +
                                       spinResult.Common.ChallengeProgress.CurrentGoals, true);
            }

            // Releases popup suppression and waits for the queued events to drain before results
            // are displayed.
            yield return DrainSuppressionQueue();
            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        // This is responsible for displaying important information from the result
        public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
        {
            // Waits for the full result display before choosing the next step; this is the step
            // that repeats for each spin of a free-spin run.
            yield return StartCoroutine(HandleSpinResult(spinResult));
            EventManager.OnUpdateChipDisplay(true, true);

            if (remainingFreeSpinCount > 0)
            {
                SendFreeSpinRequest();
            }
            else
            {
                // EndFreeSpins is not awaited; SpinResultHelper starts 4 s after it begins, while
                // that coroutine may still be running.
                StartCoroutine(EndFreeSpins());
                yield return new WaitForSeconds(4f);
                StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            // Only free-spin payouts accumulate here. The button, popsicle and view unlock are
            // skipped during free spins and while a blocking bonus runs.
            if (IsFreeSpinMode())
            {
                freeSpinWinTotal += spinResult.TotalPayout;
            }

            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
            {
                spinButton.SetButtonEnabled(true);
                popsicle.Unlock();
                // A zero payout restarts the idle messages that Spin stopped; otherwise the total
                // is shown in the SHORT number format with argument 2.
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

            // Spinning is cleared before paylines and bonus events play.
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

        public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            // Each triggered instant free-spin component is handled in turn: its NumFreeSpins is
            // appended to freeSpinsGiven and its wager becomes the request wager before
            // BeginFreeSpins runs. Once the first one has switched on free-spin mode, a second
            // trigger in the same result takes the retrigger branch.
            yield return null;

            foreach (var component in spinResult.BonusComponents)
            {
                if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    var fsComponent = (InstantFreeSpinsSpinResult)component;
                    SubView.handleFreeSpinInstantSound();
                    yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                    yield return new WaitForSeconds(0.6f);
                    freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
                    requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;

                    yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
                }
            }
        }

        #region ISpinController interface 

        /// <summary>
        /// The lifecycle hooks Enter, Exit, Suspend and Resume are no-ops.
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

        /// <summary>
        /// TryStartAutoSpin, IsAutoSpinMode and WillExitAutoSpinMode always return false, and the
        /// other autospin members do nothing, so autospin never starts under this controller.
        /// </summary>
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
        #endregion
    }
}
