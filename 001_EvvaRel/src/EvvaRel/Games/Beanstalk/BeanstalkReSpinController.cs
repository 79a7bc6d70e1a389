/*
 * Runs the Beanstalk respin bonus, in which jacks locked on reels climb one row per respin until
 * every jack has left the top. UpdateJackRows turns the jack rows into the respin count. That
 * count starts from the saved state in Initialize or from a triggered bonus in HandleBonusResult.
 * PlayOpeningAnimation, or Enter while recovering, leads to RestartFreeSpins and then
 * BeginFreeSpins, which sends the first request. Each server reply runs Spin and
 * HandleFreeSpinResult, which stops the reels, shows wins, adds any extra respins, and then sends
 * the next request or calls EndFreeSpins. JackRowIndices, indexOfRaisingJack,
 * remainingFreeSpinCount and curSpinningReelsBitMask are shared across these coroutines, and the
 * autospin members do nothing.
 */
using UnityEngine;
using System.Collections;


using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Audio;


namespace EvvaRel.Games.Beanstalk {
	public class BeanstalkReSpinController : MonoBehaviour, ISpinController {

		/// <summary>
		/// HandleSpinResult keeps each spin going for at least MIN_SPIN_TIME. SpinHelper waits
		/// MIN_FREESPIN_TIME for primed symbols, StopSpin spaces reel stops by MIN_SPINSTOP_TIME,
		/// and updateTextBeforeFreeSpin waits BEFORE_TEXTUPDATE_TIME.
		/// </summary>
		protected const float MIN_SPIN_TIME	= 1.0f;
		protected const float MIN_FREESPIN_TIME	= 0.5f;
		protected const float MIN_AUTOSPIN_TIME	= 0.5f;
		protected const float MIN_SPINSTOP_TIME	= 0.3f;
		protected const float BEFORE_TEXTUPDATE_TIME = 2.2f;

		protected BeanstalkSlotsSubView SubView;
		protected Popsicle popsicle;
		protected SpinButton spinButton;
		protected SlotReel[] slotReels;
		protected float spinStartTime;
		protected bool isSpinning;
		protected bool freespinMode;

		//jack variables
		protected int[]	JackRowIndices = new int[]{-1, -1, -1, -1, -1};
		/// <summary>
		/// Reel index of the jack that climbs on the next respin. In JackRowIndices, -1 means that
		/// reel has no jack, and a lower row means a higher position.
		/// </summary>
		protected int	indexOfRaisingJack = -1;

		/// <summary>
		/// Respins still to request. SendFreeSpinRequest decrements it as soon as a request is
		/// sent, so 0 means the request in flight is the last one.
		/// </summary>
		protected int remainingFreeSpinCount;
		/// <summary>
		/// Snapshot taken by UpdateJackRows. EndFreeSpins shows the total-win text only when this
		/// is above 1.
		/// </summary>
		protected int startingFreeSpinCount;
		/// <summary>
		/// Added to only in free spin mode, in DisplaySpinResults, and reset to 0 at the end of
		/// EndFreeSpins.
		/// </summary>
		protected long freeSpinWinTotal;
		/// <summary>
		/// Set by the drained event or by DrainSuppressionQueueHelper, which polls it each frame.
		/// </summary>
		protected bool suppressionQueueDrained;

		/// <summary>
		/// Read once by Enter, which clears it and starts recovery.
		/// </summary>
		public bool recovering;

		/// <summary>
		/// Reel indices from the saved state that PlaceJack shows as locked once, after which it
		/// sets this to null.
		/// </summary>
		protected int[] EmptyLocks;

		/// <summary>
		/// Built from each server result's ReelsBySymbolIndex before Spin is called. Only reels
		/// whose bit is set get primed, spun and stopped.
		/// </summary>
		protected BitMask<int> curSpinningReelsBitMask;
		
		public float VariableReelStopTime {get;set;}
		
		public SoundList backgroundMusic
		{
			get { return SoundList.beanstalk_respin_loop; }
		}
		
