using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using DorveRo.Analytics;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.CaddyShaq
{
	public class CaddyShaqShaqSpinController : MonoBehaviour, ISpinController
	{
		private static System.Action equesttle;
		protected const float MIN_SPIN_TIME = 1f;
		public float VariableReelStopTime { get; set; }
		protected const float MIN_FREESPIN_TIME = .5f;
		protected const float MIN_AUTOSPIN_TIME = .5F;
		protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1;
		protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1f;
		protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
		protected const float MPF_SCALE_INTERVAL = 4.5f;
		protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2f;

		protected const float REEL_SPACING = 328f;
		protected const float REELS_X_OFFSET = -657f;
		protected const float REELS_Y_OFFSET = 626f;
		
		// Global data handled by the slot controller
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

		public int freeSpinSymbolsAccumulated { get; private set; }
		//Added for Shaq

		protected List<int> freeSpinsGiven = new List<int>();
		
		protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

		protected CaddyShaqSlotsSubView SubView;
		protected Popsicle popsicle;
		protected SpinButton spinButton;
		protected SlotReel[] slotReels;

		protected float spinStartTime;
		protected bool isSpinning;

		protected bool recoveringShaqSpinMode;
		protected bool shaqSpinMode;
		protected bool willEnterBonusGame;

		protected int remainingAutoSpinCount;
		protected long requiredFreeSpinWager;
		protected long freeSpinWinTotal;
		protected Material paylineMaterial;
		protected int resultIndex;

		protected bool suppressionQueueDrained;

		protected int wrongGameSpinCounter;

		protected int NUMBER_OF_PAYLINES = 30;

		protected float reelSpacing = REEL_SPACING;
		protected float reelsXOffset = REELS_X_OFFSET;
		protected float reelsYOffset = REELS_Y_OFFSET;

		public bool StillInFreeSpins = false;
		
		protected static int static_RESUME_AUTOSPIN_COUNT = 0;

		#region ISpinController implementation

		public IEnumerator PlayOpeningAnimation()
		{
			yield return null;

			// Started without waiting, so the opening animation ends at once while the bonus
			// restart waits its one second.
			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			// The incoming state is cast to the local State type; a state of another type yields
			// null and the check below throws.
			State state = slotsState as State;

			SubView = (CaddyShaqSlotsSubView) subview;

			// Subscribed on every Initialize and never removed here, so repeated calls add more
			// handlers.
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			//Shaq Spin Continue
			if (state.ShaqSpinState != null && state.ShaqSpinState.Length > 0 && state.ShaqSpinState[0].NumRemainingShaqSpins > 0)
			{
				// If we're here it means we need to resume the shaq spins.
				requiredFreeSpinWager = state.ShaqSpinState[0].RequiredWager;
				freeSpinWinTotal = state.ShaqSpinState[0].AmountWonInBatchSoFar;
				recoveringShaqSpinMode = true;
			}
		}

		private void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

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
		/// Sets the spinning.
		/// </summary>
		/// <param name="spinEnabled">Enable or disable spinning</param>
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

		// A helper function that adds a configurable delay, forcing reels to spin at a delay.
		private IEnumerator SpinHelper()
		{
			// Bumped before each spin so each spin gets a new result index.
			resultIndex++;
			yield return StartCoroutine(SubView.coKillPaylineCycle());

			foreach (SlotReel sr in slotReels)
			{
				if (sr.gameObject.activeSelf)
				{
					sr.PrimeReel();
				}
			}

			// Wait for some delayed period after priming reels.
			float dtime = Time.deltaTime;
			float elapsedTime = 0.0f;

			// Reels are primed first and only spin after MIN_FREESPIN_TIME (half a second) of
			// frame time has passed; inactive reels are never primed or spun.
			while (elapsedTime <= MIN_FREESPIN_TIME)
			{
				yield return null;
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}

			foreach (SlotReel sr in slotReels)
			{
				if (sr.gameObject.activeSelf) // only spin active reels
				{
					sr.Spin();
				}
			}
		}

		protected Coroutine DrainSuppressionQueue()
		{
			return StartCoroutine(DrainSuppressionQueueHelper());
		}


		protected IEnumerator DrainSuppressionQueueHelper()
		{
			// Taken first from the global queue, because the drained event may never fire again if
			// nothing is pending; without this check the loop below could wait forever.
			suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
			EventManager.OnSuppressPopup(false);
			while (!suppressionQueueDrained)
			{
				yield return null;
			}
		}

		public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			int bonusSymbols = 0;
			int bonusInReel = 0;

			for (int i = 0; i < slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];

				for (int j = 0; j < SubView.getVisibleSymbolsPerReel(); ++j)
				{
					// Reads the symbols from spinResult rather than the reelsBySymbolIndex
					// argument, so the two are expected to hold the same layout; the row count
					// comes from the subview, not from the array length.
					if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
					{
						bonusInReel = 1;
						break;
					}
				}

				// Play Anticipation Animation if necessary.
				if (bonusSymbols > 1)
				{
					Vector3 pos = sr.transform.position + Vector3.up * (SubView.SymbolHeight() * 2);

					if (bonusInReel > 0)
					{
						//this is a hack because Unity's children were freaking out about the effect ending
						//and informing the reel because I think I'm already late the reel has already declared itself stopped
						//so the effect is flooding the controller with messages after it declared stop
						//so I am using this anticipationState to ignore the event message
						//I think what should really happen is the controller should wait for all effects to complete
						//before it stops the spin
						//this would fix a lot of chopiness/ugliness
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
					}
					else
					{
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
					}

					// Holds this reel back two seconds so the anticipation effect plays before the
					// reel is told to stop; with several qualifying reels the delays add up.
					yield return new WaitForSeconds(2f);
				}

				bonusSymbols += bonusInReel;
				bonusInReel = 0;
				if (sr.gameObject.activeSelf) // only spin active reels
				{
					StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				}

				SubView.SendStopAlert(i, reelsBySymbolIndex);

				// Reels stop one after another 0.3 seconds apart; with five reels and no
				// anticipation the last stop request goes out about 1.2 seconds after the first.
				yield return new WaitForSeconds(0.3f);
			}

			yield return StartCoroutine(WaitForReelSpinCompletion());

			yield break;
		}

		public IEnumerator WaitForReelSpinCompletion()
		{
			bool allReelsStopped = false;

			while (!allReelsStopped)
			{
				yield return null;

				allReelsStopped = true;
				for (int i = 0; i < slotReels.Length; ++i)
				{
					SlotReel sr = slotReels[i];
					// Checks every reel, active or not, so an inactive reel must report isSpinning
					// false or this loop never ends.
					if (sr.isSpinning)
					{
						allReelsStopped = false;
					}
				}
			}
		}

		public bool IsFreeSpinMode()
		{
			return false;
		}
		
		public void SetFreeSpinMode(bool isFreeSpinMode)
		{
		}

		public bool IsShaqSpinMode()
		{
			return shaqSpinMode;
		}

		public void SetShaqSpinMode(bool isShaqSpinMode)
		{
			shaqSpinMode = isShaqSpinMode;
		}

		// Waiting for Sliding Start Button to appear on screen.
		IEnumerator WaitBeforeRestartingFreeSpins()
		{
			yield return new WaitForSeconds(1f);

			// Always restarts with one spin, whether or not a Shaq spin state was being recovered.
			RestartFreeSpins();
		}

		public void SendFreeSpinRequest()
		{
			// Only display this if we've already earned some free spins, otherwise we might play the SHAQ SPINS WON
			// associated sequence with this update.
			if (IsShaqSpinMode())
			{
				// Anticipation coroutine set to run independent of HandleSpinResult so as to circumvent it's delay.
				StartCoroutine(updateTextBeforeFreeSpin());
			}

			DotNetMobileServer.GetInstance().Slots_ShaqSpin(SubView.GameName(), requiredFreeSpinWager, 1, freeSpinsGiven.ToArray(),
				(spinResult) =>
				{

					if (spinResult.ShouldTriggerCommonEvents)
					{
						TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
					}

					SubView.mostRecentResult = spinResult;

					DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State curState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State) SubView.metaData.GetState("SlotsState");
					if (curState != null)
					{
						curState.ApplySpinResult(spinResult);
					}
					StartCoroutine(HandleFreeSpinResult(spinResult));
				},
				() =>
				{
				}, SubView.GameID
			); // End Slots_ShaqSpin

			// Ensure that the display count matches the count for the relevant spins in spin state.
			// It actually gets updated here, once the requesting for the spins has begun.
			UpdateRemainingFreeSpins(1);

			// Reels start spinning while the request is in flight; HandleFreeSpinResult later
			// enforces the minimum spin time before stopping them.
			Spin();

			ITrackingEvent truv = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin);
			Dictionary<string, string> dataTruv = new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", "0" } };
			UniversalAnalyticsManager.Instance.LogEventWithParameters(truv, dataTruv);
		}
	
		IEnumerator updateTextBeforeFreeSpin()
		{
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			PlayParticlesOnFreeSpinMsg();
			
			yield return new WaitForSeconds(2.2f);

			//This really just updates the label behind some fancy shenanigans
			SubView.freeSpinsCount++;
		}
		
		void PlayParticlesOnFreeSpinMsg()
		{
		}

		/// <summary>
		/// Does most of the work you would expect for kicking off free spins. In addition it 
		/// set the state of the spinController to reflect entering the freespin mode.
		/// Note this method should only be called by the spin controller's internal state machine.
		/// </summary>
		public IEnumerator BeginFreeSpins(int freespins)
		{

			SubView.ClearPayLines(true);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

			// The first trigger enters the bonus; a further trigger while already in Shaq spin
			// mode only shows the "MORE FREE SPINS" text and sends no request.
			if (!IsShaqSpinMode())
			{
				if (IsAutoSpinMode())
				{
					StopAutoSpin(true);
				}

				EventManager.OnLockView(true);

				spinButton.SetButtonEnabledWithColor(false, SpinButton.COLOR_FREESPIN);

				UpdateRemainingFreeSpins(freespins);

				SetShaqSpinMode(true);
				popsicle.gameObject.SetActive(false);

				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CaddyShaq"), SoundList.caddyshaq_freespin_lasers, 0.5f);
				SubView.TurnFreeSpinEffects(true);
				SubView.StartShaqStaqAnimSeq();

				// StillInFreeSpins skips the fade and waits three seconds instead, so the
				// background keeps its current shade.
				if (SubView.backGround != null && !StillInFreeSpins)
				{
					// Darkens from 1 to 0.6 at 0.2 per second, so the fade takes about two seconds
					// before the first bonus request.
					float darken = 1f;
					while (darken > 0.6f)
					{
						darken -= 0.4f * Time.deltaTime / 2f;
						tk2dSprite s = SubView.backGround.GetComponent<tk2dSprite>();
						s.color = new Color(darken, darken, darken, 1);
						yield return null;
					}
				}
				else
				{
					// We don't have a darkenOverlay to turn down, so let's wait a bit for them to read the message.
					yield return new WaitForSeconds(3f);
				}

				SendFreeSpinRequest();

			}
			else
			{
				yield return StartCoroutine (SlotsEffectsManager.GetInstance ().FreeSpinEffectsCtrller.coCreateFreeSpinText ("+" + freespins.ToString (),
				                                                                                                             "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
			}

			yield return null;
		}

		private void RestartFreeSpins()
		{
			SubView.spinButton.SetColor(SpinButton.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(1));
		}

		public IEnumerator EndFreeSpins()
		{
			// A negative value means no pending level change; it is reset to -1 so the transition
			// runs only once.
			if (SubView.levelChangeAfterFreeSpin >= 0)
			{
				StartCoroutine(SubView.LevelTransition(SubView.levelChangeAfterFreeSpin));
				SubView.levelChangeAfterFreeSpin = -1;
			}

			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

			SubView.freeSpinBGCreated = false;
			SubView.wasInFreeSpinMode = true;
			SubView.freeSpinsCount = 0;

			GameManager.GetInstance().GetMetaData().GetState("SlotsState");

			var transRootGO = new GameObject();
			transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
			transRootGO.transform.localPosition = Vector3.zero;

			if (SubView.backGround != null && !StillInFreeSpins)
			{
				// Brightens from 0.6 back to 1 at 2 per second, about 0.2 seconds; the Min clamp
				// keeps the colour from passing full white.
				float darken = 0.6f;
				while (darken < 1f)
				{
					darken += 0.4f * Time.deltaTime / (0.2f);
					darken = Mathf.Min(darken, 1f);
					tk2dSprite s = SubView.backGround.GetComponent<tk2dSprite>();
					s.color = new Color(darken, darken, darken, 1);
					// A new TurnFXOff coroutine starts every frame of the fade, so several of them
					// each switch the free-spin effects off after 3.2 seconds.
					StartCoroutine(TurnFXOff());
					yield return null;
				}

				SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.caddyshaq_freespin_lasers);

				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			}
			else
			{
				yield return new WaitForSeconds(3f);
			}

			// Payline cycling is restarted only when the handler's previous state was not
			// FREESPIN.
			if ((SubView.SpinCompleteHandler as CaddyShaqSpinCompleteHandler).PreviousSpinState != SpinCompleteHandler.SpinState.FREESPIN)
			{
				StartCoroutine(SubView.StartPaylineCycle(SubView.mostRecentResult));
				StartCoroutine(TurnFXOff());
			}

			popsicle.gameObject.SetActive(true);
			SetShaqSpinMode(false);

			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

			// Cleared here so the next bonus round starts its total and trigger list empty;
			// freeSpinsGiven is sent with every Shaq spin request.
			freeSpinWinTotal = 0;
			freeSpinsGiven = new List<int>();
			SubView.SpinCompleteHandler.ExitCurrentState();
		}
		private IEnumerator TurnFXOff()
		{
			GameObject ps = SubView.mpf.transform.Find("CaddyShaqRegularEffects").gameObject;
			ParticleSystem[] parSysCmpnts = ps.transform.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < parSysCmpnts.Length; ++i)
			{
				var em = parSysCmpnts[i].emission;
				em.enabled = true;
			}

			yield return new WaitForSeconds(3.2f);
			SubView.TurnFreeSpinEffects(false);
		}
		
		protected void UpdateRemainingFreeSpins(int remaining)
		{
			spinButton.SetTypeText("SPIN");
			spinButton.SetSpinText("UNTIL");
			spinButton.SetAmount("WIN");
		}

		public virtual string GetFreeSpinPayoutValue()
		{
			return "EXTRA WILDS PER SPIN";
		}

		public virtual string GetFreeSpinMessage()
		{
			return "3X pays in SHAQ SPIN Bonus";
		}

		#endregion

		public IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            if (spinResult.TotalPayout > 0) {
                if (MetaControllers.GetInstance ().ProgressiveController.progressiveIsQualified ()) {
                    ITrackingEvent truvProgressive = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive);
                    Dictionary<string, string> dataProgressive = new Dictionary<string,string> { 
                        { "st2", SubView.GameID }, 
                        { "v", spinResult.TotalPayout.ToString() }
                    };
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(truvProgressive, dataProgressive);
                } else {
                    ITrackingEvent truv = ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin);
                    Dictionary<string, string> data = new Dictionary<string,string> { 
                        { "st2", SubView.GameID }, 
                        { "v", spinResult.TotalPayout.ToString() }
                    };
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(truv, data);
                }
            }

           SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            // Make sure we take a user specified minimum time to stop reels.
            while ((Time.time - spinStartTime) < MIN_SPIN_TIME)
            {
                yield return null;
            }

            var spins = StopSpin(spinResult.ReelsBySymbolIndex, spinResult);

            yield return StartCoroutine(spins);
			
			SubView.OnSpinComplete();
            
            if (spinResult.Common.ChallengeCompletedEvent != null)
            {
                Trace.TraceInformation("Challenge Completed: {0}, Stars Completed: {1} Progress: {2}",
                    spinResult.Common.ChallengeProgress.ChallengeTitleLocKey,
                    spinResult.Common.ChallengeProgress.CompletedStars,
                    spinResult.Common.ChallengeProgress.CurrentGoals, true);
            }
            
            // Re-enables popups and waits until every suppressed event has been shown, so results
            // and bonus handling are not drawn over queued popups.
            yield return DrainSuppressionQueue();

            //queue up correct state for spin complete handler
            yield return StartCoroutine(DisplaySpinResults(spinResult));
        }


		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
			yield return StartCoroutine(HandleSpinResult(spinResult));

			EventManager.OnUpdateChipDisplay(true, true);
			
			var res = spinResult as SpinResult;
			// Each Shaq spin result either asks the server for another spin or ends the round, so
			// the bonus keeps spinning one request at a time until the server flags SpinsToWinEnd.
			if (!res.SpinsToWinEnd)
			{
				SendFreeSpinRequest();
			}
			else
			{
				StartCoroutine(EndFreeSpins());

				// EndFreeSpins runs on its own; this four-second wait lets its fade and effect
				// clean-up get under way before SpinResultHelper is called.
				yield return new WaitForSeconds(4);
				
				StartCoroutine(SpinResultHelper(spinResult));

			}
		}

		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (IsShaqSpinMode())
			{
				// In free spin mode the popsicle doesn't update!?
				freeSpinWinTotal += spinResult.TotalPayout;
			}
			
			// Outside the bonus and with no blocking bonus the player regains control; during Shaq
			// spins the button and popsicle stay locked.
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsShaqSpinMode() && !IsFreeSpinMode())
			{
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();
				if (spinResult.TotalPayout == 0)
				{
					SubView.StartCoroutine("LoopIdleMessages");
				}
				else
				{
					popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT));
				}

				// When a bonus game is about to start the view stays locked so the player cannot
				// leave before it opens.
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
		
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult)
		{
			yield return null;

			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is ShaqSpinsSpinResult && ((SlotsBonusComponent) component).HasTriggered())
				{
                    ShaqSpinsSpinResult fsComponent = (ShaqSpinsSpinResult) component;

					SubView.handleFreeSpinInstantSound();
					yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));

					yield return new WaitForSeconds(0.6f);
					
					// Records each trigger's spin count; the whole list goes with every later Shaq
					// spin request.
					freeSpinsGiven.Add(fsComponent.ShaqSpinsTriggerInstant.NumShaqSpins);
					requiredFreeSpinWager = fsComponent.ShaqSpinsTriggerInstant.RequiredWager;
					// Loops over all components, so several triggers in one result each run
					// BeginFreeSpins in turn.
					yield return StartCoroutine(BeginFreeSpins(fsComponent.ShaqSpinsTriggerInstant.NumShaqSpins));
				}
			}
			yield break;
		}
		#region IStateController implementation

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
		
		#endregion
		
		#region IStateAutoSpinner implementation
		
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

		/// <summary>
		/// Does most work to start auto spins again, but doesn't save state.
		/// </summary>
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

	public class CaddyShaqSlotsSpinController : SlotsSpinController
	{
		public override void Enter()
		{
			StartCoroutine(coEnter());
		}

		protected IEnumerator coEnter()
		{
			// Zero or less restores the normal button text; a pending auto-spin resume keeps the
			// view locked.
			if (static_RESUME_AUTOSPIN_COUNT <= 0)
			{
				EventManager.OnUnlockView();
				popsicle.Unlock();
				spinButton.SetTypeText(string.Empty);
				spinButton.SetSpinText("SPIN");
				spinButton.SetAmount(SubView.GetSpinCost());
			}

			spinButton.SetButtonEnabled(false);

			// Delay start to allow background transitions to complete.
			yield return new WaitForSeconds(1f);

			// Fancy reel drop animation
			for (int reelIndex = 0; reelIndex < 5; ++reelIndex)
			{
				StartCoroutine(slotReels[reelIndex].IntroAnimation());
				yield return new WaitForSeconds(0.1f);

			}

			yield return new WaitForSeconds(0.5f);

			// PAUSE for effect before allowing first spin - helps get the user ready ;)
			// NOTE: in this same time I am calling a routine to resume autospins if need be - have to do it here
			// before the spin button becomes enabled otherwise the two execute at once - boo!
			spinButton.GetComponent<HUDItem>().Show(0.25f);

			// The autospin restart is started before the button is enabled, so the two cannot both
			// start a spin.
			if (static_RESUME_AUTOSPIN_COUNT > 0)
			{
				// Wait a little before turning the button back on and restarting the spin.
				StartCoroutine(WaitBeforeRestartingAutoSpins());
			}
			else
			{
				spinButton.SetButtonEnabled(true);
			}
		}


		protected override IEnumerator WaitForSubviewToClearStartSpin()
		{
			var csv = SubView as CaddyShaqSlotsSubView;
			yield return StartCoroutine(csv.CoEndShaqStaqAnimSeq());
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			// Reel stops and their effects are left to the subview; this only waits until every
			// reel reports stopped.
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
		
		protected override IEnumerator SpinHelper()
		{
			resultIndex++;
			yield return StartCoroutine(SubView.coKillPaylineCycle());

			foreach (SlotReel sr in slotReels)
			{
				if (sr.gameObject.activeSelf)
				{
					sr.PrimeReel();
				}
			}

			// Wait for some delayed period after priming reels.
			float dtime = Time.deltaTime;
			float elapsedTime = 0.0f;

			// This subclass primes reels for 0.3 seconds instead of MIN_FREESPIN_TIME before
			// spinning them.
			while (elapsedTime <= 0.3f)
			{
				yield return null;
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}

			foreach (SlotReel sr in slotReels)
			{
				if (sr.gameObject.activeSelf) // only spin active reels
				{
					sr.Spin();
				}
			}
		}
	}
}
