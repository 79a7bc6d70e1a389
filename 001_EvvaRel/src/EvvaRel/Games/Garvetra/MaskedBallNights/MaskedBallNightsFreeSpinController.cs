/*
 * Runs the free-spin round for this slot game as a chain of coroutines. BeginFreeSpins turns
 * free-spin mode on and calls SendFreeSpinRequest, which asks the server for one spin and starts
 * the reels; when the result arrives, HandleFreeSpinResult takes over. It awaits HandleSpinResult
 * (minimum spin time, reel stop, release of held popups, DisplaySpinResults) and then either
 * requests the next spin or runs EndFreeSpins once the count reaches zero. remainingFreeSpinCount,
 * freeSpinsGiven and requiredFreeSpinWager are shared by every step and sent with each request,
 * and a retrigger found by HandleBonusResult re-enters BeginFreeSpins to count the extra spins up.
 * Initialize must run before Activate, which reads the subview it stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Framework;
using DorveRo.Analytics;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{

	public class MaskedBallNightsFreeSpinController : MonoBehaviour, ISpinController
	{
		protected const float MIN_SPIN_TIME = 1f;
		protected const float MIN_FREESPIN_TIME = .5f;
		protected const float MIN_AUTOSPIN_TIME = .5f;
		protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1f;
		protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1f;
		protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = .5f;
		protected const float MPF_SCALE_INTERVAL = 4.5f;
		protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2f;
		protected const float REEL_SPACING = 328f;
		protected const float REELS_X_OFFSET = -657f;
		protected const float REELS_Y_OFFSET = 626f;
		
		protected const string 		PAYLINE_KEY			= "payline";
		protected const string 		REEL_INDICIES_KEY	= "reelIndicies";
		protected const string 		WIN_AMOUNT_KEY		= "winAmount";
		
		protected const float 		SPIN_BUTTON_HIDING_X		= 160;
		protected const float 		SPIN_BUTTON_HIDING_Y 		= -150;
		protected const float 		SPIN_BUTTON_HIDING_Z		= -150;
		
		protected const float 		SPIN_BUTTON_VISIBLE_X		= -138;
		protected const float 		SPIN_BUTTON_VISIBLE_Y		= 85;
		protected const float 		SPIN_BUTTON_VISIBLE_Z 		= -150;
		
		protected const float		STRIP_BUTTON_HIDING_X		= 300;
		protected const float		STRIP_BUTTON_HIDING_Y		= 355;
		protected const float		STRIP_BUTTON_HIDING_Z		= -150;
		
		protected const float		STRIP_BUTTON_VISIBLE_X		= -20;
		protected const float		STRIP_BUTTON_VISIBLE_Y		= 355;
		protected const float		STRIP_BUTTON_VISIBLE_Z		= -150;

		protected const int WRONG_GAME_SPIN_THRESHOLD = 5;
		protected MaskedBallNightsSlotsSubView SubView;
		protected Popsicle popsicle;
		protected SpinButton spinButton;
		protected SlotReel[] slotReels;
		protected float spinStartTime;
		protected bool isSpinning;
		
		protected bool recoveringFreeSpinMode;
		protected bool freespinMode;
		protected bool willEnterBonusGame;
		/// <summary>
		/// Spins left in the round; decremented as each request is sent, so it already excludes the
		/// spin in flight.
		/// </summary>
		protected int remainingFreeSpinCount;
		/// <summary>
		/// Count the round will reach once a retrigger's roll-up finishes; SkipCoreography jumps
		/// straight to it, and each request resets it to zero.
		/// </summary>
		protected int updatedRemainingFreeSpins;
		protected int remainingAutoSpinCount;
		/// <summary>
		/// Wager sent with every free-spin request, taken from the recovered state or from the
		/// latest trigger.
		/// </summary>
		protected long requiredFreeSpinWager;
		/// <summary>
		/// Sum of payouts in the current round, seeded from the recovered state and cleared in
		/// EndFreeSpins.
		/// </summary>
		protected long freeSpinWinTotal;
		protected Material paylineMaterial;
		protected int resultIndex;
		protected int NUMBER_OF_PAYLINES = 30;
		/// <summary>
		/// Size of each awarded batch of free spins in award order; sent as an array with every
		/// request, extended on retrigger and replaced with an empty list when the round ends.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();
		protected float reelSpacing = REEL_SPACING;
		protected float reelsXOffset = REELS_X_OFFSET;
		protected float reelsYOffset = REELS_Y_OFFSET;

		protected static int static_RESUME_AUTOSPIN_COUNT = 0;

		/// <summary>
		/// Set by the SuppressionQueueDrained event and polled by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained;

		protected int wrongGameSpinCounter = 0;
		
		public float VariableReelStopTime { get; set; }
		
		public int freeSpinSymbolsAccumulated
		{
			get; private set;
		}
		
		/// <summary>
		/// Has no animation of its own: after one frame it schedules the restart of the restored
		/// round, which begins one second later.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			yield return null;
			this.StartCoroutine (WaitBeforeRestartingFreeSpins ());
		}
		
		/// <summary>
		/// Subscribes to the drained event and, when the first free-spin state entry still has
		/// spins left, restores the round's count, wager, batch list and winnings for
		/// PlayOpeningAnimation to resume; with no such entry the fields keep their defaults.
		/// </summary>
		public virtual void Initialize (SlotsSubView subview,DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SubView = (MaskedBallNightsSlotsSubView)subview;
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState [0].NumRemainingFreeSpins > 0)
			{
				this.remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				this.requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;

				foreach(int freeSpinBatchCount in slotsState.FreeSpinState[0].OriginalTotalFreeSpins)
				{
					this.freeSpinsGiven.Add(freeSpinBatchCount);
				}

				this.freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
				this.recoveringFreeSpinMode = true;
			}
		}

		private void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}
		
		public void Activate ()
		{
			this.slotReels = SubView.SlotReels;
			this.popsicle = SubView.GetPopsicle ();
			
			spinButton = SubView.spinButton;
		}
		
		/// <summary>
		/// Waits for the subview's payline cycle for this result; DisplaySpinResults calls it as
		/// its last step.
		/// </summary>
		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			yield return StartCoroutine (SubView.StartPaylineCycle (spinResult));
		}
		
		/// <summary>
		/// Enabling records the start time that HandleSpinResult measures MIN_SPIN_TIME from; the
		/// result argument is not used here.
		/// </summary>
		public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
		{	
			isSpinning = spinEnabled;
			
			if (spinEnabled)
				spinStartTime = Time.time;
		}
		
		public bool IsSpinning ()
		{
			return isSpinning;
		}

		public void SetNormalSpinButton()
		{
			SubView.spinButton.SetTypeText(string.Empty);
			SubView.spinButton.SetSpinText("SPIN");
			SubView.spinButton.SetAmount (SubView.GetSpinCost());
		}
		
		public void SpinButtonPressed ()
		{

		}
		
		/// <summary>
		/// Redraws the free-spin label with the current count; the button's enabled state is not
		/// changed here.
		/// </summary>
		public void DisableSpinButton ()
		{
			this.UpdateRemainingFreeSpins (remainingFreeSpinCount);
		}
		
		/// <summary>
		/// Cuts short the running presentation and moves the round to its next step. After a
		/// retrigger the stopped roll-up is finished at once: with 3 spins left and 5 won,
		/// RollUpSpinsRemaining has already raised the count to 8 and updatedRemainingFreeSpins is
		/// 8, so the label jumps to 8.
		/// </summary>
		public IEnumerator SkipCoreography ()
		{
			StopAllCoroutines ();
			yield return null;

			if (SubView.Retriggering)
			{
				StopCoroutine ("RollUpSpinsRemaining");
				this.remainingFreeSpinCount = this.updatedRemainingFreeSpins;
				this.UpdateRemainingFreeSpins (remainingFreeSpinCount);
			}

			// Outside free-spin mode the round is entered with updatedRemainingFreeSpins as its
			// count; inside it, the next spin is requested or, with none left, the round ends.
			if (!IsFreeSpinMode ()) {
				
				SubView.ToggleFreeSpins (true);
				StartCoroutine (BeginFreeSpins (updatedRemainingFreeSpins));
			} else if (remainingFreeSpinCount > 0) {
				SendFreeSpinRequest ();
			} else {
				StartCoroutine (EndFreeSpins ());
			}
		}
		
		/// <summary>
		/// Locks the view and holds back popups for the spin. StopAllCoroutines comes before the
		/// two StartCoroutine calls so the reel start and effect clear are not cancelled with the
		/// rest.
		/// </summary>
		public void Spin ()
		{
			SetSpinning(true, null);
			SubView.OnSpinStart();
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
			SlotsEventManager.OnSpinStart();
			EventManager.OnWagerStart();
			SubView.StopCoroutine("LoopIdleMessages");
			popsicle.SetMessage(this.GetFreeSpinMessage());
			StopAllCoroutines();
			StartCoroutine (this.SpinHelper ());
			StartCoroutine (SlotsEffectsManager.GetInstance ().coClearAllEffects ());
		}
		
		/// <summary>
		/// Waits for the payline cycle to be killed before starting every reel.
		/// </summary>
		private IEnumerator SpinHelper ()
		{
			++resultIndex;
			yield return StartCoroutine (SubView.coKillPaylineCycle ());
			
			foreach (SlotReel sr in slotReels){
				sr.Spin ();
			}
		}

		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		/// <summary>
		/// Releases popup suppression and waits until the held events are reported drained. The
		/// flag is seeded from the pending check first: with nothing pending it starts true and the
		/// wait ends at once instead of depending on the event.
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
		
		public IEnumerator StopSpin (int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			// Set before the subview's stop sequence so the value is in place while the reels
			// stop.
			VariableReelStopTime = .4f;
			yield return StartCoroutine (SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine (WaitForReelSpinCompletion());
		}
		
		/// <summary>
		/// Polls every reel each frame until none reports isSpinning; it always yields at least one
		/// frame, and with an empty reel array it ends after that frame.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion ()
		{
			bool allReelsStopped = false;
			
			while (!allReelsStopped)
			{
				yield return null;
				
				allReelsStopped = true;
				
				for(int i = 0; i < slotReels.Length; i++)
				{
					SlotReel sr = slotReels[i];
					
					if (sr.isSpinning)
						allReelsStopped = false;
				}
			}
		}

		public bool IsFreeSpinMode ()
		{
			return freespinMode;
		}

		public void SetFreeSpinMode (bool isFreeSpinMode)
		{
			freespinMode = isFreeSpinMode;
		}

		private IEnumerator WaitBeforeRestartingFreeSpins()
		{
			yield return new WaitForSeconds(1f);
			RestartFreeSpins ();
		}

		/// <summary>
		/// Requests one free spin, passing the wager, the count left before this spin and every
		/// batch size. The count is decremented and the reels started right after the request is
		/// issued; the success callback applies the result to the slots state and continues through
		/// HandleFreeSpinResult, while the failure callback does nothing.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			SubView.DisableSkip();
			SubView.Retriggering = false;
			// Reset per spin; only HandleBonusResult sets it again, from a retrigger in this
			// spin's result.
			this.updatedRemainingFreeSpins = 0;

			if (this.IsFreeSpinMode ())
			{
				StartCoroutine (updateTextBeforeFreeSpin ());
			}
			
			DotNetMobileServer.GetInstance ().Slots_FreeSpin ("Maskedballnights", requiredFreeSpinWager, remainingFreeSpinCount, this.freeSpinsGiven.ToArray (), (spinResult) => {
				if (spinResult.ShouldTriggerCommonEvents)
				{
					TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
				}

				SubView.mostRecentResult = spinResult;
				var slotsState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)SubView.metaData.GetState("SlotsState");
				if(slotsState != null)
				{
					slotsState.ApplySpinResult(spinResult);
				}
              
                StartCoroutine (HandleFreeSpinResult(spinResult));

				return;
			}, () => {

				return;
						

			},SubView.GameID);
			
			UpdateRemainingFreeSpins (--remainingFreeSpinCount);
			Spin ();

			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary < string, string > () {
				{ "st2", SubView.GameID },
				{ "v", "0" },
			});
			
		}
		
		private IEnumerator updateTextBeforeFreeSpin()
		{
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			yield return new WaitForSeconds (2.2f);
		}
		
		/// <summary>
		/// When not yet in free-spin mode, shows the count, turns the mode on, clears effects,
		/// waits a second and requests the first spin, or ends the round at once if the count is
		/// zero. In free-spin mode the awarded spins are added to the count by RollUpSpinsRemaining
		/// instead.
		/// </summary>
		public IEnumerator BeginFreeSpins (int freespins)
		{
			SubView.ClearPayLines(true);
			yield return StartCoroutine (SlotsEffectsManager.GetInstance ().coClearAllEffects ());

			if (!IsFreeSpinMode())
			{
				if (IsAutoSpinMode ())
				{
					StopAutoSpin (true);
				}
				
				EventManager.OnLockView (true);
				// Swaps the button's message name for the round; EndFreeSpins swaps it back to
				// SpinButtonPressed.
				spinButton.messageName = "CMSkipButtonPressed";
				remainingFreeSpinCount = freespins;
				spinButton.SetButtonEnabledWithColor (false, SpinButtonBase.COLOR_FREESPIN);
				UpdateRemainingFreeSpins (freespins);
				SetFreeSpinMode (true);
				popsicle.gameObject.SetActive(true);

				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				yield return new WaitForSeconds (1f);
					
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
				// Started by name so SkipCoreography can stop it with
				// StopCoroutine("RollUpSpinsRemaining"), which only finds coroutines started by
				// name.
				yield return StartCoroutine ("RollUpSpinsRemaining", freespins);
			}

			yield return null;
		}
		
		/// <summary>
		/// Recolours the button and begins the round with the restored count.
		/// </summary>
		private void RestartFreeSpins ()
		{
			SubView.spinButton.SetColor (SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine (BeginFreeSpins (remainingFreeSpinCount));	
		}
		
		/// <summary>
		/// Leaves the round: restores the normal button message, clears lines and effects, turns
		/// free-spin mode off and zeroes the round total and batch list before the handler exits
		/// its state.
		/// </summary>
		public IEnumerator EndFreeSpins ()
		{
			spinButton.messageName = "SpinButtonPressed";
			SubView.DisableSkip();
			SubView.ClearPayLines(true);
			yield return StartCoroutine (SlotsEffectsManager.GetInstance ().coClearAllEffects ());
			SubView.freeSpinBGCreated = false;
			SubView.wasInFreeSpinMode = true;
			SubView.freeSpinsCount = 0;

			GameManager.GetInstance().GetMetaData().GetState("SlotsState");
			
			yield return new WaitForSeconds(.2f);
			yield return StartCoroutine (SlotsEffectsManager.GetInstance ().coClearAllEffects ());

			popsicle.gameObject.SetActive(true);
			SetFreeSpinMode (false);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			freeSpinWinTotal = 0;

			// The idle loop is stopped, given a frame, then started again so a running loop is not
			// doubled.
			SubView.StopCoroutine("LoopIdleMessages");
			yield return null;
			SubView.StartCoroutine("LoopIdleMessages");

			this.freeSpinsGiven = new List<int>();
			SubView.ToggleFreeSpins (false);
			SubView.SpinCompleteHandler.ExitCurrentState ();
		}
		
		/// <summary>
		/// Shows the count as a FREE SPINS label and puts the text back at its fixed position each
		/// time.
		/// </summary>
		protected void UpdateRemainingFreeSpins (int remaining)
		{
			spinButton.SetTypeText ("FREE");
			spinButton.SetSpinText ("SPINS");
			spinButton.SetAmount (remaining);
			spinButton.spinText.transform.localPosition = new Vector3(-8,20,-2);
		}
		
		/// <summary>
		/// Adds freespins to remainingFreeSpinCount at once, then animates the label from the old
		/// to the new count over 0.12 seconds per spin, with a sound each time the shown number
		/// changes. For 3 left and 5 won the label climbs from 3 to 8 over 0.6 seconds; with 0 won
		/// the duration is 0, the loop is skipped and only the final sound and count are shown.
		/// </summary>
		private IEnumerator RollUpSpinsRemaining (int freespins)
		{
			float timeElapsed = 0f;
			float duration = .12f * freespins;
			int startingSpins = remainingFreeSpinCount;
			int spins = startingSpins;
			// Raised before the animation, so if the roll-up is stopped the count is already final
			// and only the label lags.
			remainingFreeSpinCount += freespins;
			int prevSpins = spins;
			
			while (timeElapsed < duration){
				spins = (int)Mathf.Lerp(startingSpins, remainingFreeSpinCount,  (float)timeElapsed / (float)duration);
				
				if (spins != prevSpins)
				{
					prevSpins = spins;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_FreeGameCountUp);
				}
				UpdateRemainingFreeSpins (spins);
				timeElapsed += Time.deltaTime;
				yield return null;
			}
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_FreeGameCountUp);
			UpdateRemainingFreeSpins (remainingFreeSpinCount);
		}
		
		public virtual string GetFreeSpinPayoutValue()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Text put in the popsicle by every Spin; subclasses can override it.
		/// </summary>
		public virtual string GetFreeSpinMessage()
		{
			return "FREE SPIN Bonus";
		}
		
		/// <summary>
		/// Logs a win, flags any blocking bonus and holds the reels until MIN_SPIN_TIME has passed
		/// since the spin started. A result arriving 0.3 seconds after Spin waits another 0.7
		/// seconds before the reels stop, and held popups are released before the result is shown.
		/// </summary>
		public IEnumerator HandleSpinResult (ISpinResult spinResult)
		{		
			if(spinResult.TotalPayout > 0)
			{
				if(MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive), new Dictionary < string, string > () {
						{ "st2", SubView.GameID },
						{ "v", spinResult.TotalPayout.ToString() },
					});
				}
				else
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), new Dictionary < string, string > () {
						{ "st2", SubView.GameID },
						{ "v", spinResult.TotalPayout.ToString() },
					});
				}
			}
			
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents (spinResult.BonusComponents);

			while ((Time.time - spinStartTime) < MIN_SPIN_TIME )
			{
				yield return null;
			}

			yield return StartCoroutine (this.StopSpin (spinResult.ReelsBySymbolIndex, spinResult));
			
			SubView.OnSpinComplete();

			if (spinResult.Common.ChallengeCompletedEvent != null)
			{
				System.Diagnostics.Trace.TraceInformation(
					"Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey +
					", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars +
					" Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
			}
			
			yield return DrainSuppressionQueue();

			yield return StartCoroutine (DisplaySpinResults (spinResult));
		}

		/// <summary>
		/// Continues the round after each result: while spins remain the next one is requested,
		/// otherwise the round ends.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult (ISpinResult spinResult)
		{
			yield return StartCoroutine (HandleSpinResult (spinResult));

			if (this.remainingFreeSpinCount > 0)
			{
				SendFreeSpinRequest ();
			}
			else
			{ 
				yield return StartCoroutine (EndFreeSpins ());
			}
		}
		
		/// <summary>
		/// In free-spin mode the button, popsicle and view stay locked; only outside it, and with
		/// no blocking bonus, are they released. After the bonus events, a win enables skip, is
		/// added to the round total in free-spin mode and is shown across all paylines before the
		/// payline cycle.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
			{
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();

				if(spinResult.TotalPayout == 0)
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
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents (spinResult));
			
			// ShowAllPayLines
			if(spinResult.TotalPayout > 0)
			{
				SubView.EnableSkip();
				if (IsFreeSpinMode ())
				{
					freeSpinWinTotal += spinResult.TotalPayout;
				}
				
				SubView.CalculateOffset();
				MaskedBallNightsSlotsSubView chinaView = SubView;
				// Run on the subview's coroutainer, so StopAllCoroutines on this behaviour does
				// not cancel it.
				yield return chinaView.coroutainer.StartCoroutine (chinaView.ShowAllPaylineWin (spinResult));
			}
	
			yield return StartCoroutine (this.SpinResultHelper (spinResult));
			SlotsEventManager.OnSpinComplete(spinResult);
		}

		/// <summary>
		/// For each triggered instant free-spin award, marks a retrigger when already in free-spin
		/// mode, records the batch and its wager, sets the target count and hands the award to
		/// BeginFreeSpins. With 3 left and 5 awarded, updatedRemainingFreeSpins becomes 8 and
		/// BeginFreeSpins(5) rolls the label up to 8.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
			yield return null;
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					if (IsFreeSpinMode())
					{
						SubView.Retriggering = true;
					}
				
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
					yield return new WaitForSeconds(.6f);

					freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
					requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
					this.updatedRemainingFreeSpins = this.remainingFreeSpinCount + fsComponent.FreeSpinsTriggerInstant.NumFreeSpins;

					SubView.DisableSkip();
					SubView.ToggleFreeSpins(true);
					yield return StartCoroutine (BeginFreeSpins (fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
				}
			}	
		}

		/// <summary>
		/// State hooks that do no work in this controller.
		/// </summary>
		public void Enter ()
		{
		}
		
		public void Exit ()
		{
		}

		public void Suspend ()
		{
		}

		public void Resume ()
		{
		}

		/// <summary>
		/// Auto-spin is not supported here: this and the auto-spin members below report false or do
		/// nothing, so the auto-spin branch in BeginFreeSpins is never taken.
		/// </summary>
		public bool TryStartAutoSpin(int autospins) {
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
		
		public bool WillExitAutoSpinMode ()
		{
			return false;
		}
		
		public void OnViewWillDisappear()
		{
		
		}
	}
}