		/// <summary>
		/// Subscribes to the drain event. If the state has an active respin, it restores the
		/// climbing jack, empty locks, jack rows and respin count from its first entry.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState) {
			SubView = (BeanstalkSlotsSubView)subview;
			
			// subscribe for getting a callback when supp queue is drained
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			if (slotsState.HasRespinActive())
			{
				indexOfRaisingJack = slotsState.RespinModeState[0].LeftMost.ReelIndex;
				EmptyLocks = slotsState.RespinModeState[0].EmptyLocked;
				UpdateJackRows(slotsState.RespinModeState[0].LeftMost, slotsState.RespinModeState[0].Others);
			}
		}
		
		/// <summary>
		/// Waits one frame, switches to respin strips, starts the loop music and attaches the jacks
		/// at once. It then starts the one-second delayed restart without waiting for it.
		/// </summary>
		public IEnumerator PlayOpeningAnimation() {
			
			yield return null;
			
			SubView.AssignReelStrips(ReelStripType.RESPIN_REELS);
			
	      	PlayBackgroundMusic(true);
	      	yield return StartCoroutine(PlaceJack(true));
	      	StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		/// <summary>
		/// Writes jack rows and sums RowIndex + 1 over all jacks. For example, leftMost on reel 0
		/// at row 2 plus another jack at row 1 gives 3 + 2 = 5 respins. With a null leftMost the
		/// others are added to the existing count rather than replacing it.
		/// </summary>
		protected void UpdateJackRows(JackPositionType leftMost, JackPositionType[] others)
		{
			if (leftMost != null)
			{
				JackRowIndices[leftMost.ReelIndex] = leftMost.RowIndex;
				remainingFreeSpinCount = leftMost.RowIndex + 1;
			}
			
			if (others != null && others.Length > 0)
			{
				foreach (JackPositionType pos in others)
				{
					JackRowIndices[pos.ReelIndex] = pos.RowIndex;
					remainingFreeSpinCount += (pos.RowIndex + 1);
				}
			}
			
			startingFreeSpinCount = remainingFreeSpinCount;
		}

		private void OnSuppressionQueueDrained ()
		{
			suppressionQueueDrained = true;   // to play bonus when supress queue is dran
		}

		public void Activate()
		{
			slotReels 	= SubView.SlotReels;
			popsicle 	= SubView.GetPopsicle();
			spinButton 	= SubView.spinButton;
		}
		
		/// <summary>
		/// The start time recorded here is what HandleSpinResult measures MIN_SPIN_TIME against.
		/// </summary>
		public void SetSpinning( bool spinEnabled, ISpinResult spinResult = null )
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
		
		public void SpinButtonPressed(){
			
		}
		
		/// <summary>
		/// Locks the view and suppresses popups for the whole spin, then stops the idle messages.
		/// SpinHelper and the effect clearing run in parallel.
		/// </summary>
		public void Spin() {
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
		/// Waits for the payline cycle to end, primes the masked active reels, waits, then spins
		/// the same reels.
		/// </summary>
		protected IEnumerator SpinHelper()
		{
			yield return StartCoroutine(SubView.coKillPaylineCycle()); 
			for (int ii = 0; ii < slotReels.Length; ii++)
			{
				if (slotReels[ii].gameObject.activeSelf && curSpinningReelsBitMask.IsSet(ii))
				{
					slotReels[ii].PrimeReel();
				}
			}

			//Primed symbols need time to load into memory before being shown.
			float dtime = Time.deltaTime;
			float elapsedTime = 0.0f;
			// Keeps going until more than 0.5 seconds have passed, which is about 30 frames at 60
			// fps.
			while (elapsedTime <= MIN_FREESPIN_TIME)
			{
				yield return null;
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}

			for (int ii = 0; ii < slotReels.Length; ii++)
			{
				if (slotReels[ii].gameObject.activeSelf && curSpinningReelsBitMask.IsSet(ii))
				{
					slotReels[ii].Spin();
				}
			}
		}

		/// <summary>
		/// Toggles the frame effect on the reel's middle-row symbol, together with its parent
		/// object. A symbol without that child is left as it is.
		/// </summary>
		private void ShowWildJackGrowEffect(int idx, bool onOff = true)
		{
			GameObject symbol = slotReels[idx].getSymbolByLocation(SubView.GetMiddleRow(slotReels[idx]));
			Transform effect = symbol.transform.FindChild("_EffectObject/FrameEffect");
			if (effect != null) 
			{
				effect.gameObject.SetActive(onOff);
				effect.parent.gameObject.SetActive(onOff);
			}
		}
		
		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}
		
		/// <summary>
		/// If nothing is pending, the flag starts true and this ends at once. Otherwise popups are
		/// released and it waits for the drained callback.
		/// </summary>
		protected IEnumerator DrainSuppressionQueueHelper()
		{
			suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
			EventManager.OnSuppressPopup(false);
			
			while (suppressionQueueDrained == false)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// Records any extra jacks from the result before the stop loop so they are attached as
		/// their reels stop. Reels are handled 0.3 seconds apart, about 1.5 seconds for 5 reels. A
		/// stop alert goes out for every reel, spinning or not, and the method returns only after
		/// all reels report stopped.
		/// </summary>
		public IEnumerator StopSpin(ISpinResult spinResult) 
		{
			RespinResult FResult = (RespinResult)spinResult;
			int[][] reelSymbols = SubView.RepackReelSymbols(FResult.ReelsBySymbolIndex, FResult.SpinResultPaddingBefore, 
			                                                FResult.SpinResultPaddingAfter);
			RespinResult result = (RespinResult)spinResult;
			List<DorveRo.Network.Models.Games.Beanstalk.JackStatusDTO> extraJacks = result.CheckExtraJacks();
			if (extraJacks.Count > 0)
			{
				foreach(var jack in extraJacks)
				{
					JackRowIndices[jack.ReelIndex] = jack.RowIndex;
				}
			}
			
			for(int i = 0; i < slotReels.Length; i++) 
			{
				BeanstalkSlotReel sr = (BeanstalkSlotReel)slotReels[i];
				if (curSpinningReelsBitMask.IsSet(i))
				{
					// The jack is attached at its current row before the reel lands.
					if (JackRowIndices[i] != -1) {
						sr.AttachObject(SubView.GetJackObjectAtIndex(i), JackRowIndices[i]);
						SubView.ShowWildJackBurstFrameEffect(i);
					}
					StartCoroutine(sr.StopSpin(reelSymbols[i]));
				}
				SubView.SendStopAlert(i, reelSymbols);
				yield return new WaitForSeconds(MIN_SPINSTOP_TIME);
			}
			
			foreach (var jack in extraJacks)
			{
				ShowWildJackGrowEffect(jack.ReelIndex);
			}
			
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
		
		/// <summary>
		/// Polls once per frame, so it always yields at least one frame even when every reel has
		/// already stopped.
		/// </summary>
		public IEnumerator WaitForReelSpinCompletion() 
		{
			bool allReelsStopped = false;
			while (!allReelsStopped) {
				yield return null;
				allReelsStopped = true;
				
				//  Go through our slots. If any are still spinning, continue to wait. Once they are
				//  stopped, set allReelsStopped to true
				for(int i = 0; i < slotReels.Length; i++) 
				{
					SlotReel sr = slotReels[i];
					if (sr.isSpinning)
					{
						allReelsStopped = false;
					}
				}
			}
		}

		//is this controller the current state?
		public bool IsFreeSpinMode() { return freespinMode; }

		// transitions the SpinCompleteHandler to the respective state 
		public void SetFreeSpinMode(bool isFreeSpinMode) 
		{ 
			// Moves the shared spin-complete handler between its RESPIN and SPIN states to match
			// the mode.
			freespinMode = isFreeSpinMode;

			if (isFreeSpinMode)
				SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.RESPIN);
			else
				SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.SPIN);
		}

		private IEnumerator WaitBeforeRestartingFreeSpins()
		{
			yield return new WaitForSeconds(1.0f);
			RestartFreeSpins();
		}

		/// <summary>
		/// Starts the jack climb and sends the request in the same frame. The counter and labels
		/// are updated right after sending, not on reply. For example, with 3 remaining the button
		/// shows 2 while the reply is pending.
		/// </summary>
		public void SendFreeSpinRequest()
		{
			if (IsFreeSpinMode())
				StartCoroutine(updateTextBeforeFreeSpin());

			StartCoroutine(MoveJack());

			DotNetMobileServer.GetInstance().Slots_ReSpin
			(
				SubView.GameName(),

				//  Success
				(spinResult) => 
				{
					// first run async version of events if there are any, etc...
					if (spinResult.ShouldTriggerCommonEvents)
						TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
					
					SubView.mostRecentResult = spinResult;
					// The mask must be set before Spin, because SpinHelper and StopSpin read it to
					// choose which reels move.
					curSpinningReelsBitMask = new BitMask<int>(spinResult.ReelsBySymbolIndex);
					Spin();
					var slotsState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)SubView.metaData.GetState("SlotsState");
					if(slotsState != null)
						slotsState.ApplySpinResult(spinResult);

					// Runs the rest of this respin. It sends the next request itself, which keeps
					// the chain going.
					StartCoroutine(HandleFreeSpinResult(spinResult));
				},

				//  Failure
				() => 
				{
					Trace.TraceError("Respin Failed!!!!");
				}
			);


			UpdateRemainingFreeSpins(--remainingFreeSpinCount);

			DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(
			ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), 
				new System.Collections.Generic.Dictionary<string, string>() 
				{
					{ "st2", SubView.GameID },
					{ "v", 0.ToString() }
				}
			);
		}
		
		/// <summary>
		/// Clears leftover respin effects, waits 2.2 seconds, and only then increments the
		/// subview's free spin counter.
		/// </summary>
		private IEnumerator updateTextBeforeFreeSpin()
		{
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects()); //this will clear respin effects, if they were not cleared while handling the spin result.
			yield return new WaitForSeconds(BEFORE_TEXTUPDATE_TIME);
			++SubView.freeSpinsCount;
		}

		/// <summary>
		/// Outside free spin mode, this enters the mode: it sets the count, disables the button,
		/// hides the progressive, and sends the first request or ends at once if the count is 0.
		/// Inside the mode it only adds respins and updates the label, and the running
		/// HandleFreeSpinResult chain uses the larger count.
		/// </summary>
		public IEnumerator BeginFreeSpins(int respins)
		{
			SubView.ClearPayLines(true);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			
			popsicle.Lock ();

			if (!IsFreeSpinMode())
			{
				if (IsAutoSpinMode())
					StopAutoSpin(true);
			
				EventManager.OnLockView(true);

				remainingFreeSpinCount = respins;
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);

				UpdateRemainingFreeSpins(respins);
				SetFreeSpinMode(true);
				
				if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
				{
					MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
					MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
					MetaControllers.GetInstance().ProgressiveController.isEnabled = false;
				}

				if (remainingFreeSpinCount > 0)
					SendFreeSpinRequest();
				else
					StartCoroutine(EndFreeSpins());
			}
			else
			{
				remainingFreeSpinCount += respins;
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.beanstalk_MessageOpen);
				yield return StartCoroutine(SubView.ShowEffect(spinButton.transform, SubView.respinBtnBurst, 2f, 0.4f));

				UpdateRemainingFreeSpins(remainingFreeSpinCount);
				yield return new WaitForSeconds(0.5f);
			}

			yield return null;
		}

		/// <summary>
		/// Shows the grow effect on every jack reel and then enters respins with the count already
		/// restored from the jack rows.
		/// </summary>
		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);

			for (int ii = 0; ii < JackRowIndices.Length; ii++)
			{
				if (JackRowIndices[ii] != -1)
					ShowWildJackGrowEffect(ii);
			}

			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}
		
		/// <summary>
		/// Turns off the effects on every reel, leaves respin mode and detaches all jacks. After a
		/// one-second pause it shows the total win only when more than one respin was granted and
		/// something was won.
		/// </summary>
		public IEnumerator EndFreeSpins()
		{
			// Reset FS logic
			SubView.freeSpinBGCreated = false;
			SubView.freeSpinsCount = 0;
			
			for(int i = 0; i < slotReels.Length; i++)
			{
				ShowWildJackGrowEffect(i, false);
			}
			
			DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State state = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)GameManager.GetInstance().GetMetaData().GetState("SlotsState");
			popsicle.gameObject.SetActive(true);
				
			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
			SetFreeSpinMode(false);
			
			indexOfRaisingJack = -1;

			//Detaching jacks
			foreach (SlotReel sr in SubView.SlotReels)
			{
				BeanstalkSlotReel bSlotReel = (BeanstalkSlotReel)sr;
				bSlotReel.DetachObject();
			}
			
			//Wait for a second before proceeding to show wins
			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			
			if (startingFreeSpinCount > 1 && freeSpinWinTotal > 0)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.beanstalk_MessageOpen, 0.6f);
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("TOTAL WIN ", NumberFormatter.FormatNumber(freeSpinWinTotal, NumberFormatter.FORMATTING.SHORT) + " CHIPS", 0.7f, 0.7f, 3.5f));
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.beanstalk_MessageClose, 0.6f);
			}
			
			freeSpinWinTotal = 0;
		}

		/// <summary>
		/// The amount shown comes from the parameter, but the message uses the field. A count of 2
		/// shows "2 RESPINS LEFT!", 1 shows "1 RESPIN LEFT!", and 0 shows "LAST RESPIN" with the
		/// button reading LAST / RESPIN.
		/// </summary>
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetSpinText("RESPINS");
			spinButton.SetAmount(remaining);

			if (remainingFreeSpinCount == 0)
			{
				popsicle.SetMessage(string.Format("LAST RESPIN", remainingFreeSpinCount));
				spinButton.SetSpinText("LAST");
				spinButton.SetAmount("RESPIN");
			}
			else
				popsicle.SetMessage(string.Format("{0} RESPIN{1} LEFT!", remainingFreeSpinCount, remainingFreeSpinCount > 1 ? "S" : string.Empty));
		}

		/// <summary>
		/// The order matters: log the win, flag any blocking bonus, wait out the minimum time, stop
		/// the reels, drain suppressed popups, show results, then check for extra respins.
		/// </summary>
		public IEnumerator HandleSpinResult(ISpinResult spinResult)
		{	
			if (spinResult.TotalPayout > 0)
			{
				DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(
				ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin), 
					new System.Collections.Generic.Dictionary<string, string>() 
					{
						{ "st2", SubView.GameID },
						{ "v", spinResult.TotalPayout.ToString() }
					}
				);
			}


			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);
			
			//Ensure that the spinning lasts at least MIN_SPIN_TIME
			while ((Time.time - spinStartTime) < MIN_SPIN_TIME) {
				yield return null;
			} 
			
			yield return StartCoroutine(StopSpin(spinResult));
			SubView.OnSpinComplete();
			
			if (spinResult.Common.ChallengeCompletedEvent != null)
			{
				Trace.TraceInformation(
				"Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + 
				", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + 
				" Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
			}
			
			yield return DrainSuppressionQueue();
			
			yield return StartCoroutine(DisplaySpinResults(spinResult));
			yield return StartCoroutine(CheckExtraRespins((RespinResult)spinResult));
			
		}
		
		/// <summary>
		/// Extra respins re-pick the climbing jack and go through BeginFreeSpins. While in free
		/// spin mode, that only adds to the count.
		/// </summary>
		protected IEnumerator CheckExtraRespins(RespinResult result)
		{
			int extraspins = result.CheckExtraRespins();
			
			if (extraspins > 0)
			{
				UpdateNewJackIndex();
				yield return StartCoroutine(BeginFreeSpins(extraspins));
			}

			yield return null;
		}

		/// <summary>
		/// When respins remain, the next request is sent. Otherwise EndFreeSpins runs without being
		/// awaited, and the 4-second wait covers its pause and total-win text before the payline
		/// cycle restarts.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult (ISpinResult spinResult) 
		{
			yield return StartCoroutine(HandleSpinResult(spinResult));
			EventManager.OnUpdateChipDisplay();

			if (remainingFreeSpinCount > 0)
				SendFreeSpinRequest();
			else
			{
				StartCoroutine(EndFreeSpins());
				yield return new WaitForSeconds(4f);
				
				SubView.ClearPayLines(true);
				yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
			}
		}

		public IEnumerator SpinResultHelper( ISpinResult result){

			// this function is not being used right now, it is just being defined here in order to comply with the ISpinController interface
			yield return null;
		}

		/// <summary>
		/// Attaches each jack to its reel at its row, applied immediately when asked, then shows
		/// the saved empty locks once.
		/// </summary>
		protected IEnumerator PlaceJack(bool applyImmediately)
		{

			for(int ii = 0; ii < JackRowIndices.Length; ii++)
			{
				if (JackRowIndices[ii] == -1)
					continue;

				BeanstalkSlotReel sr = (BeanstalkSlotReel)slotReels[ii];

				SubView.ShowWildJackBurstFrameEffect(ii);
				sr.AttachObject(SubView.GetJackObjectAtIndex(ii), JackRowIndices[ii]);

				if (applyImmediately)
					sr.ApplyAttachment();
			}

			if (EmptyLocks != null)
			{
				foreach (int reelIndex in EmptyLocks)
				{
					SubView.ShowWildJackBurstFrameEffect(reelIndex);
					ShowWildJackGrowEffect(reelIndex);
				}

				EmptyLocks = null;
			}

			yield return null;
		}

		/// <summary>
		/// Raises the climbing jack one row and re-picks the climber. A jack at row 0 goes to -1,
		/// so the next reel with a jack takes over. The model is updated at once, while the
		/// animation moves the jack one symbol height up over 1 second.
		/// </summary>
		protected IEnumerator MoveJack()
		{
			if (JackRowIndices[indexOfRaisingJack] != -1)
			{
				GameObject jack = SubView.GetJackObjectAtIndex(indexOfRaisingJack);
				JackRowIndices[indexOfRaisingJack]--;
				UpdateNewJackIndex();
	
				Animator anim = jack.GetComponent<Animator>();

				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), SoundList.beanstalk_jackClimb);
				anim.Play("JackClimb_Anim");
				jack.transform.localPositionTo(1f, jack.transform.localPosition + new Vector3(0, SubView.SymbolHeight(), 0));
			}

			yield return null;
		}

		/// <summary>
		/// Covers a fixed 5 reels, resetting each jack row to -1 and detaching its object.
		/// </summary>
		protected void ClearJack()
		{
			for(int ii = 0; ii < 5; ii++)
			{
				if (JackRowIndices[ii] != -1)
				{
					JackRowIndices[ii] = -1;
					BeanstalkSlotReel sr = (BeanstalkSlotReel)slotReels[ii];
					sr.DetachObject(false);
				}
			}
		}

		/// <summary>
		/// Picks the lowest reel index that still has a jack. If none remain, indexOfRaisingJack
		/// keeps its old value.
		/// </summary>
		private void UpdateNewJackIndex()
		{
			for(int ii = 0; ii < JackRowIndices.Length; ii++)
			{
				if (JackRowIndices[ii] > -1)
				{
					indexOfRaisingJack = ii;
					break;
				}
			}
		}
		
		/// <summary>
		/// Button and popsicle unlock only outside free spin mode and with no blocking bonus.
		/// Spinning is cleared before payline wins play, and bonus events run before the
		/// spin-complete event.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults (ISpinResult spinResult) 
		{
			if (IsFreeSpinMode())
				freeSpinWinTotal += spinResult.TotalPayout;

			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
			{
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock ();

				if (remainingFreeSpinCount == 0)
					SubView.StartCoroutine("LoopIdleMessages");
			}
			
			SetSpinning(false, spinResult);
			
			if (spinResult.TotalPayout > 0)
			{
				SubView.CalculateOffset();
				yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
			}
			
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
			SlotsEventManager.OnSpinComplete(spinResult);
		}
		
		
		/// <summary>
		/// For each triggered respin component, this highlights the trigger, loads the jacks and
		/// sets the leftmost as the climber. It then shows the grow effects and enters respins with
		/// the component's step count.
		/// </summary>
		public virtual IEnumerator HandleBonusResult (ISpinResult spinResult) 
		{
			yield return null;

			PlayBackgroundMusic(true);
			foreach (var component in spinResult.BonusComponents)
			{
				if (component is RespinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					RespinsSpinResult fsComponent = (RespinsSpinResult)component;
					
					yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
					JackPositionType leftmost = fsComponent.RespinsTriggerInstant.LeftMost;
					
					UpdateJackRows(leftmost, fsComponent.RespinsTriggerInstant.Others);
					indexOfRaisingJack = leftmost.ReelIndex;

					for(int ii = 0; ii < JackRowIndices.Length; ii++)
					{
						if (JackRowIndices[ii] != -1)
							ShowWildJackGrowEffect(ii);
					}

					yield return new WaitForSeconds(0.5f);
					yield return StartCoroutine(BeginFreeSpins(fsComponent.GetSteps()));
				}
			}
		}
		
		/// <summary>
		/// True switches to the respin loop as music. False stops both that loop and the music.
		/// </summary>
		protected void PlayBackgroundMusic(bool playing)
		{
			if (playing)
				SoundManager.GetInstance().SwitchMusic(ConfigManager.Config.GetBundleForGame(SubView.GameID), backgroundMusic, 0.5f, 0f, 0f, true);
			else
			{
				SoundManager.GetInstance().StopLoopingSoundEffect(backgroundMusic);
				SoundManager.GetInstance().StopMusic();
			}
		}

		private IEnumerator RecoverRSFromJackStack()
		{
			yield return StartCoroutine(WaitBeforeRestartingFreeSpins());
		}
		
		/// <summary>
		/// Recovery happens at most once per flag set, because the flag is cleared before the
		/// delayed restart begins.
		/// </summary>
		public void Enter() 
		{
			SubView.AssignReelStrips(ReelStripType.RESPIN_REELS);

			if (recovering) 
			{
				recovering = false;
				StartCoroutine(RecoverRSFromJackStack());
			}
		}
		
		/// <summary>
		/// Removes jacks, stops the respin music, restarts idle messages, restores the base reel
		/// strips, and shows the progressive container again if the game has one.
		/// </summary>
		public void Exit()
		{
			ClearJack();
			PlayBackgroundMusic(false);
			SubView.StartCoroutine("LoopIdleMessages");
			SubView.AssignReelStrips(ReelStripType.MPF_REELS);
			
			if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
				MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
		}

		/// <summary>
		/// Autospin is not supported here: every autospin query returns false and the rest are
		/// no-ops.
		/// </summary>
		public void Suspend() { }
		public void Resume() { }

		public bool TryStartAutoSpin(int autospins) { return false; }
		public bool IsAutoSpinMode() { return false; }
		public void StopAutoSpin(bool preserve = false) { }
		public void RestartAutoSpins() { }
		public void EndAutoSpins() { }
		public bool WillExitAutoSpinMode() { return false; }
		public void OnViewWillDisappear() { }
	}
}
