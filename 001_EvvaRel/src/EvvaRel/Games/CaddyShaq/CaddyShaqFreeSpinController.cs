/*
 * Runs the free-spin mode of a slot game, mostly as a chain of coroutines. BeginFreeSpins sets up
 * the mode and calls SendFreeSpinRequest. That method asks the server for one spin and starts the
 * reels. The server callback runs HandleFreeSpinResult, which stops the reels, shows wins and
 * bonuses, and then either requests the next spin or runs EndFreeSpins. Free spins come in three
 * ways: Initialize stores an interrupted session that PlayOpeningAnimation or Enter restarts,
 * HandleBonusResult finds a triggered bonus, and TriggerFreeSpinsFromSkip handles a skipped bonus.
 * Shared fields carry the remaining count, the wager, the running win total and the list of
 * granted batches from one spin to the next. The autospin members are empty and report false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Framework;
using DorveRo.Analytics;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models;
using EvvaRel.Audio;

namespace EvvaRel.Games.CaddyShaq
{
	public class CaddyShaqFreeSpinController : MonoBehaviour, ISpinController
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

		protected CaddyShaqSlotsSubView SubView;

		protected Popsicle popsicle;

		protected SpinButton spinButton;

		protected SlotReel[] slotReels;

		protected float spinStartTime;

		/// <summary>
		/// Set by SetPauseForShaqSpins; while true, HandleFreeSpinResult waits before it requests
		/// another spin.
		/// </summary>
		protected bool isPausedForShaqSpin;

		protected bool isSpinning;

		/// <summary>
		/// Set by Initialize when the server state shows free spins still left from an earlier
		/// session.
		/// </summary>
		protected bool recoveringFreeSpinMode;

		protected bool freespinMode;

		protected bool willEnterBonusGame;

		/// <summary>
		/// Goes down by one for each request in SendFreeSpinRequest, and up when a retrigger
		/// arrives during free spins.
		/// </summary>
		protected int remainingFreeSpinCount;

		protected int remainingAutoSpinCount;

		/// <summary>
		/// Wager sent with every free-spin request; it comes from the recovered state, a bonus
		/// trigger or a skipped-bonus response.
		/// </summary>
		protected long requiredFreeSpinWager;

		/// <summary>
		/// Sum of the payouts of the spins in the current free-spin session; DisplaySpinResults
		/// adds to it and EndFreeSpins shows it and then resets it to zero.
		/// </summary>
		protected long freeSpinWinTotal;

		protected Material paylineMaterial;

		protected static int static_RESUME_AUTOSPIN_COUNT = 0;

		/// <summary>
		/// Goes up by one at the start of each spin in SpinHelper.
		/// </summary>
		protected int resultIndex;

		protected int NUMBER_OF_PAYLINES = 30;

		/// <summary>
		/// Spin counts of each free-spin batch granted in this session, sent with every request and
		/// cleared in EndFreeSpins.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();

		/// <summary>
		/// Set by the drained event, and read by the wait loop in DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained;

		protected float reelSpacing = REEL_SPACING;

		protected float reelsXOffset = REELS_X_OFFSET;

		protected float reelsYOffset = REELS_Y_OFFSET;

		protected int wrongGameSpinCounter;

		/// <summary>
		/// Created at the first BeginFreeSpins of a session with the credit balance at that time,
		/// and set to null in EndFreeSpins so the next session takes a new snapshot.
		/// </summary>
		private DisplayTotalCalculator _displayCalculator;

		public float VariableReelStopTime { get; set; }

		public int freeSpinSymbolsAccumulated { get; private set; }

		/// <summary>
		/// When true, the next Enter call clears it and restarts free spins after the Shaq stack
		/// sequence has finished.
		/// </summary>
		public bool recovering;

		/// <summary>
		/// Waits one frame, then restarts free spins after a further one-second delay, using the
		/// count that Initialize recovered.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			yield return null;
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		/// <summary>
		/// The subscription is needed: DrainSuppressionQueueHelper only leaves its loop once
		/// OnSuppressionQueueDrained sets the flag. Only the first entry of FreeSpinState is read,
		/// and only when it still has spins left.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SubView = (CaddyShaqSlotsSubView)subview;
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
			{
				remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
				recoveringFreeSpinMode = true;
			}
		}

		private void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

		/// <summary>
		/// Caches the reels, the popsicle and the spin button from the subview; later methods use
		/// these fields directly, so Activate has to run before any spin.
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
		/// The start time is recorded so that HandleSpinResult can make each spin last at least one
		/// second before the reels stop.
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
			SlotsEventManager.OnSpinButtonPressed();
		}

		/// <summary>
		/// Locks the view and suppresses popups for the whole spin; DisplaySpinResults and
		/// DrainSuppressionQueueHelper release them later. The idle-message loop stops here and
		/// starts again only after a spin with no win outside free spins.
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
		/// Active reels are primed first, then spun after about half a second counted frame by
		/// frame; inactive reels are skipped in both passes.
		/// </summary>
		private IEnumerator SpinHelper()
		{
			resultIndex++;
			yield return StartCoroutine(SubView.coKillPaylineCycle());
			SlotReel[] reels = slotReels;
			for (int i = 0; i < reels.Length; i++)
			{
				SlotReel sr = reels[i];
				if (sr.gameObject.activeSelf)
				{
					sr.PrimeReel();
				}
			}
			float dtime = Time.deltaTime;
			float elapsedTime = 0f;
			// Summing deltaTime rather than using WaitForSeconds means the wait ends on the first
			// frame where the total passes 0.5 seconds.
			while (elapsedTime <= 0.5f)
			{
				yield return null;
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}
			reels = slotReels;
			foreach (SlotReel sr in reels)
			{
				if (sr.gameObject.activeSelf)
				{
					sr.Spin();
				}
			}
		}

		/// <summary>
		/// Returns the coroutine so callers can yield on it until suppressed events have been
		/// handled.
		/// </summary>
		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		protected IEnumerator DrainSuppressionQueueHelper()
		{
			// If nothing is pending the flag starts true and the loop below exits at once;
			// otherwise it waits for the drained event after popups are released.
			suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
			EventManager.OnSuppressPopup(false);
			while (!suppressionQueueDrained)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Stops the reels left to right, 0.3 seconds apart, and plays anticipation on a reel once
		/// two earlier reels have shown a bonus card. For example, if reels 0 and 1 each show one,
		/// then bonusSymbols is 2 before reel 2, so reel 2 gets a hit or fail effect (hit if it
		/// also has a bonus card) and a 2-second pause before it stops.
		/// </summary>
		public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			int bonusSymbols = 0;
			int bonusInReel = 0;
			for (int i = 0; i < slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];
				for (int j = 0; j < SubView.getVisibleSymbolsPerReel(); j++)
				{
					// Only the visible rows are checked, and one bonus card is enough to count the
					// reel once.
					if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
					{
						bonusInReel = 1;
						break;
					}
				}
				if (bonusSymbols > 1)
				{
					Vector3 pos = sr.transform.position + Vector3.up * (SubView.SymbolHeight() * 2f);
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
					yield return new WaitForSeconds(2f);
				}
				// The current reel's bonus is added after its anticipation check, so a reel only
				// affects the reels after it.
				bonusSymbols += bonusInReel;
				bonusInReel = 0;
				if (sr.gameObject.activeSelf)
				{
					StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				}
				SubView.SendStopAlert(i, reelsBySymbolIndex);
				yield return new WaitForSeconds(0.3f);
			}
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}

		/// <summary>
		/// Checks every reel each frame, always yields at least one frame, and ends once no reel
		/// reports that it is spinning.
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

		/// <summary>
		/// Leaving free-spin mode also makes the spin-complete handler exit its current state.
		/// </summary>
		public void SetFreeSpinMode(bool isFreeSpinMode)
		{
			freespinMode = isFreeSpinMode;
			if (!isFreeSpinMode)
			{
				SubView.SpinCompleteHandler.ExitCurrentState();
			}
		}

		private IEnumerator WaitBeforeRestartingFreeSpins()
		{
			yield return new WaitForSeconds(1f);
			RestartFreeSpins();
		}

		/// <summary>
		/// The request carries the count from before the decrement, for example 3; the field and
		/// button then show 2. The reels start spinning at once, before the server replies, and the
		/// callback applies the result to the stored slots state and continues with
		/// HandleFreeSpinResult. The failure callback does nothing.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			int spinsLeft;
			if (IsFreeSpinMode())
			{
				StartCoroutine(updateTextBeforeFreeSpin());
			}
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
			// When this reaches zero, the HandleFreeSpinResult that follows ends the session
			// instead of sending another request.
			remainingFreeSpinCount = (spinsLeft = remainingFreeSpinCount - 1);
			UpdateRemainingFreeSpins(spinsLeft);
			Spin();
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary<string, string>
			{
				{ "st2", SubView.GameID },
				{ "v", "0" }
			});
		}

		/// <summary>
		/// Raises the subview's free-spin counter only after clearing effects and a 2.2-second
		/// pause, so the counter changes after the spin has already started.
		/// </summary>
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

		/// <summary>
		/// On first entry this locks the view, switches the button to free-spin colour and count,
		/// darkens the background, and sends the first request (or ends at once if the count is
		/// zero). When already in free-spin mode it is a retrigger: the spins are added to the
		/// remaining count and a "+N MORE FREE SPINS" message is shown.
		/// </summary>
		public IEnumerator BeginFreeSpins(int freespins)
		{
			if (_displayCalculator == null)
			{
				Trace.TraceInformation("Creating Display Calculator");
				string gameName = SubView.GameName();
				long currentCredits = (long)PlayerProgressManager.GetInstance().creditsBalance;
				Trace.TraceInformation("PLAYER CREDITS :: {0}", currentCredits);
				_displayCalculator = new DisplayTotalCalculator(currentCredits, gameName);
			}
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_freespin_musicLoop, 1f, 0f, true, true, null, null);
			SubView.ClearPayLines(true);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			if (!IsFreeSpinMode())
			{
				// IsAutoSpinMode here always returns false, so this branch does not run in this
				// class.
				if (IsAutoSpinMode())
				{
					StopAutoSpin(true);
				}
				EventManager.OnLockView(true);
				remainingFreeSpinCount = freespins;
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
				UpdateRemainingFreeSpins(freespins);
				SetFreeSpinMode(true);
				popsicle.gameObject.SetActive(false);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_freespin_lasers, 0.5f, 0f, false, true, null, null);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_freespin_musicLoop, 0.5f, 0f, false, true, null, null);
				SubView.TurnFreeSpinEffects(true);
				if (SubView.backGround != null)
				{
					float darken = 1f;
					// Darkening goes down by 0.2 per second, so going from 1.0 to 0.6 takes about
					// two seconds, one step per frame.
					while (darken > 0.6f)
					{
						darken -= 0.4f * Time.deltaTime / 2f;
						tk2dSprite s = SubView.backGround.GetComponent<tk2dSprite>();
						s.color = new Color(darken, darken, darken, 1f);
						yield return null;
					}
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
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins, "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
			}
			yield return null;
		}

		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}

		/// <summary>
		/// Resets the session in a set order. First it runs any pending level change, resets
		/// subview flags and brightens the background. Then it shows the total win, turns effects
		/// off and clears the win total and granted batches. It leaves free-spin mode last, which
		/// also ends the spin-complete handler's state.
		/// </summary>
		public IEnumerator EndFreeSpins()
		{
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.caddyshaq_freespin_musicLoop);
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
			GameManager.GetInstance().GetMetaData().GetState("SlotsState");
			GameObject transRootGO = new GameObject();
			transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
			transRootGO.transform.localPosition = Vector3.zero;
			if (SubView.backGround != null)
			{
				float darken = 0.6f;
				// Brightening goes up by 2.0 per second and is capped at 1, so going from 0.6 to
				// 1.0 takes about 0.2 seconds.
				while (darken < 1f)
				{
					darken += 0.4f * Time.deltaTime / 0.2f;
					darken = Mathf.Min(darken, 1f);
					tk2dSprite s = SubView.backGround.GetComponent<tk2dSprite>();
					s.color = new Color(darken, darken, darken, 1f);
					yield return null;
				}
			}
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.caddyshaq_freespin_lasers);
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.caddyshaq_freespin_musicLoop);
			long displayValue = freeSpinWinTotal;
			Trace.TraceInformation("DISPLAY VALUE :: {0}", displayValue);
			if (_displayCalculator != null)
			{
				long creditsBalance = (long)PlayerProgressManager.GetInstance().creditsBalance;
				Trace.TraceInformation("Consuming Display Calculator");
				displayValue = _displayCalculator.GetDisplayValue(creditsBalance);
				Trace.TraceInformation("PLAYER CREDITS :: {0}", creditsBalance);
				Trace.TraceInformation("DISPLAY VALUE NOW IS :: {0}", displayValue);
				_displayCalculator = null;
			}
			SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.gameName = SubView.GameName();
			// The second argument reads the resume-autospin counter of SlotsSpinController, not
			// the static field declared in this class.
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4f));
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			StartCoroutine(TurnFXOff());
			popsicle.gameObject.SetActive(true);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			freeSpinWinTotal = 0L;
			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
			freeSpinsGiven.Clear();
			SetFreeSpinMode(false);
		}

		/// <summary>
		/// Turns particle emission back on under the regular-effects object at once, but turns the
		/// free-spin effects off only 3.2 seconds later.
		/// </summary>
		private IEnumerator TurnFXOff()
		{
			ParticleSystem[] parSysCmpnts = SubView.mpf.transform.Find("CaddyShaqRegularEffects").gameObject.transform.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < parSysCmpnts.Length; i++)
			{
				ParticleSystem.EmissionModule em = parSysCmpnts[i].emission;
				em.enabled = true;
			}
			yield return new WaitForSeconds(3.2f);
			SubView.TurnFreeSpinEffects(false);
		}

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

		/// <summary>
		/// The order matters: analytics, the blocking-bonus check, the one-second minimum spin
		/// time, the staggered reel stop, releasing suppressed popups and waiting for them to
		/// drain, and only then showing results. The progressive event is used instead of the plain
		/// win event when the progressive is qualified.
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
			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
			SubView.OnSpinComplete();
			if (spinResult.Common.ChallengeCompletedEvent != null)
			{
				Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
			}
			yield return DrainSuppressionQueue();
			yield return StartCoroutine(DisplaySpinResults(spinResult));
		}

		/// <summary>
		/// Pausing stops the free-spin music loop and resuming starts it again in a loop;
		/// HandleFreeSpinResult checks the flag every half second.
		/// </summary>
		public void SetPauseForShaqSpins(bool pause)
		{
			if (pause)
			{
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.caddyshaq_freespin_musicLoop);
			}
			else
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_freespin_musicLoop, 1f, 0f, true, true, null, null);
			}
			isPausedForShaqSpin = pause;
		}

		protected virtual IEnumerator WaitForSubviewToClearStartSpin()
		{
			yield return StartCoroutine(SubView.CoEndShaqStaqAnimSeq());
		}

		/// <summary>
		/// Each result either sends the next request, which keeps the chain going, or ends the
		/// session. In that case EndFreeSpins runs alongside, and SpinResultHelper starts four
		/// seconds later without waiting for the end sequence to finish.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
			yield return StartCoroutine(HandleSpinResult(spinResult));
			EventManager.OnUpdateChipDisplay(true, true);
			while (isPausedForShaqSpin)
			{
				yield return new WaitForSeconds(0.5f);
			}
			yield return StartCoroutine(WaitForSubviewToClearStartSpin());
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
		/// In free-spin mode the payout is only added to the session total: the spin button and
		/// popsicle stay locked, and the view also stays locked while a blocking bonus is in
		/// progress. Paylines are shown only for a win, and then bonus events are handled before
		/// the spin-complete event fires.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (IsFreeSpinMode())
			{
				freeSpinWinTotal += spinResult.TotalPayout;
			}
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
		/// Each triggered instant free-spin component records its batch size and wager, and then
		/// runs BeginFreeSpins to the end before the next component is checked.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
			yield return null;
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)(object)component).HasTriggered())
				{
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)(object)component;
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
		/// Sets up free spins from a skipped-bonus response in the same way as an instant trigger,
		/// without the highlight sequence.
		/// </summary>
		public IEnumerator TriggerFreeSpinsFromSkip(SkippedGolfBonusResponse response)
		{
			freeSpinsGiven.Add(response.NumFreeSpins);
			requiredFreeSpinWager = response.RequiredWager;
			yield return StartCoroutine(BeginFreeSpins(response.NumFreeSpins));
		}

		private IEnumerator RecoverFSFromShaqStack()
		{
			yield return StartCoroutine(WaitForSubviewToClearStartSpin());
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		/// <summary>
		/// Only does work when the recovering flag was set; the flag is cleared first so that a
		/// second Enter does not restart free spins again.
		/// </summary>
		public void Enter()
		{
			if (recovering)
			{
				recovering = false;
				StartCoroutine(RecoverFSFromShaqStack());
			}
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
		/// Autospin is not supported by this controller: these interface members return false or do
		/// nothing.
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
