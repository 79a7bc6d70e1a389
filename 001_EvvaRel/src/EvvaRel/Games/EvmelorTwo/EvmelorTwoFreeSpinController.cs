/*
 * Runs the free-spin bonus of a slot game as a chain of coroutines. BeginFreeSpins plays the intro
 * and switches into free-spin mode. SendFreeSpinRequest asks the server for one spin and starts
 * the reels. Its callback runs HandleFreeSpinResult, which stops the reels and shows wins, then
 * either requests the next spin or runs EndFreeSpins. The remaining count, the awarded batch
 * sizes, the required wager and the batch win total are fields shared along this loop; Initialize
 * seeds them from saved state and EndFreeSpins resets them. Activate must run before any spin,
 * because it caches the reels, spin button and message bar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Framework;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Xml.Serialization;
using EvvaRel.Audio;

namespace EvvaRel.Games.EvmelorTwo
{
    public class EvmelorTwoFreeSpinController : MonoBehaviour, ISpinController
    {
        /// <summary>
        /// Lower bound, measured from spinStartTime, before HandleSpinResult begins stopping reels.
        /// </summary>
        protected const float MIN_SPIN_TIME = 1f;
        /// <summary>
        /// How long SpinHelper keeps primed reels waiting before it calls Spin on each one.
        /// </summary>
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

        /// <summary>
        /// Set by Initialize; every other member reads the subview through this field, so
        /// Initialize must run first.
        /// </summary>
        protected EvmelorTwoSlotsSubView SubView;
        protected Popsicle popsicle;
        protected SpinButton spinButton;
        protected SlotReel[] slotReels;
        protected ScalingButton stripButton;
        protected float spinStartTime;
        protected bool isSpinning;
        protected bool recoveringFreeSpinMode = false;
        protected bool freespinMode;
        protected bool willEnterBonusGame;
        /// <summary>
        /// Spins left in the batch. It starts from the trigger or from recovered state, grows on
        /// retriggers and drops by one per request; free-spin mode ends when it reaches zero.
        /// </summary>
        protected int remainingFreeSpinCount = 0;
        protected int remainingAutoSpinCount;
        /// <summary>
        /// Size of each free-spin award in the current batch, sent with every free-spin request. It
        /// is filled from recovered state or by HandleBonusResult and replaced with an empty list
        /// in EndFreeSpins.
        /// </summary>
        protected List<int> freeSpinsGiven = new List<int>();
        /// <summary>
        /// Wager taken from the trigger or from recovered state and passed to the server with each
        /// free-spin request.
        /// </summary>
        protected long requiredFreeSpinWager = 0;
        /// <summary>
        /// Running win for the batch. DisplaySpinResults adds each free-spin payout, and
        /// EndFreeSpins shows the total and then zeroes it. For example, 0 + 500 + 0 + 1200 = 1700.
        /// </summary>
        protected long freeSpinWinTotal = 0;
        // Added Offsets to allow for easy manipulation of the reel locations
        protected float reelSpacing = REEL_SPACING;
        protected float reelsXOffset = REELS_X_OFFSET;
        protected float reelsYOffset = REELS_Y_OFFSET;
        protected Material paylineMaterial;
        protected int NUMBER_OF_PAYLINES = 30;

        protected int resultIndex = 0;

        /// <summary>
        /// Polled by DrainSuppressionQueueHelper and set by the SuppressionQueueDrained event
        /// handler.
        /// </summary>
        protected bool suppressionQueueDrained;

        protected static int static_RESUME_AUTOSPIN_COUNT = 0;

        protected int wrongGameSpinCounter;

        /// <summary>
        /// Local y the free-spin message slides to before the first free spin; EndFreeSpins slides
        /// it on down to -985.
        /// </summary>
        private float m_FreeSpinMessagePosition = -752f;
        public float VariableReelStopTime { get; set; }

        public int freeSpinSymbolsAccumulated { get; private set; }

        /// <summary>
        /// After one frame, starts a one-second wait and then RestartFreeSpins. It does not wait
        /// for them, so the free-spin loop continues on its own coroutines.
        /// </summary>
        public IEnumerator PlayOpeningAnimation()
        {
            yield return null;
            StartCoroutine(WaitBeforeRestartingFreeSpins());
        }

        public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SubView = (EvmelorTwoSlotsSubView)subview;
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
            // Recovery only happens when the saved state has at least one entry and the first
            // entry still has spins left. Only that first entry is read, and its batch sizes and
            // partial win are restored so the server and the final total carry on from where they
            // stopped.
            if (null != slotsState.FreeSpinState && slotsState.FreeSpinState.Length > 0 && 0 < slotsState.FreeSpinState[0].NumRemainingFreeSpins)
            {
                remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
                requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
                freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
                freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
                recoveringFreeSpinMode = true;
            }
        }

        void OnSuppressionQueueDrained()
        {
            suppressionQueueDrained = true;
        }

        /// <summary>
        /// Caches the reels, message bar and spin button from the subview; SetFreeSpinMode,
        /// StopSpin and the free-spin methods use these and need this call first.
        /// </summary>
        public void Activate()
        {
            slotReels = SubView.SlotReels;
            popsicle = SubView.GetPopsicle();
            spinButton = SubView.spinButton;
        }

        public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
        {
            yield return null;
        }

        /// <summary>
        /// Only enabling records the time, so HandleSpinResult measures its minimum spin time from
        /// the most recent Spin call.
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

        #region SpinRegion
        public void SpinButtonPressed()
        {
            
        }

        /// <summary>
        /// Locks the view and suppresses popups for the length of the spin. DisplaySpinResults
        /// reopens them only when no blocking bonus is pending and free-spin mode is off, and
        /// DrainSuppressionQueue releases popups first.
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

        /// <summary>
        /// Kills the payline cycle first, then primes every reel so they start together. It waits
        /// until elapsed frame time passes MIN_FREESPIN_TIME before setting the reels spinning.
        /// </summary>
        IEnumerator SpinHelper()
        {
            resultIndex++;

            // Clear upcoming anticipation particle effects
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            // Prime reels so they are all spinning together
            foreach (SlotReel sr in slotReels) { sr.PrimeReel(); }

            float dtime = Time.deltaTime;
            float elapsedTime = 0;

            while (elapsedTime <= MIN_FREESPIN_TIME)
            {
                yield return null;
                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }

            // Workaround for Unity bug where it glitches if you start
            // a new co-routine in between OnGUI() calls
            foreach (SlotReel sr in slotReels) { sr.Spin(); }
        }

        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        protected IEnumerator DrainSuppressionQueueHelper()
        {
            // Seeds the flag from whether suppressed events are pending, so an empty queue ends
            // the wait at once. Otherwise the loop polls each frame until
            // OnSuppressionQueueDrained sets the flag.
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
            EventManager.OnSuppressPopup(false);

            while (!suppressionQueueDrained)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stops the reels left to right, 0.3 s apart, and then waits until all of them report
        /// stopped. bonusSymbols counts the earlier reels that show a bonus card. Once it exceeds
        /// one, each later reel first gets an anticipation effect and a 2 s pause: a hit if that
        /// reel also shows a bonus, a fail otherwise. For example, with bonuses on reels 0 and 1,
        /// reel 2 is the first to get anticipation.
        /// </summary>
        public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            int bonusSymbols = 0;
            int bonusInReel = 0;

            // Stops SlotReels one-by-one
            for (int i = 0; i < slotReels.Length; i++)
            {
                SlotReel sr = slotReels[i];

                // Stops at the first bonus card, so a reel counts at most once however many bonus
                // cards it shows.
                for (int j = 0; j < SubView.getVisibleSymbolsPerReel(); j++)
                {
                    if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel = 1;
                        break;
                    }
                }

                if (bonusSymbols > 1)
                {
                    Vector3 pos = sr.transform.position + Vector3.up * (SubView.SymbolHeight() * 2.5f);
                    if (bonusInReel > 0) {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
                    } else {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
                    }
                    yield return new WaitForSeconds(2f);
                }

                bonusSymbols += bonusInReel;
                bonusInReel = 0;

                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);
                yield return new WaitForSeconds(0.3f);
            }
            yield return StartCoroutine(WaitForReelSpinCompletion());
        }

        /// <summary>
        /// Polls once per frame and finishes only on a frame where every reel's isSpinning is
        /// false.
        /// </summary>
        public IEnumerator WaitForReelSpinCompletion()
        {
            bool allReelsStopped = false;
            while (!allReelsStopped)
            {
                yield return null;
                allReelsStopped = true;
                for (int i = 0; i < slotReels.Length; i++)
                {
                    SlotReel sr = slotReels[i];
                    if (sr.isSpinning) allReelsStopped = false;
                }
            }
        }

        #endregion


        #region FreeSpinRegion
        public bool IsFreeSpinMode()
        {
            return freespinMode;
        }

        public void SetFreeSpinMode(bool isFreeSpinMode)
        {
            // Quest symbols are hidden for the whole of free-spin mode and shown again when it
            // ends.
            ActivateQuestSymbols(isFreeSpinMode);
            freespinMode = isFreeSpinMode;
        }

        private void ActivateQuestSymbols(bool isFreeSpinMode)
        {
            foreach (SlotReel reel in slotReels)
            {
                foreach (SlotSymbolController symbol in reel.symbolControllers)
                {
                    symbol.shouldShowQuestSymbol = !isFreeSpinMode;
                }
            }
        }

        private IEnumerator WaitBeforeRestartingFreeSpins()
        {
            yield return new WaitForSeconds(1f);
            RestartFreeSpins();
        }

        public void SendFreeSpinRequest()
        {
            // The message animation runs in parallel and does not delay the request or the reel
            // start.
            if (IsFreeSpinMode())
            {
                StartCoroutine(updateTextBeforeFreeSpin());
            }
            
            // The arguments are read now, so the server receives the remaining count as it was
            // before the decrement below. The success callback stores the result, applies it to
            // the cached slots state when present and hands it to HandleFreeSpinResult.
            DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(), delegate (ISpinResult spinResult)
            {
                if (spinResult.ShouldTriggerCommonEvents)
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                }
                SubView.mostRecentResult = spinResult;

                State state = (State)SubView.metaData.GetState("SlotsState");

                if(state != null)
                {
                    state.ApplySpinResult(spinResult);
                }

                StartCoroutine(HandleFreeSpinResult(spinResult));
            }, 
            delegate 
            {
            }, SubView.GameID);

            // Decremented here rather than in the callback, so the check in HandleFreeSpinResult
            // already sees the new count. With 3 left, the request sends 3 and the button then
            // shows 2.
            remainingFreeSpinCount--;
            UpdateRemainingFreeSpins(remainingFreeSpinCount);
            // The reels start spinning while the server request is still pending; HandleSpinResult
            // stops them when the result arrives.
            Spin();
            DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary<string, string>() {{"st2",SubView.GameID},{"v","0"}}, null);
        }

        private IEnumerator updateTextBeforeFreeSpin()
        {
            // Before the first free spin the count is still zero, so the message slides into view;
            // on later spins it stays put and only its particles play.
            if (SubView.freeSpinsCount < 1)
            {
                SubView.freeSpinMsg.transform.localPositionTo(0.3f, new Vector3(SubView.freeSpinMsg.transform.localPosition.x, m_FreeSpinMessagePosition, SubView.freeSpinMsg.transform.localPosition.z));
            }

            PlayParticlesOnFreeSpinMsg();
            yield return new WaitForSeconds(2.2f);

            SubView.freeSpinsCount++;
        }

        private void PlayParticlesOnFreeSpinMsg()
        {
            ParticleSystem[] comp = SubView.freeSpinMsg.transform.Find("WildsImage/WildsAddedEffect").GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in comp)
            {
                ps.Play();
            }
        }

        /// <summary>
        /// On the first award it clears effects, shows the total, locks the view, switches the
        /// button and popsicle to free-spin presentation and starts the fire sound loop. After a 2
        /// s wait it then requests the first spin. If free-spin mode is already on, it only adds
        /// the new spins to the remaining count and shows a "+N" banner; the button figure catches
        /// up on the next request.
        /// </summary>
        public IEnumerator BeginFreeSpins(int freespins)
        {
            SubView.ClearPayLines(true);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            if (!IsFreeSpinMode())
            {
                if (IsAutoSpinMode())
                {
                    StopAutoSpin(preserve: true);
                }
   
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPIN\nTOTAL", freespins + " FREE SPINS"));
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
                // Not awaited. When TurnFXOff checks the mode after its 3 s pause,
                // SetFreeSpinMode(true) below has already run, so the free-spin effects turned on
                // here stay on.
                StartCoroutine(TurnFXOff());
                
                EventManager.OnLockView(true);
                remainingFreeSpinCount = freespins;
                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
                UpdateRemainingFreeSpins(freespins);
                SetFreeSpinMode(true);
                popsicle.gameObject.SetActive(false);
                    
                SubView.freeSpinMsg.SetActive(true);

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_FreespinFlameUp, 0.5f);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_FreespinFireLoop, 0.5f, 0, loop:true);
                SubView.TurnFreeSpinEffects(true);
                yield return new WaitForSeconds(2f);

                //needed in the event of recovereing during free spin bonus mode. in that case we will have spent free spins given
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
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins.ToString(), "MORE FREE SPINS"));
            }

            yield return null;
        }

        /// <summary>
        /// Used on recovery: it sets the free-spin color and re-enters BeginFreeSpins with the
        /// count restored by Initialize.
        /// </summary>
        private void RestartFreeSpins()
        {
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
            StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
        }

        /// <summary>
        /// Slides the free-spin message away, shows the batch total and clears effects. It restores
        /// the popsicle, leaves free-spin mode, resets the total and the batch sizes, and exits the
        /// spin-complete handler's current state. The resume flag passed to the total display comes
        /// from SlotsSpinController's auto-spin resume count being positive.
        /// </summary>
        public IEnumerator EndFreeSpins()
        {
            SubView.ClearPayLines(true);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
            SubView.freeSpinBGCreated = false;
            SubView.wasInFreeSpinMode = true;
            SubView.freeSpinsCount = 0;
            State state = (State)GameManager.GetInstance().GetMetaData().GetState("SlotsState");

            GameObject transRootGO = new GameObject();
            transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
            transRootGO.transform.localPosition = Vector3.zero;

            SubView.freeSpinMsg.transform.localPositionTo(0.2f, new Vector3(SubView.freeSpinMsg.transform.localPosition.x, -985, SubView.freeSpinMsg.transform.localPosition.z));

            yield return new WaitForSeconds(0.2f);
            SubView.freeSpinMsg.SetActive(false);

            SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.gameName = SubView.GameName();
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0));
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
            StartCoroutine(TurnFXOff());
            popsicle.gameObject.SetActive(true);

            SetFreeSpinMode(false);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            freeSpinWinTotal = 0;
            SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
            freeSpinsGiven = new List<int>();

            SubView.SpinCompleteHandler.ExitCurrentState();
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_evmelor2_FreespinFireLoop);
        }

        private IEnumerator TurnFXOff()
        {
            GameObject fx = SubView.mpf.transform.Find("EvmeLorTwoNighttimeAmbient").gameObject;
            ParticleSystem[] parSysCmpnts = fx.transform.GetComponentsInChildren<ParticleSystem>();

            // Ambient emission is paused for 3s while free-spin effects are toggled off, then
            // turned back on. TurnFreeSpinEffects(false) runs only once free-spin mode has ended.
            for (int i = 0; i < parSysCmpnts.Length; i++)
            {
                var em = parSysCmpnts[i].emission;
                em.enabled = false;
            }

            yield return new WaitForSeconds(3f);
            if (!IsFreeSpinMode())
            {
                SubView.TurnFreeSpinEffects(false);
            }

            for (int i = 0; i < parSysCmpnts.Length; i++)
            {
                var em = parSysCmpnts[i].emission;
                em.enabled = true;
            }
        }

        /// <summary>
        /// Reused for every count change during free spins; SetNormalSpinButton puts the normal
        /// label back.
        /// </summary>
        protected void UpdateRemainingFreeSpins(int remaining)
        {
            spinButton.SetTypeText("FREE");
            spinButton.SetSpinText("SPINS");
            spinButton.SetAmount(remaining);
        }

        public virtual string GetFreeSpinPayoutValue()
        {
            return "EXTRA WILDS PER SPIN";
        }

        public virtual string GetFreeSpinMessage()
        {
            return "3X pays in FREE SPIN Bonus";
        }
        #endregion FreeSpinRegion

        /// <summary>
        /// Logs any win as a progressive or a plain reel win. It records whether a blocking bonus
        /// is in the result, waits until MIN_SPIN_TIME has passed since Spin and then stops the
        /// reels. It waits for suppressed popups to drain before showing the results. For example,
        /// a result arriving 0.4 s after Spin waits another 0.6 s.
        /// </summary>
        public IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            if (spinResult.TotalPayout > 0)
            {
                if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
                {
                    DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive), new Dictionary<string, string>() {{"st2",SubView.GameID},{"v",spinResult.TotalPayout.ToString()}},null);
                }
                else
                {
                    DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), new Dictionary<string, string>() {{"st2",SubView.GameID},{"v",spinResult.TotalPayout.ToString()}},null);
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
                Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " +
                           spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
                stripButton = SubView.GetStripButton().GetComponent<ScalingButton>();
                stripButton.GetComponent<ChallengeAccumulator>().DisplayChallengeComplete();
            }

            yield return DrainSuppressionQueue();
            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        /// <summary>
        /// This is the loop step of the free-spin batch. After the result is fully shown, it
        /// requests the next spin while any remain. Otherwise EndFreeSpins runs alongside a 4 s
        /// wait, and SpinResultHelper is then called.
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
                StartCoroutine(EndFreeSpins());
                yield return new WaitForSeconds(4);
                StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        /// <summary>
        /// The batch total is added before anything else, so EndFreeSpins sees every spin's payout.
        /// During free spins the button, popsicle and view stay locked; they are released only when
        /// there is no blocking bonus and free-spin mode is off. The view additionally stays locked
        /// when willEnterBonusGame is set.
        /// </summary>
        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            if (IsFreeSpinMode())
            {
                freeSpinWinTotal = freeSpinWinTotal + spinResult.TotalPayout;
            }

            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
            {
                spinButton.SetButtonEnabled(true);
                popsicle.Unlock();

                // play idle message scroll
                if (spinResult.TotalPayout == 0)
                {
                    SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT));
                }

                if (!willEnterBonusGame)
                {
                    EventManager.OnUnlockView();
                }
            }

            // Spinning is cleared before the payline and bonus animations, which still run below.
            SetSpinning(false, spinResult);

            // Do totalWin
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
        /// Each triggered instant free-spin component plays its sound and highlights and records
        /// its award size and wager. It then goes through BeginFreeSpins, which either starts a
        /// batch or adds to the running one.
        /// </summary>
        public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            yield return null;
            foreach(ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if(component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent) component).HasTriggered())
                {
                    InstantFreeSpinsSpinResult fsComponent = ((InstantFreeSpinsSpinResult)component);
                  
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

        #region AutoSpin Methods
        public bool TryStartAutoSpin(int autospins)
        {
            return false;
        }

        /// <summary>
        /// Returns false, so callers treat this controller as never being in auto-spin mode.
        /// </summary>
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
        #endregion AutoSpin Methods

        public void OnViewWillDisappear()
        {
        }
        #endregion ISpinController interface
    }
}
