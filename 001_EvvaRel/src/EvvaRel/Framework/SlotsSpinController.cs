/*
 * Runs a slot machine's spin cycle on a Unity component. A press or an autospin starts the reel
 * animation and sends the wager to the server. The server callback runs HandleSpinResult, which
 * waits out a minimum spin time, runs meta-game hooks and stops the reels one by one.
 * DisplaySpinResults then unlocks the HUD and plays paylines and bonuses. Autospin loops by having
 * DisplaySpinResults call AutoSpin again until the count runs out or StopAutoSpin sets
 * willExitAutoSpinMode, and Suspend saves the remaining count in a static field that Resume
 * restores after a one-second pause.
 */
namespace EvvaRel.Framework
{
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using DorveRo.Analytics;
    using DorveRo.Meta.Gamble;
    using DorveRo.Segmentation;
    using UnityEngine;
    using Analytics = DorveRo.Analytics;
    using Random = UnityEngine.Random;

    /// <summary>
    /// Virtual hooks (SlamStopEnable, WaitForSubviewToClearStartSpin, SpinHelper, StopSpin,
    /// HandleSpinResult, DisplaySpinResults, SpinResultHelper) let subclasses change single steps,
    /// while the non-virtual Base_ methods keep the default bodies callable from overrides.
    /// </summary>
    public class SlotsSpinController : MonoBehaviour, ISpinController
    {
        /// <summary>
        /// Default minimum seconds from spinStartTime to reel stop; it is also the pause before
        /// resumed autospins restart and around challenge-completed events.
        /// </summary>
        protected const float MIN_SPIN_TIME = 1f;
        protected const float MIN_FREESPIN_TIME = 0.5f;
        protected const float MIN_AUTOSPIN_TIME = 0.5f;
        protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1f;
        protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1f;
        protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
        protected const float MPF_SCALE_INTERVAL = 4.5f;
        protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2f;
        protected const float REEL_SPACING = 328f;
        protected const float REELS_X_OFFSET = -657f;
        protected const float REELS_Y_OFFSET = 626f;
        protected const string PAYLINE_KEY = "payline";
        protected const string REEL_INDICIES_KEY = "reelIndicies";
        protected const string WIN_AMOUNT_KEY = "winAmount";
        protected const float SPIN_BUTTON_HIDING_X = 160f;
        protected const float SPIN_BUTTON_HIDING_Y = -150f;
        protected const float SPIN_BUTTON_HIDING_Z = -150f;
        protected const float SPIN_BUTTON_VISIBLE_X = -138f;
        protected const float SPIN_BUTTON_VISIBLE_Y = 85f;
        protected const float SPIN_BUTTON_VISIBLE_Z = -150f;
        protected const float STRIP_BUTTON_HIDING_X = 300f;
        protected const float STRIP_BUTTON_HIDING_Y = 355f;
        protected const float STRIP_BUTTON_HIDING_Z = -150f;
        protected const float STRIP_BUTTON_VISIBLE_X = -20f;
        protected const float STRIP_BUTTON_VISIBLE_Y = 355f;
        protected const float STRIP_BUTTON_VISIBLE_Z = -150f;
        protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

        protected int NUMBER_OF_PAYLINES = 30;
        /// <summary>
        /// Minimum spin duration checked in HandleSpinResult. Each press and each autospin reset it
        /// to MIN_SPIN_TIME, and a slam stop sets it to 0 so results show as soon as they arrive.
        /// </summary>
        protected float VariableMinSpinTime = 1f;

        protected float reelSpacing = REEL_SPACING;
        protected float reelsXOffset = REELS_X_OFFSET;
        protected float reelsYOffset = REELS_Y_OFFSET;

        /// <summary>
        /// Autospins left when a session was suspended. Because the field is static, the count
        /// outlives this instance; Resume and PlayOpeningAnimation read it, and RestartAutoSpins
        /// clears it.
        /// </summary>
        public static int static_RESUME_AUTOSPIN_COUNT { get; protected set;}
       
        /// <summary>
        /// Seconds StopSpin waits after stopping each reel: 0.3 by default, and 0 after a slam
        /// stop.
        /// </summary>
        public float VariableReelStopTime { get; set;}
        
        /// <summary>
        /// A subclass returns true here so that a press during a manual spin stops the reels at
        /// once, instead of only disabling the button.
        /// </summary>
        protected virtual bool SlamStopEnable { get { return false; } }
        
        protected SlotsSubView SubView;

        protected Popsicle popsicle;

        protected SpinButton spinButton;

