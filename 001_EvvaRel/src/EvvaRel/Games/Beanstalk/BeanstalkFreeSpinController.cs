/*
 * Drives the free-spin bonus of a slot view. It loads four sticky wild overlays, requests each
 * free spin from the server, animates the reels and the wild placement, adds up the bonus win, and
 * puts the normal reels back when the count runs out. Entry is through BeginFreeSpins, either from
 * a triggered bonus component in HandleBonusResult or from state recovered in Initialize and
 * restarted by PlayOpeningAnimation. Each round runs SendFreeSpinRequest, then
 * HandleFreeSpinResult from the server callback, which loops back while spins remain and otherwise
 * runs EndFreeSpins. Initialize and Activate must run before any spin, because they supply the sub
 * view, reels, button and popsicle.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

using Ninject;

using DorveRo.Analytics;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.Beanstalk
{
    /// <summary>
    /// Implements ISpinController for the free-spin phase; every auto-spin member near the end is
    /// empty or returns false.
    /// </summary>
    public class BeanstalkFreeSpinController : UnityEngine.MonoBehaviour, ISpinController
    {
        // Set 1-Sec as minimum spin time
        protected const float MIN_SPIN_TIME = 1.0f;

        /// <summary>
        /// The four wilds placed on each free spin. Loops over them count from FEE to FUM with ++,
        /// which relies on the members keeping their default contiguous values 0 to 3.
        /// </summary>
        private enum FreeSpinWilds
        {
            FEE,
            FI,
            FO,
            FUM
        }

        /// <summary>
        /// Delay in seconds before each wild appears in PlaceWildSymbols; with these values the
        /// four wilds take 0.5 + 3 × 0.25 = 1.25 s in total.
        /// </summary>
        private readonly Dictionary<FreeSpinWilds, float> WildPlaceTime = new Dictionary<FreeSpinWilds, float>
        {
            { FreeSpinWilds.FEE,    0.5f },
            { FreeSpinWilds.FI,     0.25f },
            { FreeSpinWilds.FO,     0.25f },
            { FreeSpinWilds.FUM,    0.25f }
        };

        /// <summary>
        /// Sound played as each wild lands, looked up by the same enum key as the delay.
        /// </summary>
        private readonly Dictionary<FreeSpinWilds, SoundList> WildSoundEffect = new Dictionary<FreeSpinWilds, SoundList>
        {
            { FreeSpinWilds.FEE,    SoundList.beanstalk_bonusSymbol_FEE },
            { FreeSpinWilds.FI,     SoundList.beanstalk_bonusSymbol_FI },
            { FreeSpinWilds.FO,     SoundList.beanstalk_bonusSymbol_FO },
            { FreeSpinWilds.FUM,    SoundList.beanstalk_bonusSymbol_FUM }
        };

        /// <summary>
        /// Full set of wild labels, handed to every StickySymbolController along with that wild's
        /// own name.
        /// </summary>
        private readonly List<string> WildNames = new List<string>
        {
            "FEE", "FI", "FO", "FUM"
        };

        /// <summary>
        /// Filled by SetupWildGameObjects only after the prefab loads, so it stays empty until that
        /// coroutine finishes; a wild whose instantiation returns null gets no entry.
        /// </summary>
        private Dictionary<FreeSpinWilds, GameObject> WildGameObject = new Dictionary<FreeSpinWilds, GameObject>();

        /// <summary>
        /// Candidate popsicle lines for each spin; GetFreeSpinMessage picks one at random.
        /// </summary>
        private readonly string[] FreeSpinPopsicleMessages = new[]
        {
            "FEE FI FO FUM Wilds every free spin!",
            "Fill a reel with BONUS to win FREE SPINS!"
        };

        private const string WildSymbolPrefabName = @"prefabs/Slots/Reels/fsSlotSymbol";

        protected BeanstalkSlotsSubView SubView;
        protected Popsicle popsicle;
        protected SpinButton spinButton;
        protected SlotReel[] slotReels;
        protected float spinStartTime;
        protected bool isSpinning = false;

        /// <summary>
        /// Original award counts, one entry per trigger. They are sent with every free-spin request
        /// and replaced by an empty list in EndFreeSpins.
        /// </summary>
        protected List<int> freeSpinsGiven = new List<int>();
        /// <summary>
        /// Set when Initialize finds unfinished free spins in the saved slots state.
        /// </summary>
        protected bool recoveringFreeSpinMode;
        protected bool freespinMode;
        /// <summary>
        /// Spins still to request. BeginFreeSpins sets it or adds to it, and SendFreeSpinRequest
        /// decrements it after each request is sent.
        /// </summary>
        protected int remainingFreeSpinCount;
        protected long requiredFreeSpinWager;
        /// <summary>
        /// Running payout of the current bonus. DisplaySpinResults adds to it only in free-spin
        /// mode, and EndFreeSpins shows it and then zeroes it.
        /// </summary>
        protected long freeSpinWinTotal;
        /// <summary>
        /// Gate polled by DrainSuppressionQueueHelper; it is set true by the drained event, or at
        /// once when nothing was pending.
        /// </summary>
        protected bool suppressionQueueDrained;

        private static Action eow;
        
        public SoundList backgroundMusic => SoundList.beanstalk_BonusLoop;

        /// <summary>
        /// Waits one frame, switches to the free-spin reel strips, then starts the delayed restart,
        /// which resumes any recovered spins after one second.
        /// </summary>
        public System.Collections.IEnumerator PlayOpeningAnimation()
        {
            yield return null;

            // Assign new set of reels strip for FreeSpin
            SubView.AssignReelStrips(ReelStripType.FREESPIN_REELS);

            StartCoroutine(WaitBeforeRestartingFreeSpins());
        }

        public float VariableReelStopTime { get; set; }

        #region ISpinController Interface
        #region State Controller

        /// <summary>
        /// Casts the sub view to the Beanstalk type, so any other sub view type throws here. When
        /// the first FreeSpinState entry has spins remaining, its count, wager, original awards and
        /// win so far are copied in for RestartFreeSpins. For example, 3 remaining with 120 already
        /// won resumes at 3 spins with freeSpinWinTotal at 120.
        /// </summary>
        public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            SubView = (BeanstalkSlotsSubView)subview;
            
            // Subscribe suppression queue drained event so we don't proceed with PayForCollect too early
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

            // Runs as a coroutine, so the wild dictionary stays empty until the asset load
            // completes.
            StartCoroutine(SetupWildGameObjects());

            // Check for remaining freespins from previous spin
            if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
                requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
                freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
                freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
                recoveringFreeSpinMode = true;
            }
        }

        /// <summary>
        /// Loads the wild prefab from the game's bundle, then creates one hidden instance per wild.
        /// Each instance is named after its enum member, parented to this controller and registered
        /// in WildGameObject.
        /// </summary>
        private IEnumerator SetupWildGameObjects()
        {
            // Fetch prefab
            GameObject WildSymbolPrefab = null;
            // The yield waits for the load, and the callback stores the prefab before the loop
            // below uses it.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Beanstalk"), WildSymbolPrefabName, go => WildSymbolPrefab = go);

            FreeSpinWilds wild = FreeSpinWilds.FEE;
            while(wild <= FreeSpinWilds.FUM)
            {
                GameObject symbolGO = SubView.InstantiateAndAnchorPrefab(WildSymbolPrefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
                if (symbolGO != null)
                {
                    symbolGO.transform.parent = transform;
                    // A name without '@' marks a wild that is not on a reel; ReelOnWildSymbols
                    // skips such names.
                    symbolGO.name = wild.ToString();

                    // Inject wild names
                    StickySymbolController ctrl = symbolGO.GetComponent<StickySymbolController>();
                    if (ctrl != null)
                    {
                        ctrl.Initialize(WildNames, wild.ToString());
                    }

                    // Hide by default
                    symbolGO.SetActive(false);

                    // Assign it
                    WildGameObject[wild] = symbolGO;
                }

                wild++;
            }

            yield break;
        }

        /// <summary>
        /// Handler for the drained event; it only raises the flag that DrainSuppressionQueueHelper
        /// polls.
        /// </summary>
        private void OnSuppressionQueueDrained()
        {
            suppressionQueueDrained = true;
        }

        /// <summary>
        /// Caches the reels, popsicle and button from the sub view. Spin, StopSpin and
        /// ClearWildSymbols index slotReels, so this must run first. Clearing hides wilds left over
        /// from an earlier bonus; if the setup coroutine has not finished yet, there is nothing to
        /// clear.
        /// </summary>
        public void Activate()
        {
            slotReels = SubView.SlotReels;
            popsicle = SubView.GetPopsicle();
            spinButton = SubView.spinButton;

            // Clear any wild symbols
            ClearWildSymbols();
        }

        public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
        {
            yield return null;
        }

        /// <summary>
        /// Records the start time only when enabling, so the MIN_SPIN_TIME check in
        /// HandleSpinResult measures from the latest Spin call.
        /// </summary>
        public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
        {
            this.isSpinning = spinEnabled;
            if (spinEnabled)
            {
                spinStartTime = Time.time;
            }
        }

        public bool IsSpinning()
        {
            return isSpinning;
        }

        /// <summary>
        /// Restores a plain SPIN button showing the normal spin cost, undoing
        /// UpdateRemainingFreeSpins.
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
        /// Starts one free-spin round locally. It locks the view, suppresses popups until
        /// DrainSuppressionQueue lifts that, swaps the idle message loop for a random free-spin
        /// message, and starts the reel spin and effect clearing as separate coroutines. It
        /// therefore returns before any reel moves.
        /// </summary>
        public void Spin()
        {
            SetSpinning(true);

            SubView.OnSpinStart();
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
            
            SlotsEventManager.OnSpinStart();
            EventManager.OnWagerStart();

            // Stopped by string, matching the way the sub view starts LoopIdleMessages elsewhere
            // in this class; Unity stops a coroutine by name only if it was started by name.
            SubView.StopCoroutine("LoopIdleMessages");
            popsicle.SetMessage(GetFreeSpinMessage());
            
            StartCoroutine(SpinHelper());

            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
        }

        /// <summary>
        /// Waits for the payline cycle to stop, primes every reel, then holds for more than half a
        /// second of frame time before spinning them all. The time is checked after each frame, so
        /// at 60 fps about 31 frames pass before the loop exits.
        /// </summary>
        private IEnumerator SpinHelper()
        {
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            foreach (SlotReel sr in slotReels)
            {
                sr.PrimeReel();
            }

            float dtime = Time.deltaTime;
            float elapsedTime = 0.0f;
            
            while (elapsedTime <= 0.5f)
            {
                yield return null;
                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }

            foreach (SlotReel sr in slotReels)
            {
                sr.Spin();
            }
        }

        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        /// <summary>
        /// Order matters here. The flag is preset from the pending check before suppression is
        /// lifted, so when nothing was queued the loop ends at once instead of depending on a
        /// drained event. Otherwise it polls each frame until OnSuppressionQueueDrained sets the
        /// flag.
        /// </summary>
        protected IEnumerator DrainSuppressionQueueHelper()
        {
            // If no suppression events are pending, flag that spin results are safe to finalize
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();

            // Disable result suppression
            EventManager.OnSuppressPopup(false);

            // wait till suppressed popups are done
            while (!suppressionQueueDrained)
            {
                yield return null;
            }

        }

        /// <summary>
        /// Stops the reels from left to right, 0.3 s apart, using symbols repacked with the
        /// result's padding before and after; for example, reel index 3 starts stopping 0.9 s after
        /// reel 0. A reel flagged in IndicatorReels gets a bonus burst only when extra free spins
        /// were awarded. The coroutine ends 0.3 s after the last stop begins, not when that reel
        /// finishes.
        /// </summary>
        public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            FreeSpinResult FResult = (FreeSpinResult)spinResult;

            int[][] reelSymbols = SubView.RepackReelSymbols(FResult.ReelsBySymbolIndex, FResult.SpinResultPaddingBefore, FResult.SpinResultPaddingAfter);

            bool freespinTriggered = false;
            BitMask<int> bitmask = new BitMask<int>(0);
            FreeSpinResult result = (FreeSpinResult)spinResult;
            freespinTriggered = result.CheckExtraFreeSpins() > 0;
            if (freespinTriggered)
            {
                bitmask = new BitMask<int>(result.IndicatorReels);
                Trace.TraceInformation("FREE SPIN EXTRA REELS:" + bitmask.ToString());
            }

            for (int i = 0; i < slotReels.Length; i++)
            {
                SlotReel sr = slotReels[i];
                StartCoroutine(sr.StopSpin(reelSymbols[i]));

                if (freespinTriggered && bitmask.IsSet(i))
                {
                    SubView.ShowBonusBurstEffect(i);
                }
                SubView.SendStopAlert(i, reelsBySymbolIndex);

                yield return new WaitForSeconds(0.3f);
            }
        }

        /// <summary>
        /// Wait for all reels to stop spin
        /// </summary>
        public IEnumerator WaitForReelSpinCompletion()
        {
            // Polls every frame and checks only after the first yield, so it always takes at least
            // one frame even when every reel has already stopped. Once no reel reports spinning,
            // the wilds are reattached to their reel symbols.
            bool allReelsStopped = false;

            while (!allReelsStopped)
            {
                yield return null;

                allReelsStopped = true;
                for (int i = 0; i < slotReels.Length; i++)
                {
                    SlotReel sr = slotReels[i];
                    if (sr.isSpinning)
                    {
                        allReelsStopped = false;
                    }
                }
                
            }

            // All reels stop, we reel back in wild symbols onto reels so they can spin with at every spin in reels
            ReelOnWildSymbols();
            yield break;
        }

        public bool IsFreeSpinMode()
        {
            return freespinMode;
        }

        public void SetFreeSpinMode(bool isFreeSpinMode)
        {
            freespinMode = isFreeSpinMode;
        }

        #endregion

        #region Free Coin Controller

        /// <summary>
        /// One-second pause before resuming, started from PlayOpeningAnimation.
        /// </summary>
        private IEnumerator WaitBeforeRestartingFreeSpins()
        {
            yield return new WaitForSeconds(1.0f);
            RestartFreeSpins();
        }

        /// <summary>
        /// Sends the request with the count not yet decremented, then decrements it locally and
        /// starts the reel spin without waiting for the reply; with 5 remaining, the server
        /// receives 5 and the button shows 4. The reply callback applies the result to the saved
        /// SlotsState and starts HandleFreeSpinResult, which drives the next round.
        /// </summary>
        public void SendFreeSpinRequest()
        {
            DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(),
                spinResult =>
                {
                    // Trigger events one at a time so UI won't display all the updates
                    if (spinResult.ShouldTriggerCommonEvents)
                    {
                        TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                    }

                    // Capture Spin Result for bonus trigger display
                    SubView.mostRecentResult = spinResult;

                    //Apply spin result to the state
                    var slotsState = (State)SubView.metaData.GetState("SlotsState");
                    if (slotsState != null)
                    {
                        slotsState.ApplySpinResult(spinResult);
                    }

                    StartCoroutine(HandleFreeSpinResult(spinResult));
                }, () =>
                {
                }, SubView.GameID);



            remainingFreeSpinCount--;
            UpdateRemainingFreeSpins(remainingFreeSpinCount);

            Spin();
            // Free-spin analytics carry the game ID and a fixed value of "0".
            UniversalAnalyticsManager.Instance.LogEventWithParameters(
                ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
                new Dictionary<string, string>
                {
                    { "st2", SubView.GameID },
                    { "v", "0" }
                }
            );
        }


        /// <summary>
        /// On first entry, when not yet in free-spin mode, it locks the view, sets the count,
        /// restyles the button, hides any progressive display, plays the intro banner and sends the
        /// first request, or goes straight to the end with zero spins. During an active bonus it
        /// only adds to the count and shows a "+N MORE FREE SPINS" banner. The running
        /// HandleFreeSpinResult loop then uses those spins, so no request is sent from that branch.
        /// </summary>
        public IEnumerator BeginFreeSpins(int freespins)
        {

            SubView.ClearPayLines(true);
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            //cache reference to pop
            popsicle.Lock();


            if (!IsFreeSpinMode())
            {
                GameManager.GetInstance().GetMetaData().GetState("SlotsState");

                //lock UI
                EventManager.OnLockView(true);

                //set free spins left
                remainingFreeSpinCount = freespins;

                //set spin button
                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
                UpdateRemainingFreeSpins(freespins);

                // Set FreeSpin mode
                SetFreeSpinMode(true);

                // The progressive display is hidden and disabled for the bonus; EndFreeSpins shows
                // the container again.
                if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                {
                    MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
                    MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
                    MetaControllers.GetInstance().ProgressiveController.isEnabled = false;
                }

                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
                SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.beanstalk_spinMessageAppear);
                SubView.ambientFS.SetActive(true);
                SubView.ambientMPF.SetActive(false);

                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText(string.Empty, freespins.ToString() + " FREE SPINS!", 0.7f, 0.7f, 3.5f));

                // Zero spins, as when RestartFreeSpins runs with nothing recovered, goes straight
                // to the end sequence.
                if (remainingFreeSpinCount > 0)
                {
                    SendFreeSpinRequest();
                }
                else
                {
                    StartCoroutine(EndFreeSpins());
                }

            }
            else //already in free spins
            {
                // For example, 4 spins left plus an award of 3 gives 7.
                remainingFreeSpinCount += freespins;

                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins.ToString(), "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
            }

            yield return null;
        }

        /// <summary>
        /// Resumes with whatever remainingFreeSpinCount holds, normally the count recovered in
        /// Initialize.
        /// </summary>
        private void RestartFreeSpins()
        {

            // Override CollectButton with FREE SPINS
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);

            StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
        }

        /// <summary>
        /// Shows the bonus total, passing a flag that says whether auto-spin will resume, then
        /// leaves free-spin mode. It zeroes the total and the award history, restores the ambient
        /// and progressive visuals, and returns the spin handler to its SPIN state.
        /// </summary>
        public IEnumerator EndFreeSpins()
        {
            SubView.freeSpinBGCreated = false;
            SubView.freeSpinsCount = 0;

            GameManager.GetInstance().GetMetaData().GetState("SlotsState");

            GameObject transRootGO = new GameObject();
            transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
            transRootGO.transform.localPosition = Vector3.zero;

            // Play Exit FreeSpin SFX
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.beanstalk_awardLarge, 1f);

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0)));


            //set state
            SetFreeSpinMode(false);

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

            freeSpinWinTotal = 0;
            SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

            // Restore Reels to MPF
            SubView.ClearPayLines(true);

            // Flip Switch to Ambient MPF
            SubView.ambientFS.SetActive(false);
            SubView.ambientMPF.SetActive(true);

            freeSpinsGiven = new List<int>();


            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
            {
                MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
            }

            SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.SPIN);

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
        }

        /// <summary>
        /// The button reads "FREE SPINS", with the remaining count as its amount.
        /// </summary>
        protected void UpdateRemainingFreeSpins(int remaining)
        {
            spinButton.SetTypeText("FREE");
            spinButton.SetSpinText("SPINS");
            spinButton.SetAmount(remaining);
        }



        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the index is 0 or 1 for the
        /// two messages.
        /// </summary>
        public virtual string GetFreeSpinMessage()
        {           
            int randIdx = UnityEngine.Random.Range(0, FreeSpinPopsicleMessages.Length);
            return FreeSpinPopsicleMessages[randIdx];
        }

#endregion

        /// <summary>
        /// Pick up to 4 random places for wilds to go in the reel view
        /// </summary>
        protected IEnumerator PlaceWildSymbols(int[][] WildIndices)
        {
            // Collects only reels that have overlay rows, keeping reels and rows aligned by index,
            // then gives the four wilds distinct cells drawn without replacement. With
            // [[0],[0,2],[1]], reels becomes [0,1,2] and rows [[0],[0,2],[1]]. That gives exactly
            // four cells, so every one of them is used.
            List<int> reels = new List<int>();
            List<List<int>> rows = new List<List<int>>();
            for (int reelIdx = 0; reelIdx < WildIndices.Length; reelIdx++)
            {
                if (WildIndices[reelIdx].Length > 0)
                {
                    reels.Add(reelIdx);
                    rows.Add(new List<int>(WildIndices[reelIdx]));
                }
            }

            yield return null;

            for (FreeSpinWilds wild = FreeSpinWilds.FEE; wild <= FreeSpinWilds.FUM; wild++)
            {
                // Picks the reel first and then one of its rows, so each remaining reel is equally
                // likely whatever its row count.
                int select = UnityEngine.Random.Range(0, reels.Count);
                int reel = reels[select];
                int select2 = UnityEngine.Random.Range(0, rows[select].Count);
                int row = rows[select][select2];

                rows[select].Remove(row);

                if (rows[select].Count == 0)
                {
                    // Removing the list by reference and the reel by value drops the same entry
                    // from both lists, because reel indices are unique; this keeps the two lists
                    // aligned.
                    rows.Remove(rows[select]);
                    reels.Remove(reel);
                }

                // Wait for some time
                yield return new WaitForSeconds(WildPlaceTime[wild]);

                // NOTE: For simplicity, we are going all symbols are same size so we can use a simple lookup.
                // If we want different symbol size, we need to do index recalculation !!!
                Trace.TraceInformation(string.Format("{0} ==> reel({1}), row({2})", wild, reel, row));

                // Play audio
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), WildSoundEffect[wild]);

                // Pick one of four to place (without replacement). Place on reels and hide behind view mask
                Vector3 pos = SubView.SymbolPositions[reel][row];

                // Adapted for GameObject pooling
                WildGameObject[wild].transform.parent = slotReels[reel].transform;
                // Keeps the slot's x and y and shifts z by -1, so the wild sits at a separate
                // depth from the reel symbol.
                WildGameObject[wild].transform.localPosition = new Vector3(pos.x, pos.y, pos.z - 1.0f);
                WildGameObject[wild].transform.localScale = Vector3.one;
                WildGameObject[wild].SetActive(true);
                // ReelOnWildSymbols parses the "@row" suffix to find the symbol this wild belongs
                // to; for example, FO placed at row 2 is named "FO@2".
                WildGameObject[wild].name = string.Format("{0}@{1}", wild, row);
            }

            yield break;
        }

        /// <summary>
        /// Take wild symbol off views and back into reel before spinning
        /// </summary>
        protected void ReelOnWildSymbols()
        {
            // For each wild named "wild@row", reparents it to the symbol at that row of the reel
            // it now sits under, so it travels with the reel on the next spin, and starts its
            // departure animation. Any failure in that lookup, such as a missing wild entry, an
            // unparsable row or no parent reel, is caught and leads to hiding every wild
            // afterwards.
            bool fallbackToClearAll = false;
            for(FreeSpinWilds wild = FreeSpinWilds.FEE; wild <= FreeSpinWilds.FUM; wild ++)
            {
                try
                {
                    string[] tokens = WildGameObject[wild].name.Split('@');
                    if (tokens.Length > 1)
                    {
                        // Get the row index
                        int row = Int32.Parse(tokens[1]);
                        // Now find which reel it is under, and find the target symbol
                        SlotReel reel = WildGameObject[wild].GetComponentInParent<SlotReel>();
                        GameObject symbolGO = reel.getSymbolByLocation(row); // get the symbol token
                        // Now restore it back to reel
                        WildGameObject[wild].transform.parent = symbolGO.transform;

                        // Tell it to do a little dance at departure
                        WildGameObject[wild].GetComponent<StickySymbolController>().DepartOnSpin();
                    }
                }
                catch
                {
                    Trace.TraceError("Exception in getting symbol object!");
                    fallbackToClearAll = true;
                }
                
            }

            if(fallbackToClearAll)
            {
                ClearWildSymbols();
            }
        }

        /// <summary>
        /// Bring away wild symbols so reel spin won't have any leftover
        /// </summary>
        protected void ClearWildSymbols()
        {
            // Hides every wild and parks it under the first reel, so slotReels must be set by
            // Activate and hold at least one reel.
            foreach (GameObject wildGO in WildGameObject.Values)
            {
                wildGO.SetActive(false);
                wildGO.transform.parent = slotReels[0].transform;
            }
        }


        /// <summary>
        /// Places the wilds before the reels stop, then holds the spin to at least MIN_SPIN_TIME
        /// after Spin; a spin started at 10.0 s and ready at 10.4 s waits until 11.0 s. Popups are
        /// released and drained before the results display, and the wilds are reattached only after
        /// every reel has stopped.
        /// </summary>
        public IEnumerator HandleSpinResult(ISpinResult spinResult)
        {

            if (spinResult.TotalPayout > 0)
            {
                //send tracking event for reel win
                UniversalAnalyticsManager.Instance.LogEventWithParameters(
                    ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
                    new Dictionary<string, string>
                    {
                        { "st2", SubView.GameID },
                        { "v", spinResult.TotalPayout.ToString() },
                    }
                );
            }
            
            //check if bonus elements are present
            SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            FreeSpinResult result = (FreeSpinResult)spinResult;

            yield return StartCoroutine(PlaceWildSymbols(result.PerReelRowIndicesForOverlay));

            while (Time.time - spinStartTime < MIN_SPIN_TIME)
            {
                yield return null;
            }

            // Start reel stops, with wild symbols dropping down in front of reel
            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
            SubView.OnSpinComplete();

            //log challenge completed 
            if (spinResult.Common.ChallengeCompletedEvent != null)
            {
                Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", " +
                    "Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " " +
                     "Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
            }
            
            // Wait until Suppression Queue drains
            yield return DrainSuppressionQueue();
            
            // Display Spin Results
            yield return StartCoroutine(DisplaySpinResults(spinResult));
            
            // Get it back after we drop
            yield return StartCoroutine(WaitForReelSpinCompletion());
        }

        /// <summary>
        /// Runs one full free-spin round. It handles the result, refreshes the chip display, and
        /// adds any extra spins awarded. It then requests the next spin, or, when none remain,
        /// starts the end sequence without waiting and calls SpinResultHelper four seconds later.
        /// </summary>
        public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
        {
            yield return StartCoroutine(HandleSpinResult(spinResult));
            
            EventManager.OnUpdateChipDisplay(true, true);

            FreeSpinResult result = (FreeSpinResult)spinResult;
            int extra = result.CheckExtraFreeSpins();
            if (extra > 0)
            {
                yield return StartCoroutine(BeginFreeSpins(extra));
            }

            if (remainingFreeSpinCount > 0)
            {
                SendFreeSpinRequest();
            }
            else
            {
                StartCoroutine(EndFreeSpins());            

                // Wait until bonus is finished
                yield return new WaitForSeconds(4.0f);
                StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        /// <summary>
        /// Adds the payout to the bonus total only in free-spin mode. In that mode the button and
        /// popsicle stay locked; they are released only outside it and with no blocking bonus.
        /// Spinning is cleared before the paylines show, and OnSpinComplete fires only after bonus
        /// events are handled.
        /// </summary>
        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            if (IsFreeSpinMode())
            {
                freeSpinWinTotal += spinResult.TotalPayout;
            }

            // if bonus is in progress, don't let user spin (keeps them from piling up in suppression queue)
            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
            {
                // If this is final data pull, let user start spinning again
                spinButton.SetButtonEnabled(true);

                // Unlock Pop
                popsicle.Unlock();

                // Display Win
                if (spinResult.TotalPayout == 0)
                {
                    SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT));
                }
            }

            SetSpinning(false, spinResult);

            //show paylines here.
            if (spinResult.TotalPayout > 0)
            {
                SubView.CalculateOffset();
                yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
            }

            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

            //fire this off late so it knows we're really done
            SlotsEventManager.OnSpinComplete(spinResult);

            yield return StartCoroutine(SpinResultHelper(spinResult));
        }

        /// <summary>
        /// For each triggered instant free-spin component, it highlights the bonus, pauses 0.6 s,
        /// records the award and wager for later requests, and enters free spins. A second trigger
        /// in the same result finds free-spin mode already on and only adds spins.
        /// </summary>
        public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            yield return null;

            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    var fsComponent = (InstantFreeSpinsSpinResult)component;

                    //if instant free spin, play audio & highlight collect button
                    SubView.handleFreeSpinInstantSound();


                    yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                    yield return new WaitForSeconds(0.6f);

                    freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
                    requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
                    yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
                }
            }
        }

        /// <summary>
        /// Control background music
        /// </summary>
        protected void PlayBackgroundMusic(bool playing)
        {
            // Starting switches music to the bonus loop; stopping ends both the looping effect and
            // the music.
            if (playing)
            {
                SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame(SubView.GameID), backgroundMusic);
            }
            else
            {
                SoundManager.GetInstance().StopLoopingSoundEffect(backgroundMusic);
                SoundManager.GetInstance().StopMusic();
            }
        }

        #endregion

        #region Game Specific Enter/Exit

        /// <summary>
        /// On entering the bonus, starts its music and switches to the free-spin reel strips.
        /// </summary>
        public void Enter()
        {
            // Play BG Music
            PlayBackgroundMusic(true);
            
            // Assign new set of reels strip for FreeSpin
            SubView.AssignReelStrips(ReelStripType.FREESPIN_REELS);
        }

        /// <summary>
        /// Undoes Enter: hides the wilds, stops the music, resumes idle popsicle messages, restores
        /// the MPF strips and plays the exit sound.
        /// </summary>
        public void Exit()
        {
            // Surrender control
            ClearWildSymbols();

            // Stop BG Music
            PlayBackgroundMusic(false);
            SubView.StartCoroutine("LoopIdleMessages");


            // Restore reel strips for MPF
            SubView.AssignReelStrips(ReelStripType.MPF_REELS);

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.beanstalk_TransitionOut);
        }

        #endregion

        #region AutoSpin
        public void Suspend() { }
        public void Resume() { }

        /// <summary>
        /// Always refuses auto-spin.
        /// </summary>
        public bool TryStartAutoSpin(int autospins)
        {
            return false;
        }

        public bool IsAutoSpinMode()
        {
            return false;
        }

        public void StopAutoSpin(bool preserve = false) { }

        public void RestartAutoSpins() { }
        public void EndAutoSpins() { }
        public bool WillExitAutoSpinMode()
        {
            return false;
        }

        public void OnViewWillDisappear() { }
        #endregion

    }

}
