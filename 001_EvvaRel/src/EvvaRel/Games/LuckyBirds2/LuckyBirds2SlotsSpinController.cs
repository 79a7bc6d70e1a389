/*
 * Runs the client side of this game's spins, with a free-spin round layered on the shared slot
 * spin flow. A round starts in BeginFreeSpins, which records the award and calls SendFreeSpin.
 * Each server reply runs HandleFreeSpinResult, which calls SendFreeSpin again until
 * remainingFreeSpins reaches zero, and then FinishFreeSpins restores normal play. freeSpinMode,
 * remainingFreeSpins, freeSpinWinTotal and freeSpinsGiven are shared by these steps and by
 * DisplaySpinResults, which adds each free-spin payout to the running total. StopSpin stops the
 * reels one by one and may hold at the fourth reel for an anticipation effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Framework;
using EvvaRel.Games.LuckyBirds2;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.LuckyBirds2
{
    public class LuckyBirds2SlotsSpinController : SlotsSpinController
    {
        /// <summary>
        /// True from UpdateFSInfo until FinishFreeSpins; it decides whether DisplaySpinResults and
        /// BeginFreeSpins treat a spin as part of a free-spin round.
        /// </summary>
        public bool freeSpinMode = false;
        /// <summary>
        /// Decremented before each free-spin request, so it already counts the spin in flight.
        /// </summary>
        public int remainingFreeSpins = 0;
        /// <summary>
        /// Sum of payouts during the current round; it is shown at the end and reset one second
        /// after FinishFreeSpins posts it.
        /// </summary>
        protected long freeSpinWinTotal = 0;
        /// <summary>
        /// Wager sent with every free-spin request, set when the round starts.
        /// </summary>
        public long requiredFreeSpinWager = 0;
        /// <summary>
        /// Batch sizes awarded at round start; the list is sent with each free-spin request and
        /// cleared when the round ends.
        /// </summary>
        private List<int> freeSpinsGiven = new List<int>();
        /// <summary>
        /// Turned off for the whole free-spin round, so those spins cannot be stopped early.
        /// </summary>
        public bool allowSlamStop = true;

        protected override bool SlamStopEnable
        {
            get
            {
                return allowSlamStop;
            }
        }

        public override void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            base.Initialize(subview, slotsState);

            // Spin timing for this game; BeginFreeSpins reapplies the same values.
            VariableMinSpinTime = 1f;
            VariableReelStopTime = 0.3f;

            base.Initialize(subview, slotsState);

            // When the server state shows a free-spin batch still running, the round's winnings so
            // far are restored, so the end total includes spins played before the reload. A null
            // or empty FreeSpinState array leaves the total at zero.
            if (slotsState.FreeSpinState != null
                && slotsState.FreeSpinState.Length > 0
                && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            {
                freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
            }
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // During a free-spin round no opening sequence runs and autospins are not resumed.
            if (freeSpinMode)
            {
                yield break;
            }
            
            // A positive static resume count means autospins were interrupted and should continue.
            if (static_RESUME_AUTOSPIN_COUNT > 0){
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            }
            yield return null;
        }

        public IEnumerator ShouldRestartAutoSpinsWithDelay()
        {
            // Called at the end of a round: either autospins resume, or the view and the message
            // bar are unlocked for manual play.
            if (static_RESUME_AUTOSPIN_COUNT > 0)
            {
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            }
            else
            {
                EventManager.OnUnlockView();
                SubView.GetPopsicle().Unlock();
            }

            yield return null;
        }

        /// <summary>
        /// Entered when free spins are awarded, both for the first award and for a retrigger during
        /// the round. It ends by sending the next free spin after a one-second pause.
        /// </summary>
        public IEnumerator BeginFreeSpins(int numberOfFreeSpins, long requieredWager)
        {
            VariableMinSpinTime = 1f;
            VariableReelStopTime = 0.3f;
            allowSlamStop = false;

            SubView.ClearPayLines();
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

            // Progressive display and symbols are switched off for the round; FinishFreeSpins
            // switches them back on.
            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
            {
                MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
                MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
                MetaControllers.GetInstance().ProgressiveController.isEnabled = false;
            }

            // First award: UpdateFSInfo sets the count and the mode, the looping round music
            // starts and the intro banner plays.
            if (!freeSpinMode)
            {
                UpdateFSInfo(numberOfFreeSpins, requieredWager);

				SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("LuckyBirds2"),
                    "Audio/LuckyBirds_FS_MusicLoop",
                    1f,
                    0f,
                    true);

                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText(numberOfFreeSpins.ToString(), "FREE SPINS!", 0.7f, 0.7f, 3.5f));
            }
            else if (numberOfFreeSpins > 0)
            {
                // Retrigger: extra spins add to the count rather than replacing it, and
                // freeSpinsGiven is not extended on this path.
                remainingFreeSpins += numberOfFreeSpins;
				SoundManager.GetInstance().PlaySoundEffect(
                    ConfigManager.Config.GetBundleForGame("LuckyBirds2"),
                    "Audio/LuckyBirds_Extra_FS",
                    0.5f);

				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + numberOfFreeSpins.ToString(), "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
            }

            yield return new WaitForSeconds(1.0f);
            SendFreeSpin();
            yield return null;
        }

        /// <summary>
        /// Switches the controller into free-spin mode and records the award; remainingFreeSpins is
        /// overwritten, not added to.
        /// </summary>
        public void UpdateFSInfo(int numberOfFreeSpins, long requieredWager)
        {
            freeSpinMode = true;
            EventManager.OnLockView(true);
            remainingFreeSpins = numberOfFreeSpins;
            requiredFreeSpinWager = requieredWager;
            ((LuckyBirds2SlotsSubView)SubView).curState = LuckyBirds2SlotsSubView.gameSTATE.FS;
            ((LuckyBirds2SlotsSubView)SubView).ToggleFSFXs(true);
            freeSpinsGiven.Add(numberOfFreeSpins);
            // Players cannot start spins during the round; SendFreeSpin issues each one.
            spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
            UpdateSpinButton(numberOfFreeSpins);
        }

        public void UpdateSpinButton(int freeSpinsCount)
        {
            // Zero means the spin now in flight is the last: with 3 awarded, SendFreeSpin shows 2,
            // then 1, then the "Last Free Spin" label on the third spin.
            if (freeSpinsCount > 0)
            {
                spinButton.SetTypeText("FREE");
                spinButton.SetSpinText("SPINS");
                spinButton.SetAmount(freeSpinsCount);
            }
            else
            {
                spinButton.SetTypeText("Last");
                spinButton.SetSpinText("Free");
                tk2dTextMeshUtils.SetText(spinButton.amountText, "Spin");
            }
        }

        /// <summary>
        /// Starts the spin, counts it, logs it and requests its result; the server reply continues
        /// the chain through HandleFreeSpinResult.
        /// </summary>
        public void SendFreeSpin()
        {
			Spin();

            // Pre-decrement, so the request below reports the spins left after this one.
            UpdateSpinButton(--remainingFreeSpins);
            DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEventWithParameters(
                ConfigManager
                .GetAnalytics<SlotsAnalyticsConfig>()
                .GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
                new Dictionary<string, string>()
                {
                    {"st2", SubView.GameName()},
                    {"v", "0"}
                });

			// The failure callback is empty, so after a failed request the chain does not continue
			// from here.
			DotNetMobileServer.GetInstance().Slots_FreeSpin(
		        SubView.GameName(), 
		        requiredFreeSpinWager, 
				remainingFreeSpins, 
				freeSpinsGiven.ToArray(),
	            (spinResult) =>
	            {
	                if (spinResult.ShouldTriggerCommonEvents)
	                {
	                    TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
	                }
	                SubView.mostRecentResult = spinResult;

                    // Applies the result to the shared slots state held by the metadata; GetState
                    // returns null for names it does not know, hence the check.
                    DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State newState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)SubView.metaData.GetState("SlotsState");
                    if (newState != null)
                    {
                        newState.ApplySpinResult(spinResult);
                    }
					// Result handling runs as a coroutine so the callback returns at once.
					StartCoroutine (HandleFreeSpinResult (spinResult));
                    MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
				},
				() =>
				{
				},
                SubView.GameName()
			);
        }

        /// <summary>
        /// Plays the result, updates the chip display and waits for the reels. It then either waits
        /// 0.75 seconds and sends the next free spin or, with none left, shows the round total and
        /// ends the round.
        /// </summary>
        public IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
        {
            yield return StartCoroutine(HandleSpinResult(spinResult));
            EventManager.OnUpdateChipDisplay(true);
            
            yield return StartCoroutine(WaitForReelSpinCompletion());

			if(remainingFreeSpins > 0) {
				spinButton.SetSpinText("SPINS");

                yield return new WaitForSeconds(0.75f);
                SendFreeSpin();
            }
            else {
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
                // The summary gets the accumulated total and whether autospins will resume.
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, static_RESUME_AUTOSPIN_COUNT > 0, 4.0f));
				// Both are started without waiting, so the helper and the round teardown run side
				// by side.
				StartCoroutine (SpinResultHelper (spinResult));
				StartCoroutine(FinishFreeSpins());
    		}
        }

		/// <summary>
		/// Undoes the free-spin setup: stops the round music, re-enables slam stop, clears the
		/// award history, and restores the normal button, effects, progressive display and NORMAL
		/// state.
		/// </summary>
		public IEnumerator FinishFreeSpins()
		{
			SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("LuckyBirds2"),
                "Audio/LuckyBirds_TransitionOut",
                0.5f);
			SoundManager.GetInstance().StopLoopingSoundEffect("LuckyBirds_FS_MusicLoop");

            allowSlamStop = true;
			freeSpinMode = false;
			freeSpinsGiven.Clear();
            SetNormalSpinButton();
            // The message text is built now, so resetting freeSpinWinTotal after the pause does
            // not change it.
            popsicle.SetMessage("Free Spins Total: " + freeSpinWinTotal);
            ((LuckyBirds2SlotsSubView)SubView).ToggleFSFXs(false);

            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
            {
                MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
                MetaControllers.GetInstance().ProgressiveController.isEnabled = true;
            }

            ((LuckyBirds2SlotsSubView)SubView).curState = LuckyBirds2SlotsSubView.gameSTATE.NORMAL;
            yield return new WaitForSeconds(1.0f);
            // Cleared only after the message is posted, so the next round starts from zero.
            freeSpinWinTotal = 0;

			// Hands control back to autospin or to manual play.
			StartCoroutine(ShouldRestartAutoSpinsWithDelay());
			yield return null;
		}

        /// <summary>
        /// Shows a finished spin's outcome. It adds free-spin payouts to the round total, runs the
        /// wild overlay and shows wins or idle messages. It then either handles a bonus trigger or,
        /// outside free spins, finishes the wager and continues autospin.
        /// </summary>
        protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            SpinResult luckySpinResult = spinResult as SpinResult;

            if (!freeSpinMode)
            {
                if (!IsAutoSpinMode() && SubView.GetHelpButton() != null)
                {
                    SubView.GetHelpButton().GetComponent<HUDItem>().Show(0.25f);
                }
            }
            else
            {
                // Each free-spin payout joins the round total shown by the summary and the end
                // message.
                freeSpinWinTotal += spinResult.TotalPayout;
            }

            SetSpinning(false, spinResult);

            // Overlay indices, when sent, drive the wild transformation with the possible
            // multiplier before wins are shown.
            if (luckySpinResult.PerReelRowIndicesForOverlay != null)
            {
                yield return StartCoroutine(((LuckyBirds2SlotsSubView)SubView).StartWildsTransform(
                    luckySpinResult.PerReelRowIndicesForOverlay, luckySpinResult.PossibleMultiplier));
            }

            if (spinResult.TotalPayout > 0)
            {
                SubView.CalculateOffset();
                popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
                yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
            }
            else
            {
                // Started by name on the subview, so it runs under the subview's coroutines, not
                // this controller's.
                SubView.StartCoroutine("LoopIdleMessages");
            }

            // A triggered award outside a round ends autospin and flags bonus entry; in either
            // mode the button is disabled and the bonus highlights play.
            if (BonusTriggered(spinResult))
            {
                if(!freeSpinMode)
                {
                    StopAutoSpin(true);
                    SubView.SpinCompleteHandler.willEnterBonusGame = true;
                    EndAutoSpins();
                }
                spinButton.SetButtonEnabled(false);

                yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                // Stops every coroutine on this controller, including this one, so no
                // wager-complete events or autospin continuation follow a bonus trigger here.
                StopAllCoroutines();
            }
			else if(!freeSpinMode)
			{
                // Outside a round and without a bonus, autospin ends when asked to stop or when
                // its count runs out, and manual play unlocks the view. During a round nothing
                // further runs here, since HandleFreeSpinResult drives the next spin.
                if (IsAutoSpinMode())
                {
                    if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
                    {
                        EndAutoSpins();
                    }
                }
                else
				{
                    EventManager.OnUnlockView();
                }
				
				SlotsEventManager.OnSpinComplete(spinResult);
				EventManager.OnWagerComplete();
                yield return StartCoroutine(SpinResultHelper(spinResult));
                
				// Checked after SpinResultHelper, so another spin follows only if autospin is
				// still on.
				if(IsAutoSpinMode()) {
					AutoSpin();
				}
			}
        }

		/// <summary>
		/// True only if some bonus component is an instant-free-spins result that has triggered; an
		/// empty component list gives false.
		/// </summary>
		public bool BonusTriggered(ISpinResult spinResult)
		{
            foreach (var component in spinResult.BonusComponents)
            {
                if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    return true;
                }
            }
            return false;
		}

        /// <summary>
        /// Stops the reels left to right, one per step, with a pause after each. The last reel is
        /// followed by a fixed 0.3 seconds instead of VariableReelStopTime.
        /// </summary>
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            for (int i = 0; i < slotReels.Length; ++i) 
            {
                SlotReel sr = slotReels[i];
                // When StopReels is set, the anticipation check is skipped and the reels stop
                // without the two-second hold.
                if (!StopReels)
                {
                    // Anticipation is judged only at index 3, the fourth of five reels. A hit
                    // effect plays if the bonus will occur, and a fail effect when BonusInMidReels
                    // reports true; either one holds the stop for two seconds.
                    if (i == 3)
                    {
                        // The effect is placed 333 units right of and 54 units below the reels'
                        // centre.
                        Vector3 pos = ScreenUtils.GetReelsCenter().transform.position + Vector3.right * 333f - Vector3.up * 54f;
                        if (SubView.BonusWillOccur(spinResult))
                        {
                            sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                            SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
                            yield return new WaitForSeconds(2.0f);
                        }
                        else if (SubView.BonusInMidReels(spinResult))
                        {
                            sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                            SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
                            yield return new WaitForSeconds(2.0f);
                        }
                    }
                }
                // Each reel's stop runs on its own coroutine, so the loop waits only for the delay
                // before the next one.
                StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);
                if (slotReels.Length - 1 == i)
                {
                    yield return new WaitForSeconds(0.3f);
                }
                else
                {
                    yield return new WaitForSeconds(VariableReelStopTime);
                }
            }
            // Waits for every reel to settle before restoring the normal button outside autospin.
            yield return StartCoroutine(WaitForReelSpinCompletion());
            if (!autoSpinMode)
            {
                SetNormalSpinButton();
            }
        }
    }
}
