/*
 * Runs this slot game's free-spin round as a loop of server requests. A round starts in one of two
 * ways: PlayOpeningAnimation, which resumes from the saved state Initialize read, or
 * HandleBonusResult, when an instant free-spin award has triggered. Either way BeginFreeSpins
 * enters the mode, or adds spins with a roll-up if the mode is already on. SendFreeSpinRequest
 * then sends a request, decrements the count and spins the reels. Its callback runs
 * HandleFreeSpinResult, which waits through HandleSpinResult and then either sends the next
 * request or calls EndFreeSpins. remainingFreeSpinCount, requiredFreeSpinWager and freeSpinsGiven
 * are shared by these steps and sent with every request.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using EvvaRel.Framework;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Analytics;
using EvvaRel.Audio;


namespace EvvaRel.Games.Garvetra.ChinaMystery
{
		//----------------------------------------------------------------------------
		/// <summary>
		/// Free spins controller
		/// </summary>
	public class ChinaMysteryFreeSpinController : MonoBehaviour, ISpinController
	{
		
		/// <summary>
		/// Minimum seconds the reels spin before HandleSpinResult stops them; also the pause before
		/// a restart and before the first request of a new round.
		/// </summary>
		protected const float MIN_SPIN_TIME = 1.0f;
		protected const float MIN_FREESPIN_TIME = 0.5f;
		protected const float MIN_AUTOSPIN_TIME = 0.5f;
		
		// single payline cycling time
		protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1.0f;

		// all paylines pay time: If a "show all winning paylines after win" option was selected by user,
		// this time controls the display length
		protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1.0f;
		protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
		
		// the interval to wait between each cycle of the randomized mystery pay sign animation
		protected const float MPF_SCALE_INTERVAL = 4.5f;
		
		// the delay between showing Hud items
		protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2.0f;
		
		// reel spacing
		protected const float REEL_SPACING = 328f;
		
		// reel X offset
		protected const float REELS_X_OFFSET = -657f;
		
		// reel Y offset
		protected const float REELS_Y_OFFSET = 626f;
		
		// to grab reel indices
		protected const string PAYLINE_KEY = "payline";
		protected const string REEL_INDICIES_KEY = "reelIndicies";
		protected const string WIN_AMOUNT_KEY = "winAmount";
		
		// button positions for spin button
		protected const float SPIN_BUTTON_HIDING_X = 160.0f;
		protected const float SPIN_BUTTON_HIDING_Y = -150.0f;
		protected const float SPIN_BUTTON_HIDING_Z = -150.0f;
		protected const float SPIN_BUTTON_VISIBLE_X = -138.0f;
		protected const float SPIN_BUTTON_VISIBLE_Y = 85.0f;
		protected const float SPIN_BUTTON_VISIBLE_Z = -150.0f;
		
		// button position for strip button
		protected const float STRIP_BUTTON_HIDING_X = 300.0f;
		protected const float STRIP_BUTTON_HIDING_Y = 355.0f;
		protected const float STRIP_BUTTON_HIDING_Z = -150.0f;
		protected const float STRIP_BUTTON_VISIBLE_X = -20.0f;
		protected const float STRIP_BUTTON_VISIBLE_Y = 355.0f;
		protected const float STRIP_BUTTON_VISIBLE_Z = -150.0f;
		
		protected const int WRONG_GAME_SPIN_THRESHOLD = 5;
		
		//Vars
		protected List<int> freeSpinsGiven = new List<int>();
		
		// The chinamystery sub view
		protected ChinaMysterySlotsSubView SubView;
		
		// free spin popsicle
		protected Popsicle popsicle;

		// free spin button
		protected SpinButton spinButton;

		#pragma warning disable 414
		protected float reelSpacing =  REEL_SPACING;
		protected float reelsXOffset = REELS_X_OFFSET;
		protected float reelsYOffset = REELS_Y_OFFSET;
		#pragma warning restore 414
		
		// reel slot items array
		protected SlotReel[] slotReels;
		
		// time at which the current spin started
		protected float spinStartTime;
		
		// whether or not spinning is enabled
		protected bool isSpinning = false;
		
		/// <summary>
		/// Set by Initialize when the server's saved state still has free spins left.
		/// </summary>
		protected bool recoveringFreeSpinMode = false;
		
		/// <summary>
		/// True from a round's first BeginFreeSpins until EndFreeSpins. It decides whether
		/// BeginFreeSpins starts a round or adds spins, and it blocks the early unlock in
		/// DisplaySpinResults.
		/// </summary>
		protected bool freespinMode;
		/// <summary>
		/// Read only in DisplaySpinResults, where false lets the view unlock before bonus events
		/// run.
		/// </summary>
		protected bool willEnterBonusGame;
		/// <summary>
		/// Free spins not yet requested. SendFreeSpinRequest lowers it as soon as a request goes
		/// out, RollUpSpinsRemaining raises it on a retrigger, and reaching zero ends the round.
		/// </summary>
		protected int remainingFreeSpinCount;
		/// <summary>
		/// Count that a retrigger will reach, computed in HandleBonusResult. SkipCoreography jumps
		/// to it if the roll-up is cut short, and every new request resets it to 0.
		/// </summary>
		protected int updatedRemainingFreeSpins;
		protected int remainingAutoSpinCount;
		/// <summary>
		/// Wager the server requires with each free-spin request; it comes from saved state or from
		/// the latest trigger.
		/// </summary>
		protected long requiredFreeSpinWager;
		/// <summary>
		/// Sum of payouts won while free-spin mode is on; EndFreeSpins sets it back to zero.
		/// </summary>
		protected long freeSpinWinTotal;
		/// <summary>
		/// Set by the drain event and polled each frame by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained;
		protected int wrongGameSpinCounter;
		
		protected static int static_RESUME_AUTOSPIN_COUNT = 0;
		
		/// <summary>
		/// Set to 0.4 every time StopSpin runs, before the view stops the reels.
		/// </summary>
		public float VariableReelStopTime
		{
		    get;
		    set;
		}
		
		public int freeSpinSymbolsAccumulated
		{
		    get;
		    private set;
		}
		
		/// <summary>
		/// Plays the opening animation and restarts free spins.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			// Waits one frame, then starts the restart as a separate coroutine, so this enumerator
			// ends without waiting the MIN_SPIN_TIME delay.
			yield return null;
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}
		
		/// <summary>
		/// Does nothing; during free spins BeginFreeSpins points the button's message name at
		/// another handler.
		/// </summary>
		public void SpinButtonPressed()
		{
		}
		
		/// <summary>
		/// Initialize the subview.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			// The cast throws if the view is not a ChinaMysterySlotsSubView, so this controller
			// works only with that view.
			SubView = (ChinaMysterySlotsSubView) subview;
			
			// Lets DrainSuppressionQueueHelper learn when the queued suppressed events have been
			// released.
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;
			
			// Only the first FreeSpinState entry is read. A null or empty array, or zero remaining
			// spins, leaves every field at its default, so nothing is recovered.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				if (slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
				{
					remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
					requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
					// The original batch sizes are kept because every free-spin request sends them
					// back through freeSpinsGiven.ToArray().
					freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
					freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;

					recoveringFreeSpinMode = true;
				}
			}
		}
		
		/// <summary>
		/// Tracks suppression queue status
		/// </summary>
		protected void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

		//----------------------------------------------------------------------------
		/// <summary>
		/// Loads the slot reels and free spin popsicle.
		/// </summary>
		public virtual void Activate()
		{
			// get a reference to the slot reels
			slotReels = SubView.SlotReels;
			
			// get a reference to the popsicle
			popsicle = SubView.GetPopsicle();
			
			// get a reference to the spin button
			spinButton = SubView.spinButton;
		}
		
		protected UnityEngine.Material paylineMaterial;
		
		/// <summary>
		/// Raised by one each time SpinHelper starts the reels.
		/// </summary>
		protected int resultIndex = 0;
		protected int NUMBER_OF_PAYLINES = 30;
		
		/// <summary>
		/// Display payline animations and/or short pay winning state
		/// </summary>
		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			// cycle through the payline results
			yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));	
		}
		
		//----------------------------------------------------------------------------
		public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
		{
			isSpinning = spinEnabled;
			
			if (spinEnabled)
			{
				// The start time is recorded only when spinning is switched on; HandleSpinResult
				// measures MIN_SPIN_TIME from it.
				spinStartTime = Time.time;
			}
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Determines whether this instance is spinning.
		/// </summary>
		public bool IsSpinning()
		{
			return isSpinning;
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Sets the spin button to normal spin amount.
		/// </summary>
		public void SetNormalSpinButton()
		{
			// Restores the normal-play labels and the current spin cost, undoing
			// UpdateRemainingFreeSpins.
			SubView.spinButton.SetTypeText(string.Empty);
			SubView.spinButton.SetSpinText("SPIN");
			SubView.spinButton.SetAmount(SubView.GetSpinCost());
		}

		public void DisableSpinButton()
		{
			// Redraws the button as the free-spin counter with the current count.
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
		}

		
		public IEnumerator SkipCoreography()
		{
			// Cancels every coroutine this component started, such as result handling, roll-up and
			// delays, so the end of this method has to restart the free-spin loop itself.
			StopAllCoroutines();
			
			yield return null;
			
			// A skip during a retrigger cuts the roll-up short, so the count jumps to the target
			// from HandleBonusResult. For example, 5 left plus 10 awarded gives 15.
			if (SubView.Retriggering)
			{
				StopCoroutine("RollUpSpinsRemaining");
				remainingFreeSpinCount = updatedRemainingFreeSpins;
				UpdateRemainingFreeSpins(remainingFreeSpinCount);
				
				// Above 20 the balance button is shown, and SendFreeSpinRequest hides it below 20.
				// At exactly 20 neither path changes it.
				if (remainingFreeSpinCount > 20)
				{
					SubView.ToggleBalanceButton(true);
				}
			}
						
			// Resumes the loop: request the next spin, or end the round when none are left.
			if (remainingFreeSpinCount > 0)
			{
				SendFreeSpinRequest();
			}
			else
			{
				StartCoroutine(EndFreeSpins());
			}
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Spin this instance.
		/// </summary>
		public void Spin()
		{
			SetSpinning(true, null);

			SubView.OnSpinStart();

			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
			
			SlotsEventManager.OnSpinStart();
			
			EventManager.OnWagerStart();
			
			// Stop Coroutine
			SubView.StopCoroutine("LoopIdleMessages");
			
			// update popsicle message
			popsicle.SetMessage(GetFreeSpinMessage());

			// actual spin
			StopAllCoroutines();
			// StopAllCoroutines above cancels work left from the previous spin; then the reel spin
			// and the effect clearing start side by side.
			StartCoroutine(SpinHelper());
			StartCoroutine( EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects() );
		}
		
		private IEnumerator SpinHelper()
		{
			resultIndex ++;
		
			// The previous result's payline cycle is ended before any reel starts moving.
			yield return StartCoroutine( SubView.coKillPaylineCycle() );
			
			foreach (SlotReel sr in slotReels)
		    {
		        sr.Spin();
		    }
		}
		
		/// <summary>
		/// Returns the Coroutine so that HandleSpinResult can yield on it.
		/// </summary>
		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}
		
		protected IEnumerator DrainSuppressionQueueHelper()
		{
			// If nothing is pending the loop below ends at once. Otherwise, lifting popup
			// suppression lets the queue release its events, and the loop waits for the drained
			// event.
			suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
			EventManager.OnSuppressPopup(false);
			while (!suppressionQueueDrained)
			{
                yield return null;
			}
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Stops the spin.
		/// </summary>
		public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			VariableReelStopTime = 0.4f;
			// The view places the result symbols first; then this waits until no reel reports
			// isSpinning.
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
		
		/// <summary>
		/// Waits for the reel spin completion.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion()
		{
			bool allReelsStopped = false;
			
			while(!allReelsStopped)
			{
				// Checks once per frame, starting on the next frame. With no reels the loop ends
				// after that single frame.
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
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Determines whether this instance is free spin mode.
		/// </summary>
		public bool IsFreeSpinMode()
		{
			return freespinMode;
		}
	
		//----------------------------------------------------------------------------
		/// <summary>
		/// Sets the free spin mode.
		/// </summary>
		public void SetFreeSpinMode(bool isFreeSpinMode)
		{
			freespinMode = isFreeSpinMode;
		}

		//----------------------------------------------------------------------------
		/// <summary>
		/// Waits the before restarting free spins.
		/// </summary>
		private IEnumerator WaitBeforeRestartingFreeSpins()
		{
			// Delay after the opening animation before the round resumes with the saved count.
			yield return new WaitForSeconds(MIN_SPIN_TIME);
			RestartFreeSpins();
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Sends the free spin request.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			SubView.DisableSkip();
			
			// Retrigger state is cleared at every request so a later skip cannot apply an old
			// target.
			SubView.Retriggering = false;
			updatedRemainingFreeSpins = 0;
			
			// When the view asks to go to the balance, the bonus game plays instead. No request is
			// sent and the count is not decremented.
			if (SubView.GoToTheBalance)
			{
				SubView.GoToTheBalance = false;
				SubView.PlayBonusGame(null);
				return;			
			}
			
			// updateTextBeforeFreeSpin only waits and runs side by side, so it does not delay the
			// request below.
			if(IsFreeSpinMode())
			{
				StartCoroutine(updateTextBeforeFreeSpin());
			}
			
			// Sends the count as it was before the decrement below, plus every batch size given.
			// The callback applies the result and then runs HandleFreeSpinResult.
			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(),
			                                                requiredFreeSpinWager,
			                                                remainingFreeSpinCount,
			                                                freeSpinsGiven.ToArray(),
			                                                new Action<ISpinResult>(spinResult => 
			                                                    {
				                                                		if (spinResult.ShouldTriggerCommonEvents)
				                                                		{
				                                                			TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
				                                                		}
																		
																		SubView.mostRecentResult = spinResult;

																		// The result is applied to the cached slots state
																		// only if the view's metadata holds one.
																		State state = (State) SubView.metaData.GetState("SlotsState");

																		if (state != null)
																		{
																			state.ApplySpinResult(spinResult);
																		}
						
																		StartCoroutine(HandleFreeSpinResult(spinResult));
					}), () => {}, SubView.GameID);
			
			// The count drops when the request is sent, not when the result arrives. So with 1
			// left, the count is already 0 when HandleFreeSpinResult runs, and that ends the
			// round.
			remainingFreeSpinCount--;
			UpdateRemainingFreeSpins(remainingFreeSpinCount);
			
			// Hides the balance button once fewer than 20 spins are left; the matching show test
			// is in SkipCoreography and BeginFreeSpins.
			if (remainingFreeSpinCount < 20)
			{
				SubView.ToggleBalanceButton(false);
			}

			// The reels start while the request is still waiting; HandleSpinResult keeps them
			// spinning for at least MIN_SPIN_TIME.
			Spin();
			
			// Logs the free spin with a value of "0", since free spins carry no wager.
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters
		    	(
			        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
		            new Dictionary<string,string> {{"st2",SubView.GameID}, {"v", "0"}},
		            null
			    );
		}
		
		/// <summary>
		/// Update text before starting free spins.
		/// </summary>
		private IEnumerator updateTextBeforeFreeSpin()
		{
			// wait for the bonus to finish
			yield return StartCoroutine( EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects() );
			// Waits 2.2 seconds after clearing effects; nothing follows, so callers see only the
			// delay.
			yield return new WaitForSeconds( SUBVIEW_HUD_ITEM_DELAY_INTERVAL + 0.2f );
		}

		//----------------------------------------------------------------------------
		/// <summary>
		/// Begins free spins.
		/// </summary>
		public IEnumerator BeginFreeSpins(int freespins)
		{
			//clear all bonus stuff
			SubView.ClearPayLines(turnOffAnimations:true);
			// Bonus paylines and effects are cleared before the round changes its display.
			yield return StartCoroutine( EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects() );
			
			// If the mode is off, a new round starts. If it is on, the new award is added to the
			// running count.
			if(!IsFreeSpinMode())
			{
				if (IsAutoSpinMode())
				{
                    StopAutoSpin(true);
                }

				EventManager.OnLockView(true);
				
				// Presses go to the skip message during the round; EndFreeSpins restores the
				// normal message.
				spinButton.messageName = "CMSkipButtonPressed";
				remainingFreeSpinCount = freespins;
				
				spinButton.SetButtonEnabledWithColor(false,SpinButtonBase.COLOR_FREESPIN);
				
				UpdateRemainingFreeSpins(freespins);
				
				SetFreeSpinMode(true);
				popsicle.gameObject.SetActive(true);
				
				yield return StartCoroutine( EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects() );
				yield return new WaitForSeconds( MIN_SPIN_TIME );
				
				// A zero award ends the round at once without any request.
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
				// Started by name so that SkipCoreography can stop it with
				// StopCoroutine("RollUpSpinsRemaining").
				yield return StartCoroutine("RollUpSpinsRemaining",freespins);
				
				if (remainingFreeSpinCount > 20)
				{
					SubView.ToggleBalanceButton(true);
				}
			}

			yield return null;
		}
		

		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Restarts the free spins.
		/// </summary>
		private void RestartFreeSpins()
		{
			// Sets the free-spin color and starts a round with the count recovered by Initialize.
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Ends free spins and returns to normal mode.
		/// </summary>
		public IEnumerator EndFreeSpins()
		{
			// Points button presses back at the normal spin handler.
			spinButton.messageName = "SpinButtonPressed";
			
			SubView.DisableSkip();
			
			SubView.ClearPayLines(turnOffAnimations:true);

			yield return StartCoroutine( EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects() );
			
			// These view flags are reset so that a later trigger builds the free-spin background
			// again.
			SubView.freeSpinBGCreated = false;
			

			SubView.wasInFreeSpinMode = true;
			//free the freespin bg so this can trigger again
			SubView.freeSpinsCount = 0;
			
			State state = (State) GameManager.GetInstance().GetMetaData().GetState("SlotsState");
			
			// delay for a delay, looks bad quickly going from one mode to another
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine( EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects() );
			
			popsicle.gameObject.SetActive(true);

			// With the mode off, the next BeginFreeSpins starts a new round rather than adding
			// spins.
			SetFreeSpinMode(false);
			
			yield return StartCoroutine( EvvaRel.Framework.SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects() );
			
			//free spin win total
			freeSpinWinTotal = 0L;
			
			// Stop Coroutine
			SubView.StopCoroutine("LoopIdleMessages");
			
			// Stopping, waiting a frame and then starting by name restarts the idle message loop
			// from its beginning.
			yield return null;
			// Start Coroutine
			
			SubView.StartCoroutine("LoopIdleMessages");
			
			// The batch sizes are cleared so that the next round's requests do not carry this
			// round's awards.
			freeSpinsGiven = new List<int>();
			
			SubView.ToggleBalanceButton(false);
			SubView.ToggleFreeSpins(false);
	
			// go to the spin button state
			SubView.SpinCompleteHandler.ExitCurrentState();
			
		}

		//----------------------------------------------------------------------------
		/// <summary>
		/// Updates the free spin amount.
		/// </summary>
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
			// Moves the spin label to a fixed spot; coEnter and the autospin code use the same
			// offset.
			spinButton.spinText.transform.localPosition = new Vector3 (-8f, 20f, -2f);
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Roll Up the spins remaining count - should only ever add more spins
		/// </summary>
		/// <param name="freespins"></param>
		/// <returns></returns>
		private IEnumerator RollUpSpinsRemaining(int freespins)
		{
			float timeElapsed = 0;
			// Lasts 0.12 seconds per added spin; for example, 10 spins take 1.2 seconds.
			float duration = 0.12f * freespins;
			
			int startingSpins = remainingFreeSpinCount;
			int spins = startingSpins;
			// The final total is stored before the animation, so the display lags behind the real
			// count only while the roll-up runs.
			remainingFreeSpinCount += freespins;
			
			int prevSpins = spins;
			
			while (timeElapsed < duration)
			{
			    // Truncates the interpolated value. With 3 rising to 13 over 1.2 s, at 0.6 s it
			    // shows 8, and the sound plays only when the shown number changes.
			    spins = (int)Mathf.Lerp(startingSpins, remainingFreeSpinCount, timeElapsed / duration);
			
				if(spins != prevSpins)
				{
					prevSpins = spins;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_FreeGameCountUp, 0.25f);
				}
				
				UpdateRemainingFreeSpins(spins);
				timeElapsed += Time.deltaTime;
				yield return null;
			}
			
			// For 0 or fewer added spins the loop is skipped, and only this final sound and redraw
			// happen.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_FreeGameCountUp, 0.25f);
			UpdateRemainingFreeSpins(remainingFreeSpinCount);

		}

		//----------------------------------------------------------------------------
		/// <summary>
		/// Gets the free spin payout value.
		/// </summary>
		public virtual string GetFreeSpinPayoutValue()
		{
			return string.Empty;
		}
		
		//----------------------------------------------------------------------------
		/// <summary>
		/// Gets the free spin message.
		/// </summary>
		public virtual string GetFreeSpinMessage()
		{
			// Shown on the popsicle at the start of every free spin.
			return "FREE SPIN Bonus";
		}
		
		#region Unified Handling
		
		public IEnumerator HandleSpinResult(ISpinResult spinResult)
		{
			// A winning spin is logged as a progressive or a normal reel win; a zero payout logs
			// nothing.
			if (spinResult.TotalPayout > 0L)
			{
				if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
				{
			        Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters
				    	(
					        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
				            new Dictionary<string,string> {{"st2",SubView.GameID}, {"v", spinResult.TotalPayout.ToString()}},
				            null
					    );
				}
				else
				{
			        Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters
				    	(
					        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
				            new Dictionary<string,string> {{"st2",SubView.GameID}, {"v", spinResult.TotalPayout.ToString()}},
				            null
					    );
				}
			}
			
			// The blocking flag is computed before the reels stop so that DisplaySpinResults can
			// read it.
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);
			
			// If the result arrives 0.3 s after the spin began, this waits about 0.7 s more.
			while (Time.time - spinStartTime < MIN_SPIN_TIME)
			{
				yield return null;
			}   
			
			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

			SubView.OnSpinComplete();
			
			if(spinResult.Common.ChallengeCompletedEvent != null)
			{
				// Only writes trace information about the completed challenge.
				Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + 
				                                                ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars +
				                                                " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
			}
			
        	// Results are shown only after the suppressed popups have flushed.
        	yield return DrainSuppressionQueue();

			yield return StartCoroutine(DisplaySpinResults(spinResult));
		}
		
		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
			// Waits for the whole display, then either continues the loop or ends the round.
			yield return StartCoroutine( HandleSpinResult( spinResult ) );

			if (remainingFreeSpinCount > 0)
			{
				SendFreeSpinRequest();
			}
			else
			{
				StartCoroutine(EndFreeSpins());
				// EndFreeSpins runs without being awaited; 4 seconds later the final result's
				// payline cycle plays again.
				yield return new WaitForSeconds(4);
				StartCoroutine( SpinResultHelper( spinResult ) );
			}
		}
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			// During free spins the button stays disabled and the view stays locked here, because
			// the loop drives the next spin.
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
			{
				// Clear Early
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();
				
				if ( spinResult.TotalPayout == 0 )
				{
				// Allow Coroutines to overlap and change text.  focus goes to shortpays
					SubView.StartCoroutine("LoopIdleMessages");
				}
				else
				{
					popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
				}
				
				if (!willEnterBonusGame)
				{
					// Clear popup suppression early
					EventManager.OnUnlockView();
				}
			}
			
			// Spinning is cleared before bonus events run.
			SetSpinning(false, spinResult);
			
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
			
			if (spinResult.TotalPayout > 0)
			{
				// enable skip for the animations that play after the scene builder winning state:
				SubView.EnableSkip();
				
				if (IsFreeSpinMode())
				{
					// Adds the payout to the running total only while free-spin mode is on.
					freeSpinWinTotal += spinResult.TotalPayout;
				}
				
				SubView.CalculateOffset();
				ChinaMysterySlotsSubView chinaView = SubView;
				// Runs on the view's coroutainer, so StopAllCoroutines on this controller does not
				// cancel the payline win display.
				yield return chinaView.coroutainer.StartCoroutine(chinaView.ShowAllPaylineWin(spinResult));
				
			}
			
			yield return StartCoroutine(SpinResultHelper(spinResult));
			
			// Announces spin completion only after the payline cycle has finished.
			SlotsEventManager.OnSpinComplete( spinResult );
		}
		#endregion
		
		#region Bonus Spin Handling
		
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
			// Waits one frame before scanning the bonus components.
			yield return null;
			
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				//check whether or not any instantfreespins happened
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
			
					yield return new WaitForSeconds(0.6f);
					
					freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
					requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
					updatedRemainingFreeSpins = remainingFreeSpinCount + fsComponent.FreeSpinsTriggerInstant.NumFreeSpins;

					//Set it to going
					SubView.EnableSkip();
					
					yield return StartCoroutine(SubView.CycleBonusSymbols(spinResult));

					yield return SubView.coroutainer.StartCoroutine(SubView.ShowFSPlaque(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));

					// The first BeginFreeSpins sends a request and returns, so this finishes once
					// the loop is running, not when the round ends.
					yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
				}
			}
		}
		#endregion


		#region ISpinController implementation
		
		/// <summary>
		/// The lifecycle hooks are empty; rounds are driven by PlayOpeningAnimation,
		/// HandleBonusResult and the request loop.
		/// </summary>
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
        /// TryStartAutoSpin, IsAutoSpinMode and WillExitAutoSpinMode return false, and the other
        /// autospin members do nothing.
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
