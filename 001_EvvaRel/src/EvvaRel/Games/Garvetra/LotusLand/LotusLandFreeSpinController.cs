/*
 * Runs the Lotus Land free-spin sequence as a chain of coroutines. BeginFreeSpins switches the
 * view into free-spin mode and sends the first request. Each server result then flows through
 * HandleFreeSpinResult, HandleSpinResult and DisplaySpinResults, which either send the next
 * request or call EndFreeSpins once the remaining count reaches zero. Initialize must run before
 * Activate and any spin, because it sets SubView and may restore an interrupted batch that
 * PlayOpeningAnimation later resumes. The remaining count is shared state: SendFreeSpinRequest
 * lowers it as soon as a request goes out, and retriggers raise it through HandleBonusResult and
 * RollUpSpinsRemaining.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Analytics;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	/// <summary>
	/// Every coroutine here runs on this MonoBehaviour, so StopAllCoroutines in Spin cancels any of
	/// them still pending, such as a roll-up or a delayed restart.
	/// </summary>
	public class LotusLandFreeSpinController : MonoBehaviour, ISpinController
	{
		protected const float MIN_SPIN_TIME                          = 1.0f;
		protected const float MIN_FREESPIN_TIME                      = 0.5f;
		protected const float MIN_AUTOSPIN_TIME                      = 0.5f;
		protected const float PAYLINE_CYCLE_DISPLAY_TIME             = 1.0f;
		protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME          = 1.0f;
		protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
		protected const float MPF_SCALE_INTERVAL                     = 4.5f;
		protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL        = 2.0f;
		protected const float REEL_SPACING          = 330;
		protected const float REELS_X_OFFSET        = -657;
		protected const float REELS_Y_OFFSET        = 626;
		protected const string PAYLINE_KEY          = "payline";
		protected const string REEL_INDICIES_KEY    = "reelIndicies";
		protected const string WIN_AMOUNT_KEY       = "winAmount";
		protected const float SPIN_BUTTON_HIDING_X  = 160.0f;
		protected const float SPIN_BUTTON_HIDING_Y  = -150.0f;
		protected const float SPIN_BUTTON_HIDING_Z  = -150.0f;
		protected const float SPIN_BUTTON_VISIBLE_X = -138.0f;
		protected const float SPIN_BUTTON_VISIBLE_Y = 85.0f;
		protected const float SPIN_BUTTON_VISIBLE_Z = -150.0f;
		protected const float STRIP_BUTTON_HIDING_X = 300.0f;
		protected const float STRIP_BUTTON_HIDING_Y = 355.0f;
		protected const float STRIP_BUTTON_HIDING_Z = -150.0f;
		protected const float STRIP_BUTTON_VISIBLE_X = -20.0f;
		protected const float STRIP_BUTTON_VISIBLE_Y = 355.0f;
		protected const float STRIP_BUTTON_VISIBLE_Z = -150.0f;
		protected const int WRONG_GAME_SPIN_THRESHOLD = 5;
		protected LotusLandSlotsSubView SubView;
		protected Popsicle popsicle;
		protected SpinButton spinButton;
		/// <summary>
		/// Size of each free-spin batch awarded, in order; the whole list is sent with every
		/// free-spin request and is replaced by an empty list when the sequence ends.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();
		protected SlotReel[] slotReels;
		protected float spinStartTime;
		protected bool isSpinning;
		protected bool recoveringFreeSpinMode;
		protected bool freespinMode;
		protected bool willEnterBonusGame;
		/// <summary>
		/// Free spins left; it is lowered when a request is sent, not when its result arrives, so
		/// during a spin it already excludes that spin (5 left, request sent, 4 shown while the
		/// reels turn).
		/// </summary>
		protected int remainingFreeSpinCount;
		/// <summary>
		/// Retrigger target set in HandleBonusResult and applied by SkipCoreography when the
		/// roll-up is skipped; SendFreeSpinRequest zeroes it.
		/// </summary>
		protected int updatedRemainingFreeSpins;
		protected int remainingAutoSpinCount;
		protected int NUMBER_OF_PAYLINES = 30;
		protected long requiredFreeSpinWager;
		/// <summary>
		/// Running sum of payouts in the current batch, seeded from server state on recovery and
		/// cleared in EndFreeSpins.
		/// </summary>
		protected long freeSpinWinTotal = 0;
		protected float reelSpacing = REEL_SPACING;
		protected float reelsXOffset = REELS_X_OFFSET;
		protected float reelsYOffset = REELS_Y_OFFSET;
		protected Material paylineMaterial;
		protected int resultIndex = 0;
		/// <summary>
		/// Set by the SuppressionQueueDrained handler and polled by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained;
		protected int wrongGameSpinCounter = 0;
		/// <summary>
		/// Static, so one value is shared by every controller instance.
		/// </summary>
		protected static int static_RESUME_AUTOSPIN_COUNT = 0;

		public float VariableReelStopTime { get; set; }
		public int freeSpinSymbolsAccumulated { get; private set; }
		
		/// <summary>
		/// Waits one frame, then schedules RestartFreeSpins one second later without waiting for
		/// it, so this coroutine ends before free spins restart.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			yield return null;
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		/// <summary>
		/// Subscribes to the drain event. If the first server free-spin entry has spins left, it
		/// restores the count, wager, first original batch size and amount won, and marks recovery;
		/// otherwise the counters keep their defaults. Only index 0 of FreeSpinState and of
		/// OriginalTotalFreeSpins is read.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SubView = (LotusLandSlotsSubView)subview;
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				if (slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
				{
					remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
					requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
					freeSpinsGiven.Add(slotsState.FreeSpinState[0].OriginalTotalFreeSpins[0]);
					freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
					recoveringFreeSpinMode = true;
				}
			}
		}
		
		private void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

		/// <summary>
		/// Caches reels, message bar and spin button from the view; Spin, StopSpin and
		/// BeginFreeSpins all use these.
		/// </summary>
		public void Activate()
		{
			slotReels = SubView.SlotReels;
			popsicle = SubView.GetPopsicle();
			spinButton = SubView.spinButton;
		}

		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
		}

		/// <summary>
		/// Records the start time only when spinning begins, and HandleSpinResult measures
		/// MIN_SPIN_TIME from it; the result argument is not used here.
		/// </summary>
		public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
		{
			isSpinning = spinEnabled;
			if (spinEnabled) spinStartTime = Time.time;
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
		/// Rather than disabling anything, it redraws the button with the current free-spin count.
		/// </summary>
		public void DisableSpinButton()
		{
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
		}

		/// <summary>
		/// During a retrigger, jumps the displayed count straight to the precomputed total instead
		/// of letting it roll up. It then starts the next free spin if any remain.
		/// </summary>
		public void SkipCoreography()
		{
			if (SubView.Retriggering)
			{
				StopCoroutine("RollUpSpinsRemaining");
				remainingFreeSpinCount = updatedRemainingFreeSpins;
				UpdateRemainingFreeSpins(remainingFreeSpinCount);
			}

			if (remainingFreeSpinCount > 0)
			{
				SendFreeSpinRequest();
			}
		}

		/// <summary>
		/// Marks spinning (which starts the MIN_SPIN_TIME clock), locks the view, suppresses popups
		/// and announces the start, then swaps the idle messages for the free-spin message.
		/// StopAllCoroutines cancels whatever this component was running before SpinHelper starts
		/// the reels.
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
			popsicle.SetMessage(GetFreeSpinMessage());
			
			StopAllCoroutines();
			StartCoroutine(SpinHelper());
			
			SlotsEffectsManager.GetInstance().ClearAllEffects();
		}

		/// <summary>
		/// The reels start only after the previous payline cycle coroutine has been killed.
		/// </summary>
		private IEnumerator SpinHelper()
		{
			resultIndex++;
			yield return StartCoroutine(SubView.coKillPaylineCycle());
			
			foreach (SlotReel sr in slotReels) sr.Spin();
		}
		
		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		/// <summary>
		/// The flag is read before popups are released, so a drain event raised by the release
		/// still ends the wait. If nothing was pending, the loop exits at once; otherwise it waits
		/// until the SuppressionQueueDrained handler sets the flag.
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
		/// Sets the variable reel stop time to 0.4 before the view stops the reels, then waits for
		/// every reel to report stopped and for the wild spin to finish.
		/// </summary>
		public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			VariableReelStopTime = 0.4f;
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
			
			yield return StartCoroutine(SubView.WaitForWildSpinComplete());
		}

		/// <summary>
		/// Yields a frame before each check, so it takes at least one frame even when no reel is
		/// spinning; slotReels must already be set by Activate.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion()
		{
			bool allReelsStopped = false;
			
			while (!allReelsStopped)
			{
				yield return null;
				
				allReelsStopped = true;
				
				foreach (SlotReel sr in slotReels)
				{
					if (sr.isSpinning) allReelsStopped = false;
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
			yield return new WaitForSeconds(1.0f);
			RestartFreeSpins();
		}

		/// <summary>
		/// Sends one request with the wager, the count before this spin and all batch sizes, then
		/// lowers the count, redraws it and starts the reels while the answer is pending. The
		/// success callback stores and applies the result and continues through
		/// HandleFreeSpinResult. The failure callback does nothing, so no result is handled for
		/// that spin.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			SubView.DisableSkip();
			SubView.Retriggering = false;
			// Clears any retrigger target so a later skip does not reuse it.
			updatedRemainingFreeSpins = 0;

			if (IsFreeSpinMode())
			{
				StartCoroutine(updateTextBeforeFreeSpin());
			}
			
			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(), (spinResult) =>
				{
					if (spinResult.ShouldTriggerCommonEvents) TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
					
					// The progressive is switched off again for every free-spin result.
					MetaControllers.GetInstance().ProgressiveController.isEnabled = false;
					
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
					return;
				}, SubView.GameID);

			// Lowered after the request call, so the server receives the count that includes this
			// spin (5 sent, 4 displayed).
			remainingFreeSpinCount--;
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
			
			Spin();

			var analytics = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>();
			UniversalAnalyticsManager.Instance.LogEventWithParameters(analytics.GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
				new Dictionary<string, string>()
				{
					{ "st2", SubView.GameID },
					{ "v", "0" }				
				});
		}

		/// <summary>
		/// Clears all effects before the reels start.
		/// </summary>
		private IEnumerator updateTextBeforeFreeSpin()
		{
			SlotsEffectsManager.GetInstance().ClearAllEffects();
			yield return new WaitForSeconds(2.2f);
		}

		/// <summary>
		/// On first entry, outside free-spin mode, it sets up the button, mode, message bar and
		/// progressive. It then sends the first request, or ends at once when the count is zero or
		/// less. A retrigger while already in free-spin mode only rolls the count up by freespins.
		/// The view toggle and effect clearing at the top happen in both cases.
		/// </summary>
		public IEnumerator BeginFreeSpins(int freespins)
		{
			SubView.ToggleFreeSpins(true);
			SubView.ClearPayLines(true);
			SlotsEffectsManager.GetInstance().ClearAllEffects();
			
			if (!IsFreeSpinMode())
			{	
				// IsAutoSpinMode returns false in this class, so StopAutoSpin is not reached from
				// here.
				if (IsAutoSpinMode())
				{
					StopAutoSpin(true);
				}
				
				EventManager.OnLockView(true);
				
				// Routes the button press to the skip handler for the whole batch; EndFreeSpins
				// restores the normal message.
				spinButton.messageName = "LLSkipButtonPressed";

				// Overwrites the count, so on recovery the caller passes the restored remaining
				// count.
				remainingFreeSpinCount = freespins;

				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
				UpdateRemainingFreeSpins(freespins);

				SetFreeSpinMode(true);

				popsicle.gameObject.SetActive(true);
				SlotsEffectsManager.GetInstance().ClearAllEffects();
				
				//Hide progressive when entering free spins mode
				if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
				{
					MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
					MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
					MetaControllers.GetInstance().ProgressiveController.isEnabled = false;
				}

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
				yield return StartCoroutine(RollUpSpinsRemaining(freespins));
			}
			
			yield return null;
		}

		/// <summary>
		/// Uses the current count as the batch size; without recovery it is 0, so outside free-spin
		/// mode BeginFreeSpins goes straight to EndFreeSpins.
		/// </summary>
		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}

		/// <summary>
		/// Unwinds free-spin mode: restores the button message, clears lines and effects, resets
		/// the view flags and win total, and restarts the idle messages one frame after stopping
		/// them. Only after the payline cycle is killed does it exit the spin-complete state, leave
		/// free-spin mode and re-enable the progressive.
		/// </summary>
		public IEnumerator EndFreeSpins()
		{
			spinButton.messageName = "SpinButtonPressed";
			SubView.DisableSkip();

			SubView.ClearPayLines(true);
			SlotsEffectsManager.GetInstance().ClearAllEffects();
			
			SubView.FreeSpinBGCreated = false;
			SubView.WasInFreeSpinMode = true;
			SubView.FreeSpinsCount = 0;

			GameManager.GetInstance().GetMetaData().GetState("SlotsState");

			yield return new WaitForSeconds(0.2f);
			
			SlotsEffectsManager.GetInstance().ClearAllEffects();
				
			popsicle.gameObject.SetActive(true);
			StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			
			freeSpinWinTotal = 0;
			
			SubView.StopCoroutine("LoopIdleMessages");

			yield return null;

			SubView.StartCoroutine("LoopIdleMessages");

			// A new list, so the next batch starts with no earlier sizes.
			freeSpinsGiven = new List<int>();

			SubView.ToggleFreeSpins(false);
			yield return StartCoroutine(SubView.coKillPaylineCycle());

			SubView.SpinCompleteHandler.ExitCurrentState();

			SetFreeSpinMode(false);
			
			MetaControllers.GetInstance().ProgressiveController.isEnabled = true;
			
			if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
			{
				MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
			}
		}
		
		/// <summary>
		/// Shows the button as FREE SPINS with the given count and moves the spin text to its fixed
		/// offset.
		/// </summary>
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
			spinButton.spinText.transform.localPosition = new Vector3(-8, 20, -2);
		}

		/// <summary>
		/// Raises the stored count at once, then animates the display one step per 0.13 s with a
		/// tick sound and holds for a second. Example: 3 left plus 10 awarded sets 13 immediately
		/// and shows 4 through 13 over about 1.3 s.
		/// </summary>
		private IEnumerator RollUpSpinsRemaining(int freespins)
		{
			int spins = remainingFreeSpinCount;
			remainingFreeSpinCount += freespins;
			
			while (spins < remainingFreeSpinCount)
			{
				spins++;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), 
					SoundList.garvetra_FreeGameCountUp, 0.13f);
				UpdateRemainingFreeSpins(spins);
				yield return new WaitForSeconds(0.13f);
			}
			
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
			yield return new WaitForSeconds(1f);
		}

		public virtual string GetFreeSpinPayoutValue()
		{
			return string.Empty;
		}

		public virtual string GetFreeSpinMessage()
		{
			return "FREE SPIN Bonus";
		}
		
		/// <summary>
		/// Logs a progressive-qualified or plain win for any positive payout and records whether a
		/// blocking bonus is present. It then waits until MIN_SPIN_TIME has passed since the spin
		/// started before stopping the reels (spin at 10.0 s, result at 10.3 s, reels stop after
		/// 11.0 s). Suppressed events are drained before the results are shown.
		/// </summary>
		public IEnumerator HandleSpinResult(ISpinResult spinResult)
		{
			if (spinResult.TotalPayout > 0)
			{
				if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
				{
					UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
						new Dictionary<string, string>()
						{
							{ "st2", SubView.GameID },
							{ "v", spinResult.TotalPayout.ToString() }				
						});
				}
				else
				{
					UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
						new Dictionary<string, string>()
						{
							{ "st2", SubView.GameID },
							{ "v", spinResult.TotalPayout.ToString() }				
						});
				}
			}
			
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

			while (Time.time - spinStartTime < MIN_SPIN_TIME) yield return null;

			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
			
			SubView.OnSpinComplete();

			if (spinResult.Common.ChallengeCompletedEvent != null)
			{
				PSLog.Log("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey 
					+ ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars
					+ " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);
			}

			yield return DrainSuppressionQueue();
			yield return StartCoroutine(DisplaySpinResults(spinResult));
		}
		
		/// <summary>
		/// Continues the chain with another request if spins remain. Otherwise EndFreeSpins runs
		/// alongside a 4-second wait, after which the last result's payline cycle starts.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
			yield return StartCoroutine(HandleSpinResult(spinResult));

			if (remainingFreeSpinCount > 0)
			{
				SendFreeSpinRequest();
			}
			else
			{
				StartCoroutine(EndFreeSpins());
				yield return new WaitForSeconds(4f);
				StartCoroutine(SpinResultHelper(spinResult));
			}
		}

		/// <summary>
		/// In free-spin mode the button, message bar and view unlock are skipped. A positive payout
		/// is added to freeSpinWinTotal during free spins and its paylines are shown before the
		/// cycle; the spin-complete event is raised last.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
			{
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();

				if (spinResult.TotalPayout == 0)
				{
					SubView.StartCoroutine("LoopIdleMessages");
				}
				else
				{
					popsicle.SetMessage("Total Win: " + Util.formatNumber(spinResult.TotalPayout));
				}
 
				if (!willEnterBonusGame) EventManager.OnUnlockView();
			}

			SetSpinning(false, spinResult);

			yield return StartCoroutine(SubView.ShowBonusTriggeredAnims(spinResult));
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

			if (spinResult.TotalPayout > 0)
			{
				SubView.EnableSkip();
				if (IsFreeSpinMode())
				{
					freeSpinWinTotal += spinResult.TotalPayout;
				}
				SubView.CalculateOffset();
				var lotusView = SubView;
				yield return lotusView.Coroutainer.StartCoroutine(lotusView.ShowAllPaylineWin(spinResult));
			}
			
			yield return StartCoroutine(SpinResultHelper(spinResult));
			
			SlotsEventManager.OnSpinComplete(spinResult);
		}

		/// <summary>
		/// Handles each triggered instant free-spin component in turn: it records the batch size
		/// and wager, stores the retrigger target for SkipCoreography and waits for BeginFreeSpins.
		/// Example: 3 left and 10 awarded give a target of 13, and in free-spin mode BeginFreeSpins
		/// then rolls the count up to the same 13.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
			yield return null;
			
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
					freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
					requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
					updatedRemainingFreeSpins = remainingFreeSpinCount + fsComponent.FreeSpinsTriggerInstant.NumFreeSpins;
					
					yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
				}
			}
		}

		/// <summary>
		/// Lifecycle and auto-spin members do nothing here; IsAutoSpinMode, TryStartAutoSpin and
		/// WillExitAutoSpinMode return false.
		/// </summary>
		public void Enter() { }

		public void Exit() { }

		public void Suspend() { }

		public void Resume() { }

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
	}
}