        protected SlotReel[] slotReels;

        /// <summary>
        /// Time.time recorded by SetSpinning(true); HandleSpinResult measures the minimum spin time
        /// from this value.
        /// </summary>
        protected float spinStartTime;

        protected bool isSpinning = false;

        /// <summary>
        /// Set by StopAutoSpin so the session ends after the current spin; DisplaySpinResults then
        /// calls EndAutoSpins instead of AutoSpin.
        /// </summary>
        protected bool willExitAutoSpinMode = false;

        protected bool autoSpinMode = false;

        /// <summary>
        /// Spins not yet started. AutoSpin decrements it before each spin.
        /// </summary>
        protected int remainingAutoSpinCount = 0;
        
        /// <summary>
        /// True once the player has asked to stop the current spin; while it is set, StopSpin skips
        /// the anticipation pause at the fourth reel.
        /// </summary>
        protected bool StopReels = false;

        protected Material paylineMaterial;

        /// <summary>
        /// Incremented once per spin in SpinHelper.
        /// </summary>
        protected int resultIndex = 0;

        /// <summary>
        /// Set to true by the SuppressionQueueDrained event; DrainSuppressionQueueHelper polls it
        /// every frame.
        /// </summary>
        protected bool suppressionQueueDrained = false;

        protected int wrongGameSpinCounter = 0;

        protected bool SlamStopOccurred = false;
        
        /// <summary>
        /// Any gamble button press ends autospin without preserving the count. OnDestroy removes
        /// the same handler, so the type-level event does not keep calling a destroyed component.
        /// </summary>
        protected virtual void Awake()
        {
            GambleManager.GambleButtonFirst += OnGambleButtonFirst;
        }

        protected virtual void OnDestroy()
        {
            GambleManager.GambleButtonFirst -= OnGambleButtonFirst;
        }

        protected void OnGambleButtonFirst()
        {
            StopAutoSpin(false);
        }

        /// <summary>
        /// Waits one frame, then either schedules the resumed autospin session or unlocks the view
        /// and the popsicle. In the resume branch the view is not unlocked here.
        /// </summary>
        public virtual IEnumerator PlayOpeningAnimation()
        {
            yield return null;

            if (static_RESUME_AUTOSPIN_COUNT > 0)
            {
                // we are resuming from an interrupted free spin session
                // we need to wait a bit before restarting our spin counter so players can
                // see where they last left off in their session.
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            }
            else
            {
                // unlock the view since we are done with the opening animation!
                EventManager.OnUnlockView();
                SubView.GetPopsicle().Unlock();
            }
        }


		/// <summary>
		/// Stores the subview and subscribes to the suppression-drain event. Activate reads
		/// SubView, so this must run first.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, State slotsState)
        {
            this.SubView = subview;
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
        }

        void OnSuppressionQueueDrained()
        {
            suppressionQueueDrained = true;
        }

        /// <summary>
        /// Caches the reels, popsicle and spin button from the subview. Spin, SpinHelper, StopSpin
        /// and the autospin methods use these fields, so they stay null until this runs.
        /// </summary>
        public void Activate()
        {
			this.slotReels = this.SubView.SlotReels;
			this.popsicle = this.SubView.GetPopsicle();
			this.spinButton = this.SubView.spinButton;
        }

        /// <summary>
        /// Runs last, after a spin result is fully displayed. It cycles the winning paylines unless
        /// the spin is about to enter a bonus game.
        /// </summary>
        public IEnumerator Base_SlotsSpinController_SpinResultHelper(ISpinResult spinResult)
        {
            if (!SubView.SpinCompleteHandler.willEnterBonusGame)
            {
                yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
            }

        }

		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult) {
            yield return StartCoroutine(Base_SlotsSpinController_SpinResultHelper(spinResult));
		}

        /// <summary>
        /// Records the start time only when spinning begins; spinResult is not read here.
        /// </summary>
        public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
        {
            this.isSpinning = spinEnabled;

            if (spinEnabled) {
                this.spinStartTime = Time.time;
            }
        }

        public bool IsSpinning() {
            return isSpinning;
        }

        /// <summary>
        /// A new spin is blocked while the reels turn, while a bonus game is pending, or while a
        /// blocking bonus is in progress.
        /// </summary>
        public virtual bool IsReadyToSpin() {
            return !IsSpinning() && !SubView.SpinCompleteHandler.willEnterBonusGame &&
                   !SubView.SpinCompleteHandler.blockingBonusInProgress;
        }

