/*
 * Runs the free spin bonus of a slot game. It enters free spin mode when a bonus result awards
 * spins, or when a session is rejoined with spins left. It then sends one server free spin request
 * per spin and plays each result on the reels before sending the next. Control loops through
 * SendFreeSpinRequest, the server callback, HandleFreeSpinResult, HandleSpinResult and
 * DisplaySpinResults until remainingFreeSpinCount reaches zero, and then EndFreeSpins restores the
 * base game. The remaining count, the awarded counts, the required wager and the running win total
 * are fields shared by these coroutines, and Activate must run before any spin so the cached
 * reels, popsicle and spin button exist.
 */
namespace EvvaRel.Games.ForbiddenSeven
{
    using EvvaRel.Framework;
    using DorveRo.Analytics;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using EvvaRel.Audio;

    public class ForbiddenSevenFreeSpinController : MonoBehaviour, ISpinController
    {
        //////////////////////////////////////////// CONSTANTS
        protected const float MIN_SPIN_TIME = 1.0f;
        /// <summary>
        /// Delay in SpinHelper between priming the reels and starting them spinning.
        /// </summary>
        protected const float MIN_FREESPIN_TIME = 0.5f;
        protected const float MIN_AUTOSPIN_TIME = 0.5f;
        protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1.0f;
        protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1.0f;
        protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
        protected const float MPF_SCALE_INTERVAL = 4.5f;
        protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2.0f;

        /// <summary>
        /// Layout defaults, copied into reelSpacing, reelsXOffset and reelsYOffset when an instance
        /// is created.
        /// </summary>
        protected const float REEL_SPACING = 328.0f;
        protected const float REELS_X_OFFSET = -657.0f;
        protected const float REELS_Y_OFFSET = 626.0f;

        protected const string PAYLINE_KEY = "payline";
        protected const string REEL_INDICIES_KEY = "reelIndicies";
        protected const string WIN_AMOUNT_KEY = "winAmount";

        protected const float SPIN_BUTTON_HIDING_X = 160.0f;
        protected const float SPIN_BUTTON_HIDING_Y = -150.0f;
        protected const float SPIN_BUTTON_HIDING_Z = -150.0f;

        protected const float SPIN_BUTTON_VISIBLE_X = -138.0f;
        protected const float SPIN_BUTTON_VISIBLE_Y = 85.0f;
        protected const float SPIN_BUTTON_VISIBLE_Z = -150.0f;

        protected const float STRIP_BUTTON_HIDING_X = 300.0f;
        protected const float STRIP_BUTTON_HIDING_Y = 355.0f;
        protected const float STRIP_BUTTON_HIDING_Z = -150.0f;

        protected const float STRIP_BUTTON_VISIBLE_X = -20.0f;
        protected const float STRIP_BUTTON_VISIBLE_Y = 355.0f;
        protected const float STRIP_BUTTON_VISIBLE_Z = -150.0f;

        protected const int WRONG_GAME_SPIN_THRESHOLD = 5; // how many spins of an incorrect game before we tell you you're playing the wrong game
        protected int NUMBER_OF_PAYLINES = 30;
        /// <summary>
        /// Free spin counts awarded in the current bonus, one entry per award. The whole list goes
        /// as an array with every free spin request, and EndFreeSpins replaces it with an empty
        /// list.
        /// </summary>
        protected List<int> freeSpinsGiven = new List<int>();
        ////////////////////////////////////////////

        protected ForbiddenSevenSlotsSubView SubView;
        protected Popsicle popsicle;
        protected SpinButton spinButton;
        protected SlotReel[] slotReels;

        /// <summary>
        /// Time.time when SetSpinning(true) last ran; HandleSpinResult holds the reels until
        /// MIN_SPIN_TIME has passed since this moment.
        /// </summary>
        protected float spinStartTime;
        protected bool isSpinning;
        protected bool recoveringFreeSpinMode;
        /// <summary>
        /// True from the first entry into BeginFreeSpins until EndFreeSpins. It decides whether
        /// BeginFreeSpins starts a new bonus or adds spins, and whether payouts go into
        /// freeSpinWinTotal.
        /// </summary>
        protected bool freespinMode;
        protected bool willEnterBonusGame;
        protected float reelSpacing = REEL_SPACING;
        protected float reelsXOffset = REELS_X_OFFSET;
        protected float reelsYOffset = REELS_Y_OFFSET;
        /// <summary>
        /// Spins still to request. SendFreeSpinRequest lowers it right after each request, and the
        /// loop ends when it reaches zero.
        /// </summary>
        protected int remainingFreeSpinCount;
        protected int remainingAutoSpinCount;
        /// <summary>
        /// Wager sent with every free spin request, taken from the rejoin state or from the bonus
        /// component that triggered the spins.
        /// </summary>
        protected long requiredFreeSpinWager = 0;
        /// <summary>
        /// Sum of payouts won in free spin mode; EndFreeSpins shows it and then resets it to zero.
        /// </summary>
        protected long freeSpinWinTotal = 0;
        protected Material paylineMaterial;
        /// <summary>
        /// Counts spins started here; only SpinHelper changes it.
        /// </summary>
        protected int resultIndex = 0;
        protected static int static_RESUME_AUTOSPIN_COUNT = 0;
        /// <summary>
        /// Written by OnSuppressionQueueDrained and DrainSuppressionQueueHelper; the helper waits
        /// until it is true.
        /// </summary>
        protected bool suppressionQueueDrained;
        protected int wrongGameSpinCounter = 0;

