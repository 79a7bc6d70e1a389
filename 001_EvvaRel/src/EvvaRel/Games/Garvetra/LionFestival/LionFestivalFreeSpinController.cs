/*
 * Runs this slot's free-spin sequence as a Unity MonoBehaviour spin controller driving a
 * LionFestivalSlotsSubView. Initialize captures any unfinished free-spin batch from the server
 * state and subscribes to the suppression-queue event, and Activate must follow to cache the
 * reels, popsicle and spin button. Each free spin travels SendFreeSpinRequest, then the server
 * callback, HandleFreeSpinResult, HandleSpinResult and DisplaySpinResults, and then loops back to
 * SendFreeSpinRequest until remainingFreeSpinCount reaches zero and EndFreeSpins hands control
 * back. Retriggers arrive through HandleBonusResult, which adds spins through BeginFreeSpins while
 * free-spin mode is already on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Analytics;

namespace EvvaRel.Games.Garvetra.LionFestival
{

	public class LionFestivalFreeSpinController : MonoBehaviour, ISpinController
	{
		/// <summary>
		/// Minimum seconds from the spin starting to the reels being told to stop; if a result is
		/// handled 0.3s after spinStartTime, HandleSpinResult waits another 0.7s.
		/// </summary>
		protected const float	MIN_SPIN_TIME               		= 1.0f;
		protected const float	MIN_FREESPIN_TIME           		= 0.5f;	// in the case that we want to pace freespin iterations differently
		protected const float	MIN_AUTOSPIN_TIME           		= 0.5f;
		protected const float 	PAYLINE_CYCLE_DISPLAY_TIME  		= 1.0f;
		protected const float 	PAYLINE_SHOW_ALL_DISPLAY_TIME 		= 1.0f;
		protected const float 	PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME 	= 0.5f;
		protected const float	MPF_SCALE_INTERVAL			= 4.5f;	// Delay when popping up/down the Multiplier plaque
		protected const float 	SUBVIEW_HUD_ITEM_DELAY_INTERVAL 	= 2.0f;
		protected const float REEL_SPACING = 328f;
		protected const float 	REELS_X_OFFSET             		= -657f;
		protected const float 	REELS_Y_OFFSET             		= 626f;

		protected const string PAYLINE_KEY 		= "payline";
		protected const string REEL_INDICIES_KEY 	= "reelIndicies";
		protected const string WIN_AMOUNT_KEY 		= "winAmount";

		protected int 	NUMBER_OF_PAYLINES              	= 30;
		protected const float 	SPIN_BUTTON_HIDING_X            = 160.0f;
		protected const float 	SPIN_BUTTON_HIDING_Y            = -150.0f;
		protected const float 	SPIN_BUTTON_HIDING_Z            = -150.0f;
		protected const float 	SPIN_BUTTON_VISIBLE_X           = -138.0f;
		protected const float 	SPIN_BUTTON_VISIBLE_Y           = 85.0f;
		protected const float 	SPIN_BUTTON_VISIBLE_Z           = -150.0f;

		protected const float 	STRIP_BUTTON_HIDING_X			= 300.0f;
		protected const float 	STRIP_BUTTON_HIDING_Y			= 355.0f;
		protected const float 	STRIP_BUTTON_HIDING_Z			= -150.0f;

		protected const float 	STRIP_BUTTON_VISIBLE_X			= -20.0f;
		protected const float 	STRIP_BUTTON_VISIBLE_Y			= 355.0f;
		protected const float 	STRIP_BUTTON_VISIBLE_Z			= -150.0f;

		protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

		protected static int static_RESUME_AUTOSPIN_COUNT = 0;

		protected LionFestivalSlotsSubView SubView;

		protected Popsicle 				popsicle;

		protected SpinButton			spinButton;

		protected SlotReel[] slotReels;
		/// <summary>
		/// Sizes of each free-spin batch granted in the current run. It is seeded from recovered
		/// state, appended on every retrigger, sent whole with each free-spin request, and replaced
		/// by an empty list in EndFreeSpins.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();
		public  float VariableReelStopTime{get;set;}
		public int freeSpinSymbolsAccumulated{get; private set;}

		/// <summary>
		/// Time.time at the latest SetSpinning(true), used as the baseline for the MIN_SPIN_TIME
		/// wait.
		/// </summary>
		protected float spinStartTime				= 0;
		protected bool isSpinning 					= false;
		/// <summary>
		/// Set when Initialize finds spins left over from an earlier session.
		/// </summary>
		protected bool recoveringFreeSpinMode 		= false;
		protected bool freespinMode 				= false;
		protected bool willEnterBonusGame 			= false;
		/// <summary>
		/// Spins still to request. It is decremented as each request is sent, so it already
		/// excludes the spin in flight.
		/// </summary>
		protected int remainingFreeSpinCount		= 0;
		/// <summary>
		/// Count the player will have once a pending retrigger is applied. It is computed in
		/// HandleBonusResult, SkipCoreography jumps straight to it, and SendFreeSpinRequest clears
		/// it.
		/// </summary>
		protected int updatedRemainingFreeSpins		= 0;
		protected int remainingAutoSpinCount		= 0;

		/// <summary>
		/// Wager sent back to the server on each free-spin request; a retrigger replaces it with
		/// the wager it reports.
		/// </summary>
		protected long requiredFreeSpinWager	= 0;
		/// <summary>
		/// Running win across the free-spin batch. Each paying free spin adds to it, and
		/// EndFreeSpins resets it.
		/// </summary>
		protected long freeSpinWinTotal    		= 0;

		protected Material paylineMaterial  = null;

		protected int resultIndex;

		/// <summary>
		/// Raised by the SuppressionQueueDrained event, which DrainSuppressionQueueHelper waits on.
		/// </summary>
		protected bool suppressionQueueDrained = false;

		protected int wrongGameSpinCounter = 0;

		protected float reelSpacing = REEL_SPACING;
		protected float reelsXOffset = REELS_X_OFFSET;
		protected float reelsYOffset = REELS_Y_OFFSET;
		#region ISpinController Members

		/// <summary>
		/// Returns after one frame. The restart runs as a separate coroutine, so the caller is not
		/// held for its one-second delay.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			yield return null;
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		/// <summary>
		/// Only the first FreeSpinState entry is read, and only while it still has spins left. This
		/// lets an interrupted batch resume with its wager, batch list and win total.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			SubView = (LionFestivalSlotsSubView)subview;
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0 )
			{
				remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
				freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
				recoveringFreeSpinMode = true;

			}
		}

		protected void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

		/// <summary>
		/// Must run before any free-spin coroutine, since they use the cached reels, popsicle and
		/// spin button. The idle-message loop is stopped before the free-spin message is set.
		/// </summary>
		public virtual void Activate()
		{
			slotReels = SubView.SlotReels;
			popsicle  = SubView.GetPopsicle();
			spinButton = SubView.spinButton;
			SubView.StopCoroutine("LoopIdleMessages");
			popsicle.SetMessage(GetFreeSpinMessage());
		}
		#endregion

		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
		}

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
		/// Disables nothing itself; it only redraws the free-spin count on the button.
		/// </summary>
		public void DisableSpinButton()
		{
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
		}
	
		/// <summary>
		/// Cuts short this controller's running presentation coroutines and resumes the loop
		/// directly. If a retrigger roll-up was under way, the count snaps to the precomputed
		/// total, so 3 left plus 10 retriggered shows 13 at once.
		/// </summary>
		public IEnumerator SkipCoreography()
	{
		StopAllCoroutines();

		yield return null;

		if(SubView.Retriggering)
		{	
			StopCoroutine("RollUpSpinsRemaining");
			remainingFreeSpinCount = updatedRemainingFreeSpins;
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
			// The balance button is shown only above 20 spins; SendFreeSpinRequest hides it below
			// 20.
			if(remainingFreeSpinCount > 20)
			{
				SubView.ToggleBalanceButton(true);
			}
		}
		
		if(remainingFreeSpinCount > 0)
		{
			SendFreeSpinRequest();
		}
		else
		{
			StartCoroutine(EndFreeSpins());
		}
		
	}

		/// <summary>
		/// Input is locked and popups suppressed before the reels move. StopAllCoroutines clears
		/// pending loops, and the reel spin and effect clearing are started after it so they
		/// survive.
		/// </summary>
		public void Spin()
		{
		  SetSpinning( true );
		  SubView.OnSpinStart();

		  // Disable input
		  EventManager.OnLockView( true );
		  EventManager.OnSuppressPopup(true);
		  SlotsEventManager.OnSpinStart();
		  EventManager.OnWagerStart();

		  // Stop any Coroutine loops
		  StopAllCoroutines();

		  // Spin the reels
		  StartCoroutine(SpinHelper());
		  StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		}

		/// <summary>
		/// Waits until the subview's payline cycle has been killed, then starts every reel.
		/// </summary>
		private IEnumerator SpinHelper()
		   {
		      resultIndex++;
		      yield return StartCoroutine(SubView.coKillPaylineCycle());
		      foreach(SlotReel sr in slotReels)
		      {
		         sr.Spin();
		      }
		   }

		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		/// <summary>
		/// The flag starts true when nothing is pending, so the loop exits at once. Otherwise the
		/// method waits for the SuppressionQueueDrained event that Initialize subscribed to.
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
		/// Sets a 0.4s reel stop time, has the subview stop the reels on the result, then waits
		/// until every reel reports that it has stopped.
		/// </summary>
		public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			VariableReelStopTime = .4f;
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex,spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
		/// <summary>
		/// The yield comes before each check, so this always takes at least one frame, even if the
		/// reels have already stopped.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion()
		{
			bool allReelsStopped = false;
			while(!allReelsStopped)
			{
				yield return null;
				allReelsStopped = true;
				for(int i=0; i < slotReels.Length; i++)
				{
					SlotReel sr = slotReels[i];
					if(sr.isSpinning)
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
	/// Starts one free spin: the request goes out first, then the count is decremented and the
	/// reels spin while the reply is pending. The reply callback stores the result on the subview,
	/// applies it to the cached SlotsState if there is one, and starts HandleFreeSpinResult, which
	/// calls back here for the next spin.
	/// </summary>
	public void SendFreeSpinRequest()
	{
		SubView.DisableSkip();
		SubView.Retriggering = false;
		updatedRemainingFreeSpins = 0;
		// When the subview has flagged GoToTheBalance, the bonus game plays instead and no request
		// is sent.
		if(SubView.GoToTheBalance)
		{
			SubView.GoToTheBalance = false;
			SubView.PlayBonusGame(null);
		}
		else
		{
			if(IsFreeSpinMode())
			{
				StartCoroutine(updateTextBeforeFreeSpin());
			}
			DotNetMobileServer.GetInstance().Slots_FreeSpin(
				SubView.GameName(),
				requiredFreeSpinWager,
				remainingFreeSpinCount,
				freeSpinsGiven.ToArray(),
				(spinResult) => {
					if(spinResult.ShouldTriggerCommonEvents)
					{
						TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
					}
					SubView.mostRecentResult = spinResult;
					State state = (State)SubView.metaData.GetState("SlotsState");
					if(state != null)
					{
						state.ApplySpinResult(spinResult);
					}
					StartCoroutine(HandleFreeSpinResult(spinResult));
				}, 
				() => {

				},
				SubView.GameID
				);
			// The request carries the count from before the decrement: with 5 remaining, 5 is sent
			// and the button shows 4. At exactly 20 the balance button is left as it was.
			UpdateRemainingFreeSpins(--remainingFreeSpinCount);
			if(remainingFreeSpinCount < 20)
			{
				SubView.ToggleBalanceButton(false);
			}
			
			Spin();
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", "0" } }, null);
		}
	}
	private IEnumerator updateTextBeforeFreeSpin()
	{
		yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

		yield return new WaitForSeconds(2.2f);
	}
		
		/// <summary>
		/// Outside free-spin mode this enters the mode: it locks the view, routes the spin button
		/// to the skip message, shows the count and, after a one-second intro, sends the first
		/// request, or ends at once on zero. Inside the mode it is a retrigger and only animates
		/// the added spins onto the count.
		/// </summary>
		public IEnumerator BeginFreeSpins(int freespins)
		{
		SubView.ClearPayLines(true);
		yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

			if(!IsFreeSpinMode())
			{
				if(IsAutoSpinMode())
				{
					StopAutoSpin(true);
				}

				EventManager.OnLockView(true);
				spinButton.messageName = "CMSkipButtonPressed";
				remainingFreeSpinCount = freespins;
				
				// Update spin button
				spinButton.SetButtonEnabledWithColor(false,SpinButtonBase.COLOR_FREESPIN);
				UpdateRemainingFreeSpins( freespins );
		
				SetFreeSpinMode(true);
				popsicle.gameObject.SetActive(true);


			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

				// Free Spin Intro
				yield return new WaitForSeconds(1.0f);
				
				// Start spins
				if(remainingFreeSpinCount > 0)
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
				// Started by name so that SkipCoreography's StopCoroutine("RollUpSpinsRemaining")
				// can stop it; Unity's string overload stops only coroutines that were started by
				// name.
				yield return StartCoroutine("RollUpSpinsRemaining", freespins);
				if(remainingFreeSpinCount > 20)
				{
					SubView.ToggleBalanceButton(true);
				}
			}
				
				yield return null;
		}

		/// <summary>
		/// Free-spin mode is still off here, so BeginFreeSpins takes its entry path with the count
		/// recovered in Initialize.
		/// </summary>
		private void RestartFreeSpins()
		{

			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}
		/// <summary>
		/// Leaves free-spin mode. It restores the normal spin message, resets the subview's
		/// free-spin flags and this controller's win total and batch list, restarts idle messages a
		/// frame after stopping them, and finally has the spin-complete handler exit its current
		/// state.
		/// </summary>
		public IEnumerator EndFreeSpins()
		{
			spinButton.messageName = "SpinButtonPressed";
			SubView.DisableSkip();
			SubView.ClearPayLines(true);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

			SubView.freeSpinBGCreated = false;
			SubView.wasInFreeSpinMode = true;
			SubView.freeSpinsCount = 0;

			GameManager.GetInstance().GetMetaData().GetState("SlotsState");

			yield return new WaitForSeconds(0.2f);
			
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			popsicle.gameObject.SetActive(true);

			SetFreeSpinMode(false);

			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			freeSpinWinTotal = 0;
			SubView.StopCoroutine("LoopIdleMessages");

			yield return null;
			// Restart the idle messages after the spin button has been restored.
			SubView.StartCoroutine("LoopIdleMessages");
			freeSpinsGiven = new List<int>();
			SubView.ToggleBalanceButton(false);
			SubView.ToggleFreeSpins(false);

			SubView.SpinCompleteHandler.ExitCurrentState();
		}

		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
			// Moves the spin label to the offset used for the FREE/SPINS layout.
			spinButton.spinText.transform.localPosition = new Vector3(-8f, 20f, -2f);
		}

		/// <summary>
		/// Counts the button up by freespins over 0.12s per added spin, playing the count-up sound
		/// whenever the shown integer changes. remainingFreeSpinCount takes its final value before
		/// the animation starts. With 4 left and 5 added, the roll-up lasts 0.6s toward 9;
		/// truncation means 9 first appears in the update after the loop. With 0 added, only the
		/// final sound and label run.
		/// </summary>
		private IEnumerator RollUpSpinsRemaining(int freespins)
		{
			float timeElapsed = 0f;
			float duration = 0.12f*freespins;
			int startingSpins = remainingFreeSpinCount;
			int spins = startingSpins;
			remainingFreeSpinCount = remainingFreeSpinCount + freespins;
			int prevSpins = spins;
			while(timeElapsed < duration)
			{
				spins = (int)Mathf.Lerp(startingSpins,remainingFreeSpinCount,timeElapsed/duration);
				if(spins != prevSpins)
				{
				prevSpins = spins;
				EvvaRel.Audio.SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_FreeGameCountUp, .25f);
				}
				UpdateRemainingFreeSpins(spins);
				timeElapsed = timeElapsed + Time.deltaTime;
				yield return null;
			}
			EvvaRel.Audio.SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_FreeGameCountUp, .25f);
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
		}

		public virtual string GetFreeSpinPayoutValue()
		{
			return string.Empty;
		}

		/// <summary>
		/// Default popsicle text set by Activate; subclasses may override it.
		/// </summary>
		public virtual string GetFreeSpinMessage()
		{
			return "FREE SPIN Bonus";
		}

		/// <summary>
		/// Logs a paying spin under the progressive or the plain reel-win event and marks whether a
		/// blocking bonus follows. It then waits out MIN_SPIN_TIME, stops the reels on the result,
		/// and releases and drains suppressed popups before displaying the result.
		/// </summary>
		public IEnumerator HandleSpinResult(ISpinResult spinResult)
		{
		if(spinResult.TotalPayout > 0)
		{
			if(MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
			{
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive), new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } }, null);
			}
			else
			{
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } }, null);
			}
		}
		    // Set the flag based on whether the bonus will be blocking.
		    SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents( spinResult.BonusComponents );

		    while ((Time.time - spinStartTime) < MIN_SPIN_TIME)
		    {
		       yield return null;
		    }

	    	// Stop the reels on the result
	    	yield return StartCoroutine( StopSpin(spinResult.ReelsBySymbolIndex, spinResult ) );

	    	// Notify our subview that our reels are done spinning.
	    	SubView.OnSpinComplete();

		    // Display spin results.
		    if( spinResult.Common.ChallengeCompletedEvent != null )
		     System.Diagnostics.Trace.TraceInformation(string.Concat(
		        "Challenge Completed: ", spinResult.Common.ChallengeProgress.ChallengeTitleLocKey,
		        ", Stars Completed: ", spinResult.Common.ChallengeProgress.CompletedStars,
		        " Progress: ", spinResult.Common.ChallengeProgress.CurrentGoals ), true );

		    // Popups are released only after the reels have stopped, and results wait until they
		    // are drained.
		    yield return DrainSuppressionQueue();
		    yield return StartCoroutine(DisplaySpinResults(spinResult));
		}

		/// <summary>
		/// After the last spin, EndFreeSpins runs in parallel, and the final payline cycle starts
		/// four seconds later rather than when EndFreeSpins finishes.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
		  // Handle the result of a freespin.  Determine if the view can resume.
		  yield return StartCoroutine( HandleSpinResult(spinResult) );

		  if(remainingFreeSpinCount > 0)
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
		/// In free-spin mode the first block is skipped, so the button and view stay locked between
		/// spins, and paying results add to freeSpinWinTotal. Payline wins play on the subview's
		/// coroutainer before the payline cycle and the spin-complete event.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if( !SubView.SpinCompleteHandler.blockingBonusInProgress && IsFreeSpinMode() == false )
			{
					// Enable spin button
					spinButton.SetButtonEnabled(true);
					popsicle.Unlock();

					if (spinResult.TotalPayout == 0)
						SubView.StartCoroutine("LoopIdleMessages");
					else
						popsicle.SetMessage("Total Win: " +
						                    NumberFormatter.FormatNumber(spinResult.TotalPayout,
						                                                 NumberFormatter.FORMATTING.SHORT, 2));

					if( !willEnterBonusGame )
					{
						EventManager.OnUnlockView();
					}
			}

			SetSpinning( false, spinResult );

			yield return StartCoroutine( SubView.SpinCompleteHandler.HandleBonusEvents( spinResult ) );

			if (spinResult.TotalPayout > 0)
			{
					SubView.EnableSkip();

				if(IsFreeSpinMode())
				{
					freeSpinWinTotal += spinResult.TotalPayout;
				}

				SubView.CalculateOffset();
				LionFestivalSlotsSubView lionView = SubView;
				yield return lionView.coroutainer.StartCoroutine(lionView.ShowAllPaylineWin(spinResult));
			}

			yield return StartCoroutine(SpinResultHelper(spinResult));
			SlotsEventManager.OnSpinComplete(spinResult);
		}

		/// <summary>
		/// Acts only on triggered InstantFreeSpinsSpinResult components. For each one it records
		/// the batch and wager, precomputes the post-retrigger count for SkipCoreography, cycles
		/// the bonus symbols, shows the plaque, then calls BeginFreeSpins to enter the mode or roll
		/// up the extra spins.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
		  yield return null;
			foreach (ISlotsModelComponent component in spinResult.BonusComponents) {
				if ((component is InstantFreeSpinsSpinResult) && ((SlotsBonusComponent)component).HasTriggered())
				{
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;

		      yield return new WaitForSeconds(.6f);
		      freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
		      requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
		      // With 6 left and 10 awarded, this is 16.
		      updatedRemainingFreeSpins = remainingFreeSpinCount + fsComponent.FreeSpinsTriggerInstant.NumFreeSpins;
		      SubView.EnableSkip();

		      yield return StartCoroutine(SubView.CycleBonusSymbols(spinResult));
		      yield return SubView.coroutainer.StartCoroutine(SubView.ShowFSPlaque(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
		      yield return StartCoroutine(BeginFreeSpins( fsComponent.FreeSpinsTriggerInstant.NumFreeSpins ));
		    }
		  }
		}
		#region ISpinController Members
		public void Enter()
		{
		}

		public void Exit()
		{

		}
		#endregion

	#region ISpinController Suspend and Resume handlers
	public void Suspend()
	{
	}

	public void Resume()
	{
	}

	#endregion

		#region ISpinController members
		/// <summary>
		/// Auto spin is never started by this controller: TryStartAutoSpin refuses, IsAutoSpinMode
		/// reports false, and the other auto-spin members do nothing.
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
