/*
 * Runs this slot game's free-spin mode, from the bonus trigger through each server-backed free
 * spin to the closing total. A triggered instant free-spin component in HandleBonusResult records
 * the spins given and the required wager, then calls BeginFreeSpins. BeginFreeSpins either enters
 * the mode and sends the first request or adds spins to a run already going. Each
 * SendFreeSpinRequest decrements the count and spins the reels at once. Its server callback runs
 * HandleFreeSpinResult, which stops the reels, shows wins and then sends the next request or calls
 * EndFreeSpins. Activate must run before any spin, since it caches the reels, popsicle and spin
 * button the other methods use.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Audio;

namespace EvvaRel.Games.Velnonex
{
	/// <summary>
	/// Plugged into the sub view as an ISpinController; the autospin members at the end do nothing
	/// or return false.
	/// </summary>
	public class VelnonexFreeSpinController : MonoBehaviour, ISpinController
	{
		/// <summary>
		/// HandleSpinResult waits until this many seconds have passed since spinStartTime, so even
		/// a quick server reply shows at least one second of spinning.
		/// </summary>
		protected const float MIN_SPIN_TIME = 1f;

		[SerializeField]
		protected float ACP_OFFSET_Y = 650f;

		protected VelnonexSlotsSubView SubView;
		protected Popsicle popsicle;
		protected SpinButton spinButton;
		protected SlotReel[] slotReels;
		protected float spinStartTime;
		
		protected bool isSpinning;
		protected bool recoveringFreeSpinMode;
		protected bool freespinMode;
		/// <summary>
		/// Decremented when each request is sent rather than when its result arrives, so it already
		/// counts the spin in flight.
		/// </summary>
		protected int remainingFreeSpinCount;
		/// <summary>
		/// Sent with every free-spin request; set from recovered state or from the latest instant
		/// trigger.
		/// </summary>
		protected long requiredFreeSpinWager;
		/// <summary>
		/// Summed from each payout in DisplaySpinResults while in free-spin mode, shown by
		/// EndFreeSpins and then reset to zero.
		/// </summary>
		protected long freeSpinWinTotal;

		/// <summary>
		/// One entry per trigger, either the recovered original total or each instant trigger's
		/// count; sent as an array with every request and replaced by an empty list when the run
		/// ends.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();
		
		// Do not Localize until translations are actually available
		private readonly string[] FreeSpinPopsicleMessages = new string[] {"ALL WINS 2X"};

		/// <summary>
		/// Set by the SuppressionQueueDrained event and polled by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained = false;
		/// <summary>
		/// Read once by Enter to decide whether to resume an interrupted free-spin run.
		/// </summary>
		public bool recovering = false;

		// these how long it takes the controller to transition between FS to Spin Til Win MFP
		public float SECS_XTO_MPF = 0.5f;
		
		/// <summary>
		/// While true, HandleFreeSpinResult holds back the next free-spin request.
		/// </summary>
		private bool isPausedForSpinTilWin;
		/// <summary>
		/// Chips from SetPauseForSpinTilWin, added to the free-spin total shown at the end and
		/// cleared in Exit.
		/// </summary>
		private long spinTilWinBonusChips = 0;
		
		public virtual string GetFreeSpinMessage()
		{
			// The integer overload of Random.Range excludes the upper bound, so the index is
			// always valid; with one message it is always 0.
			int index = UnityEngine.Random.Range(0, FreeSpinPopsicleMessages.Length);
			
			// Do not Localize until translations are actually available
			return FreeSpinPopsicleMessages[index];
		}

		/// <summary>
		/// Waits one frame, sets the popsicle text, then resumes free spins one second later with
		/// the current remaining count.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			yield return null;
			popsicle.SetMessage(this.GetFreeSpinMessage());

			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		public float VariableReelStopTime { get; set; }

		#region ISpinController implementation

		/// <summary>
		/// Recovery happens only when the first FreeSpinState entry still has spins left. For
		/// example, 4 remaining and 1200 won so far give remainingFreeSpinCount 4 and
		/// freeSpinWinTotal 1200, so the final total includes earlier winnings.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SubView = (VelnonexSlotsSubView) subview;
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			if(slotsState.FreeSpinState != null 
				&& slotsState.FreeSpinState.Length > 0 
				&& slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
			{
				this.remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				this.requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
				this.freeSpinsGiven.Add(slotsState.FreeSpinState[0].OriginalTotalFreeSpins[0]);
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;

				this.recoveringFreeSpinMode = true;
			}
		}

		private void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

		/// <summary>
		/// Spin, StopSpin, UpdateRemainingFreeSpins and DisplaySpinResults all use these cached
		/// references.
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
		/// Only enabling records a start time; disabling keeps the previous one.
		/// </summary>
		public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
		{
			isSpinning = spinEnabled;
			if(spinEnabled)
			{
				spinStartTime = Time.time;
			}
		}

		public bool IsSpinning() { return isSpinning; }
		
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
		/// Locks the view and suppresses popups before spinning; DrainSuppressionQueueHelper lifts
		/// the popup suppression once the result is shown.
		/// </summary>
		public void Spin()
		{
			SetSpinning(true, null);
			
			SubView.OnSpinStart();
			
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
			
			SlotsEventManager.OnSpinStart();
			EventManager.OnWagerStart();
			SubView.StopCoroutine("LoopIdleMessages");
			
			StartCoroutine(SpinHelper());
		}
		
		/// <summary>
		/// Clears any cycling paylines, primes every reel, lets about half a second of frame time
		/// pass, and only then spins all reels.
		/// </summary>
		private IEnumerator SpinHelper()
		{
			// Stop paylines cycling, if necessary
			yield return StartCoroutine(SubView.coKillPaylineCycle());
			
			// Deactivate STW and display the normal background
			if (SubView.JustReturnedFromSTWSpin)
				SubView.StartCoroutine(SubView.ActivateStackWild(false));
			
			// prime reels
			foreach(SlotReel sr in slotReels)
				sr.PrimeReel();
			
			// Wait a moment before actually spinning just to make sure all reels
			// are primed before we actually spin. 
			float dtime = Time.deltaTime;
			float elapsedTime = 0f;
			// Because the test is <=, the loop ends on the first frame where elapsed time exceeds
			// 0.5; at 60 fps that is about 31 frames.
			while(elapsedTime <= 0.5f)
			{
				yield return null;
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}
			
			// Now start the spin.
			foreach(SlotReel sr in slotReels)
				sr.Spin();
		}
		
		/// <summary>
		/// Stops reels left to right. Once at least two earlier reels showed a card bonus symbol,
		/// each later reel gets a hit or fail anticipation effect, depending on whether it shows
		/// one, plus a 2-second pause before it stops. For example, bonuses on reels 0 and 1
		/// trigger anticipation on reel 2. Reels are spaced by VariableReelStopTime, with 0.3 s
		/// after the last.
		/// </summary>
		public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			int bonusSymbols = 0;
			int bonusInReel = 0;
			
			for(int i = 0; i < slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];
				for(int j = 0; j < SubView.getVisibleSymbolsPerReel(); j++)
				{
					if(SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
					{
						bonusInReel = 1;
						// A reel counts once, however many bonus symbols it shows.
						break;
					}
				}
				
				// bonusSymbols is increased only after this check, so it counts previous reels and
				// never the current one.
				if(bonusSymbols > 1)
				{
					Vector3 pos = sr.transform.position + (Vector3.up * ACP_OFFSET_Y);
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
					yield return new WaitForSeconds(2);
				}
				
				bonusSymbols += bonusInReel;
				bonusInReel = 0;
				
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				
				SubView.SendStopAlert(i, reelsBySymbolIndex);
				
				if(slotReels.Length - 1 == i)
					yield return new WaitForSeconds(0.3f);
				else
					yield return new WaitForSeconds(VariableReelStopTime);
			}
			yield return(StartCoroutine(WaitForReelSpinCompletion()));
		}
		
		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}
		
		/// <summary>
		/// The flag starts from whether suppressed events are pending. Turning suppression off lets
		/// them show, and the loop then waits for the drained event.
		/// </summary>
		protected IEnumerator DrainSuppressionQueueHelper()
		{			
			this.suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
			EventManager.OnSuppressPopup(false);
			
			while(!this.suppressionQueueDrained)
				yield return null;
		}
		
		/// <summary>
		/// Yields before each check, so it always takes at least one frame even if every reel has
		/// already stopped.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion()
		{
			bool allReelsStopped = false;
			
			while(!allReelsStopped)
			{
				yield return null;
				allReelsStopped = true;
				for(int i = 0; i < slotReels.Length; i++)
				{
					SlotReel sr = slotReels[i];
					if(sr.isSpinning)
						allReelsStopped = false;
				}
			}
		}

		#endregion

		#region freespins

		public bool IsFreeSpinMode()
		{
			return freespinMode;
		}

		public void SetFreeSpinMode(bool isFreeSpinMode)
		{
			this.freespinMode = isFreeSpinMode;
		}

		IEnumerator WaitBeforeRestartingFreeSpins()
		{
			yield return new WaitForSeconds(1.0f);
			RestartFreeSpins();
		}
		
		/// <summary>
		/// In free-spin mode, the button is disabled in the free-spin colour and a delayed text
		/// update is scheduled. The count drops and the reels start without waiting for the server;
		/// the reply is applied to the stored slots state and handled by HandleFreeSpinResult. For
		/// example, with 3 remaining, the button shows 2 as the spin starts.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			if (IsFreeSpinMode())
			{
				StartCoroutine(updateTextBeforeFreeSpin());
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
			}

			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(),
				(ISpinResult spinResult) =>
			  	{
					if(spinResult.ShouldTriggerCommonEvents)
						TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);

					SubView.mostRecentResult = spinResult;
					var state = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)SubView.metaData.GetState("SlotsState");
					if(state != null)
						state.ApplySpinResult(spinResult);

					// pass spinResults to handler
					StartCoroutine(HandleFreeSpinResult(spinResult));
			  	}, 
				() => {
				}, SubView.GameID);
				
				remainingFreeSpinCount--;
				UpdateRemainingFreeSpins(remainingFreeSpinCount);
				Spin();
			
			UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), 
					new Dictionary<string, string>(){{"st2", SubView.GameID},{"v", "0"}});
		}

		/// <summary>
		/// Runs 2.2 s after the request, clearing effects and raising the sub view's free-spin
		/// counter, which EndFreeSpins resets to 0.
		/// </summary>
		private IEnumerator updateTextBeforeFreeSpin()
		{
			yield return new WaitForSeconds(2.2f);
			SlotsEffectsManager.GetInstance().ClearAllEffects();
			SubView.freeSpinsCount += 1;
		}

		/// <summary>
		/// When the mode is off, this locks the view, sets the count, enters the mode, hides the
		/// popsicle and progressive display, and plays the intro text before sending the first
		/// request. With zero spins it ends at once. When the mode is already on, the spins are
		/// added to the running count, which the request loop reads on its next check.
		/// </summary>
		public IEnumerator BeginFreeSpins(int freespins)
		{
			SubView.ClearPayLines(true);
			SlotsEffectsManager.GetInstance().ClearAllEffects();
			
			if(!IsFreeSpinMode())
			{
				GameManager.GetInstance().GetMetaData().GetState("SlotsState");

				EventManager.OnLockView(true);

				remainingFreeSpinCount = freespins;

				UpdateRemainingFreeSpins(freespins);

				SetFreeSpinMode(true);
				popsicle.gameObject.SetActive(false);

				if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null)) 
				{
					MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
					MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
				}

				// Handle instant sound specific to free spin when init FS sequence starts (at free spin airfoll phase)
				SubView.handleFreeSpinInstantSound();

				// Added init free spin text. The add spin text coroutine is executed inside this func
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPIN\nBONUS", GetFreeSpinPayoutValue(), 0.7f , 0.7f, 3.5f));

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

				// added new SFX for new freespins and more freespins
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.Velnonex_More_Freespins,
					0.5f, 0.5f, false, true);

				// Update the spin text to match the amount of MORE FREE SPINS won
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins.ToString(), "MORE FREE SPINS" , 0.7f , 0.7f, 3.5f));
			}
			yield return null;
		}

		/// <summary>
		/// Passes the current remaining count, which on recovery comes from Initialize.
		/// </summary>
		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}
	
		/// <summary>
		/// Stops the free-spin music and effects, then shows the combined total. For example, 5000
		/// won plus 1000 spin-til-win chips shows 6000, formatted. It then leaves the mode, resets
		/// the total and the given list, and waits SECS_XTO_MPF before exiting the current
		/// spin-complete state.
		/// </summary>
		public IEnumerator EndFreeSpins()
		{
			SubView.ClearPayLines(true);
			SubView.freeSpinsCount = 0;

			GameManager.GetInstance().GetMetaData().GetState("SlotsState");
			GameObject transRootGO = new GameObject();
			transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
			transRootGO.transform.localPosition = Vector3.zero;

			SoundManager.GetInstance().StopMusic();
			SubView.FinishWaterShow();
			StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.Velnonex_transitionToMPF, 0.5f);

			// Created async wait for Animation
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPIN\nTOTAL", Util.formatNumber(this.freeSpinWinTotal + spinTilWinBonusChips) + " CHIPS", 0.7f , 0.7f, 5f));

			SetFreeSpinMode(false);

			freeSpinWinTotal = 0;
			freeSpinsGiven = new List<int>();

			popsicle.gameObject.SetActive(true);
			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

			// these enables the controller to transition between FS to STW MFP controller by the time the spin button is enabled
			yield return new WaitForSeconds(SECS_XTO_MPF); 
			SubView.SpinCompleteHandler.ExitCurrentState();
		}
		
		/// <summary>
		/// Reuses the spin button's labels as a "FREE SPINS" counter showing the remaining count.
		/// </summary>
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
		}

		public virtual string GetFreeSpinPayoutValue()
		{
			return "ALL WINS 2X";
		}

		#endregion

		#region SpinResult Handler

		/// <summary>
		/// Logs a win, records whether a blocking bonus is active, enforces the minimum spin time,
		/// stops the reels and drains suppressed popups before showing results.
		/// </summary>
		public IEnumerator HandleSpinResult(ISpinResult spinResult)
		{
			if (spinResult.TotalPayout > 0)
			{
				UniversalAnalyticsManager.Instance.LogEventWithParameters(
					ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), 
						new Dictionary<string, string>(){{"st2", SubView.GameID},{"v", spinResult.TotalPayout.ToString()}});
			}

			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

			// For example, a spin started at t=10 whose result arrives at t=10.4 waits until t=11.
			while(Time.time - spinStartTime < MIN_SPIN_TIME)
				yield return null;

			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));
			SubView.OnSpinComplete();

			if(spinResult.Common.ChallengeCompletedEvent != null)
			{
				PSLog.Log("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey +
				  	  ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars +
					  " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);
			}
			
			yield return DrainSuppressionQueue();
			yield return StartCoroutine(DisplaySpinResults(spinResult));
		}

		// When water and mystery bonuses are transitioning to wins display, never allow free spin sound to play.
		// Additionally, do not kick off next freeSpin request until those bonuses are transitioned.
		public void SetPauseForSpinTilWin(bool pause, long chips = 0)
		{
			// Chips accumulate on every call, including calls that lift the pause, until Exit
			// clears them.
			isPausedForSpinTilWin = pause;
			spinTilWinBonusChips += chips;
		}
		
		// Determine the payout and logic for generating Free Spins to hopefully keep it all to Handle Free Spin only
		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
			yield return StartCoroutine(HandleSpinResult(spinResult));

			// Update Chip Display for free spins wins.
			EventManager.OnUpdateChipDisplay(true, true);

			// Let everything wrap up before letting the spin button send free spin result
			while(isPausedForSpinTilWin)
			    yield return new WaitForSeconds(0.5f);
			
			if (remainingFreeSpinCount > 0)
			{
				SendFreeSpinRequest();
			}
			else
			{
				StartCoroutine(EndFreeSpins());
				yield return new WaitForSeconds(4.0f);
				StartCoroutine(SpinResultHelper(spinResult));
			}
		}
		#endregion

		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			// Adds to the total only during free spins, so base-game wins are not counted in it.
			if (IsFreeSpinMode())
				freeSpinWinTotal += spinResult.TotalPayout;

			// The button and popsicle come back only outside free-spin mode and with no blocking
			// bonus, so the free-spin loop keeps control of the button.
			if(!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
			{
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();

				if(spinResult.TotalPayout == 0)
					SubView.StartCoroutine("LoopIdleMessages");
				else
					popsicle.SetMessage("Total Win: " + Util.formatNumber(spinResult.TotalPayout));
			}

			SetSpinning(false, spinResult);
			
			if(spinResult.TotalPayout > 0)
			{
				SubView.CalculateOffset();
				yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
			}
			
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
			SlotsEventManager.OnSpinComplete(spinResult);
			
			yield return StartCoroutine(SpinResultHelper(spinResult));
		}

		/// <summary>
		/// For each triggered instant free-spin component, this plays the flourish and highlights,
		/// pauses 0.6 s, and records the spins given and the wager before BeginFreeSpins sends a
		/// request with them. A second trigger in the same result goes through the add-spins
		/// branch.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
			yield return null;
			
			foreach(ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if(component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult) component;
					
					// Play Bubble or Coin Stack Sounds
					SoundManager.GetInstance().PlaySoundEffect(SubView.GameID, SoundList.Velnonex_FS_All_Symbols_Flourish, 0.5f, 0);
					
					yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
					
					yield return new WaitForSeconds(0.6f);

					freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
					requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;

					yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
				}
			}
		}
		
		#region Boilerplate
		
		/// <summary>
		/// The flag is cleared first, so only the first Enter after recovery resumes the run, after
		/// a 2 s wait and then a 1 s wait.
		/// </summary>
		public void Enter()
		{
			if (recovering)
			{
				recovering = false;

				StartCoroutine(RecoverFS());
			}
		}

		IEnumerator RecoverFS()
		{
			yield return StartCoroutine(WaitForSubviewToClearStartSpin());

			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}
		
		public void Suspend() { }
		
		public void Resume() { }
		
		protected IEnumerator WaitForSubviewToClearStartSpin() { yield return new WaitForSeconds(2); }
		
		/// <summary>
		/// Restarts the idle messages and clears spin-til-win chips so they do not carry into the
		/// next free-spin total.
		/// </summary>
		public void Exit()
		{
			SubView.StartCoroutine("LoopIdleMessages");
			spinTilWinBonusChips = 0;
		}

		/// <summary>
		/// Autospin is not supported by this controller; starting it always fails.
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

		#endregion
	}
}
