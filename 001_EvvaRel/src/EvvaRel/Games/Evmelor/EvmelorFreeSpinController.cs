/*
 * Drives the Evmelor free-spin round: it requests each free spin from the server, animates the
 * reels, shows the results and chains the next request until the count runs out. Initialize reads
 * any saved free-spin state, and Activate must then run so the reels, popsicle and spin button are
 * set before any spin. BeginFreeSpins plays the bonus transition and swaps in the night-time
 * background. Each spin then follows SendFreeSpinRequest, Spin and SpinHelper, and the server
 * reply goes through HandleFreeSpinResult, HandleSpinResult, StopSpin and DisplaySpinResults. The
 * spin count, required wager, given-spins list and win total are shared across that loop, and
 * EndFreeSpins clears them and restores the daytime scene.
 */
using DorveRo.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.Evmelor
{
    public class EvmelorFreeSpinController : MonoBehaviour, ISpinController
    {
        /// <summary>
        /// Least time, in seconds, from spinStartTime before HandleSpinResult starts stopping the
        /// reels; StopSpin also waits twice this value on each reel that shows anticipation.
        /// </summary>
        protected const float MIN_SPIN_TIME=1;
        /// <summary>
        /// Time SpinHelper lets the reels sit primed before it starts them spinning.
        /// </summary>
        protected const float MIN_FREESPIN_TIME=0.5f;
        protected const float MIN_AUTOSPIN_TIME=0.5f;

        protected const float PAYLINE_CYCLE_DISPLAY_TIME=1;
        protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME=1;
        protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME=0.5f;
        protected const float MPF_SCALE_INTERVAL=4.5f; //Multiply by animation length

        protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL=2;

        protected int NUMBER_OF_PAYLINES=30;

        protected const float REEL_SPACING=328;
        protected const float REELS_X_OFFSET=-657f;
        protected const float REELS_Y_OFFSET=626f;
        protected const string PAYLINE_KEY="payline";
        protected const string REEL_INDICIES_KEY="reelIndicies";
        protected const string WIN_AMOUNT_KEY="winAmount";

        public float VariableReelStopTime {get;set;}

        protected float reelSpacing=328;
        protected float reelsXOffset=-657f;
        protected float reelsYOffset=626f;

        protected EvmelorSlotsSubView SubView;
        protected Popsicle popsicle;
        protected SpinButton spinButton;
        protected SlotReel []slotReels;

        protected float spinStartTime;
        protected bool isSpinning;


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

        protected bool recoveringFreeSpinMode = false;
        protected bool freespinMode = false;
        protected bool willEnterBonusGame = false;
        /// <summary>
        /// Free spins still to request, set by BeginFreeSpins or by recovery and decremented by
        /// SendFreeSpinRequest; HandleFreeSpinResult reads it to choose between another request and
        /// EndFreeSpins.
        /// </summary>
        protected int remainingFreeSpinCount = 0;
        protected int remainingAutoSpinCount = 0;
        /// <summary>
        /// Wager sent with every free-spin request; it comes from the triggering bonus component or
        /// from the recovered state.
        /// </summary>
        protected long requiredFreeSpinWager = 0;
        /// <summary>
        /// Spin awards of this round in the order they were granted, sent to the server as an array
        /// on each request and replaced with an empty list by EndFreeSpins.
        /// </summary>
        protected List<int> freeSpinsGiven = new List<int>();

        /// <summary>
        /// Sum of TotalPayout over the spins shown while free spin mode is on; EndFreeSpins
        /// displays it, hands it to the bonus-out transition and then sets it back to zero.
        /// </summary>
        protected long freeSpinWinTotal = 0;
        public int freeSpinSymbolsAccumulated { get; private set; }
        protected Material paylineMaterial;

        /// <summary>
        /// Counts spins started; SpinHelper raises it by one at the start of every spin.
        /// </summary>
        protected int resultIndex = 0;

        /// <summary>
        /// Set by OnSuppressionQueueDrained and polled by DrainSuppressionQueueHelper, which sets
        /// it first from whether suppressed events are still pending.
        /// </summary>
        protected bool suppressionQueueDrained = false;

        protected int wrongGameSpinCounter = 0;
        protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

        /// <summary>
        /// Restarts the free spins after a short wait.
        /// </summary>
        public IEnumerator PlayOpeningAnimation ()
        {
            // Waits one frame, then starts the recovery restart, which waits one more second
            // before calling RestartFreeSpins.
            yield return null;
            StartCoroutine (WaitBeforeRestartingFreeSpins ());
        }

        protected static int static_RESUME_AUTOSPIN_COUNT = 0;

        /// <summary>
        /// Casts the subview to the Evmelor type, so another subview type throws here, and
        /// subscribes to the drained-queue event. Only the first FreeSpinState entry and its first
        /// OriginalTotalFreeSpins value are read. Recovery takes place only when spins remain, and
        /// PlayOpeningAnimation later resumes the round with the recovered count.
        /// </summary>
        public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            this.SubView = (EvmelorSlotsSubView) subview;
            EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

            // Free Spin Recovery.
            if(slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
            {
                if(slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
                {
                    remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
                    requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
                    freeSpinsGiven.Add(slotsState.FreeSpinState[0].OriginalTotalFreeSpins[0]);
                    freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
                    // Free spin mode itself is still off here, so RestartFreeSpins later goes
                    // through the full entry path of BeginFreeSpins.
                    recoveringFreeSpinMode = true;
                }
            }
        }

        /// <summary>
        /// In order for the slots flow to proceed even when a popup was triggered while the
        /// last spin results were being displayed, we need to wait for that queue to drain.
        /// </summary>
        private void OnSuppressionQueueDrained ()
        {
            suppressionQueueDrained = true;
        }

        /// <summary>
        /// Caches the subview's reels, popsicle and spin button; Initialize must have set SubView
        /// first, and the spin, stop and free-spin methods use these fields.
        /// </summary>
        public void Activate ()
        {
            this.slotReels=SubView.SlotReels;
            this.popsicle=SubView.GetPopsicle ();
            this.spinButton=SubView.spinButton;
        }

        /// <summary>
        /// Base step after results are shown; it yields once and does nothing else, and
        /// DisplaySpinResults and HandleFreeSpinResult both call it.
        /// </summary>
        public virtual IEnumerator SpinResultHelper(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            yield return null;
        }

        /// <summary>
        /// Only enabling records a start time, so turning spinning off keeps the old spinStartTime;
        /// spinResult is not read.
        /// </summary>
        public void SetSpinning(bool spinEnabled,ISpinResult spinResult=null)
        {
            
            isSpinning=spinEnabled;
            if(spinEnabled)
            {
                spinStartTime=Time.time;
            }
        }

        public bool IsSpinning()
        {
            return this.isSpinning;
        }

        /// <summary>
        /// Sets the button back to a plain SPIN label with the subview's spin cost, where
        /// UpdateRemainingFreeSpins shows the remaining free-spin count instead.
        /// </summary>
        public void SetNormalSpinButton()
        {
            this.SubView.spinButton.SetTypeText(String.Empty);
            this.SubView.spinButton.SetSpinText("SPIN");
            this.SubView.spinButton.SetAmount(this.SubView.GetSpinCost());
        }

        public void SpinButtonPressed()
        {
        }

        /// <summary>
        /// Marks the spin start first, which stamps spinStartTime for the minimum-time wait in
        /// HandleSpinResult. It then locks the view and suppresses popups until
        /// DrainSuppressionQueue releases them, swaps the idle message loop for the free-spin
        /// message and starts the reels through SpinHelper.
        /// </summary>
        public void Spin ()
        {
            SetSpinning (true);

            this.SubView.OnSpinStart ();

            EventManager.OnLockView (true);
            EventManager.OnSuppressPopup (true);

            SlotsEventManager.OnSpinStart();

            EventManager.OnWagerStart();
            SubView.StopCoroutine ("LoopIdleMessages");
            popsicle.SetMessage(GetFreeSpinMessage());

            StartCoroutine(SpinHelper ());

            SlotsEffectsManager.GetInstance ().ClearAllEffects ();
        }
        IEnumerator SpinHelper()
        {
            // Kills any running payline cycle before priming, so old win lines are gone before the
            // reels move.
            resultIndex++;
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            foreach(var sr in this.slotReels)
            {
                sr.PrimeReel();
            }

            float dtime=Time.deltaTime;
            float elapsedTime=0;
            // Sums frame deltas until more than MIN_FREESPIN_TIME has passed; the check uses <=,
            // so at exactly 0.5 s one more frame runs.
            while(elapsedTime<=MIN_FREESPIN_TIME)
            {
                yield return null;//wait a frame
                dtime=Time.deltaTime;
                elapsedTime+=dtime;
            }

            foreach(var sr in this.slotReels)
            {
                sr.Spin();
            }
        }

        protected Coroutine DrainSuppressionQueue ()
        {
            return StartCoroutine (DrainSuppressionQueueHelper ());
        }

        /// <summary>
        /// The flag is taken from the pending check before popups are released, so with nothing
        /// pending the loop ends at once; otherwise it waits frame by frame until the
        /// SuppressionQueueDrained handler sets it.
        /// </summary>
        protected IEnumerator DrainSuppressionQueueHelper ()
        {
            suppressionQueueDrained = !GlobalEventManager.GetInstance ().SupressedEventsPending ();

            EventManager.OnSuppressPopup (false);

            while (!suppressionQueueDrained) {
                yield return null;
            }
        }

        /// <summary>
        /// Stops the reels left to right, 0.3 s apart. The bonus card scan uses
        /// spinResult.ReelsBySymbolIndex, while the stop positions come from the reelsBySymbolIndex
        /// argument. Anticipation starts on a reel once more than one earlier reel showed a bonus
        /// card.
        /// </summary>
        public IEnumerator StopSpin(int [][]reelsBySymbolIndex, ISpinResult spinResult)
        {
            int bonusSymbols=0;
            int bonusInReel=0;

            for(int i = 0; i < slotReels.Length; i++)
            {
                SlotReel sr=slotReels[i];

                for(int j=0;j<SubView.getVisibleSymbolsPerReel();j++)
                {
                    // The break means a reel counts as at most one bonus reel, however many bonus
                    // cards it shows.
                    if(SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel=1;
                        break;
                    }
                }

                // bonusSymbols still counts only earlier reels here. If reels 0 and 1 each show a
                // bonus, reel 2 sees 2 and gets an anticipation effect, as do all later reels. It
                // is a hit if its own window holds a bonus card and a fail if not, with a 2 s
                // pause before each such reel stops.
                if(bonusSymbols > 1)
                {//2 or more, make the final symbol special if bonus
                    // Effect is placed 2.5 symbol heights above the reel's transform position.
                    Vector3 pos = sr.transform.position + Vector3.up * (SubView.SymbolHeight()*2.5f);
                    if(bonusInReel>0)
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true,SubView.GameName(),pos);
                    }
                    else
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false,SubView.GameName(),pos);
                    }

                    yield return new WaitForSeconds(MIN_SPIN_TIME*2);
                }

                bonusSymbols+=bonusInReel;
                bonusInReel=0;

                // The reel's own stop runs in parallel and is not awaited, so the next reel's stop
                // begins after the fixed delay whether or not this one has finished.
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);

                yield return new WaitForSeconds (0.3f);
            }
        }

        /// <summary>
        /// Polls every frame, waiting at least one frame, until no reel reports isSpinning.
        /// </summary>
        public IEnumerator WaitForReelSpinCompletion()
        {
            bool allReelsStopped=false;
            while(!allReelsStopped)
            {
                yield return null;
                allReelsStopped=true;

                for(int i = 0; i < slotReels.Length; i++)
                {
                    SlotReel sr=slotReels[i];

                    if(sr.isSpinning)
                    {
                        allReelsStopped=false;
                    }
                }
            }
        }

        public bool IsFreeSpinMode() {
            return freespinMode;
        }

        public void SetFreeSpinMode(bool isFreeSpinMode) {
            this.freespinMode = isFreeSpinMode;
        }

        private IEnumerator WaitBeforeRestartingFreeSpins() {
            yield return new WaitForSeconds(1f);
            RestartFreeSpins();
        }

        /// <summary>
        /// Issues the request, then at once decrements the remaining count and starts the reel
        /// spin. The success callback stores the result, applies it to the cached SlotsState if
        /// that exists, and hands it to HandleFreeSpinResult, which sends the next request. The
        /// failure callback is empty.
        /// </summary>
        public void SendFreeSpinRequest() {
            if (IsFreeSpinMode()) {
                // Runs beside the request: raises the extra-wilds text on the first free spin and
                // adds to the subview's free spin count after 2.2 s.
                StartCoroutine (updateTextBeforeFreeSpin ());
            }

            DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(),
                requiredFreeSpinWager,
                remainingFreeSpinCount,
                freeSpinsGiven.ToArray(),
                (spinResult) => {
                if(spinResult.ShouldTriggerCommonEvents)
                {
                    TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                }
                SubView.mostRecentResult = spinResult;
                DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State state = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)SubView.metaData.GetState("SlotsState");
                if(state != null)
                {
                    state.ApplySpinResult(spinResult);
                }
                StartCoroutine(HandleFreeSpinResult(spinResult));
            },
            () => {

            },
            SubView.GameID);
            // Pre-decrement, so the button shows the count after this spin. For example, 8
            // remaining becomes 7 and the button reads 7.
            UpdateRemainingFreeSpins(--remainingFreeSpinCount);
            Spin();

            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
                new Dictionary<string, string>{{"st2", SubView.GameID},{"v",0.ToString()}},null);//spin started
        }

        private IEnumerator updateTextBeforeFreeSpin() {
            SlotsEffectsManager.GetInstance ().ClearAllEffects ();
            // freeSpinsCount is 0 only before the first free spin of a round, because EndFreeSpins
            // resets it, so the text slides to y 90 once per round.
            if (SubView.freeSpinsCount < 1) {
                SubView.extraWildsTextInstance.transform
                    .localPositionTo(.3f,
                        new Vector3(SubView.extraWildsTextInstance.transform.localPosition.x,
                            90, SubView.extraWildsTextInstance.transform.localPosition.z));
            }

            yield return new WaitForSeconds (2.2f);
            SubView.freeSpinsCount++;
        }

        /// <summary>
        /// Starts a round when free spin mode is off, or adds spins to a running round when it is
        /// on. For a new round it locks the view, disables the button in free-spin colour and shows
        /// the count. Unless the free-spin background already exists, it also plays the bonus-in
        /// transition and swaps the MPF. It then sends the first request, or ends at once if the
        /// count is 0.
        /// </summary>
        public IEnumerator BeginFreeSpins(int freespins)
        {
            SubView.ClearPayLines(true);
            SlotsEffectsManager.GetInstance().ClearAllEffects();

            if (!IsFreeSpinMode()) {
                GameManager.GetInstance().GetMetaData().GetState("SlotsState");

                EventManager.OnLockView (true);

                remainingFreeSpinCount = freespins;
                spinButton.SetButtonEnabledWithColor(false,SpinButtonBase.COLOR_FREESPIN);//Can't click the spin button
                UpdateRemainingFreeSpins(freespins);
                SetFreeSpinMode(true);

                if(MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                {
                    MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
                }

                if(!SubView.freeSpinBGCreated)
                {
                    GameObject transRootGO = new GameObject();
                    transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
                    transRootGO.transform.localPosition = Vector3.zero;

                    // Cleared by the transition's finish callback; the loop below holds the round
                    // until then.
                    bool waitingForTransition = true;
                    EvmelorBonusGameTransition transition = null;

                    yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor"), "prefabs/Transitions/BonusTransition",
                        (GameObject go) => {
                            go = Instantiate<GameObject>(go);
                            go.transform.parent = transRootGO.transform;
                            go.transform.localPosition = Vector3.zero;

                            transition = go.GetComponent<EvmelorBonusGameTransition>();
                            transition.numberOfFreeSpins = freespins;
                            transition.TransitionType = ViewTransition.Type.BONUSGAME_IN;
                            transition.StartTransition(() => {
                            },
                            () => {
                                waitingForTransition = false;
                            }, null, 0f, 0f);
                        }, false, false, false, true);

                    // The spin button stays hidden through the transition and background swap, and
                    // is shown again only inside the MPF branch.
                    spinButton.GetComponent<HUDItem>().Hide();

                    while(waitingForTransition)
                    {
                        yield return null;
                    }

                    popsicle.gameObject.SetActive(false);

                    SubView.freeSpinBGCreated = true;

                    // The prefab is loaded and the reflections, messages and night effect are set
                    // up only when the current MPF is not named EvmelorFSBG. The bonus-in
                    // transition is ended and the button shown again only in this branch.
                    if(SubView.mpf.name != "EvmelorFSBG")
                    {
                        //add evmelor freespin background to mpf
                        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor"), "prefabs/Slots/FreeSpinMPF/EvmelorFSBG",
                            (GameObject prefab) => {
                                // The old MPF is destroyed before the free-spin background takes
                                // its place and is added to the view's object list.
                                Destroy(SubView.mpf);
                                SubView.mpf = SubView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, -50f));
                                SubView.GetViewObjects().Add(SubView.mpf);
                            }, false, false, false, true);

                        SubView.stopReflectionSymbol (1);
                        SubView.stopReflectionSymbol (2);
                        SubView.stopReflectionSymbol (3);
                        SubView.stopReflectionSymbol (4);
                        SubView.stopReflectionSymbol (5);

                        // Create the messaging under the popsicle when replacing the MPF
                        SubView.CreateFreeSpinsMsgs();

                        yield return StartCoroutine(SubView.createNightTimeAmbientEffect());

                        transition.EndTransition(false);
                        yield return new WaitForSeconds(2f);

                        spinButton.GetComponent<HUDItem>().Show();
                    }
                }

                // A recovered or freshly triggered count of 0 skips straight to EndFreeSpins.
                if(remainingFreeSpinCount > 0) {
                    SendFreeSpinRequest();
                }
                else {
                    StartCoroutine(EndFreeSpins());
                }
            } else {
                // A retrigger inside the round only adds to the count, which the next
                // HandleFreeSpinResult check sees. For example, 3 left plus 5 gives 8, and a "+5
                // MORE FREE SPINS" banner is shown.
                remainingFreeSpinCount += freespins;
                SlotsEffectsManager svm = SlotsEffectsManager.GetInstance();

                yield return StartCoroutine(svm.FreeSpinEffectsCtrller.coCreateFreeSpinText ("+" + freespins.ToString(), "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
                
            }

            yield return null;
        }

        /// <summary>
        /// Reached only through the recovery path, with the count that Initialize restored.
        /// </summary>
        private void RestartFreeSpins() {
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);

            StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
        }

        /// <summary>
        /// Tears the round down in order. It resets the subview's free-spin flags, shows the total
        /// won, hides the button and records the winnings. It then waits for the bonus-out
        /// transition, whose start callback exits the spin-complete handler's current state, and
        /// restores the normal MPF and daytime effect. Only after that does it turn free spin mode
        /// off, clear the total and given list, and show the progressive again.
        /// </summary>
        public IEnumerator EndFreeSpins()
        {
            SubView.extraWildsTextInstance.transform
                .localPositionTo(.3f,
                    new Vector3(SubView.extraWildsTextInstance.transform.localPosition.x, -400f, SubView.extraWildsTextInstance.transform.localPosition.z));

            SubView.ClearPayLines (true);
            SlotsEffectsManager.GetInstance().ClearAllEffects();

            SubView.freeSpinBGCreated = false;
            SubView.wasInFreeSpinMode = true;
            SubView.freeSpinsCount = 0;

            GameManager.GetInstance().GetMetaData().GetState("SlotsState");

            GameObject transRootGO = new GameObject();
            transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
            transRootGO.transform.localPosition = Vector3.zero;

            SubView.extraWildsTextInstance.transform
                .localPositionTo(.2f,
                    new Vector3(SubView.extraWildsTextInstance.transform.localPosition.x, -985f, SubView.extraWildsTextInstance.transform.localPosition.z));

            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor"), SoundList.evmelor_freespin_award, 1f, 0f, false, true, null, null);

            // The round total is formatted before freeSpinWinTotal is cleared further down, so the
            // banner shows this round's sum.
            yield return StartCoroutine (SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText ("FREE SPIN\nTOTAL", Util.formatNumber(freeSpinWinTotal) + " CHIPS", 0.7f, 0.7f, 3.5f));

            spinButton.GetComponent<HUDItem>().Hide();
            SlotsEffectsManager.GetInstance().ClearAllEffects();

            bool waitingForTransition = true;
            EvmelorBonusGameTransition transition = null;

            // The win total is passed both to the game manager and to the transition before it is
            // reset.
            GameManager.GetInstance().SetLastBonusGameWinnings(freeSpinWinTotal);

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor"), "prefabs/Transitions/BonusTransition",
                (GameObject go) => {
                    go = Instantiate<GameObject>(go);
                    go.transform.parent = transRootGO.transform;
                    go.transform.localPosition = Vector3.zero;

                    transition = go.GetComponent<EvmelorBonusGameTransition>();
                    transition.SetGameName(SubView.GameID);
                    transition.TransitionType = ViewTransition.Type.BONUSGAME_OUT;
                    transition.freeSpinWinTotal = freeSpinWinTotal;
                    transition.StartTransition(() => {
                        SubView.SpinCompleteHandler.ExitCurrentState();
                    },
                    () => {
                        waitingForTransition = false;
                    }, null, 0f, 0f);
                }, false, false, false, true);

            while(waitingForTransition)
            {
                yield return null;
            }

            //add big multiplier to mpf
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor"), "prefabs/Slots/MPF/EvmelorMPFBG",
                (GameObject prefab) => {
                    Destroy(SubView.mpf);
                    SubView.mpf = SubView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(-5f, 5f, -50f));
                    SubView.GetViewObjects().Add(SubView.mpf);
                }, false, false, false, true);

            yield return StartCoroutine(SubView.createDaytimeAmbientEffect());

            SetFreeSpinMode(false);

            StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

            freeSpinWinTotal = 0;
            // The false argument clears the free-spin text effect, as the trailing note says.
            SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects (spinButton.gameObject, SubView.GameName (), false); //Clears freespin text function

            freeSpinsGiven = new List<int>();

            // Restarting Progressive
            if(MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive()) {
                MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
            }
            transition.EndTransition(false);
        }

        protected void UpdateRemainingFreeSpins(int remaining) {
            spinButton.SetTypeText("FREE");
            spinButton.SetSpinText("SPINS");

            spinButton.SetAmount(remaining);
        }

        /// <summary>
        /// Virtual texts used by the Evmelor messaging; subclasses can override them.
        /// </summary>
        public virtual string GetFreeSpinPayoutValue()
        {
            return "EXTRA WILDS PER SPIN";
        }

        /// <summary>
        /// Gets the free spin message.
        /// </summary>
        /// <returns>The free spin message.</returns>
        public virtual string GetFreeSpinMessage()
        {
            return "3X pays in FREE SPIN Bonus";
        }

        /// <summary>
        /// Logs a progressive or a normal reel win only when the payout is above zero. It then
        /// records whether a blocking bonus is pending before DisplaySpinResults reads that flag.
        /// It waits out MIN_SPIN_TIME from the spin start, stops the reels and lets queued popups
        /// drain before showing results.
        /// </summary>
        public IEnumerator HandleSpinResult(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            if (spinResult.TotalPayout > 0) {
                if(MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified()) {
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
                        new Dictionary<string, string>{{"st2", SubView.GameID},{"v",spinResult.TotalPayout.ToString()}},null);
                }
                else
                {
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
                        new Dictionary<string, string>{{"st2", SubView.GameID},{"v",spinResult.TotalPayout.ToString()}},null);
                }
            }

            SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            while ((Time.time-spinStartTime)<MIN_SPIN_TIME)
            {
                yield return null;
            }

            yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

            SubView.OnSpinComplete ();

            if (spinResult.Common.ChallengeCompletedEvent != null)
            {
                PSLog.Log ("Challenge Completed: "+spinResult.Common.ChallengeProgress.ChallengeTitleLocKey+
                    ", Stars Completed: "+spinResult.Common.ChallengeProgress.CompletedStars+
                    " Progress: "+spinResult.Common.ChallengeProgress.CurrentGoals);
            }

            // Popups that were held back since Spin are let through here and must all be shown
            // before results display continues.
            yield return DrainSuppressionQueue ();

            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }

        /// <summary>
        /// After a spin is fully shown it refreshes the chip display, then either requests the next
        /// free spin or starts EndFreeSpins. In that case it does not wait for EndFreeSpins, but
        /// waits a fixed 4 s before the base result step.
        /// </summary>
        public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
        {
            yield return StartCoroutine(HandleSpinResult(spinResult));

            EventManager.OnUpdateChipDisplay (true, true);
            if (remainingFreeSpinCount > 0) {
                SendFreeSpinRequest();
            }
            else {
                //End Free Spins
                StartCoroutine(EndFreeSpins());
                yield return new WaitForSeconds(4f); //Hardcoded for end free spin text
                StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        /// <summary>
        /// Adds the payout to the round total only in free spin mode. Outside it, and with no
        /// blocking bonus, the button, popsicle and view are unlocked and the win or idle messages
        /// shown. Spinning is cleared before paylines are shown, and bonus events are handled
        /// before the spin-complete event fires.
        /// </summary>
        protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            if (IsFreeSpinMode()) {
                freeSpinWinTotal += spinResult.TotalPayout;
            }

            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode()) {
                spinButton.SetButtonEnabled(true);

                popsicle.Unlock ();

                if (spinResult.TotalPayout == 0)
                {
                    SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    popsicle.SetMessage("Total Win: " + Util.formatNumber(spinResult.TotalPayout));
                }

                // willEnterBonusGame is never set in this class, so its false default lets the
                // view unlock here.
                if(!willEnterBonusGame) {
                    EventManager.OnUnlockView();
                }
            }

            SetSpinning (false,spinResult);

            #region ShowAllPaylineWin
            if (spinResult.TotalPayout > 0)
            {
                this.SubView.CalculateOffset();//Recalculate offset [Offset value is the mid long of the reel, the lines must be moved in reference to the mid long point]
                yield return StartCoroutine(this.SubView.ShowAllPaylineWin (spinResult));
            }
            #endregion

            #region CheckBonusIsWron

            yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

            SlotsEventManager.OnSpinComplete (spinResult);

            yield return StartCoroutine(SpinResultHelper(spinResult));
            #endregion
        }
        /// <summary>
        /// Checks each bonus component for a triggered instant free-spin award. For each one it
        /// plays the sound and highlights, records the award and its wager, and waits for
        /// BeginFreeSpins. During a round that only adds spins to the count.
        /// </summary>
        public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
            yield return null;

            foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
            {

                if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult &&
                    ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered ())
                {

                    SubView.handleFreeSpinInstantSound ();

                    DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult fsComponent = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult)component;
                    
                    yield return StartCoroutine (SubView.coHandleBonusHighlights (spinResult));

                    yield return new WaitForSeconds(.6f);

                    // The award and wager are stored before BeginFreeSpins so that its first
                    // request already carries them.
                    freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
                    requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;

                    yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
                }
            }
        }
        #region Implement Interface

        public void Enter() {
        }

        public void Exit() {
        }

        public void Suspend() {
        }

        public void Resume() {
        }

        /// <summary>
        /// This controller never enters auto spin: the auto spin queries return false and the auto
        /// spin commands do nothing.
        /// </summary>
        public bool TryStartAutoSpin(int autospins) { 
            return false;
        }

        public bool IsAutoSpinMode() {
            return false; 
        }

        public void StopAutoSpin(bool preserve = false) {

        }

        public void RestartAutoSpins() {
    
        }

        public void EndAutoSpins() {

        }

        public bool WillExitAutoSpinMode() {
            return false; 
        }

        #endregion

        public void OnViewWillDisappear()
        {
            //Do nothing for slots
        }
    }

}