        public void SetNormalSpinButton()
        {
            SubView.spinButton.SetTypeText(string.Empty);
            SubView.spinButton.SetSpinText("SPIN");
            SubView.spinButton.SetAmount (SubView.GetSpinCost ());
        }

        /// <summary>
        /// Handles both starting and stopping. During a manual spin, a press requests a stop and
        /// then still reaches StartSpinReels. CoStartSpinReels then fails IsReadyToSpin because
        /// isSpinning is set, so the second press only resets the button text to SPIN and starts no
        /// new spin.
        /// </summary>
        public virtual void SpinButtonPressed()
        {
            // Defaults are restored on every press, so an earlier slam stop does not shorten the
            // next spin.
            VariableMinSpinTime = MIN_SPIN_TIME;
            VariableReelStopTime = 0.3f;
            StopReels = false;
            SlamStopOccurred = false;

            // Stop requests apply only to manual spins; during autospin, a press cancels the
            // session below instead.
            if (this.isSpinning && !autoSpinMode)
            {
                if (SlamStopEnable)
                {
                    // With both times at zero, HandleSpinResult skips the minimum wait and
                    // StopSpin adds no delay between reels.
                    VariableMinSpinTime = 0;
                    VariableReelStopTime = 0;
                    SlamStopOccurred = true;
                    Trace.TraceInformation("!!-=============> Slam Stop");
                }
                else
                {
                    VariableMinSpinTime = MIN_SPIN_TIME;
                    VariableReelStopTime = 0.3f;
                }

                this.SubView.spinButton.SetButtonEnabled(false);

                // Also makes StopSpin skip the fourth-reel anticipation pause.
                StopReels = true;

                Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_StopSpin),
                                				    new Dictionary<string, string> { { "st2", SubView.GameID } });
            }

            // Once willExitAutoSpinMode is set, later presses fall through to the normal spin path
            // rather than calling StopAutoSpin again.
            if (this.IsAutoSpinMode() && !willExitAutoSpinMode)
            {
                this.StopAutoSpin();
            }
            else
            {
                // With slam stop the button stays enabled and reads STOP, so a second press can
                // stop the reels; otherwise it stays disabled until DisplaySpinResults enables it.
                if (SlamStopEnable)
                {
                    this.SubView.spinButton.SetSpinText("STOP");
                }
                else
                {
                    this.SubView.spinButton.SetButtonEnabled(false);
                }

                this.StartSpinReels();

                SlotsEventManager.OnSpinButtonPressed();
            }

            // this amount needs to be cached for the purposes of sending level up telemetry events.
            GameManager.GetInstance().SetLastWageredAmount(SubView.GetSpinCost()); 

		}

        protected void StartSpinReels()
        {
            StartCoroutine(CoStartSpinReels());
        }

        protected virtual IEnumerator WaitForSubviewToClearStartSpin()
        {
            yield return null;
        }
        
        /// <summary>
        /// After the subclass hook, this checks readiness. With enough chips it starts the
        /// animation, locks the HUD and sends the server request; without them it restores the idle
        /// UI and ends any autospin session.
        /// </summary>
        protected virtual IEnumerator CoStartSpinReels() { 

            yield return StartCoroutine(WaitForSubviewToClearStartSpin());

            // A progressive win on the previous spin also blocks a new spin.
            if (IsReadyToSpin() && !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
            {
                MetaControllers.GetInstance ().ProgressiveController.setSpinStarted ();

                // Read before Spin and Lock run, then passed to the server request.
                long wagerPerLine = this.SubView.GetPopsicle().GetWagerPerLine();// popsicleLine data is bet amount per line.

                if (SubView.HasChipsToSpin(false)) {

                    // Tracks the first spin of the session once; later spins skip this while the
                    // shared flag stays set.
                    if (!PlayerProgressManager.GetInstance().firstSessionSpin)
                    {
                        PlayerProgressManager.GetInstance().firstSessionSpin = true;
                        DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.FirstSessionSpin, new Dictionary<string, object> { { "game", SubView.GameID }, { "chips", SubView.GetSpinCost() } });
                    }

                    // Manual spins get the button effect and manual-spin analytics here; autospins
                    // log their own events in AutoSpin.
                    if (!IsAutoSpinMode())
                    {
                        SlotsEffectsManager.GetInstance().PlayEffectWhenSpin(SubView.spinButton.gameObject);

                        if (MetaControllers.GetInstance ().ProgressiveController.progressiveIsQualified()) 
                        {
                            Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_SpinManualProgreessive),
                                new Dictionary<string, string>() { { "st2", SubView.GameID }, { "v", SubView.GetSpinCost().ToString() } });  
                        }
                        else
                        {
                            Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_SpinManual),
                                new Dictionary<string, string>() { { "st2", SubView.GameID }, { "v", SubView.GetSpinCost().ToString() } });  
                        }

                    }

                    // The animation starts before the request is sent, so the reels are already
                    // turning when the callback arrives.
                    Spin ();

                    SubView.GetPopsicle().Lock();
                    if (SubView.GetHelpButton() != null) {
                        SubView.GetHelpButton().GetComponent<HUDItem>().Hide( null, 0.25f );
                    }

                    SendSpinReelsRequest(wagerPerLine);
                } else {
                    // Without enough chips, the UI is restored and autospin ends, so the autospin
                    // loop does not keep retrying.
                    EventManager.OnUnlockView();
                    EndAutoSpins();
                    if (SubView.GetHelpButton() != null) {
                        SubView.GetHelpButton().GetComponent<HUDItem>().Show( 0.25f );
                    }
                    SubView.GetPopsicle().Unlock();
                    SubView.spinButton.SetButtonEnabled(true);
                }
            }
            else
            {
                SubView.spinButton.SetSpinText("SPIN");
            }
        }

        /// <summary>
        /// A subview named Generic is sent under the game ID from GameManager instead. The success
        /// callback stores the result, applies it to the SlotsState if one exists, then starts
        /// HandleSpinResult; the error delegate is empty.
        /// </summary>
        protected virtual void SendSpinReelsRequest(long wagerPerLine)
        {

            string gameTitle = SubView.GameName();
            if (gameTitle == "Generic")
            {
                gameTitle = GameManager.GetInstance().GameID;
            }

            DotNetMobileServer.GetInstance().Slots_Spin(gameTitle, wagerPerLine, SubView.NUMBER_OF_PAYLINES, delegate(SpinResult spinResult)
            {
                // Kept on the subview so that DrainSuppressionQueueHelper can later read its
                // challenge event.
                SubView.mostRecentResult = spinResult;

                // The state is looked up by name and may be absent, in which case only the subview
                // keeps the result.
                State state = (State)SubView.metaData.GetState("SlotsState");
                if (state != null)
                {
                    state.ApplySpinResult(spinResult);
                }

                StartCoroutine(HandleSpinResult(spinResult));
            }, 
            delegate() {}, SubView.GameID);
        }


		/// <summary>
		/// Puts the game into the spinning state. It records the start time, locks the view,
		/// suppresses popups until DrainSuppressionQueue releases them, fires the spin-start events
		/// and begins the reel animation. The popsicle is reset only for manual spins, so its state
		/// carries across autospins.
		/// </summary>
		public void Spin()
        {
			SetSpinning(true, null);

            SubView.OnSpinStart();

			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);

			SlotsEventManager.OnSpinStart();
			EventManager.OnWagerStart();

			// Stopped by name, which matches the string name DisplaySpinResults uses to start the
			// idle loop; Unity only stops string-started coroutines this way.
			SubView.StopCoroutine("LoopIdleMessages");
            popsicle.SetMessage("Good Luck...");

            if (!IsAutoSpinMode()) {
                popsicle.Reset();
            }

            StartCoroutine(SpinHelper());

            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
        }

        /// <summary>
        /// Clears the previous payline display and primes every reel. It then waits until more than
        /// 0.3 seconds have passed so the reels can clear their art, and spins them. Example: at 60
        /// fps each frame adds about 0.0167 s, so the loop exits after about 19 frames.
        /// </summary>
        protected virtual IEnumerator SpinHelper()
        {
            ++resultIndex;

            yield return StartCoroutine(SubView.coKillPaylineCycle());

            // prime all the reels
            foreach (SlotReel sr in this.slotReels)
            {
                sr.PrimeReel();
            }

            // Give each reel sufficient time to clear out their reel to prep it for new art
            float dtime = Time.deltaTime;
            float elapsedTime = 0.0f;
            // The comparison is <=, so the wait lasts until elapsedTime is strictly above 0.3.
            while (elapsedTime <= 0.3f)
            {
                yield return null;
                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }

            // initiate the reel spin.
            foreach (SlotReel sr in this.slotReels)
            {
                sr.Spin();
            }

        }

        /// <summary>
        /// Returns a Coroutine so that HandleSpinResult can yield on it directly.
        /// </summary>
        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        /// <summary>
        /// Releases the popups suppressed since Spin and waits until the queue reports it is empty.
        /// </summary>
        protected IEnumerator DrainSuppressionQueueHelper()
        {
            // During autospin, SetAutoSpinMode turns on auto-dismissal, so a completed-challenge
            // dialog is closed here instead of waiting for input.
            if (DialogManager.GetInstance().shouldAutoDismissDialogs &&
                SubView.mostRecentResult.Common.ChallengeCompletedEvent != null)
            {
                StripEventHandler.GetInstance().AutoDismissCompleteDialog();
            }
            
            // The flag is set before popups are unsuppressed. If the drained event fires during
            // OnSuppressPopup(false), its true value is not overwritten; with nothing pending, the
            // loop ends at once.
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
            EventManager.OnSuppressPopup(false);

            while (!suppressionQueueDrained)
            {
                yield return null;
            }
        }


        /// <summary>
        /// reelsBySymbolIndex holds one stop array per reel, indexed like slotReels, so it needs at
        /// least as many entries. Reels stop in order with VariableReelStopTime after each; five
        /// reels at 0.3 s add 1.5 s, plus 2 s if the fourth reel shows anticipation.
        /// </summary>
        public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        { // args are based on the number of symbols per window

            for (var i = 0; i < this.slotReels.Length; i++)
            {

                var sr = this.slotReels[i];
                // Before the fourth reel (index 3) stops, a pending bonus plays a hit effect and a
                // bonus in the middle reels plays a fail effect. Each holds the stop for 2
                // seconds, and a stop request skips both.
                if(StopReels == false && i == 3){
                    var pos = ScreenUtils.GetReelsCenter().transform.position + (Vector3.right * 333) - (Vector3.up * 54);
                    if (SubView.BonusWillOccur(spinResult)) {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
                        yield return new WaitForSeconds(2f);
                    } else if (SubView.BonusInMidReels(spinResult)) {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
                        yield return new WaitForSeconds(2f);
                    }
                }

                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);

                yield return new WaitForSeconds(VariableReelStopTime);
            }

            // Each reel's stop runs as its own coroutine, so this still waits until every reel
            // reports it has stopped.
            yield return StartCoroutine(WaitForReelSpinCompletion());

        }

        /// <summary>
        /// Polls once per frame until no reel has isSpinning set. It always yields at least one
        /// frame, even with no reels.
        /// </summary>
        public IEnumerator WaitForReelSpinCompletion()
        {

            bool allReelsStopped = false;
            while (!allReelsStopped)
            {
                yield return null;

                allReelsStopped = true;
                for (var i = 0; i < slotReels.Length; i++)
                {
                    var sr = slotReels[i];
                    if (sr.isSpinning)
                    {
                        allReelsStopped = false;
                    }
                }

            }

        }

        /// <summary>
        /// This controller has no free-spin mode; the free-spin members below do nothing.
        /// </summary>
        public bool IsFreeSpinMode() {
            return false;
        }

        public virtual void SetFreeSpinMode(bool isFreeSpinMode) {
        }
        
        public bool IsAutoSpinMode() {
            return autoSpinMode;
        }

        public bool WillExitAutoSpinMode() {
            return willExitAutoSpinMode;
        }

        /// <summary>
        /// Screen sleep mode and dialog auto-dismissal are always set to the same value as the
        /// autospin flag.
        /// </summary>
        protected void SetAutoSpinMode(bool isAutoSpinMode) {
            autoSpinMode = isAutoSpinMode;
            ViewManager.GetInstance().SetScreenSleepMode(isAutoSpinMode);
            DialogManager.GetInstance().shouldAutoDismissDialogs = isAutoSpinMode;
        }

        /// <summary>
        /// The pause uses MIN_SPIN_TIME, which is one second.
        /// </summary>
        protected IEnumerator WaitBeforeRestartingAutoSpins()
        {
            yield return new WaitForSeconds(MIN_SPIN_TIME);
            RestartAutoSpins();
        }

		/// <summary>
		/// Starts autospin only when chips cover the spin. The analytics tag joins auto with the
		/// count, so 25 gives auto25.
		/// </summary>
		public bool TryStartAutoSpin(int autospins)
        {
            if (SubView.HasChipsToSpin (true)) {
                BeginAutoSpins(autospins);      

                Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_SpinAutoSelect),
                                    					new Dictionary<string, string> { { "st2", SubView.GameID }, { "st3", "auto" + autospins.ToString() }, { "v", SubView.GetSpinCost().ToString() } });
            }
            return true;
		}

        /// <summary>
        /// When autospin is not running, this sets up the session and runs the first spin. When it
        /// is already running, it only raises the remaining count. Example: with 10 left, a request
        /// for 25 sets 25, while a request for 5 leaves 10.
        /// </summary>
        protected virtual void BeginAutoSpins(int autospins) {
            if (!IsAutoSpinMode()) {
                EventManager.OnLockView(true);
                willExitAutoSpinMode = false;
                remainingAutoSpinCount = autospins;
                spinButton.SetButtonEnabledWithColor (true, SpinButton.COLOR_NORMAL);
                UpdateRemainingAutoSpins(autospins);

                SetAutoSpinMode(true);

                StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

                // A count of zero ends the session at once instead of running one spin.
                if (remainingAutoSpinCount > 0) {
                    AutoSpin();
                } else {
                    EndAutoSpins();
                }
            } else if (autospins > remainingAutoSpinCount) {
                remainingAutoSpinCount = autospins;
            }
        }

        /// <summary>
        /// Runs the next autospin if no spin is active, decrementing the count first. Example:
        /// BeginAutoSpins(3) shows 3, and this shows 2 as the first spin starts. After the third
        /// spin the count is 0, so DisplaySpinResults calls EndAutoSpins.
        /// </summary>
        protected virtual void AutoSpin() {

            VariableMinSpinTime = MIN_SPIN_TIME;
            VariableReelStopTime = 0.3f;
            StopReels = false;

            if (!isSpinning)
            {
                UpdateRemainingAutoSpins(--remainingAutoSpinCount);
                StartSpinReels();
                // The button no longer pulses once the session is set to end.
                if (!willExitAutoSpinMode) {
                    StartCoroutine (SubView.PulseSpinButton ());
                }

                spinButton.glowActive = false;

                if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
                {
                    Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_SpinAutoProgressive),
                                                        new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", SubView.GetSpinCost().ToString() } });
                }
                else
                {
                    Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_SpinAuto),
                                                        new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", SubView.GetSpinCost().ToString() } });
                }
            }
        }

		/// <summary>
		/// Runs after the resume delay. The spin button color and popsicle are reset before
		/// BeginAutoSpins starts the first resumed spin.
		/// </summary>
		public void RestartAutoSpins()
        {
            spinButton.SetColor(SpinButton.COLOR_NORMAL);
            popsicle.ResumeAutoSpins();
            remainingAutoSpinCount = static_RESUME_AUTOSPIN_COUNT;

            // reset the counter so we don't recursively save this value.
            static_RESUME_AUTOSPIN_COUNT = 0;

            BeginAutoSpins(remainingAutoSpinCount);
		}

        /// <summary>
        /// Leaves autospin. The HUD and spin button are restored only when no bonus game is pending
        /// and no progressive was won. The rest of the state is reset in every case.
        /// </summary>
        public void EndAutoSpins()
        {
			if (!SubView.SpinCompleteHandler.willEnterBonusGame &&
                !SlotsMetaControllers.GetInstance().SlotsProgressiveController.progressiveWonOnSpin())
            {
                EventManager.OnUnlockView();
                popsicle.Unlock();
                if (SubView.GetHelpButton() != null) {
                    SubView.GetHelpButton().GetComponent<HUDItem>().Show( 0.25f );
                }

                spinButton.SetButtonEnabled(true);
                SetNormalSpinButton();
            }

            // Cleared in every case, so a pending-bonus flag does not carry into the next spin.
            SubView.SpinCompleteHandler.willEnterBonusGame = false;
            popsicle.StopAutospin(false);
            remainingAutoSpinCount = 0;
            willExitAutoSpinMode = false;
            SetAutoSpinMode(false);

		}
        
        /// <summary>
        /// Asks autospin to end without leaving the mode. The current spin finishes, then
        /// DisplaySpinResults sees willExitAutoSpinMode and calls EndAutoSpins. With preserve set,
        /// the remaining count is first copied to the static field so Resume can restart it.
        /// </summary>
        public void StopAutoSpin(bool preserve = false)
        {
            if (preserve)
            {
                static_RESUME_AUTOSPIN_COUNT = remainingAutoSpinCount;
            }

            remainingAutoSpinCount = 0;
            willExitAutoSpinMode = true;
            popsicle.StopAutospin(preserve);

            // disable the spin button if we are currently in the middle of a spin
            // enable it if we're waiting for the next spin to start.
            if (isSpinning)
            {
                spinButton.SetButtonEnabled(false);
            }
            // Replaces the AUTO count with the normal SPIN label and the spin cost.
            SetNormalSpinButton();

        }

        /// <summary>
        /// Shows AUTO, with the remaining count in the button's amount slot instead of the spin
        /// cost.
        /// </summary>
        private void UpdateRemainingAutoSpins(int remaining) {
            spinButton.SetTypeText("AUTO");
            spinButton.SetSpinText("SPIN");
            spinButton.SetAmount(remaining);
        }

        /// <summary>
        /// Started by the server callback, with its steps in a set order. Meta events and the
        /// blocking-bonus flag come first, then the minimum spin time is awaited. Quest and
        /// adventure results run before the reels stop, and post-stop events and collections
        /// follow. Only after that does DisplaySpinResults unlock the HUD.
        /// </summary>
        public virtual IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            // trigger common events

            if (spinResult.ShouldTriggerCommonEvents)
            {
                TriggerCommonDtoEvents.TriggerMetaEvents(spinResult.Common);
            }

            // triggered a reel win.. spew the earned amount
            if (spinResult.TotalPayout > 0)
            {
                if (MetaControllers.GetInstance ().ProgressiveController.progressiveIsQualified()) 
                {
                    Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
                                                        new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } });
                }
                else
                {
                    Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
                                                        new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } });
                }
            }


            // check for blocking bonuses (wheel bonus, hold n spin, etc)
            SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            // Wait for a minimum amount of time to elapse before we can complete the spin.
            // If the spin result returns before the minimum time has elapsed, we delay
            // completing the spin until minimum time has been reached.
            while (Time.time - spinStartTime < VariableMinSpinTime)
            {
                // Example: a result arrives 0.4 s after the spin started with the default 1 s
                // minimum, so this waits about 0.6 s more; after a slam stop the minimum is 0 and
                // there is no wait.
                yield return null;
            }

            SlotsMetaControllers metaControllers = SlotsMetaControllers.GetInstance();

            // trigger game-specific events
            yield return StartCoroutine(metaControllers.SlotsQuestController.coHandleGameResult());

            // handle any Adventures that occurred
            yield return StartCoroutine (metaControllers.AdventureController.HandleGameResults ());

            // Give each reel sufficient time to spin before we stop it.
            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

            // With a completed challenge, the common events are bracketed by one-second pauses.
            if (spinResult.ShouldTriggerCommonEvents)
            {
                if (spinResult.Common.ChallengeCompletedEvent != null)
                {
                    yield return new WaitForSeconds(MIN_SPIN_TIME);
                }

                TriggerCommonDtoEvents.TriggerEvents(spinResult.Common);
                if (spinResult.Common.ChallengeCompletedEvent != null)
                {
                    yield return new WaitForSeconds(MIN_SPIN_TIME);
                }
            }

            // init Collections (in a laggy fashion...)
            yield return StartCoroutine(metaControllers.SlotsQuestController.coProcessSymbolCollection());

			if (metaControllers.AdventureController.AdventureAccumulator != null && 
                metaControllers.AdventureController.IsInViableBet)
            {
                yield return StartCoroutine(metaControllers.AdventureController.AdventureAccumulator.IterateThroughAccumulatedProgress());
            }

            // Passes whether this spin was slam-stopped or automatic.
            yield return StartCoroutine(metaControllers.SlotsTreasureHuntController.PlayTreasureHuntTriggerEffect(SlamStopOccurred || IsAutoSpinMode()));

            SlotsMetaControllers.GetInstance().SlotsProgressiveController.processSpinEnd();
            // A progressive win ends autospin without preserving the count.
            if (SlotsMetaControllers.GetInstance().SlotsProgressiveController.progressiveWonOnSpin())
            {
                StopAutoSpin (false);
            }

            SubView.OnSpinComplete();

            if (spinResult.Common.ChallengeCompletedEvent != null && spinResult.Common.ChallengeCompletedEvent.ChallengeProgress.ChallengeId != 0)
            {
                Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey +
                                        ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars +
                                        " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true
                );    
            }

            // Journey data exists only on the concrete SpinResult type, so other ISpinResult
            // implementations skip this step.
            if (spinResult is SpinResult && (spinResult as SpinResult).JourneySummary != null) {
                JourneyManager.GetInstance().setInfoModel((spinResult as SpinResult).JourneySummary);
            }

            // Popups are released before the results display, so queued events finish first.
            yield return DrainSuppressionQueue();

            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        /// <summary>
        /// Final stage of a spin: optional free-spin accumulation, then the HUD unlock and win
        /// message for manual spins. Payline display and bonus handling follow, and last comes the
        /// autospin continuation.
        /// </summary>
        protected IEnumerator Base_SlotsSpinController_DisplaySpinResults(ISpinResult spinResult)
        {
            
            if (SubView.GetSpinController<AccumulatedFreeSpinController>() != null)
            {
                yield return StartCoroutine(SubView.GetSpinController<AccumulatedFreeSpinController>().FreeSpinAccumulation(spinResult));
            }

            // unlock the hud if we're not playing a blocking bonus.

            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode())
            {

                // Are we progressive winning for this spin?  If we are, don't treat it as a regular win
                if (!MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
                {
                    // For a regular manual result, the popsicle and help button unlock; the view
                    // itself stays locked if a bonus game is about to start.
                    popsicle.Unlock();
                    if (SubView.GetHelpButton() != null) {
                        SubView.GetHelpButton().GetComponent<HUDItem>().Show( 0.25f );
                    }

                    // loop idle message if there are no wins
                    if (spinResult.TotalPayout == 0)
                    {
                        SubView.StartCoroutine("LoopIdleMessages");
                    }
                    // show the total win if we have a win
                    else
                    {
                        popsicle.SetMessage("Total Win: "+ NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
                    }

                    if (!SubView.SpinCompleteHandler.willEnterBonusGame)
                    {
                        EventManager.OnUnlockView();
                    }
				}
				else
				{
					// On a progressive win only the message changes; the HUD stays locked.
					if (spinResult.TotalPayout == 0)
					{
						SubView.StartCoroutine("LoopIdleMessages");
					}
					else
					{

						popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
					}
				}

            }

            // Cleared before paylines and bonuses play, so from here IsReadyToSpin depends only on
            // the bonus flags.
            this.SetSpinning(false, spinResult);
            
            if (spinResult.TotalPayout > 0)
            {
                SubView.CalculateOffset();
                yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
            }

			// The button is enabled before HandleBonusEvents runs.
			this.spinButton.SetButtonEnabled(true);
            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

            // SpinResultHelper is assuming that there is only one active SpinController at a time.
            // If active SpinController != current SpinController, we are currently transitioning to a free spin or bonus and
            // are actively duplicating these msgs on free spin exit
            if (SubView.CurrentSpinController is SlotsSpinController)
            {
                // Autospin ends before the completion events fire, so listeners already see
                // autospin mode switched off.
                if (IsAutoSpinMode())
                {
                    if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
                    {
                        EndAutoSpins();
                    }
                }
                
                SlotsEventManager.OnSpinComplete (spinResult);
                EventManager.OnWagerComplete();

                yield return StartCoroutine(SpinResultHelper (spinResult) );

                // Still true only when the session was not ended above, so this starts the next
                // spin. The loop continues through HandleSpinResult until the count runs out.
                if (IsAutoSpinMode ()) {
                    AutoSpin ();
                }
            }
        }

        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult) {
            yield return StartCoroutine(Base_SlotsSpinController_DisplaySpinResults(spinResult));
        }

		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult) {
			//nothing should happen in this function
			yield return null;
		}

        #region ISpinController Wrapper Functions

        /// <summary>
        /// Entering this controller resumes it; leaving suspends it and saves any running autospin
        /// count.
        /// </summary>
        public virtual void Enter() {
            Resume();
        }

        public virtual void Exit() {
            Suspend();
        }

        /// <summary>
        /// Takes the same branch as PlayOpeningAnimation, but the idle branch also restores and
        /// enables the spin button.
        /// </summary>
        public void Resume() {

            if (static_RESUME_AUTOSPIN_COUNT > 0)
            {
                // we are resuming from an interrupted free spin session
                // we need to wait a bit before restarting our spin counter so players can
                // see where they last left off in their session.
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            }
            else
            {
                EventManager.OnUnlockView();
                SubView.GetPopsicle().Unlock();
                SetNormalSpinButton();
				SubView.spinButton.SetButtonEnabled(true);
            }
		}

        /// <summary>
        /// Saves the remaining count to the static field, then leaves autospin immediately instead
        /// of waiting for the current spin to end.
        /// </summary>
        public void Suspend() {
            if (IsAutoSpinMode()) {
                StopAutoSpin(true);
                EndAutoSpins();
            }
        }

		public void SendFreeSpinRequest() {}

		public IEnumerator BeginFreeSpins(int freespins) {
			yield return null;
		}

		public IEnumerator EndFreeSpins() {
			yield return null;
		}

		public void OnViewWillDisappear()
		{
		}

        #endregion
    }
    
    
}
