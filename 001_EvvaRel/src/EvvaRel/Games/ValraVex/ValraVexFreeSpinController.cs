/*
 * Runs the reel spin and free-spin flow for the ValraVex slot game. Initialize restores any
 * pending free-spin batch from server state, and Activate caches the reels, popsicle, spin button
 * and accumulator that the spin coroutines read, so Activate must run before any spin. A free spin
 * goes from SendFreeSpinRequest to the server callback, then HandleFreeSpinResult,
 * HandleSpinResult (minimum spin time, surfer and wild effect, reel stop, drained popups) and
 * DisplaySpinResults (accumulator, paylines, bonus events), and loops until the count runs out.
 * Those coroutines share remainingFreeSpinCount, freeSpinsGiven, requiredFreeSpinWager and
 * freeSpinWinTotal, and every auto-spin member of ISpinController is empty or returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.ValraVex;
using UnityEngine;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.ValraVex {
	public class ValraVexFreeSpinController : MonoBehaviour, ISpinController {

		//Timing Constants
		protected const float MIN_SPIN_TIME = 1.0f;
		/// <summary>
		/// SpinHelper waits this long after priming the reels before giving them speed and spinning
		/// them; MIN_SPIN_TIME above is the floor HandleSpinResult keeps between the spin start and
		/// the reel stop.
		/// </summary>
		protected const float MIN_FREESPIN_TIME = 0.5f;
		protected const float MIN_AUTOSPIN_TIME = 0.5f;

		//Bonus Trigger Machine (BTM) Constants
		protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1.0f;
		protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1.0f;
		protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;
		protected const float MPF_SCALE_INTERVAL = 4.5f; //4.5s
		protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2.0f;

		//Reel constants
		protected const float REEL_SPACING = 328f;
		protected const float REELS_X_OFFSET = -657f;
		protected const float REELS_Y_OFFSET = 626f;

		//trace constants
		protected const string PAYLINE_KEY = "payline"; //Unused
		protected const string REEL_INDICIES_KEY = "reelIndicies"; //Unused
		protected const string WIN_AMOUNT_KEY = "winAmount"; //Unused

		//Button Constants - This metaGame has a different offset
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

		/// <summary>
		/// Set in Initialize and cast to ValraVexSlotsSubView in many places, so at runtime it must
		/// be that subclass for the surfer, doober, accumulator and end-of-batch calls to work.
		/// </summary>
		protected EvvaRel.Framework.SlotsSubViewBase SubView;

		protected Popsicle popsicle;

		protected SpinButtonBase spinButton;

		protected SlotReel[] slotReels;

		protected int NUMBER_OF_PAYLINES = 30;

		protected ValraVexAccumulator accumulator;

		/// <summary>
		/// Taken from Time.time by SetSpinning(true); HandleSpinResult compares against it to
		/// enforce MIN_SPIN_TIME.
		/// </summary>
		protected float spinStartTime;

		protected bool isSpinning = false;
		protected bool recoveringFreeSpinMode = false;

		/// <summary>
		/// Written only by SetFreeSpinMode, which also drives the SpinCompleteHandler transitions;
		/// everything else reads it through IsFreeSpinMode.
		/// </summary>
		protected bool freespinMode = false;
		protected bool willEnterBonusGame = false;
		/// <summary>
		/// Decremented before each free spin is requested, increased by retriggers, and checked by
		/// HandleFreeSpinResult to decide whether to request again or end the batch.
		/// </summary>
		protected int remainingFreeSpinCount = 0;

		protected int remainingAutoSpinCount = 0;

		/// <summary>
		/// Sent with every free-spin request; it comes from recovered state or from the component
		/// that triggered the batch.
		/// </summary>
		protected long requiredFreeSpinWager = 0;
		/// <summary>
		/// Sums TotalPayout of each spin resolved while in free-spin mode; the end-of-batch
		/// coroutines show it and then reset it to zero.
		/// </summary>
		protected long freeSpinWinTotal = 0;

		protected Material paylineMaterial = null;
		/// <summary>
		/// Incremented once per SpinHelper run.
		/// </summary>
		protected int resultIndex = 0;

		/// <summary>
		/// Holds one entry per free-spin trigger (its original spin count); the whole list goes
		/// with each request as an array and is emptied when the batch ends.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();

		/// <summary>
		/// Set by the SuppressionQueueDrained event and polled by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained = false;

		protected int wrongGameSpinCounter = 0;
		//GAME DATA INFO
		protected float reelSpacing = 328f;
		protected float reelsXOffset = -657f;
		protected float reelsYOffset = 626f;

		public MetaData ValraVexMetaData = null;
		/// <summary>
		/// StopSpin sets this to 0.3 just before asking the subview to stop the reels.
		/// </summary>
		public float VariableReelStopTime { get; set; }
		/// <summary>
		/// Holds -1 when the restored state carries no accumulated free-spins component.
		/// </summary>
		public int freeSpinSymbolsAccumulated { get; private set; }

		/// <summary>
		/// Waits one frame and then starts WaitBeforeRestartingFreeSpins, which waits one more
		/// second and calls BeginFreeSpins with remainingFreeSpinCount; with a count of 0 that runs
		/// the intro sequence and goes straight to EndFreeSpinsCustom.
		/// </summary>
		public IEnumerator PlayOpeningAnimation() {
			yield return null;

			StartCoroutine(WaitBeforeRestartingFreeSpins());
		}

		//Initializes the subview and restores any free spin state
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState) {
			this.SubView = (SlotsSubViewBase)subview;

			// The subscription is what lets DrainSuppressionQueueHelper stop waiting once queued
			// popups have been shown.
			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			ValraVexMetaData = (MetaData)GameManager.GetInstance().GetMetaData();

			// Only the first FreeSpinState entry is restored; its counts, wager, original grants
			// and running win total resume the batch where the server left it.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0) {
				remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
				// AddRange appends to the existing list, so entries already in freeSpinsGiven stay
				// ahead of the restored ones.
				freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
				recoveringFreeSpinMode = true;
			}

			if (slotsState.getComponent<AccumulatedFreeSpinsStateModel>() != null) {
				freeSpinSymbolsAccumulated = slotsState.getComponent<AccumulatedFreeSpinsStateModel>().FreeSpinAccumulatorSymbols;
			} else {
				freeSpinSymbolsAccumulated = -1;
			}
		}

		public IEnumerator WaitForReelSpinCompletion() {
			bool allReelsStopped = false;
			while (!allReelsStopped) {
				yield return null;
				allReelsStopped = true;
				for (int i = 0; i < slotReels.Length; i++) {
					SlotReel sr = slotReels[i];
					if (sr.isSpinning) {
						allReelsStopped = false;
					}
				}
			}
		}

		private void OnSuppressionQueueDrained() {
			suppressionQueueDrained = true;
		}

		// Game Callbacks - Called from BaseGame
		//Used to set up the class before the spin coroutine is sent. Helps with coroutine dependencies and not having nullrefs.
		public void Activate() {
			// Every spin path reads slotReels, popsicle, spinButton and accumulator, so calling
			// Spin or BeginFreeSpins before this would hit null fields.
			slotReels = SubView.SlotReels;

			popsicle = SubView.GetPopsicle();

			this.spinButton = SubView.spinButton;
			// The accumulator may be null if the sidebar has none; Accumulate checks for that
			// before using it.
			this.accumulator = SubView.GetComponent<GameSidebarController>().GetSideItem<ValraVexAccumulator>();
		}

		/// <summary>
		/// In the base class this returns after one frame; DisplaySpinResults and
		/// HandleFreeSpinResult call it last, so a subclass can hook the end of a result here.
		/// </summary>
		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult) {
			yield return null;
		}
		/*********************************
        * SPIN SPECIFIC COROUTINES
        *********************************/
		//Sets the subview to spinning, updates the start time
		public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null) {
			// Only enabling records the start time; disabling keeps the old value, which is
			// harmless because the next Spin sets it again.
			isSpinning = spinEnabled;
			if (spinEnabled) {
				spinStartTime = Time.time;
			}
		}

		public bool IsSpinning() {
			return isSpinning;
		}

		//Action to set the normal spin button
		public void SetNormalSpinButton() {
			SubView.spinButton.SetTypeText(string.Empty);
			SubView.spinButton.SetSpinText("SPIN");
			SubView.spinButton.SetAmount(SubView.GetSpinCost());
		}

		/// <summary>
		/// Snaps the surfer to its hidden position so StopSpin can move it in again from there.
		/// </summary>
		public void SpinButtonPressed() {
			((ValraVexSlotsSubView)SubView).Surfer.transform.position = ((ValraVexSlotsSubView)SubView).SurferHidePos;
		}

		//Perform the spin itself
		public void Spin() {
			// Order matters: the start time is set first so the minimum-time wait in
			// HandleSpinResult measures from here, and the view and popups are locked before the
			// reels move.
			SetSpinning(true);

			SubView.OnSpinStart();

			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
			SlotsEventManager.OnSpinStart();
			EventManager.OnWagerStart();
			// StopCoroutine by name only matches coroutines started by name on the same object,
			// which is how DisplaySpinResults starts LoopIdleMessages on the subview.
			SubView.StopCoroutine("LoopIdleMessages");

			popsicle.SetMessage(GetFreeSpinMessage());
			// SpinHelper and the effect clearing are started, not awaited, so Spin returns at once
			// while the reels start up over the next frames.
			StartCoroutine(SpinHelper());
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		}

		/***********************
        * UTILITY COROUTINES
        ***********************/

		/// <summary>
		/// This function is used by both normal and free spin mode to begin the spin
		/// </summary>
		public IEnumerator SpinHelper() {
			resultIndex++;

			// Any payline cycle from the last result is ended before the reels are primed, so its
			// highlights don't run over the new spin.
			yield return StartCoroutine(SubView.coKillPaylineCycle());

			foreach (SlotReel sr in slotReels) {
				sr.PrimeReel();
			}

			float dtime = Time.deltaTime;
			float elapsedTime = 0f;

			// elapsedTime grows by each frame's delta after the yield; at a steady 60 fps about
			// 0.0167 s per frame, it passes 0.5 s after roughly 30 frames.
			while (elapsedTime <= MIN_FREESPIN_TIME) {
				yield return null;
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}

			foreach (SlotReel sr in slotReels) {
				// Speed is set on each reel before Spin so every reel starts at the same rate.
				sr.ReelSpeed = 7000f;
				sr.Spin();
			}
		}

		/// <summary>
		/// Returns the Coroutine so callers can yield on it and wait until all suppressed events
		/// have played.
		/// </summary>
		protected Coroutine DrainSuppressionQueue() {
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		protected IEnumerator DrainSuppressionQueueHelper() {
			// The flag is reset before popups are unsuppressed, so a drain left over from an
			// earlier spin doesn't count and a drain fired while unsuppressing still sets it; with
			// nothing pending it starts true and the loop ends at once.
			suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();

			EventManager.OnSuppressPopup(false);

			while (!suppressionQueueDrained) {
				yield return null;
			}
		}

		public virtual IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult) {

			// The result must be a SpinResult, and WildedOutReel is used directly as an index into
			// slotReels, so it has to be a valid reel index.
			int ReelWithWildOnIt = (spinResult as SpinResult).WildedOutReel;
			GameObject effect = null;
			// The wave effect is created hidden and placed at the centre of the wild reel;
			// TriggerStackedWildEffect turns it on later.
			effect = Instantiate(((ValraVexSlotsSubView)SubView).wildWaveFX);
			effect.SetActive(false);

			effect.transform.parent = slotReels[ReelWithWildOnIt].transform;
			effect.transform.localPosition = new Vector3(0, 0, 0);

			// The delay grows with the reel index: reel 0 gives 0.1 + 0.45 * 0.2 = 0.19 s, reel 2
			// gives 0.1 + 0.45 * 2.2 = 1.09 s, reel 4 gives 1.99 s.
			float surferTimer = 0.1f + (0.45f * ((ReelWithWildOnIt + 0.2f)));
			// TriggerStackedWildEffect takes 0.5 s off this, so the wave shows 0.59 s in for reel
			// 2 and on the first check for reel 0, where the delay goes negative.
			StartCoroutine(TriggerStackedWildEffect(effect, surferTimer));

			// The surfer travels to the wild reel's x while keeping its original y and z, and this
			// move is awaited, so the reels don't stop until it arrives.
			yield return StartCoroutine((((ValraVexSlotsSubView)SubView).MoveSurferToPosition(new Vector3(slotReels[ReelWithWildOnIt].transform.position.x,
																											  ((ValraVexSlotsSubView)SubView).SurferOriginalPos.y,
																											  ((ValraVexSlotsSubView)SubView).SurferOriginalPos.z),
																											  1.2f, -660f, -560f, surferTimer, true)));

			VariableReelStopTime = 0.3f;

			// The subview stops the reels on the result symbols; the exit move below starts only
			// after that finishes.
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));

			// The exit target is 1200 units right of slotReels[4], so this needs at least five
			// reels; the move is not awaited.
			StartCoroutine((((ValraVexSlotsSubView)SubView).MoveSurferToPosition(new Vector3(slotReels[4].transform.position.x + 1200,
																											((ValraVexSlotsSubView)SubView).Surfer.transform.position.y,
																											((ValraVexSlotsSubView)SubView).Surfer.transform.position.z),
																											0.8f, -660f, -700f, 1.5f, false)));

			// After the stop the wave is reparented to the Wild child of the reel's symbol at
			// location 0, so it follows that symbol; that symbol needs a child named Wild.
			effect.transform.parent = slotReels[ReelWithWildOnIt].getSymbolByLocation(0).transform.FindChild("Wild").transform;

		}

		/// <summary>
		/// Time is counted with TimeManager's DeltaTime, and the check runs before the first yield,
		/// so a delay no larger than one frame's delta turns the effect on with no wait.
		/// </summary>
		private IEnumerator TriggerStackedWildEffect(GameObject effect, float delay) {
			float timeIncrement = 0f;
			delay -= 0.5f;

			while (true) {
				timeIncrement += TimeManager.GetInstance().DeltaTime;
				if (timeIncrement >= delay) {
					effect.SetActive(true);
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// A targetReel of -1 fades every symbol on every reel over a fixed 1 second and ignores
		/// fadeTime; any other value fades only that reel over fadeTime. The tweens run on their
		/// own and this returns after one frame.
		/// </summary>
		IEnumerator FadeReelWithWildsOnIt(float fadeTime, int targetAlpha, int targetReel = -1) {
			if (targetReel != -1) {
				foreach (SlotSymbolController ctrl in slotReels[targetReel].symbolControllers) {
					StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(ctrl.GetSpriteByIndex(ctrl.currentSymbolIndex), targetAlpha, fadeTime));
				}
			} else {
				foreach (SlotReel reel in slotReels) {
					foreach (SlotSymbolController ctrl in reel.symbolControllers) {
						StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(ctrl.GetSpriteByIndex(ctrl.currentSymbolIndex), targetAlpha, 1f));
					}
				}
			}
			yield return null;
		}

		/*********************************
        * FREE SPIN COROUTINES
        *********************************/

		public bool IsFreeSpinMode() {
			return freespinMode;
		}

		public void SetFreeSpinMode(bool isFreeSpinMode) {
			// A transition runs only when the mode actually changes, so calling this with the
			// current value does nothing but reassign the flag.
			if (isFreeSpinMode && !freespinMode) {
				//transition in
				SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.FREESPIN);
			} else if (!isFreeSpinMode && freespinMode) {
				//transition out
				SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.SPIN);
			}

			freespinMode = isFreeSpinMode;
		}

		IEnumerator WaitBeforeRestartingFreeSpins() {
			yield return new WaitForSeconds(1f);
			RestartFreeSpins();
		}

		//Used to hit the server for a free spin result
		public void SendFreeSpinRequest() {
			// The count is passed before the decrement below, so the request carries the value the
			// server expects for this spin.
			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(),
															requiredFreeSpinWager,
															remainingFreeSpinCount,
															freeSpinsGiven.ToArray(),
															(spinResult) => {
																// Common events are fired and the result is stored
																// and applied to the cached SlotsState before
																// HandleFreeSpinResult runs, so later steps see the
																// updated state.
																if (spinResult.ShouldTriggerCommonEvents) {
																	TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
																}

																SubView.mostRecentResult = spinResult;

																State c = (State)SubView.metaData.GetState("SlotsState");
																if (c != null) {
																	c.ApplySpinResult(spinResult);
																}

																StartCoroutine(HandleFreeSpinResult(spinResult));
															},
															() => { },
															SubView.GameID);

			// Prefix decrement: a count of 3 is sent as 3, then 2 is stored and shown on the
			// button. The reels start right away through Spin, without waiting for the response.
			UpdateRemainingFreeSpins(--remainingFreeSpinCount);
			Spin();

			// The analytics value is always "0" for a free spin.
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>()
				.GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin), new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", "0" } });
		}

		public virtual IEnumerator BeginFreeSpins(int freespins) {
			// The first branch is entry into free spins; the else branch handles a retrigger while
			// a batch is already running.
			if (!IsFreeSpinMode()) // This is our transitioning from Reel Spin to Free Spin Mode
			{
				Trace.TraceWarning("---------->VALRAVEX FREE SPINS");
				EventManager.OnLockView(true);
				popsicle.Lock();
				// Overwrites, not adds, the remaining count on entry.
				remainingFreeSpinCount = freespins;
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
				UpdateRemainingFreeSpins(freespins);
				SetFreeSpinMode(true);

				//Clear the effects and cue the begin free spins sound
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelspinLoop, 0.5f);

				const string SURFER_BONUS = "SURF'S UP\nFREE SPIN\nBONUS";
				const string PLAIN_BONUS = "FREE SPIN\nBONUS";
				string bonusMsg = PLAIN_BONUS;

				// The surfer message is chosen only when end-game data exists and the subview
				// hasn't been reset to level one.
				if (ValraVexMetaData.ValraVexEndGame.Length > 0 && !(SubView as ValraVexSlotsSubView).resetToLevelOne) {
					bonusMsg = SURFER_BONUS;
				}

				SoundManager.GetInstance().StopSoundEffect(SoundList.ValraVex_introTheme);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_transitionToFreespin_musicLoop, 0.5f, 0f, true, true);

				// The intro text is awaited, so the first request goes out only after it finishes.
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText(bonusMsg, GetFreeSpinPayoutValue(), 0.7f, 0.7f, 3.5f));

				// A zero count skips spinning and closes the batch.
				if (remainingFreeSpinCount > 0)
					SendFreeSpinRequest();
				else {
					StartCoroutine(EndFreeSpinsCustom());
				}
			} else // Spinning during freespin mode, we're already in freespin mode, and a scatter was triggered
			{
				// The running loop in HandleFreeSpinResult reads this count after the current
				// spin, so added spins extend the batch; the button shows the new number at the
				// next request.
				remainingFreeSpinCount += freespins;
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+ " + freespins, "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));
			}
		}

		private void RestartFreeSpins() {
			// Colours the button for free spins before BeginFreeSpins runs.
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}

		//This will be overridden in subclasses
		public virtual IEnumerator EndFreeSpinsCustom(ISpinResult spinResult = null) {

			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big);
			if (GameDataManager.UsingGenericPayline(SubView.GameID)) {
				SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
			}

			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_Bonus_freespinTotalAppear);
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.ValraVex_transitionToFreespin_musicLoop);
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big);
			// The second argument tells the result display whether an auto-spin count is waiting
			// to resume.
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4.0f));

			freeSpinWinTotal = 0;

			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

			freeSpinsGiven.Clear();
			SetFreeSpinMode(false);

			(SubView as ValraVexSlotsSubView).EndFreeSpins();
		}

		//This will be overridden in the subclasses
		public virtual IEnumerator EndFreeSpins() {
			// Does the same end-of-batch work as EndFreeSpinsCustom without its sounds or the
			// subview call, and replaces the list instead of clearing it.
			if (GameDataManager.UsingGenericPayline(SubView.GameID)) {
				SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
			}

			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4.0f));

			SetFreeSpinMode(false);
			freeSpinWinTotal = 0;

			SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

			freeSpinsGiven = new List<int>();
		}

		protected void UpdateRemainingFreeSpins(int remaining) {
			// Turns the spin button into a FREE SPINS counter showing the given remaining count.
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
		}

		/// <summary>
		/// Empty in this class; the result is the second line of the intro text in BeginFreeSpins.
		/// </summary>
		public virtual string GetFreeSpinPayoutValue() { return string.Empty; }

		public virtual string GetFreeSpinMessage() {
			return "FREE SPIN BONUS!";
		}



		public IEnumerator HandleSpinResult(ISpinResult spinResult) {

			// Wins only are logged; the event type depends on whether the progressive currently
			// qualifies.
			if (spinResult.TotalPayout > 0) {
				if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified()) {
					UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
						new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } });
				} else {
					UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
						new Dictionary<string, string> { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } });
				}
			}


			// Computed before the reels stop so DisplaySpinResults and the bonus handler can read
			// it.
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

			// If the result arrives 0.4 s after the spin started, this waits about 0.6 s more so
			// each spin lasts at least one second.
			while (Time.time - spinStartTime < MIN_SPIN_TIME) {
				yield return null;
			}

			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

			SubView.OnSpinComplete();

			if (spinResult.Common.ChallengeCompletedEvent != null) {
				Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals);
			}

			//Wait for the suppressed events to finish before performing accumulator and bonus triggers
			yield return DrainSuppressionQueue();

			// Results are shown only after the reels stop and queued popups drain, so accumulator
			// and bonus triggers appear after them.
			yield return StartCoroutine(DisplaySpinResults(spinResult));

		}

		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult) {
			yield return StartCoroutine(HandleSpinResult(spinResult));

			EventManager.OnUpdateChipDisplay(true, true);

			// The count was lowered when this spin was requested, so 0 here means the last spin of
			// the batch just resolved.
			if (remainingFreeSpinCount > 0)
				SendFreeSpinRequest();
			else {
				// EndFreeSpinsCustom is started, not awaited; the fixed 4 s wait lets it play
				// before SpinResultHelper runs.
				StartCoroutine(EndFreeSpinsCustom(spinResult));
				yield return new WaitForSeconds(4f); //To allow each to complete before the new result is loaded
				StartCoroutine(SpinResultHelper(spinResult));
			}
		}
		public IEnumerator Accumulate(ISpinResult spinResult) {
			yield return null;

			// The result must be a SpinResult; nothing plays unless it added symbols and an
			// accumulator was found in Activate.
			int accumulatedSymbols = (spinResult as SpinResult).BonusAccumulatedSymbols;
			if (accumulatedSymbols > 0 && accumulator != null) {
				//Show Free Spin wild and sound effect, to get to the accumulator
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
				yield return StartCoroutine(DisplayFreeSpinDoober(spinResult));
				(SubView as ValraVexSlotsSubView).Accumulate(accumulatedSymbols);
			}
		}

		public virtual IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult) {

			//Perform the doober sequence
			yield return null;
			// Both asset loads start before either is awaited, so they load at the same time.
			List<GameObject> bonusSymbols = (SubView as ValraVexSlotsSubView).getBonusSymbol(spinResult);

			Coroutine<GameObject> dooberCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/Slots/Accumulators/DooberMB");
			Coroutine<GameObject> roundelBurstCor = AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/Slots/Accumulators/RoundelBurstMB");

			yield return dooberCor.coroutine;
			yield return roundelBurstCor.coroutine;

			// One doober per bonus symbol flies from that symbol to the accumulator; the flights
			// are not awaited, and the fixed 1.5 s wait below covers them.
			foreach (GameObject bSym in bonusSymbols) {
				GameObject doober = Instantiate(dooberCor.Value, Vector3.zero, dooberCor.Value.transform.rotation);
				StartCoroutine((SubView as ValraVexSlotsSubView).CreateDoober(doober, roundelBurstCor.Value, bSym.gameObject.transform, accumulator.gameObject.transform.position));
			}
			yield return new WaitForSeconds(1.5f);
		}

		/// <summary>
		/// Logic - HandleSpinResult only triggers this until after the total payout is shown by tickers and paylines.
		/// ---Flow from SlotCoreEngineV2---
		/// ---HandleSpinResult -> DisplaySpinResults -> ---and then loop back to SpinResultsHelper----
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult) {
			if (IsFreeSpinMode()) {
				// Only free-spin payouts go into the batch total, and they are added before bonus
				// events run, so a retrigger spin still counts.
				freeSpinWinTotal += spinResult.TotalPayout;
			}

			yield return StartCoroutine(Accumulate(spinResult));

			Trace.TraceInformation("BlockingBonusInProgress: " + SubView.SpinCompleteHandler.blockingBonusInProgress + " FreeSpinMode: " + IsFreeSpinMode() + " WillEnterBonusGame: " + willEnterBonusGame);

			//Get the user ready for the next spin
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode()) {
				// Controls come back only outside free spins and when no blocking bonus is
				// pending, since those flows keep the view locked.
				this.spinButton.SetButtonEnabled(true);
				popsicle.Unlock();

				if (spinResult.TotalPayout == 0) {
					// Started by name so Spin can stop it by the same name.
					SubView.StartCoroutine("LoopIdleMessages");
				} else {
					popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
				}

				if (!willEnterBonusGame) {
					EventManager.OnUnlockView();
				}
			}

			// Spinning is cleared before paylines and bonus handling, so IsSpinning is already
			// false while they play.
			SetSpinning(false, spinResult);

			if (spinResult.TotalPayout > 0) {
				// Paylines are shown only for a win.
				SubView.CalculateOffset();
				yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
			}

			//Start the coroutine and skip to Free Spin mode
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

			// Spin-complete listeners are told after the bonus events have run.
			SlotsEventManager.OnSpinComplete(spinResult);
			
			yield return StartCoroutine(SpinResultHelper(spinResult));
		}

		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult) {
			yield return null;
			// Components are handled in order; wager and original count are stored before
			// BeginFreeSpins so the first request carries them. A second trigger in the same
			// result finds free-spin mode already set and adds to the count.
			foreach (ISlotsModelComponent component in spinResult.BonusComponents) {
				if (component is AccumulatedFreeSpinsSpinResult) {
					AccumulatedFreeSpinsSpinResult fsComponent = (AccumulatedFreeSpinsSpinResult)component;
					if (fsComponent.FreeSpinsTriggerFromAccumulated != null) {
						freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerFromAccumulated.NumFreeSpins);
						requiredFreeSpinWager = fsComponent.FreeSpinsTriggerFromAccumulated.RequiredWager;

						yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerFromAccumulated.NumFreeSpins));
					}
				} else if (component is InstantFreeSpinsSpinResult) {
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
					if (fsComponent.HasTriggered()) {
						SubView.handleFreeSpinInstantSound();
						// An instant trigger first highlights the bonus symbols and pauses 0.6 s
						// before free spins begin.
						yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
						yield return new WaitForSeconds(0.6f);
						freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
						requiredFreeSpinWager = fsComponent.FreeSpinsTriggerInstant.RequiredWager;

						yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
					}
				}
			}
		}

		public IEnumerator DisplayGameOverDialog(float waitTime = 0) {
			yield return new WaitForSeconds(waitTime);
			// The dialog is built in the load callback; any exception there, such as missing
			// end-game data, is logged and the dialog is skipped.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Valravex"), "Prefabs/Slots/MPF/GameOver", prefab => {
				try {
					GameObject dialog = SubView.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0, 0, 0));

					ValraVexGameOverDialog GameOverDialog = dialog.GetComponent<ValraVexGameOverDialog>();

					GameOverDialog.SetOkCallback(gameOverPressed);
					DialogManager.GetInstance().AddDialog(dialog, DialogManager.DialogTagEnum.None);

					// Stars and the free-spin grant come from the first summary of the first
					// end-game entry, with stars in the order the dictionary returns its values.
					int[] stars = ValraVexMetaData.ValraVexEndGame.First().ShowingSummary.First().SurferNumberToStarCount.Values.ToArray();
					int freeSpins = ValraVexMetaData.ValraVexEndGame.First().ShowingSummary.First().FreeSpinsToGrant;

					GameOverDialog.SetStars(ref stars);
					GameOverDialog.SetFreeSpins(freeSpins);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_levelUp_message_appear);
				} catch (Exception e) {
					Trace.TraceError(e.ToString());
				}
			}, false);
		}

		public void gameOverPressed(Dialog d) {
			// The granted package is applied to the slots state before BeginFreeSpins so the batch
			// starts from the server's numbers; a failed call does nothing.
			DotNetMobileServer.GetInstance().ValraVex_GameOverResponse(response => {
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_levelUp_message_vanish);
				FreeSpinPackage2 fp = new FreeSpinPackage2(response.FreeSpinsTriggered);

				ValraVexMetaData.SlotsState.ApplyFreeSpinPackageToState(fp);

				StartCoroutine(BeginFreeSpins(fp.NumFreeSpins));
			},
			() => { ; });
		}

		#region ISpinController Stubs

		/// <summary>
		/// These members are empty or return false, so this controller never enters auto-spin mode.
		/// </summary>
		public void Enter() { }

		public void Exit() { }

		public void Suspend() { }

		public void Resume() { }

		public bool TryStartAutoSpin(int autospins) { return false; }

		public bool IsAutoSpinMode() { return false; }

		public void StopAutoSpin(bool preserve = false) { }

		public void RestartAutoSpins() { }

		public void EndAutoSpins() { }

		public bool WillExitAutoSpinMode() { return false; }

		public void OnViewWillDisappear() { }

		#endregion

	}
}
