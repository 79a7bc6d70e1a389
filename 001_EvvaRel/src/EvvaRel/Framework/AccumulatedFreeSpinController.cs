/*
 * Runs a slot game's free-spin mode, where free-spin symbols fill a sidebar meter and bonus
 * components award batches of free spins. Initialize restores any batch that was in progress from
 * the saved slots state, and Activate caches the subview's reels, message display, button and
 * meter, so both must run before any spin. A batch starts in BeginFreeSpins. Each
 * SendFreeSpinRequest then asks the server for one spin, decrements the counter and starts the
 * reels. The server's result reaches HandleFreeSpinResult, which stops the reels, shows wins,
 * advances the meter, and then either requests the next spin or ends the batch.
 */
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace EvvaRel.Framework
{
	/// <summary>
	/// Serves as an ISpinController only for free spins. A normal spin-button press does nothing
	/// here, and the autospin members either report false or do nothing.
	/// </summary>
	public class AccumulatedFreeSpinController : MonoBehaviour, ISpinController
	{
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

		protected SlotsSubView SubView;

		protected Popsicle popsicle;

		protected SpinButtonBase spinButton;

		protected SlotReel[] slotReels;

		/// <summary>
		/// Found in Activate. FreeSpinAccumulation and DisplaySpinResults check it for null, but
		/// DisplayFreeSpinDoober, HandleBonusResult and OnViewWillDisappear use it directly.
		/// </summary>
		public TextIconAccumulator freeSpinAccumulator;

		/// <summary>
		/// Size of each free-spin award in the current batch, sent with every free-spin request. It
		/// is restored by Initialize, appended to by HandleBonusResult, and replaced by an empty
		/// list when a batch ends.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();

		/// <summary>
		/// Set by SetSpinning(true). HandleSpinResult waits until one second after this time before
		/// stopping the reels.
		/// </summary>
		protected float spinStartTime;

		protected bool isSpinning;

		protected bool recoveringFreeSpinMode;

		/// <summary>
		/// True from BeginFreeSpins until EndFreeSpins. It decides whether a new award starts a
		/// batch or adds to the running one, and whether payouts are summed into freeSpinWinTotal.
		/// </summary>
		protected bool freespinMode;

		/// <summary>
		/// When true, DisplaySpinResults leaves the view locked after a normal spin.
		/// </summary>
		protected bool willEnterBonusGame;

		/// <summary>
		/// Decremented when each request is sent, not when its result arrives, so it already reads
		/// 0 while the last spin of a batch is still resolving.
		/// </summary>
		protected int remainingFreeSpinCount;

		protected int remainingAutoSpinCount;

		/// <summary>
		/// Wager from the latest trigger or the saved state; sent with every free-spin request.
		/// </summary>
		protected long requiredFreeSpinWager;

		/// <summary>
		/// Sum of payouts over the batch. EndFreeSpins shows it and then resets it to 0.
		/// </summary>
		protected long freeSpinWinTotal;

		protected Material paylineMaterial;

		/// <summary>
		/// These start from the constants but are protected fields, so a subclass can assign
		/// different layout values.
		/// </summary>
		protected float reelSpacing = REEL_SPACING;

		protected float reelsXOffset = REELS_X_OFFSET;

		protected float reelsYOffset = REELS_Y_OFFSET;

		protected int resultIndex;

		/// <summary>
		/// Set by the SuppressionQueueDrained event and polled by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained;

		protected int wrongGameSpinCounter;

		public float VariableReelStopTime
		{
			get;
			set;
		}

		/// <summary>
		/// Restored count of accumulated symbols, or -1 when the saved state has no accumulated
		/// free-spin component.
		/// </summary>
		public int freeSpinSymbolsAccumulated
		{
			get;
			private set;
		}

		/// <summary>
		/// When true, starting a batch shows the "FREE SPIN BONUS" banner with
		/// GetFreeSpinPayoutValue. A subclass can override it to skip the banner.
		/// </summary>
		protected virtual bool HasMultiplierPayout
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Waits one frame, then one more second in WaitBeforeRestartingFreeSpins, and then calls
		/// BeginFreeSpins with the current remaining count. If no batch was restored, that count is
		/// 0, so BeginFreeSpins enters the mode and goes straight to EndFreeSpins.
		/// </summary>
		public virtual IEnumerator PlayOpeningAnimation()
		{
			yield return null;
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		/// <summary>
		/// Reads only the first FreeSpinState entry. Its award sizes are appended to freeSpinsGiven
		/// rather than replacing it.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, State slotsState)
		{
			SubView = subview;
			// Each call adds one more subscription, so calling this twice on one instance runs the
			// handler twice per event.
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length != 0)
			{
				remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
				recoveringFreeSpinMode = true;
				requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
			}
			if (slotsState.getComponent<AccumulatedFreeSpinsStateModel>() != null)
			{
				freeSpinSymbolsAccumulated = slotsState.getComponent<AccumulatedFreeSpinsStateModel>().FreeSpinAccumulatorSymbols;
			}
			else
			{
				freeSpinSymbolsAccumulated = -1;
			}
		}

		private void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

		/// <summary>
		/// Must run after the subview has built its reels and sidebar, and before any spin, because
		/// spinning, stopping and accumulating all read these cached references.
		/// </summary>
		public void Activate()
		{
			slotReels = SubView.SlotReels;
			popsicle = SubView.GetPopsicle();
			spinButton = SubView.spinButton;
			freeSpinAccumulator = SubView.GetComponent<GameSidebarController>().GetSideItem<TextIconAccumulator>();
		}

		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			yield return null;
		}

		/// <summary>
		/// spinResult is ignored. Only enabling records a start time; disabling just clears the
		/// flag.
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

		/// <summary>
		/// Restores the normal button look: no type label, "SPIN", and the current spin cost.
		/// </summary>
		public void SetNormalSpinButton()
		{
			SubView.spinButton.SetTypeText(string.Empty);
			SubView.spinButton.SetSpinText("SPIN");
			SubView.spinButton.SetAmount(SubView.GetSpinCost());
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_NORMAL);
		}

		public void SpinButtonPressed()
		{
		}

		/// <summary>
		/// Starts only the visual side of a spin. The server request is sent earlier by
		/// SendFreeSpinRequest. The view stays locked and popups stay suppressed until
		/// DrainSuppressionQueue and DisplaySpinResults release them.
		/// </summary>
		public void Spin()
		{
			if (SubView.spinButton.checkButtonColor(SpinButtonBase.COLOR_FREESPIN))
			{
				SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			}
			SetSpinning(true);
			SubView.OnSpinStart();
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
			SlotsEventManager.OnSpinStart();
			EventManager.OnWagerStart();
			// Stopped by name. DisplaySpinResults restarts it after a losing spin outside
			// free-spin mode.
			SubView.StopCoroutine("LoopIdleMessages");
			popsicle.SetMessage(GetFreeSpinMessage());
			StartCoroutine(SpinHelper());
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		}

		/// <summary>
		/// Clears the payline cycle, primes every reel, waits just over half a second, then sets
		/// all reels spinning. Frame time is added after each frame and the loop runs while the
		/// total is at most 0.5, so at 60 fps it exits after about 31 frames.
		/// </summary>
		public IEnumerator SpinHelper()
		{
			// Incremented once per spin.
			resultIndex++;
			yield return StartCoroutine(SubView.coKillPaylineCycle());
			foreach (SlotReel sr in slotReels)
			{
				sr.PrimeReel();
			}
			float dtime = Time.deltaTime;
			float elapsedTime = 0f;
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

		/// <summary>
		/// Returns the started coroutine so HandleSpinResult can yield on it.
		/// </summary>
		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		/// <summary>
		/// Reads the pending state before lifting suppression. With nothing pending, the loop then
		/// ends at once instead of waiting for the drained event.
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
		/// Stops the reels left to right, 0.3 seconds apart, each with its own column of symbol
		/// indices. reelsBySymbolIndex therefore needs at least one entry per reel. For five reels
		/// with no anticipation, the stops begin at 0, 0.3, 0.6, 0.9 and 1.2 seconds, and the
		/// method then waits until every reel has stopped.
		/// </summary>
		public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			int i = 0;
			while (i < slotReels.Length)
			{
				SlotReel sr = slotReels[i];
				// Before the reel at index 3 stops, plays a hit anticipation if the bonus will
				// occur, or a fail anticipation if bonus symbols landed in the middle reels.
				// Either one adds 2 seconds.
				if (i == 3)
				{
					Vector3 pos = ScreenUtils.GetReelsCenter().transform.position + Vector3.right * 333 - Vector3.up * 54;
					if (SubView.BonusWillOccur(spinResult))
					{
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
						yield return new WaitForSeconds(2f);
					}
					else if (SubView.BonusInMidReels(spinResult))
					{
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
						yield return new WaitForSeconds(2f);
					}
				}
				// Not yielded, so each reel's stop animation overlaps with the next reel's.
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SubView.SendStopAlert(i, reelsBySymbolIndex);
				yield return new WaitForSeconds(0.3f);
				i++;
			}
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}

		/// <summary>
		/// Checks once per frame, starting after the first frame, until no reel reports isSpinning.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion()
		{
			bool allReelsStopped = false;
			while (!allReelsStopped)
			{
				yield return null;
				allReelsStopped = true;
				int i = 0;
				while (i < slotReels.Length)
				{
					SlotReel sr = slotReels[i];
					if (sr.isSpinning)
					{
						allReelsStopped = false;
					}
					i++;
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
			yield return new WaitForSeconds(1f);
			RestartFreeSpins();
		}

		/// <summary>
		/// Sends the request with the count before it is decremented, then lowers the counter,
		/// updates the button and starts the reels, so the reels spin while the server answers.
		/// With 3 remaining, the request carries 3 and the button shows 2. The result callback
		/// stores the result on the subview and applies it to the saved SlotsState when there is
		/// one. It then continues the chain through HandleFreeSpinResult.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			string gameId = SubView.GameName();
			// A "Generic" subview sends the game manager's ID in place of its name.
			if (gameId == "Generic")
			{
				gameId = GameManager.GetInstance().GameID;
			}
			
			DotNetMobileServer.GetInstance().Slots_FreeSpin(gameId, requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(), delegate (ISpinResult spinResult)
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
				}, delegate
				{
				}, SubView.GameID);
			int spinsLeft;
			remainingFreeSpinCount = (spinsLeft = remainingFreeSpinCount - 1);
			UpdateRemainingFreeSpins(spinsLeft);
			Spin();
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary<string, string>
			{
				{
					"st2",
					SubView.GameID
				},
				{
					"v",
					"0"
				}
			});
		}

        /// <summary>
        /// Outside free-spin mode, this starts a batch: it locks the view, sets the count, disables
        /// the button in the free-spin colour, enters the mode and plays the intro effects. It then
        /// sends the first request, or ends at once if the count is 0 or less. Inside the mode, it
        /// only adds to the running count and shows "+ N MORE FREE SPINS". The running chain picks
        /// these up because HandleFreeSpinResult rereads the count.
        /// </summary>
        public IEnumerator Base_AccumulatedFreeSpinController_BeginFreeSpins(int freespins)
        {
            if (!IsFreeSpinMode())
            {
                EventManager.OnLockView(true);
                remainingFreeSpinCount = freespins;
                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
                UpdateRemainingFreeSpins(freespins);
                SetFreeSpinMode(true);
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
                SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);
                if (HasMultiplierPayout)
                {
                    yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPIN\nBONUS", GetFreeSpinPayoutValue(), 0.7f, 0.7f, 3.5f));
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
                remainingFreeSpinCount += freespins;
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+ " + freespins, "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
            }
        }

        /// <summary>
        /// Hides the progressive display for games that have one, then runs the shared start. This
        /// is the entry point that subclasses override.
        /// </summary>
        public virtual IEnumerator BeginFreeSpins(int freespins)
        {
            if(MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
            {
                MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
                MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
            }

            yield return base.StartCoroutine(this.Base_AccumulatedFreeSpinController_BeginFreeSpins(freespins));
        }

		/// <summary>
		/// Resumes a restored batch with the saved remaining count.
		/// </summary>
		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}

        /// <summary>
        /// Leaves the mode first, so the batch total is no longer added to. It switches the payline
        /// colour for generic-payline games, shows the batch total, then clears the total and the
        /// award list and exits the spin-complete handler's current state.
        /// </summary>
        public IEnumerator Base_AccumulatedFreeSpinController_EndFreeSpins()
        {
            SetFreeSpinMode(false);
            if (GameDataManager.UsingGenericPayline(SubView.GameID))
            {
                SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
            }

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4f));
            freeSpinWinTotal = 0;
            SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
            freeSpinsGiven = new List<int>();
            SubView.SpinCompleteHandler.ExitCurrentState();
        }

		public virtual IEnumerator EndFreeSpins()
		{
            yield return StartCoroutine(Base_AccumulatedFreeSpinController_EndFreeSpins());
        }

		/// <summary>
		/// Makes the button read "FREE SPINS" with the given count.
		/// </summary>
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
		}

		/// <summary>
		/// Repeats the clear, sound, doober and meter-step sequence once for each accumulated
		/// symbol, so a result with 2 symbols runs it twice. It is skipped when the component is
		/// missing, its count is -1, or there is no meter.
		/// </summary>
		public virtual IEnumerator FreeSpinAccumulation(ISpinResult spinResult)
		{
			yield return null;
			AccumulatedFreeSpinsSpinResult fsResult = spinResult.getComponent<AccumulatedFreeSpinsSpinResult>();
			if (fsResult != null && fsResult.AccumulatedSymbols != -1 && freeSpinAccumulator != null)
			{
				for (int i = 0; i < fsResult.AccumulatedSymbols; i++)
				{
					yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
					SubView.handleFreeSpinAccumulatedSound();
					yield return StartCoroutine(DisplayFreeSpinDoober(spinResult));
					yield return StartCoroutine(freeSpinAccumulator.Accumulate());
				}
			}
		}

		/// <summary>
		/// Waits 2.25 seconds only when the effect manager reports that it created the effect.
		/// </summary>
		public virtual IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
		{
			yield return null;
			if (SlotsEffectsManager.GetInstance().CreateFreeSpinDooberEffect(freeSpinAccumulator.gameObject, SubView.getAccumulatorSymbolObj(spinResult), SlotsSubView.subviewToMainOffset + new Vector3(-60f, -40f), SubView.GameID, popsicle))
			{
				yield return new WaitForSeconds(2.25f);
			}
		}

		/// <summary>
		/// Banner text shown when a batch starts. Subclasses override it for other multipliers.
		/// </summary>
		public virtual string GetFreeSpinPayoutValue()
		{
			return "3X PAYOUTS";
		}

		public virtual string GetFreeSpinMessage()
		{
			return "3X pays in FREE SPIN Bonus";
		}

		/// <summary>
		/// Logs a progressive or normal win for any positive payout, and records whether a blocking
		/// bonus is pending. It then waits for the one-second minimum: a result arriving 0.4
		/// seconds after spin start waits 0.6 seconds more. After stopping the reels, it drains the
		/// popup queue before showing results.
		/// </summary>
		public virtual IEnumerator HandleSpinResult(ISpinResult spinResult)
		{
			if (spinResult.TotalPayout > 0)
			{
				if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive), new Dictionary<string, string>
					{
						{
							"st2",
							SubView.GameID
						},
						{
							"v",
							spinResult.TotalPayout.ToString()
						}
					});
				}
				else
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), new Dictionary<string, string>
					{
						{
							"st2",
							SubView.GameID
						},
						{
							"v",
							spinResult.TotalPayout.ToString()
						}
					});
				}
			}
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);
			while (Time.time - spinStartTime < 1f)
			{
				yield return null;
			}
			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
			SubView.OnSpinComplete();
			if (spinResult.Common.ChallengeCompletedEvent != null)
			{
				Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);
			}
			yield return DrainSuppressionQueue();
			yield return StartCoroutine(DisplaySpinResults(spinResult));
		}

		/// <summary>
		/// After the full result display, requests the next spin while any remain. When none
		/// remain, it starts EndFreeSpins without waiting for it, waits 4 seconds, and then runs
		/// SpinResultHelper. A batch of 3 therefore sends three requests and ends after the third
		/// result.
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
				yield return new WaitForSeconds(4f);
				StartCoroutine(SpinResultHelper(spinResult));
			}
		}

		/// <summary>
		/// In free-spin mode, adds the payout to the batch total and resets the meter when it is
		/// full, before new symbols accumulate. Outside free-spin mode, and only with no blocking
		/// bonus, it re-enables the button and releases the message display. It then shows paylines
		/// for wins, handles bonus events and announces that the spin is complete.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (IsFreeSpinMode())
			{
				freeSpinWinTotal += spinResult.TotalPayout;
				// Resets the meter when it is full, for example at 10 of 10 before this spin's
				// symbols are added.
				if (freeSpinAccumulator != null && freeSpinAccumulator.CurrentAccumulation >= freeSpinAccumulator.AccumulationTotal)
				{
					freeSpinAccumulator.ResetAccumulation();
				}
			}
			yield return StartCoroutine(FreeSpinAccumulation(spinResult));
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
					// Shows the win in short number format, with 2 as the formatter's precision
					// argument.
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
		/// Walks the bonus components in order. For an accumulated free-spin component, a
		/// full-meter trigger records its award and wager and starts free spins. An instant trigger
		/// first highlights the bonus, flies a doober and fills the meter, then does the same. A
		/// triggered InstantFreeSpinsSpinResult records its award and starts spins without touching
		/// the meter. The award is appended before BeginFreeSpins, so the first request carries it.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
			yield return null;
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is AccumulatedFreeSpinsSpinResult)
				{
					AccumulatedFreeSpinsSpinResult fsComponent = (AccumulatedFreeSpinsSpinResult)component;
					if (fsComponent.FreeSpinsTriggerFromAccumulated != null)
					{
						freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerFromAccumulated.NumFreeSpins);
						requiredFreeSpinWager = fsComponent.FreeSpinsTriggerFromAccumulated.RequiredWager;
						yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerFromAccumulated.NumFreeSpins));
					}
					if (fsComponent.FreeSpinsTriggerInstant != null)
					{
						SubView.handleFreeSpinInstantSound();
						yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
						yield return new WaitForSeconds(0.6f);
						yield return StartCoroutine(DisplayFreeSpinDoober(spinResult));
						yield return StartCoroutine(freeSpinAccumulator.AccumulateAll());
						freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
						requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
						yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
					}
				}
				else if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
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
		/// Empty hooks for subclasses to override.
		/// </summary>
		public virtual void Enter()
		{
		}

		public virtual void Exit()
		{
		}

		public void Suspend()
		{
		}

		public void Resume()
		{
		}

		/// <summary>
		/// Starting autospin always reports false. The other autospin members do nothing or report
		/// false.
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

		/// <summary>
		/// Closes the meter's tray. It needs Activate to have found the meter.
		/// </summary>
		public void OnViewWillDisappear()
		{
			freeSpinAccumulator.CloseTray();
		}
	}
}
