/*
 * Runs the Crystal Planet free-spin batch. A batch starts when a bonus result grants spins
 * (HandleBonusResult) or when Initialize has restored saved free-spin state
 * (PlayOpeningAnimation). Each spin goes through SendFreeSpinRequest, which sends the server
 * request and starts the reel animation at once. The server callback then runs
 * HandleFreeSpinResult, HandleSpinResult, StopSpin and DisplaySpinResults, and repeats the request
 * while remainingFreeSpinCount is above zero; otherwise EndFreeSpinsCustom closes the batch.
 * Initialize must run before Activate, and Activate before any spin, because together they cache
 * SubView and its reels, popsicle, button and accumulator.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Framework;
using EvvaRel.Games.CrystalPlanet;
using UnityEngine;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPFreeSpinController : MonoBehaviour, ISpinController
    {
		/// <summary>
		/// Minimum seconds since spinStartTime before HandleSpinResult starts stopping reels, so a
		/// fast server reply still shows at least this long of spinning.
		/// </summary>
		protected const float 		MIN_SPIN_TIME 						= 1f;
		/// <summary>
		/// Pause between priming the reels and starting them in SpinHelper.
		/// </summary>
		protected const float 		MIN_FREESPIN_TIME 					= 0.5f;
		protected const float 		MIN_AUTOSPIN_TIME 					= 0.5f;
		
		protected const float 		PAYLINE_CYCLE_DISPLAY_TIME 			= 1.0f;
		protected const float 		PAYLINE_SHOW_ALL_DISPLAY_TIME 		= 1.0f;
		protected const float 		PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME 		= 0.5f;
		protected const float		MPF_SCALE_INTERVAL					= 4.5f; // 6 - (6/SYMBOLS_TO_SHOW - 1) - arbitrary constant adjustment
		protected const float 		SUBVIEW_HUD_ITEM_DELAY_INTERVAL 	= 2f;

		protected const float 		REEL_SPACING 						= 328f;
		protected const float 		REELS_X_OFFSET 						= -657f;
		protected const float 		REELS_Y_OFFSET 						= 626f;
		
		protected const string 		PAYLINE_KEY 						= "payline";
		protected const string 		REEL_INDICIES_KEY 					= "reelIndicies";
		protected const string 		WIN_AMOUNT_KEY 						= "winAmount";
		
		protected int				NUMBER_OF_PAYLINES 					= 30;
		
		protected const float		SPIN_BUTTON_HIDING_X				= 160.0f;
		protected const float 		SPIN_BUTTON_HIDING_Y				= -150.0f;
		protected const float 		SPIN_BUTTON_HIDING_Z				= -150.0f;
		
		protected const float 		SPIN_BUTTON_VISIBLE_X				= -138.0f;
		protected const float 		SPIN_BUTTON_VISIBLE_Y				= 85.0f;
		protected const float 		SPIN_BUTTON_VISIBLE_Z				= -150.0f;
		
		protected const float 		STRIP_BUTTON_HIDING_X				= 300.0f;
		protected const float 		STRIP_BUTTON_HIDING_Y				= 355.0f;
		protected const float 		STRIP_BUTTON_HIDING_Z				= -150.0f;
		
		protected const float 		STRIP_BUTTON_VISIBLE_X				= -20.0f;
		protected const float 		STRIP_BUTTON_VISIBLE_Y				= 355.0f;
		protected const float 		STRIP_BUTTON_VISIBLE_Z				= -150.0f;
		
		protected const int 		WRONG_GAME_SPIN_THRESHOLD 			= 5;
		
		protected float 			reelSpacing 						= 328f;
		protected float 			reelsXOffset 						= -657f;
		protected float 			reelsYOffset						= 626f;

		/// <summary>
		/// Owning slot view, set in Initialize; it supplies the reels, button, popsicle, game id,
		/// saved state and spin-complete handler.
		/// </summary>
		protected SlotsSubView 		SubView;
		
		protected Popsicle 			popsicle;
		protected SpinButtonBase 	spinButton;
		protected SlotReel[] 		slotReels;
		
		protected CPAccumulator		accumulator;
		
		/// <summary>
		/// Time.time of the last SetSpinning(true); HandleSpinResult measures MIN_SPIN_TIME from
		/// it.
		/// </summary>
		protected float 			spinStartTime;
		public float VariableReelStopTime {get;set;}
		protected bool 				isSpinning;
		
		protected bool				recoveringFreeSpinMode;
		/// <summary>
		/// Decides whether BeginFreeSpins starts a new batch or adds to the current one, and
		/// whether DisplaySpinResults adds payouts to freeSpinWinTotal and hands input back to the
		/// player.
		/// </summary>
		protected bool 				freespinMode;
		protected bool	 			willEnterBonusGame;
		
		/// <summary>
		/// Spins left in the batch. It drops when each request is sent, not when its result
		/// arrives, so it is already 0 while the last spin is still resolving.
		/// </summary>
		protected int 				remainingFreeSpinCount;
		protected int 				remainingAutoSpinCount;
		/// <summary>
		/// Wager sent with every free-spin request; it comes from saved state or from the component
		/// that triggered the batch.
		/// </summary>
		protected long				requiredFreeSpinWager;
		
		/// <summary>
		/// Sum of payouts won while freespinMode is on; EndFreeSpins and EndFreeSpinsCustom show it
		/// and then reset it to 0.
		/// </summary>
		protected long 				freeSpinWinTotal;

		protected Material 			paylineMaterial;
		
		protected int               resultIndex;

		/// <summary>
		/// One entry per award in the current batch, sent as an array with every request; for
		/// example an instant award of 10 and then an accumulated award of 5 gives [10, 5]. It is
		/// replaced with an empty list when the batch ends.
		/// </summary>
		protected List<int>			freeSpinsGiven						= new List<int>();

		/// <summary>
		/// Polled by DrainSuppressionQueueHelper and set by OnSuppressionQueueDrained.
		/// </summary>
		protected bool				suppressionQueueDrained;

		protected int 				wrongGameSpinCounter;
		
		/// <summary>
		/// Accumulator symbol count from saved state, or -1 when the state has no
		/// accumulated-free-spins component.
		/// </summary>
		public int 					freeSpinSymbolsAccumulated 			{get; private set;}
		

		/// <summary>
		/// Yields one frame and then schedules RestartFreeSpins one second later, which calls
		/// BeginFreeSpins with the count Initialize restored.
		/// </summary>
		public IEnumerator PlayOpeningAnimation()
		{
			// Empty right now...
			yield return null;
			
			// Finally check if we should be in FreeSpinMode from game start attract mode recovery point of view.
			StartCoroutine( WaitBeforeRestartingFreeSpins() );
		}

		/// <summary>
		/// Subscribes to the drained event and, if the saved state has any free-spin entry,
		/// restores the first one: remaining count, wager, award list (appended to the current
		/// list) and the running win total.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
            SubView = subview;
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			if(slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
				freeSpinsGiven.AddRange( slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
				recoveringFreeSpinMode = true;
			}
			
			if( slotsState.getComponent<AccumulatedFreeSpinsStateModel>() != null )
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
		/// Caches view parts for later use, so SubView must already be set by Initialize.
		/// Accumulate checks the accumulator for null before using it.
		/// </summary>
		public void Activate ()
		{
			slotReels = SubView.SlotReels;
			popsicle = SubView.GetPopsicle();
			spinButton = SubView.spinButton;
			accumulator = SubView.GetComponent<GameSidebarController>().GetSideItem<CPAccumulator>();
		}
		
		/// <summary>
		/// Hook run at the end of each DisplaySpinResults and after a batch ends; the base version
		/// only waits one frame.
		/// </summary>
		public virtual IEnumerator SpinResultHelper( ISpinResult spinResult)
		{
			yield return null;
		}
		
		public void SetSpinning( bool spinEnabled, ISpinResult spinResult = null )
		{
			isSpinning = spinEnabled;
			if( spinEnabled )
			{
				spinStartTime = Time.time;
			}
		}
		
		public bool IsSpinning ()
		{
			return isSpinning;
		}

		/// <summary>
		/// Restores the normal text and cost on the spin button, undoing UpdateRemainingFreeSpins.
		/// </summary>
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
		/// Starts the visual side of one spin: locks the view and popups, raises spin-start events,
		/// shows the free-spin message, then runs the reel start and the effect clearing as
		/// parallel coroutines. The server request is sent separately, in SendFreeSpinRequest.
		/// </summary>
		public void Spin()
		{
			// Ensure that we have all the data from a possible freespin sequence
			SetSpinning( true );
			SubView.OnSpinStart ();
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
			SlotsEventManager.OnSpinStart ();
			EventManager.OnWagerStart();
			
			// Stopping by name only affects a coroutine that was started by name, as
			// DisplaySpinResults does with SubView.StartCoroutine("LoopIdleMessages").
			SubView.StopCoroutine("LoopIdleMessages");
			
			popsicle.SetMessage(GetFreeSpinMessage());
			StartCoroutine( SpinHelper() );
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		}
		
		public IEnumerator SpinHelper()
		{
			resultIndex++;

			// Waits for the payline cycle to finish being torn down before priming, so no win
			// lines remain while the reels spin.
			yield return StartCoroutine( SubView.coKillPaylineCycle( ) );

			// Prime the reels		
			foreach( SlotReel sr in slotReels )
			{
				sr.PrimeReel();
			}

			// Adds up frame times until they pass MIN_FREESPIN_TIME; at 60 fps (about 0.0167 s per
			// frame) this is roughly 31 frames.
			float dtime = Time.deltaTime;
			float elapsedTime = 0.0f;
			
			// Wait for MIN_FREESPIN_TIME
			while( elapsedTime <= MIN_FREESPIN_TIME )
			{
				yield return null; //until next frame
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}
			
			foreach( SlotReel sr in slotReels )
			{
				sr.Spin();
			}
		}
		
		/// <summary>
		/// Returns the Coroutine so callers such as HandleSpinResult can yield on it until the
		/// queue drains.
		/// </summary>
		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		protected IEnumerator DrainSuppressionQueueHelper()
		{
			// If nothing is pending the wait loop ends at once. Otherwise, lifting popup
			// suppression lets the queued events play, and the drained event sets the flag that
			// ends the loop.
			suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
			EventManager.OnSuppressPopup(false);
			
			while(!suppressionQueueDrained) 
			{
				yield return null;
			}
		}

		/// <summary>
		/// Stops reels left to right, 0.3 s apart, with each reel's stop running as its own
		/// coroutine. With 5 reels the last stop starts after 1.2 s and polling begins at 1.5 s.
		/// reelsBySymbolIndex needs a row for every reel.
		/// </summary>
		public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			for(int i=0; i<slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];
				StartCoroutine( sr.StopSpin( reelsBySymbolIndex[i] ) );
				SubView.SendStopAlert(i, reelsBySymbolIndex);
				
				yield return new WaitForSeconds(0.3f);
			}
			
			yield return StartCoroutine( WaitForReelSpinCompletion() );
		}

		/// <summary>
		/// Checks every reel once per frame until none reports isSpinning. The first check happens
		/// a frame after entry, so a stop requested this frame has begun before it is read.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion()
		{
			bool allReelsStopped = false;
			
			while(!allReelsStopped)
			{
				yield return null;
				
				allReelsStopped = true;
				for(int i=0; i<slotReels.Length; i++)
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
		
		public void SetFreeSpinMode(  bool isFreeSpinMode )
		{
			freespinMode = isFreeSpinMode;
		}
		
		private IEnumerator WaitBeforeRestartingFreeSpins()
		{
			// Wait a bit for the creature and background to catch up.
			yield return new WaitForSeconds(1.0f);
			RestartFreeSpins();
		}
		
		/// <summary>
		/// The request carries the remaining count before this spin is subtracted. The success
		/// callback applies the result to SubView's saved "SlotsState", if one exists, and then
		/// starts HandleFreeSpinResult. The reels start spinning right away without waiting for the
		/// reply.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpinCount, freeSpinsGiven.ToArray(), 
			(ISpinResult spinResult) => {

				if(spinResult.ShouldTriggerCommonEvents)
				{
					TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
				}
				SubView.mostRecentResult = spinResult;
				State state = (State)SubView.metaData.GetState("SlotsState");
				if( state != null ) 
				{
					state.ApplySpinResult(spinResult);
				}

				StartCoroutine(HandleFreeSpinResult(spinResult));
			},
			() => {
			},
			SubView.GameID);

			// Example: with 3 spins left the server receives 3, and the button then shows 2.
			--remainingFreeSpinCount;
			UpdateRemainingFreeSpins( remainingFreeSpinCount );
			Spin();

			Dictionary<string, string> freeSpinDimensions = new Dictionary<string, string>{{"st2", SubView.GameID}, {"v", "0" } };
			Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),freeSpinDimensions);
		}
		
		/// <summary>
		/// On the first award this replaces the count, disables the button in the free-spin colour,
		/// turns on freespinMode, shows the banner, and then either sends the first request or ends
		/// the batch when the count is 0. During a running batch it only adds to the count, for
		/// example 2 left plus 5 more makes 7. The running loop uses the extra spins because it
		/// checks the count after each result.
		/// </summary>
		public virtual IEnumerator BeginFreeSpins(int freespins)
		{

			if(MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
			{
				MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
				MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
			}
			// Click! begin FREE spins
			if(!IsFreeSpinMode())
			{
				Trace.TraceInformation("CP FREE SPINS");
				EventManager.OnLockView(true);
				popsicle.Lock();
				
				remainingFreeSpinCount = freespins;
				
				spinButton.SetButtonEnabledWithColor( false, SpinButtonBase.COLOR_FREESPIN );
				
				UpdateRemainingFreeSpins( freespins );
				SetFreeSpinMode( true );
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);

				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_Reelspin_SpinStart, 0.5f);

				// Show FREE SPINS Message 
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("FREE SPIN\nBONUS",GetFreeSpinPayoutValue(),0.7f,0.7f,3.5f));
				// Start the free spins returning from recovery.
				if( remainingFreeSpinCount > 0 )
				{
					SendFreeSpinRequest();
				}
				else
				{
					
					StartCoroutine( EndFreeSpinsCustom() );
				}	
			}
			else
			{
				remainingFreeSpinCount += freespins;
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+ " + freespins.ToString(),"MORE FREE SPINS",0.7f,0.7f,3.5f));
			}
		}
		
		/// <summary>
		/// Shows the free-spin colour on the button before BeginFreeSpins runs with the restored
		/// count.
		/// </summary>
		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor( SpinButtonBase.COLOR_FREESPIN );
			StartCoroutine( BeginFreeSpins(remainingFreeSpinCount) );
		}

		/// <summary>
		/// Shows the batch total, then clears freespinMode, the total and the award list. A
		/// SpinResult whose RSE reports a triggered sector bonus opens the game-over dialog; any
		/// other result, including null, exits the spin-complete state directly.
		/// </summary>
		public virtual IEnumerator EndFreeSpinsCustom(ISpinResult spinResult = null)
		{
			Trace.TraceInformation("CP END FREE SPINS");

			//set this again just in case we returned from the bonus game during free spins
			if(GameDataManager.UsingGenericPayline(SubView.GameID))
			{
				SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
			}
			
			// Stop victory animations
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			//show free spins total win amount
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0), 4f ));
			// Flip this off
			SetFreeSpinMode( false );
			freeSpinWinTotal = 0;
			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

			freeSpinsGiven = new List<int>();
			SpinResult result = spinResult as SpinResult;
			if(result != null && result.RSE != null)
			{
				//if the bonus game is triggered, go to the game over state first, otherwise handle as usual
				if(result.RSE.SectorBonusTriggered.Count > 0)
				{
					StartCoroutine(SubView.GetComponent<CrystalPlanetSlotsSubView>().ShowGameOverDialog());
				}
				else
				{
					SubView.SpinCompleteHandler.ExitCurrentState();
				}
			}
			else
			{
				SubView.SpinCompleteHandler.ExitCurrentState();
			}
		}
		
		/// <summary>
		/// Same ending as EndFreeSpinsCustom, but it always exits the spin-complete state and never
		/// opens the game-over dialog.
		/// </summary>
		public virtual IEnumerator EndFreeSpins()
		{
			Trace.TraceInformation("CP END FREE SPINS");
			
			//set this again just in case we returned from the bonus game during free spins
			if(GameDataManager.UsingGenericPayline(SubView.GameID))
			{
				SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
			}

			// Stop victory animations
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			//show free spins total win amount
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0), 4f ));
			// Flip this off
			SetFreeSpinMode( false );
			freeSpinWinTotal = 0;
			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
			
			freeSpinsGiven = new List<int>();
			SubView.SpinCompleteHandler.ExitCurrentState();
		}

        /// <summary>
        /// Performs the ExitCurrentState step that EndFreeSpinsCustom skips when it opens the
        /// game-over dialog.
        /// </summary>
        public void GameOverTapped()
        {
            SubView.SpinCompleteHandler.ExitCurrentState();
        }

		/// <summary>
		/// Switches the button label to the free-spin form with the count passed in.
		/// </summary>
		protected void UpdateRemainingFreeSpins( int remaining )
		{
			spinButton.SetTypeText( "FREE" );
			spinButton.SetSpinText( "SPINS" );
			spinButton.SetAmount(remaining);
		}
		
		/// <summary>
		/// Second line of the free-spin start banner; empty in this class.
		/// </summary>
		public virtual string GetFreeSpinPayoutValue()
		{
			return string.Empty;
		}

		public virtual string GetFreeSpinMessage()
		{
			return "Collect FREE SPINS in the Dig Bonus!";
		}

		/// <summary>
		/// Logs wins to analytics, then records whether a blocking bonus is pending before the
		/// reels stop, because DisplaySpinResults reads that flag. It then waits out MIN_SPIN_TIME,
		/// stops the reels, drains queued popups and shows the results. Example: a reply 0.4 s
		/// after the spin began waits another 0.6 s.
		/// </summary>
		public IEnumerator HandleSpinResult(ISpinResult spinResult)
		{

			//QA - Reel win score logging.
			if(spinResult.TotalPayout > 0)
			{
				if(MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified()) //We were not able to rely on ChallengePayout because of an edge case.
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),new Dictionary<string, string>{{"st2", SubView.GameID}, {"v", spinResult.TotalPayout.ToString() }} );
				}
				else
				{
					Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),new Dictionary<string, string>{{"st2", SubView.GameID}, {"v", spinResult.TotalPayout.ToString() }} );
				}
			}

			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);
			while( Time.time - spinStartTime < MIN_SPIN_TIME )
			{
				yield return null;
			}
			
			yield return StartCoroutine( StopSpin( spinResult.ReelsBySymbolIndex, spinResult ) );
			
			SubView.OnSpinComplete();
			if(spinResult.Common.ChallengeCompletedEvent != null)
			{
				Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
			}

			yield return DrainSuppressionQueue();
			
			yield return StartCoroutine( DisplaySpinResults(spinResult) );
		}

		/// <summary>
		/// The count was lowered when the request went out, so 0 here means the spin just shown was
		/// the last one. The 4-second wait matches the 4 s given to coShowFreeSpinResult in
		/// EndFreeSpinsCustom, which runs alongside it.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult( ISpinResult spinResult )
		{
			yield return StartCoroutine( HandleSpinResult ( spinResult ) );
			
			//Update Main HUD coins
			EventManager.OnUpdateChipDisplay(true, true);
			
			
			// Click, another spin if there are remaining freespins
			if( remainingFreeSpinCount > 0 )
			{
				SendFreeSpinRequest();
			}
			
			else
			{
				// Click, free spins are over
				StartCoroutine( EndFreeSpinsCustom(spinResult) );
				yield return new WaitForSeconds(4.0f);
				StartCoroutine(SpinResultHelper(spinResult));
			}
		}

		/// <summary>
		/// Expects a SpinResult. It acts only when that spin accumulated symbols and an accumulator
		/// exists: it clears effects, flies doobers, then tells the subview to accumulate.
		/// </summary>
		public IEnumerator Accumulate(ISpinResult spinResult)
		{

			yield return null;

			int accumulatedSymbols = (spinResult as SpinResult).BonusAccumulatedSymbols;
			
			if( accumulatedSymbols > 0 && accumulator != null)
			{
				// follow a flow as though another doober arrived
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				yield return StartCoroutine( DisplayFreeSpinDoober(spinResult) );
				//timing behavior mocked in super
				(SubView as CrystalPlanetSlotsSubView).Accumulate();
			}
		}


		/// <summary>
		/// Loads the doober and burst prefabs asynchronously. For each bonus symbol, the callback
		/// plays the shut-off animation and sends a doober to the accumulator's position. The
		/// 3-second wait is fixed and does not wait for that callback.
		/// </summary>
		public virtual IEnumerator DisplayFreeSpinDoober( ISpinResult spinResult )
		{
			yield return null;

			List<GameObject> bonusSymbols = (SubView as CrystalPlanetSlotsSubView).getBonusSymbol(spinResult);
			AssetBundleManager.GetAssetsFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), new List<string>(){"prefabs/Slots/Accumulators/DooberCP",
																																			  "prefabs/Slots/Accumulators/RoundelBurstCP"},
			(List<GameObject> prefabs) => {
				foreach(GameObject symbol in bonusSymbols)
				{
					symbol.transform.FindChild("DIGBONUS").GetComponent<Animator>().Play("ShipShutOff");
					GameObject doober = Instantiate(prefabs[0], new Vector3(0,0,0), prefabs[0].transform.rotation);
					StartCoroutine((SubView as CrystalPlanetSlotsSubView).CreateDoober(doober, prefabs[1] , symbol.gameObject.transform, accumulator.gameObject.transform.position));
				}
			});
			yield return new WaitForSeconds(3.0f);
		}
		
		/// <summary>
		/// In free-spin mode the payout is added to the batch total, and the button and popsicle
		/// stay locked. Otherwise, with no blocking bonus pending, input is handed back and the
		/// popsicle shows either idle messages or the total win. Paylines are drawn only for a
		/// non-zero payout, and bonus events are handled after that.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults( ISpinResult spinResult )
		{
			// Handle free spins won specific win amounts
			if( IsFreeSpinMode() )
			{
				// Add to the total win amount
				freeSpinWinTotal += spinResult.TotalPayout;
			}

			yield return StartCoroutine(Accumulate(spinResult));

			Trace.TraceInformation("BlockingBonusInProgress: " + SubView.SpinCompleteHandler.blockingBonusInProgress+ " FreeSpinMode: " + IsFreeSpinMode() + " WillEnterBonusGame: " + willEnterBonusGame);
			if(!SubView.SpinCompleteHandler.blockingBonusInProgress 
			   && !IsFreeSpinMode()
			   )
			{
				//display total win first
				spinButton.SetButtonEnabled( true );
				popsicle.Unlock();
				//should not display the "all lines" message until after the win event because this message can infer that the player won stuff.
				if(spinResult.TotalPayout == 0)
				{
					//show spin normal message when reels are stopped
					SubView.StartCoroutine("LoopIdleMessages");
				}
				else
				{
					popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
				}
				// Click! No bonus detected
				// Not Freespin mode so cycle through all the winning paylines
				if(!willEnterBonusGame)
					EventManager.OnUnlockView();
			}

			// Spinning is cleared before paylines and bonus events, so those run with isSpinning
			// false.
			SetSpinning( false, spinResult );
			
			if( spinResult.TotalPayout > 0  )
			{
				//slight adjustment in betweeen the way that the free spin + bg reel setups are structured vs the normal gameplay reel setup. This adjustment is primarily for payline creation.
				SubView.CalculateOffset();

				yield return StartCoroutine( SubView.ShowAllPaylineWin( spinResult ) );
			}
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

			SlotsEventManager.OnSpinComplete( spinResult );
			
			yield return StartCoroutine( SpinResultHelper( spinResult ) );
		}
	
		/// <summary>
		/// Each component that carries a trigger records its award and wager, then waits for
		/// BeginFreeSpins to finish. Several triggers in one result are therefore handled in order.
		/// The instant path first plays its sound and highlights, then waits 0.6 s.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult )
		{
			//default behavior. inherit to override
			yield return null;
			
			foreach(ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if(component is AccumulatedFreeSpinsSpinResult)
				{
					AccumulatedFreeSpinsSpinResult fsComponent = (AccumulatedFreeSpinsSpinResult)component;
					if(fsComponent.FreeSpinsTriggerFromAccumulated != null)
					{
						freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerFromAccumulated.NumFreeSpins);
						requiredFreeSpinWager = fsComponent.FreeSpinsTriggerFromAccumulated.RequiredWager;
						yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerFromAccumulated.NumFreeSpins));
					}
				}
				
				else if(component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;

					SubView.handleFreeSpinInstantSound();
					yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));

					yield return new WaitForSeconds(0.6f);  // end of toupi sound and color flicker

					freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
					requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;
					yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
				}
			}
		}

		public void Enter ()
		{
		}

		public void Exit ()
		{
		}

		public void Suspend ()
		{

		}

		public void Resume()
		{
		}

		/// <summary>
		/// Auto-spin is not available in this controller; these members return false or do nothing.
		/// </summary>
		public bool TryStartAutoSpin (int autospins)
		{
			return false;
		}

		public bool IsAutoSpinMode ()
		{
			return false;
		}

		public void StopAutoSpin (bool preserve = false)
		{
		}

		public void RestartAutoSpins ()
		{
		}

		public void EndAutoSpins ()
		{
		}

		public bool WillExitAutoSpinMode ()
		{
			return false;
		}

		public void OnViewWillDisappear ()
		{

		}
	}
}
