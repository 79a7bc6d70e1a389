/*
 * Runs a slot game's free-spin bonus: it enters free-spin mode, asks the server for each free
 * spin, animates the reels spinning and stopping, shows each result and ends the batch with a
 * summary and a game-over dialog. A batch starts from HandleBonusResult, or after a restore from
 * Initialize plus PlayOpeningAnimation, and both lead to BeginFreeSpins and then
 * SendFreeSpinRequest. The server callback starts HandleFreeSpinResult, which runs
 * HandleSpinResult, StopSpin and DisplaySpinResults, then either sends the next request or calls
 * EndFreeSpins. The methods share remainingFreeSpinCount, freeSpinsGiven, requiredFreeSpinWager
 * and freeSpinWinTotal, and Activate must run before any spin because it fills in the reels,
 * popsicle, spin button and accumulator. The auto-spin and lifecycle members of the interface do
 * nothing or return false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Segmentation;
using UnityEngine;

namespace EvvaRel.Games.Atw
{
	public class AtwFreeSpinController : MonoBehaviour, ISpinController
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

		protected int NUMBER_OF_PAYLINES = 30;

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

		protected float reelSpacing = 328f;

		protected float reelsXOffset = -657f;

		protected float reelsYOffset = 626f;

		/// <summary>
		/// Sizes of the free-spin batches granted so far, sent with every free-spin request; filled
		/// from saved state or trigger components and replaced with an empty list when a batch
		/// ends.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();

		protected SlotsSubView SubView;

		protected Popsicle popsicle;

		protected SpinButtonBase spinButton;

		protected SlotReel[] slotReels;

		protected AtwTravelAccumulator accumulator;

		/// <summary>
		/// Set by SetSpinning(true); HandleSpinResult waits until one second has passed since this
		/// time before stopping the reels.
		/// </summary>
		protected float spinStartTime;

		protected bool isSpinning;

		protected bool recoveringFreeSpinMode;

		protected bool freespinMode;

		protected bool willEnterBonusGame;

		/// <summary>
		/// Decremented in SendFreeSpinRequest before the result arrives; when it is 0 after a
		/// result has played out, the batch ends.
		/// </summary>
		protected int remainingFreeSpinCount;

		protected int remainingAutoSpinCount;

		protected long requiredFreeSpinWager;

		/// <summary>
		/// Summed from each payout while in free-spin mode, starts from AmountWonInBatchSoFar on
		/// restore, is reported in EndFreeSpins and then reset to 0.
		/// </summary>
		protected long freeSpinWinTotal;

		protected Material paylineMaterial;

		public int freeSpinSymbolsAccumulated{ get; private set;}

		protected int resultIndex;

		/// <summary>
		/// Set by the SuppressionQueueDrained event and polled by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained;

		protected int wrongGameSpinCounter;

		public float VariableReelStopTime { get; set; }

		/// <summary>
		/// Waits one frame, then schedules RestartFreeSpins one second later, which replays
		/// BeginFreeSpins with the count restored by Initialize.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			yield return null;
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		/// <summary>
		/// Only the first FreeSpinState entry is read; for example NumRemainingFreeSpins 4 with
		/// RequiredWager 500 resumes a batch of 4 spins at wager 500. freeSpinSymbolsAccumulated is
		/// set to -1 when the state has no accumulator component.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SubView = subview;
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length != 0)
			{
				remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
				freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
				recoveringFreeSpinMode = true;
			}
			if(slotsState.getComponent<AccumulatedFreeSpinsStateModel>() != null)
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
		/// Must run before Spin, BeginFreeSpins or StopSpin, since those read the fields filled in
		/// here.
		/// </summary>
		public void Activate()
		{
			slotReels = SubView.SlotReels;
			popsicle = SubView.GetPopsicle();
			spinButton = SubView.spinButton;
			accumulator = SubView.GetComponent<GameSidebarController>().GetSideItem<AtwTravelAccumulator>();
		}

		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			yield return null;
		}

		/// <summary>
		/// Only enabling records the start time; disabling leaves spinStartTime as it was.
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
		/// The view lock and the popup suppression set here are lifted later, popups in
		/// DrainSuppressionQueueHelper and the view in DisplaySpinResults, and only outside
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
			popsicle.SetMessage(GetFreeSpinMessage());
			StartCoroutine(SpinHelper());
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		}

		/// <summary>
		/// Clears any running payline cycle, primes every reel, waits while elapsed time is 0.5 s
		/// or less, then starts all reels, so the reels begin turning just over half a second after
		/// the spin starts.
		/// </summary>
		public IEnumerator SpinHelper()
		{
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

		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		/// <summary>
		/// Reads the pending state first, so when nothing is queued the loop ends at once;
		/// otherwise it lifts popup suppression so the queued popups can show and waits for the
		/// drained event.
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
		/// Stops reels left to right, 0.3 s apart, giving reel i column i of reelsBySymbolIndex, so
		/// that array needs at least one entry per reel; with 5 reels the last stop starts 1.2 s
		/// after the first, and the method then waits for all of them to settle.
		/// </summary>
		public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			for (int i = 0; i < slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SubView.SendStopAlert(i, reelsBySymbolIndex);
				yield return new WaitForSeconds(0.3f);
			}
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}

		/// <summary>
		/// Checks every reel each frame, and always at least once after one frame, until none
		/// reports isSpinning.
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
			yield return new WaitForSeconds(1f);
			RestartFreeSpins();
		}

		/// <summary>
		/// The request carries the count from before the decrement: with 3 left the server gets 3
		/// and the button shows 2. The spin animation starts right away without waiting for the
		/// response; the callback stores the result, applies it to the SlotsState metadata when
		/// present and starts HandleFreeSpinResult. The failure callback is empty.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(), delegate(ISpinResult spinResult)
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
			remainingFreeSpinCount--;
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
			Spin();
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary<string, string>
			{
				{ "st2", SubView.GameID },
				{ "v", "0" }
			});
		}

		/// <summary>
		/// On the first trigger it locks the view and popsicle, sets the count, shows the bonus
		/// banner and sends the first request, or ends the batch at once when 0 spins were given.
		/// On a retrigger it only adds to the count, for example 2 left plus 5 gives 7, and the
		/// running loop carries on with them.
		/// </summary>
		public virtual IEnumerator BeginFreeSpins(int freespins)
		{
			if (!IsFreeSpinMode())
			{
				System.Diagnostics.Trace.TraceInformation("ATW FREE SPINS");
				EventManager.OnLockView(true);
				popsicle.Lock();
				remainingFreeSpinCount = freespins;
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
				UpdateRemainingFreeSpins(freespins);
				SetFreeSpinMode(true);
				StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPIN\nBONUS", GetFreeSpinPayoutValue()));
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
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+ " + freespins, "MORE FREE SPINS"));
			}
		}

		/// <summary>
		/// freespinMode is not set by Initialize, so after a restore BeginFreeSpins takes its
		/// first-trigger path with the restored count.
		/// </summary>
		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}

		/// <summary>
		/// Needs SubView to be an AtwSlotsSubView. Analytics report freeSpinWinTotal before the
		/// result screen shows it, and only after that are the mode, the total and the batch list
		/// reset.
		/// </summary>
		public virtual IEnumerator EndFreeSpins()
		{
			System.Diagnostics.Trace.TraceInformation("ATW END FREE SPINS");
			StartCoroutine(((AtwSlotsSubView)SubView).DisableParticleSystem(((AtwSlotsSubView)SubView).GetParticleSystemForLocation(((AtwSlotsSubView)SubView).currentLocation)));
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Games_BonusGameComplete), new Dictionary<string, string>
			{
				{ "st1", "Games" },
				{ "st2", SubView.GameID },
				{ "st3", "Atw_HogBonus" },
				{ "n", "paid" },
				{ "v", freeSpinWinTotal.ToString() }
			});
			Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.BonusGameCompleted, new Dictionary<string, object>
			{
				{ "game", SubView.GameID },
				{ "bonusGame", "Atw_HogBonus" },
				{ "chips", freeSpinWinTotal }
			});
			if (GameDataManager.UsingGenericPayline(SubView.GameID))
			{
				SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
			}
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0));
			SetFreeSpinMode(false);
			freeSpinWinTotal = 0L;
			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
			freeSpinsGiven = new List<int>();
			StartCoroutine(SubView.GetComponent<AtwSlotsSubView>().ShowGameOverDialog());
		}

		/// <summary>
		/// Hands control back by exiting the spin-complete handler's current state.
		/// </summary>
		public void GameOverTapped()
		{
			SubView.SpinCompleteHandler.ExitCurrentState();
		}

		/// <summary>
		/// Shows the button as "FREE SPINS" with the count; SetNormalSpinButton puts the paid-spin
		/// text and cost back.
		/// </summary>
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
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
		/// Logs any win, records whether a blocking bonus is pending, holds until the spin has
		/// lasted one second so a fast reply still shows the reels turning, and only then stops the
		/// reels. Queued popups are drained before the results are shown.
		/// </summary>
		public IEnumerator HandleSpinResult(ISpinResult spinResult)
		{
			if (spinResult.TotalPayout > 0)
			{
				if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive), new Dictionary<string, string>
					{
						{ "st2", SubView.GameID },
						{ "v", spinResult.TotalPayout.ToString() }
					});
				}
				else
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), new Dictionary<string, string>
					{
						{ "st2", SubView.GameID },
						{ "v", spinResult.TotalPayout.ToString() }
					});
				}
			}
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);
			while (Time.time - spinStartTime < 1f)
			{
				yield return null;
			}
			// The quest's symbols go on the reels and fly to its meter as on a paid spin (SlotsSpinController): a milestone
			// reached on a free spin queues its completion dialog behind the meter, which DrainSuppressionQueue waits on.
			yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsQuestController.coHandleGameResult());
			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
			SubView.OnSpinComplete();
			yield return StartCoroutine(SlotsMetaControllers.GetInstance().SlotsQuestController.coProcessSymbolCollection());
			if (spinResult.Common.ChallengeCompletedEvent != null)
			{
				System.Diagnostics.Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);
			}
			yield return DrainSuppressionQueue();
			yield return StartCoroutine(DisplaySpinResults(spinResult));
		}

		/// <summary>
		/// The count is checked only after the whole result has played out, so spins added through
		/// BeginFreeSpins before this point keep the loop going. At the end EndFreeSpins runs
		/// alongside a 4 s wait that comes before SpinResultHelper.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
			yield return StartCoroutine(HandleSpinResult(spinResult));
			EventManager.OnUpdateChipDisplay(true);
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
		/// Needs spinResult to be a SpinResult; nothing happens unless symbols were collected and
		/// an accumulator side item was found in Activate.
		/// </summary>
		public IEnumerator Accumulate(ISpinResult spinResult)
		{
			yield return null;
			int accumulatedSymbols = ((SpinResult)spinResult).BonusAccumulatedSymbols;
			if (accumulatedSymbols > 0 && accumulator != null)
			{
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				yield return StartCoroutine(DisplayFreeSpinDoober(spinResult));
				((AtwSlotsSubView)SubView).Accumulate();
			}
		}

		/// <summary>
		/// The wait is a fixed 3 s whatever the bundle load takes. In the callback index 0 is taken
		/// as the doober and index 1 as the burst, following the order of the requested names, and
		/// one doober flies from each bonus symbol to the accumulator.
		/// </summary>
		public virtual IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
		{
			yield return null;
			AssetBundleManager.GetAssetsFromBundle(ConfigManager.Config.GetBundleForGame("Atw"), new List<string>
			{
				"prefabs/Slots/Accumulators/DooberATW",
				"prefabs/Slots/Accumulators/RoundelBurstATW"
			}, delegate(List<GameObject> prefabs)
			{
				List<GameObject> bonusSymbol = ((AtwSlotsSubView)SubView).getBonusSymbol(spinResult);
				foreach (GameObject symbolObject in bonusSymbol)
				{
					GameObject doober = UnityEngine.Object.Instantiate(prefabs[0], Vector3.zero, prefabs[0].transform.rotation);
					StartCoroutine(((AtwSlotsSubView)SubView).CreateDoober(doober, prefabs[1], symbolObject.gameObject.transform, accumulator.gameObject.transform.position));
				}
			});
			yield return new WaitForSeconds(3f);
		}

		/// <summary>
		/// During free spins the button, popsicle and view stay locked, because the unlock branch
		/// runs only outside free-spin mode and when no blocking bonus is pending. Spinning is
		/// cleared before paylines and bonus events play.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (IsFreeSpinMode())
			{
				freeSpinWinTotal += spinResult.TotalPayout;
			}
			yield return StartCoroutine(Accumulate(spinResult));
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
			{
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();
				if (spinResult.TotalPayout == 0L)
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
		/// Each trigger found adds its batch size and wager and waits for BeginFreeSpins in order;
		/// BeginFreeSpins turns the mode on before its first yield, so a second trigger in the same
		/// result takes the retrigger path.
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
				}
				else
				{
					// Skips any component that is neither an accumulated trigger nor an instant
					// trigger that has fired; an instant trigger first plays its sound and
					// highlights and pauses 0.6 s.
					if (!(component is InstantFreeSpinsSpinResult) || !((SlotsBonusComponent)component).HasTriggered())
					{
						continue;
					}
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
		/// This controller runs no auto-spins, so every request is refused.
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
	}
}