        public float VariableReelStopTime { get; set; }
        public int freeSpinSymbolsAccumulated { get; private set; }

        /// <summary>
        /// Rejoin entry point: after one frame it switches to the free spin strips and starts the
        /// delayed restart, which begins a bonus with the restored remaining count.
        /// </summary>
        public IEnumerator PlayOpeningAnimation()
        {
            // Play anything here you want to happen during intro.
            yield return null;

            SubView.AssignReelStrips(ReelStripType.FREESPIN_REELS);

            StartCoroutine(WaitBeforeRestartingFreeSpins());
        }

        /// <summary>
        /// The cast throws if the subview is not a ForbiddenSevenSlotsSubView. The drain handler is
        /// subscribed here, so DrainSuppressionQueueHelper depends on Initialize having run.
        /// </summary>
        public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SubView = (ForbiddenSevenSlotsSubView)subview;
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

            //Rejoining during Freespins, still need to send freespin request though
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                // Restores the loop state from the first free spin state entry. Only the first
                // original total is recorded in freeSpinsGiven, and the recovered win total keeps
                // accumulating from where it stopped.
                remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
                requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
                freeSpinsGiven.Add(slotsState.FreeSpinState[0].OriginalTotalFreeSpins[0]);
                freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
                recoveringFreeSpinMode = true;
            }
        }

        private void OnSuppressionQueueDrained()
        {
            suppressionQueueDrained = true;
        }

        /// <summary>
        /// Caches references from the subview. Spin, StopSpin, BeginFreeSpins and EndFreeSpins
        /// dereference these fields, so Activate has to be called before them.
        /// </summary>
        public void Activate()
        {
            slotReels = SubView.SlotReels;
            popsicle = SubView.GetPopsicle();
            spinButton = SubView.spinButton;
        }

        /// <summary>
        /// Outro hook that only yields one frame; DisplaySpinResults and HandleFreeSpinResult both
        /// run it, and subclasses can override it.
        /// </summary>
        public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
        {

            // Play anything here you want to happen during outro.
            yield return null;
        }

        public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
        {
            this.isSpinning = spinEnabled;

            // The start time is recorded only when spinning begins, so stopping leaves the last
            // start time in place.
            if (spinEnabled)
            {
                spinStartTime = Time.time;
            }
        }

        public bool IsSpinning()
        {
            return this.isSpinning;
        }

        /// <summary>
        /// Restores the base game label and the per-spin cost on the button.
        /// </summary>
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
        /// SetSpinning comes first so spinStartTime is set before HandleSpinResult measures the
        /// minimum spin time. Popups stay suppressed until DrainSuppressionQueue releases them
        /// after the reels stop.
        /// </summary>
        public void Spin()
        {
            this.SetSpinning(true, null);
            this.SubView.OnSpinStart();
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
            SlotsEventManager.OnSpinStart();
            EventManager.OnWagerStart();
            this.SubView.StopCoroutine("LoopIdleMessages");
            this.popsicle.SetMessage(this.GetFreeSpinMessage());

            this.StartCoroutine(this.SpinHelper());
            SlotsEffectsManager.GetInstance().ClearAllEffects();
        }

        /// <summary>
        /// Runs concurrently with the server request. It clears the payline cycle, primes every
        /// reel, waits MIN_FREESPIN_TIME, then spins all reels.
        /// </summary>
        private IEnumerator SpinHelper()
        {
            resultIndex++;

            // The payline cycle must finish being killed before the reels are primed, so old win
            // lines are not left over the new spin.
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            foreach (var sr in slotReels)
            {
                sr.PrimeReel();
            }


            float dtime = Time.deltaTime;
            float elapsedTime = 0;
            // Adds up frame deltas and uses <=, so the spin starts once at least 0.5 seconds have
            // passed, possibly a frame later.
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

        /// <summary>
        /// Returns the Coroutine so callers can yield on it until the queue is empty.
        /// </summary>
        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        protected IEnumerator DrainSuppressionQueueHelper()
        {
            // Set the flag so that if the queue has nothing in it we can move on
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
            // Popups are released only after the flag is preset, so an empty queue lets the wait
            // below end at once.
            EventManager.OnSuppressPopup(false);
            // Otherwise waits frame by frame until the SuppressionQueueDrained event sets the
            // flag.
            while (!suppressionQueueDrained)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stops the reels left to right, 0.3 seconds apart. Once two earlier reels have shown a
        /// bonus card, each later reel first gets a hit or fail anticipation effect and a 2-second
        /// pause. For example, with bonuses on reels 0 and 1, reel 2 gets the anticipation effect;
        /// with bonuses on reels 0 and 2, only reel 3 onward gets it.
        /// </summary>
        public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            int bonusSymbols = 0;
            int bonusInReel = 0;

            for (int i = 0; i < slotReels.Length; i++)
            {
                var sr = slotReels[i];
                
                // Scans only the visible rows, and a reel counts once however many bonus cards it
                // holds.
                for (int j = 0; j < SubView.getVisibleSymbolsPerReel() ; ++j)
                {
                    if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel = 1;
                        break;
                    }
                } 

                // The count covers only earlier reels, because the current reel is added after
                // this check.
                if (bonusSymbols > 1)
                {
                    
                    // The effect is placed 2.5 symbol heights above the reel's transform position.
                    Vector3 pos = sr.transform.position + (Vector3.up * (SubView.SymbolHeight() * 2.5f));
                    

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
                    yield return new WaitForSeconds(MIN_SPIN_TIME * 2.0f);
                }
                bonusSymbols += bonusInReel;
                bonusInReel = 0;

                // The reel's stop is started but not awaited, so the stops overlap and are
                // staggered only by the wait below.
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));

                SubView.SendStopAlert(i, reelsBySymbolIndex);

                yield return new WaitForSeconds(0.3f); // space out reel stops
            }
        }

        /// <summary>
        /// Yields at least one frame, then polls every reel each frame until none reports spinning.
        /// </summary>
        public IEnumerator WaitForReelSpinCompletion()
        {
            var allReelsStopped = false;
            while (!allReelsStopped)
            {
                yield return null;
                allReelsStopped = true;
                for (int i = 0; i < slotReels.Length; i++)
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
            this.freespinMode = isFreeSpinMode;
        }

        private IEnumerator WaitBeforeRestartingFreeSpins()
        {
            // Shows the remaining count on a disabled button, waits MIN_SPIN_TIME, then restarts
            // the bonus with remainingFreeSpinCount.
            EnableFreeSpinsButton(remainingFreeSpinCount);
            yield return new WaitForSeconds(MIN_SPIN_TIME);
            RestartFreeSpins();
        }

        /// <summary>
        /// Sends one spin request, then counts the spin down and starts the reel animation without
        /// waiting for the reply. The reply callback continues the loop through
        /// HandleFreeSpinResult.
        /// </summary>
        public void SendFreeSpinRequest()
        {
            if (IsFreeSpinMode())
            {
                // Runs alongside the request; it moves the extra wilds text on the first spin and
                // bumps the subview's spin counter.
                StartCoroutine(updateTextBeforeFreeSpin());  
            }

            // The request carries the count before the decrement below; for example, with 10 left
            // it sends 10 and the button then shows 9.
            DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(),

                delegate(ISpinResult result)
                {
                    // Applies the result to the cached slots state before playback starts, so
                    // later reads of that state already include this spin.
                    if (result.ShouldTriggerCommonEvents)
                    {
                        TriggerCommonDtoEvents.TriggerAllEvents(result.Common);
                    }
                    SubView.mostRecentResult = result;                     

                    State state = (State)SubView.metaData.GetState("SlotsState");
                    if (state != null)
                    {                       
                        state.ApplySpinResult(result);
                    }
                    StartCoroutine(HandleFreeSpinResult(result));
                }, delegate()
                {
                    return;
                }, SubView.GameID);

            this.UpdateRemainingFreeSpins(--remainingFreeSpinCount);

            Spin();

            // Logs one free spin tracking event per request, with the game id and a value of "0".
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary<string, string>{
                 { "st2", SubView.GameID },
                 { "v", "0"},
                });
                
        }

        private IEnumerator updateTextBeforeFreeSpin()
        {
            SlotsEffectsManager.GetInstance().ClearAllEffects();
            // Slides the extra wilds text into view only before the first free spin; EndFreeSpins
            // resets the counter to 0.
            if (SubView.freeSpinsCount < 1)
            {
                SubView.extraWildsTextInstance.transform.localPositionTo(0.3f, new Vector3(SubView.extraWildsTextInstance.transform.localPosition.x, 90f, SubView.extraWildsTextInstance.transform.localPosition.z), false);
            }

            yield return new WaitForSeconds(2.2f);
            SubView.freeSpinsCount++;
        }

        /// <summary>
        /// On first entry it locks the view, switches to free spin visuals, plays the intro banner
        /// and starts the request loop. If already in free spin mode, it adds the new spins to the
        /// running count instead.
        /// </summary>
        public IEnumerator BeginFreeSpins(int freespins)
        {
            SoundManager.GetInstance().StopAllSoundEffects();
            SubView.ClearPayLines(true);
            SlotsEffectsManager.GetInstance().ClearAllEffects();

            if(!IsFreeSpinMode())
            {
                GameManager.GetInstance().GetMetaData().GetState("SlotsState");

                EventManager.OnLockView(true);
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_transitionToFreespinFlash, 1f);
                // EnableFreeSpinsButton overwrites remainingFreeSpinCount with the new award, so
                // the check below tests that award.
                EnableFreeSpinsButton(freespins);
                SetFreeSpinMode(true);
                SubView.BaseGameActive(false);
                popsicle.gameObject.SetActive(false);

                if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                {
                    MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
                    MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
                }
                SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);

                // Waits for the intro banner to finish before the reflections stop and the first
                // request goes out.
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPINS BONUS\n",freespins.ToString()+ " FREE SPINS!",0.6f,0.6f , 3.5f));
                
                SubView.stopReflectionSymbols();
                SubView.CreateFreeSpinsMsgs();
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_freespinLoop, 1f, 0f, true);

                // An award of zero spins goes straight to EndFreeSpins.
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
                // A retrigger adds to the running count, which the loop in HandleFreeSpinResult
                // picks up; for example, 3 left plus 5 awarded leaves 8.
                remainingFreeSpinCount += freespins;
                
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins.ToString(),  "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
            }

            // Runs on both paths, after the first request is sent or after the retrigger banner.
            SubView.ResetFreeSpinSymbolAnimation();

            yield return null;               
        }
          
        private void RestartFreeSpins()
        {
            // Recolours the button, then begins a bonus with whatever count is currently stored.
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
            StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
        }

        /// <summary>
        /// Sets the count and keeps the button disabled, in free spin colours, while the bonus
        /// runs.
        /// </summary>
        private void EnableFreeSpinsButton(int freeSpins)
        {
            remainingFreeSpinCount = freeSpins;
            spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
            UpdateRemainingFreeSpins(freeSpins);
        }

        /// <summary>
        /// Tears down the bonus. It hides the free spin text, resets the subview's free spin flags,
        /// shows the total won, restores the base game and progressive display, clears the bonus
        /// state and hands the spin handler back to the SPIN state.
        /// </summary>
        public IEnumerator EndFreeSpins()
        {
            SubView.extraWildsTextInstance.transform.localPositionTo(0.3f, new Vector3(SubView.extraWildsTextInstance.transform.localPosition.x,-400f, SubView.extraWildsTextInstance.transform.localPosition.z), false);
            SubView.ClearPayLines(true);
            SlotsEffectsManager.GetInstance().ClearAllEffects();
            SubView.freeSpinBGCreated = false;
            SubView.wasInFreeSpinMode = true;
            SubView.freeSpinsCount = 0;

            GameManager.GetInstance().GetMetaData().GetState("SlotsState");

            GameObject transRootGO = new GameObject();
            transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
            transRootGO.transform.localPosition = Vector3.zero;
            

            SubView.extraWildsTextInstance.transform.localPositionTo(0.2f, new Vector3(SubView.extraWildsTextInstance.transform.localPosition.x, -985.0f, SubView.extraWildsTextInstance.transform.localPosition.z), false);
            
            SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.Forbidden_freespinLoop);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_endBonusTally, 1f);

            // Waits for the total-win banner to finish before restoring the base game.
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("BONUS COMPLETE!\nTOTAL WIN ",Util.formatNumber(freeSpinWinTotal)+ " CHIPS", 0.6f, 0.6f, 3.5f));           

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_introTheme, 1f);
            spinButton.GetComponent<HUDItem>().Hide(null,0.25f);

            SlotsEffectsManager.GetInstance().ClearAllEffects();
            SubView.BaseGameActive(true);
            SetFreeSpinMode(false);
            StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            freeSpinWinTotal = 0;

            SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
            // A fresh list, so the next bonus starts with no earlier awards.
            freeSpinsGiven = new List<int>();
            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
            {
                MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
            }

            
            SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.SPIN);

        }

        /// <summary>
        /// The button reads "FREE" and "SPINS" with the count as its amount.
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
            return "5X WILDS Added After Every Free Spin!";
        }

        /// <summary>
        /// Logs a win event when there is a payout. It then holds until the minimum spin time has
        /// passed, stops the reels, releases suppressed popups and shows the results.
        /// </summary>
        public IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            if ( spinResult.TotalPayout > 0 )
            {
                UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), new Dictionary<string, string>
                {
                    { "st2", SubView.GameID },
                    { "v", spinResult.TotalPayout.ToString() }
                });
            }

            // Set before the reels stop so DisplaySpinResults can read it when deciding whether to
            // unlock controls.
            SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            while (Time.time - spinStartTime < MIN_SPIN_TIME)
            {
                yield return null;
            }

            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

            SubView.OnSpinComplete();

            if (spinResult.Common.ChallengeCompletedEvent != null)
            {
                PSLog.Log("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);
            }
            
            // Suppressed popups are released only after the reels have stopped and OnSpinComplete
            // has run.
            yield return DrainSuppressionQueue();

            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        /// <summary>
        /// Plays one free spin result, refreshes the chip display, then either sends the next
        /// request or ends the bonus.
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
                // EndFreeSpins runs alongside this 4-second wait, and the outro hook starts only
                // after the wait.
                yield return new WaitForSeconds(MIN_SPIN_TIME * 4);
                StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        /// <summary>
        /// Adds free spin payouts to the running total, unlocks controls in the base game, shows
        /// win paylines, then handles bonus events and signals spin completion.
        /// </summary>
        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {

            if (IsFreeSpinMode())
            {
                freeSpinWinTotal += spinResult.TotalPayout;
            }

            // During free spins, or while a blocking bonus is pending, the button and popsicle
            // stay locked.
            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
            {
                ///**** UNLOCK SPIN BUTTON  and POPSICLE ****///
                spinButton.SetButtonEnabled(true);
                popsicle.Unlock();

                if (spinResult.TotalPayout == 0)
                {
                    this.SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    popsicle.SetMessage("Total Win: " + Util.formatNumber(spinResult.TotalPayout));
                }

                // The view is unlocked only when no bonus game is pending.
                if (!willEnterBonusGame)
                {
                    EventManager.OnUnlockView();
                }
            }

            // Cleared before the paylines play, so IsSpinning reports false while wins are shown.
            SetSpinning(false);

            // Display paylines
            if (spinResult.TotalPayout > 0)
            {
                // Offsets are recalculated before the win display; paylines are shown only when
                // something was won.
                SubView.CalculateOffset();
                yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));             
            }

            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
            SlotsEventManager.OnSpinComplete(spinResult);
            yield return StartCoroutine(SpinResultHelper(spinResult));
        }

        /// <summary>
        /// Disables the button, then starts or extends free spins for each triggered instant free
        /// spin component in turn. A second triggered component in the same result takes the
        /// retrigger path, because the first one has already set free spin mode.
        /// </summary>
        public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            if (spinButton != null)
            {
                spinButton.SetButtonEnabled(false);
            }

            yield return null;

            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;


                    SubView.handleFreeSpinInstantSound();

                    yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));

                    SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("ForbiddenSeven"), SoundList.Forbidden_freespinSymbolFlare, 0.5f);
                    yield return new WaitForSeconds(0.6f);

                    // The award and wager are recorded before BeginFreeSpins, so the first request
                    // already carries them.
                    freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
                    requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
                    yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
                  
                }
            }
        }

        public void Enter()
        {
            // Entering uses the free spin reel strips; Exit switches to the MPF strips.
            SubView.AssignReelStrips(ReelStripType.FREESPIN_REELS); 
        }

        public void Exit()
        {
            SubView.AssignReelStrips(ReelStripType.MPF_REELS);     
        }

        public void Suspend()
        {
        }

        public void Resume()
        {
        }

        /// <summary>
        /// Auto spin is not supported here: it never starts and is never reported as active.
        /// </summary>
        public bool TryStartAutoSpin(int autospins)
        {
            return false;
        }

        public  bool IsAutoSpinMode()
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

        public bool  WillExitAutoSpinMode()
        {
            return false;
        }

        public void OnViewWillDisappear()
        {

        }
    }
}
