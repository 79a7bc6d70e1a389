/*
 * Runs a slot game's free-spin sequence as a chain of server requests, each reply handled by
 * coroutines that stop the reels, total the winnings and then send the next request, pause for a
 * pick game, or end the batch. Initialize restores free-spin counters from saved slots state and
 * marks whether a pick game is being recovered. Activate caches the reels, message display and
 * spin button that the spin and result coroutines read. The fields remainingFreeSpinCount,
 * freeSpinWinTotal, freeSpinsGiven and PauseFreeSpins carry state between SendFreeSpinRequest,
 * HandleFreeSpinResult, BeginFreeSpins and EndFreeSpins. The auto-spin and lifecycle members
 * either do nothing or return false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using DorveRo.Analytics;
using DorveRo.MyVegas;
using DorveRo.MyVegas.Mobile.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Framework;
using EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;
using EvvaRel.Audio;

namespace EvvaRel.Games.SheerluckHound {
	public class SheerluckHoundFreeSpinController : MonoBehaviour, ISpinController {
		/// <summary>
		/// HandleSpinResult waits until at least this many seconds have passed since spinStartTime
		/// before stopping the reels.
		/// </summary>
		protected const float MIN_SPIN_TIME = 1.0f;
		/// <summary>
		/// SpinHelper keeps the reels primed for just over this many seconds of frame time before
		/// spinning them.
		/// </summary>
		protected const float MIN_FREESPIN_TIME = 0.5f;
		protected const float MIN_AUTOSPIN_TIME = 0.5f;

		protected const float PAYLINE_CYCLE_DISPLAY_TIME = 1.0f;
		protected const float PAYLINE_SHOW_ALL_DISPLAY_TIME = 1.0f;
		protected const float PAYLINE_FREESPIN_SHOW_ALL_DISPLAY_TIME = 0.5f;

		protected const float MPF_SCALE_INTERVAL = 4.5f;

		public List<UnityEngine.GameObject> SymbolsToReset = new List<UnityEngine.GameObject>();

		/// <summary>
		/// Used as a 2-second wait before free spins begin, as the pause after each anticipation
		/// effect, and doubled to 4 seconds for the free-spin total display.
		/// </summary>
		protected const float SUBVIEW_HUD_ITEM_DELAY_INTERVAL = 2.0f;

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

		protected const float STRIP_BUTTON_VISIBLE_X = -20;
		protected const float STRIP_BUTTON_VISIBLE_Y = 355f;
		protected const float STRIP_BUTTON_VISIBLE_Z = -150f;

		protected const int WRONG_GAME_SPIN_THRESHOLD = 5;

		public float VariableReelStopTime { get; set; }

		protected SheerluckHoundSlotsSubview SubView;

		protected Popsicle popsicle;
		protected SpinButton spinButton;
		/// <summary>
		/// Original free-spin totals, sent as an array with every free-spin request and replaced
		/// with an empty list when the batch ends.
		/// </summary>
		protected List<int> freeSpinsGiven = new List<int>();
		protected SlotReel[] slotReels;
		protected float spinStartTime;
		protected bool isSpinning;
		/// <summary>
		/// Set by Initialize when saved state holds pick game information, so PlayOpeningAnimation
		/// keeps the spin button disabled instead of restarting free spins.
		/// </summary>
		public bool recoveringIntoPickGame = false;

		protected bool freespinMode = false;
		protected bool willEnterBonusGame = false;
		/// <summary>
		/// Decremented once per request in SendFreeSpinRequest, before the reply arrives, and
		/// raised by retriggers in BeginFreeSpins.
		/// </summary>
		protected int remainingFreeSpinCount = 0;
		protected int remainingAutoSpinCount = 0;
		/// <summary>
		/// Restored from saved state and passed unchanged with each free-spin request.
		/// </summary>
		protected long requiredFreeSpinWager = 0;
		/// <summary>
		/// Running sum of TotalPayout while in free-spin mode; EndFreeSpins shows it and resets it
		/// to 0.
		/// </summary>
		protected long freeSpinWinTotal;

		protected Material paylineMaterial;
		/// <summary>
		/// Incremented once at the start of every SpinHelper run.
		/// </summary>
		protected int resultIndex;

		protected float reelSpacing = REEL_SPACING;
		protected float reelsXOffset = REELS_X_OFFSET;
		protected float reelsYOffset = REELS_Y_OFFSET;
		/// <summary>
		/// Set by the SuppressionQueueDrained event and polled by DrainSuppressionQueueHelper.
		/// </summary>
		protected bool suppressionQueueDrained;
		protected int wrongGameSpinCounter;
		/// <summary>
		/// Set by HandleBonusResult when a triggered component carries pick game information;
		/// HandleFreeSpinResult reads it to stop the request chain and then clears it.
		/// </summary>
		public bool PauseFreeSpins;

		protected static int static_RESUME_AUTOSPIN_COUNT = 0;

		public int freeSpinSymbolsAccumulated {
			get;
			private set;
		}

		/// <summary>
		/// Waits one frame, then either restarts free spins after a delay or, when recovering into
		/// a pick game, keeps the button disabled and just shows the remaining count.
		/// </summary>
		public IEnumerator PlayOpeningAnimation() {
			yield return null;

			if (!recoveringIntoPickGame) {
				StartCoroutine(WaitBeforeRestartingFreeSpins());
			}
			else {
				spinButton.SetButtonEnabled(false);
				UpdateRemainingFreeSpins(remainingFreeSpinCount);
			}
		}

		/// <summary>
		/// Restores state from the saved slots state. With pick game information present, any
		/// remaining free spins are restored with free-spin visuals and a disabled button, the
		/// first pick is highlighted and the recovery flag is set. Without it, only the counters
		/// are restored and free-spin mode stays off.
		/// </summary>
		public virtual void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState) {
			SubView = ((SheerluckHoundSlotsSubview)subview);

			EventManager.SuppressionQueueDrained += OnSuppressionQueueDrained;

			// The cast requires slotsState to be this game's State type; any other type throws
			// InvalidCastException.
			if (((State)slotsState).PickGameInformation.Count > 0) { // Technically this shouldn't ever be 0 - it means bonus = yes, but picks up to 0 call
				if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0) {
					remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
					requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
					freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
					freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
					SetFreeSpinMode(true);

					SubView.freespinEffects.SetActive(true);
					SubView.standardEffects.SetActive(false);

					// Fetched here so UpdateRemainingFreeSpins below has a button to write to
					// during recovery.
					spinButton = SubView.spinButton;
					spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_INACTIVE); // disable spin button until picks are loaded
					UpdateRemainingFreeSpins(slotsState.FreeSpinState[0].NumRemainingFreeSpins);
				}

				// The Count > 0 test above guarantees First() finds an element. The last argument
				// is false here, while HandleBonusResult passes true.
				SubView.SheerluckHoundHandleBonusHighlights(slotsState.ReelsBySymbolIndex, ((State)slotsState).PickGameInformation.First(), this, false);

				recoveringIntoPickGame = true;
			}

			// This block runs only when there is no pick game to recover. Otherwise the recovery
			// block above has already restored the free-spin state.
			else if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0 && slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0) {
				remainingFreeSpinCount = slotsState.FreeSpinState[0].NumRemainingFreeSpins;
				requiredFreeSpinWager = slotsState.FreeSpinState[0].RequiredWager;
				freeSpinsGiven.AddRange(slotsState.FreeSpinState[0].OriginalTotalFreeSpins);
				freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
			}
		}

		void OnSuppressionQueueDrained() {
			suppressionQueueDrained = true;
		}

		/// <summary>
		/// Spin, StopSpin, WaitForReelSpinCompletion and DisplaySpinResults read these cached
		/// references.
		/// </summary>
		public void Activate() {
			slotReels = SubView.SlotReels;
			popsicle = SubView.GetPopsicle();
			spinButton = SubView.spinButton;
		}

		/// <summary>
		/// No-op hook that waits one frame; DisplaySpinResults and HandleFreeSpinResult yield to it
		/// so subclasses can finish result handling.
		/// </summary>
		public virtual IEnumerator SpinResultHelper(ISpinResult spinResult) {
			yield return null;
		}

		/// <summary>
		/// The start time feeds the MIN_SPIN_TIME wait in HandleSpinResult; the spinResult argument
		/// is not read.
		/// </summary>
		public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null) {
			isSpinning = spinEnabled;
			if (spinEnabled) {
				spinStartTime = Time.time;
			}
		}

		public bool IsSpinning() {
			return isSpinning;
		}

		public void SetNormalSpinButton() {
			SubView.spinButton.SetTypeText(string.Empty);
			SubView.spinButton.SetSpinText("SPIN");
			SubView.spinButton.SetAmount(SubView.GetSpinCost());
		}

		public void SpinButtonPressed() {
		}

		/// <summary>
		/// Locks the view and suppresses popups for the whole spin, stops the idle message loop,
		/// shows the free-spin message, and starts the reels without waiting for the server reply.
		/// </summary>
		public void Spin() {
			SetSpinning(true);
			SubView.OnSpinStart();
			EventManager.OnLockView(true); // Lock view to prevent drag leaving reels in bad state
			EventManager.OnSuppressPopup(true);
			SlotsEventManager.OnSpinStart();
			EventManager.OnWagerStart();

			SubView.StopCoroutine("LoopIdleMessages");
			popsicle.SetMessage(GetFreeSpinMessage());
			StartCoroutine(SpinHelper());
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
		}

		/// <summary>
		/// Kills the payline cycle, primes every reel, then adds up frame times until they exceed
		/// MIN_FREESPIN_TIME. At 60 frames per second that takes about 31 frames before every reel
		/// is told to spin.
		/// </summary>
		private IEnumerator SpinHelper() {
			resultIndex++;
			yield return StartCoroutine(SubView.coKillPaylineCycle());

			foreach (SlotReel sr in slotReels) {
				sr.PrimeReel();
			}

			float dtime = Time.deltaTime;
			float elapsedTime = 0f;
			while (elapsedTime <= MIN_FREESPIN_TIME) {
				yield return null;
				dtime = Time.deltaTime;
				elapsedTime += dtime;
			}

			foreach (SlotReel sr in slotReels) {
				sr.Spin();
			}
		}

		/// <summary>
		/// Returned as a Coroutine so callers can yield until the queue is drained.
		/// </summary>
		protected Coroutine DrainSuppressionQueue() {
			return StartCoroutine(DrainSuppressionQueueHelper());
		}

		protected IEnumerator DrainSuppressionQueueHelper() {
			// Pending events are checked before popup suppression is lifted, so the loop ends at
			// once when nothing was queued; otherwise it waits for OnSuppressionQueueDrained to
			// set the flag.
			suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
			EventManager.OnSuppressPopup(false);
			while (!suppressionQueueDrained) {
				yield return null;
			}
		}

		/// <summary>
		/// Stops the reels left to right, 0.4 seconds apart. bonusInReel becomes 1 when any visible
		/// symbol on the reel is a card bonus, and bonusSymbols counts such reels among the earlier
		/// ones. Bonus symbols are detected from spinResult.ReelsBySymbolIndex while the stop uses
		/// the reelsBySymbolIndex argument; HandleSpinResult passes the same array for both.
		/// </summary>
		public IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult) {
			
			int bonusSymbols = 0;
			int bonusInReel = 0;
			for (int i = 0; i < slotReels.Length; i++) {
				SheerluckHoundSlotReel sr = ((SheerluckHoundSlotReel)slotReels[i]);
				for (int j = 0; j < SubView.getVisibleSymbolsPerReel(); j++) {
					// The break counts at most one bonus per reel, however many bonus symbols it
					// shows.
					if(SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j])) {
						bonusInReel = 1;
						break;
					}


				}

				// Checked before this reel's bonus is added. With bonuses on reels 0 and 1, reel 2
				// sees 2 and gets a hit or fail anticipation effect two symbol heights above its
				// position, followed by a 2-second pause.
				if (bonusSymbols > 1) {
					Vector3 pos = sr.transform.position + Vector3.up * (SubView.SymbolHeight() * 2f);
					if (bonusInReel > 0) {
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
						
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect( true, SubView.GameName(), pos);
					} else {
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect( false, SubView.GameName(), pos);
					}

					yield return new WaitForSeconds(SUBVIEW_HUD_ITEM_DELAY_INTERVAL);
				}
				bonusSymbols += bonusInReel;
				// The flag is true for reels 0 to 2, and for later reels once two or more reels
				// including this one have bonuses; for example, reel 3 with bonuses on reels 0 and
				// 3 gives 2 and passes true.
				StartCoroutine(sr.SheerluckStopSpin(reelsBySymbolIndex[i], bonusSymbols > 1 || i < 3));
				SubView.SendStopAlert(i, reelsBySymbolIndex);
				yield return new WaitForSeconds(0.4f);
				
				bonusInReel = 0;
			}

		}

		/// <summary>
		/// Polls every reel once per frame and always yields at least one frame, even when the
		/// reels are already stopped.
		/// </summary>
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

		public bool IsFreeSpinMode() {
			return freespinMode;
		}

		public void SetFreeSpinMode(bool isFreeSpinMode) {
			freespinMode = isFreeSpinMode;
		}

		/// <summary>
		/// Waits PAYLINE_SHOW_ALL_DISPLAY_TIME seconds, then restarts free spins with the restored
		/// count.
		/// </summary>
		private IEnumerator WaitBeforeRestartingFreeSpins() {
			yield return new WaitForSeconds(PAYLINE_SHOW_ALL_DISPLAY_TIME);
			RestartFreeSpins();
		}

		/// <summary>
		/// Sends the count before decrementing, so with 5 remaining the server receives 5 and the
		/// button shows 4. The success callback applies the result to saved state when that state
		/// exists and starts HandleFreeSpinResult, which continues the chain; the failure callback
		/// does nothing. Spin() starts the reels right after the request is sent.
		/// </summary>
		public void SendFreeSpinRequest() {
			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(),
			requiredFreeSpinWager,
			remainingFreeSpinCount,
				freeSpinsGiven.ToArray(), 



			spinResult => {
				if (spinResult.ShouldTriggerCommonEvents) {
					TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
				}
				SubView.mostRecentResult = spinResult;
				State slotsState = (State)SubView.metaData.GetState("SlotsState");
				if(slotsState != null){
					slotsState.ApplySpinResult(spinResult);
				}
			
				StartCoroutine(HandleFreeSpinResult(spinResult));
			},
			() => {
				return;
			}, SubView.GameID);

			UpdateRemainingFreeSpins(--remainingFreeSpinCount);
			Spin();

			UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
				new Dictionary<string, string>() { { "st2", SubView.GameID }, { "v", "0" } }, null);
		}

		/// <summary>
		/// Waits 2 seconds, clears paylines and effects, starts the free-spin music loop and resets
		/// any listed symbols. Outside free-spin mode it sets the count to freespins, switches to
		/// free-spin visuals, hides the progressive display, and then sends the first request or
		/// ends at once for zero. Already in free-spin mode, it adds any retriggered spins with a
		/// "+N" message and sends the next request.
		/// </summary>
		public IEnumerator BeginFreeSpins(int freespins) {

			yield return new WaitForSeconds(SUBVIEW_HUD_ITEM_DELAY_INTERVAL);

			SubView.ClearPayLines(true);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_freespin_musicLoop, 0.7f, 0.0f, true);
			
			if (SymbolsToReset.Count > 0) {
				for (int i = 0; i < SymbolsToReset.Count; i++) {
					Trace.TraceInformation (SymbolsToReset [i].name);
					SymbolsToReset [i].GetComponent<SheerluckHoundButton> ().Reset ();
				}
				// A new list replaces the old one once every listed symbol has been reset.
				SymbolsToReset = new  List<UnityEngine.GameObject>();
			}

			// Not currently in freespin mode when this is called
			if (!IsFreeSpinMode()) {
				GameManager.GetInstance().GetMetaData().GetState("SlotsState");
				EventManager.OnLockView(true);

				remainingFreeSpinCount = freespins;
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
				UpdateRemainingFreeSpins(freespins);
				SetFreeSpinMode(true);

				SubView.freespinEffects.SetActive(true);
				SubView.standardEffects.SetActive(false);

				if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive()) {
					MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
				}

				if (remainingFreeSpinCount > 0) {
					SendFreeSpinRequest();
				}
				else {
					StartCoroutine (EndFreeSpins ());
				}
			}
			else {
				if (freespins > 0) {

					remainingFreeSpinCount += freespins;
					yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins.ToString(), "MORE FREE SPINS", 0.7f, 0.7f, 3.5f));

					UpdateRemainingFreeSpins(freespins);
				}
				spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);
				SetFreeSpinMode(true);
				SubView.freespinEffects.SetActive(true);
				SubView.standardEffects.SetActive(false);
				SendFreeSpinRequest();
			}

			yield return null;
		}

		/// <summary>
		/// With a restored count and free-spin mode off, BeginFreeSpins takes its first branch and
		/// sets the count to that same value.
		/// </summary>
		private void RestartFreeSpins() {
			SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
			StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
		}

		/// <summary>
		/// Free-spin mode is cleared first, so a follow-up BeginFreeSpins takes its first branch
		/// and sets the count to the remaining value. With none remaining, it switches the music,
		/// shows the total for 4 seconds, resets the total, restores the standard effects, clears
		/// freeSpinsGiven and exits the current spin-complete state.
		/// </summary>
		public IEnumerator EndFreeSpins() {
			if (GameDataManager.UsingGenericPayline(SubView.GameID)) {
				SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
			}

			yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

			SetFreeSpinMode(false);
			// There may still be free spins because we previously gave free spins and still have some remaining
			if (remainingFreeSpinCount > 0) {
				StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
			}
			else {
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.sheerluck_freespin_musicLoop);
				//transition music
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_transitionToMPF, 0.5f, 0.0f, false);
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("SheerluckHound"), SoundList.sheerluck_bonusTotal, 0.5f, 0.0f, false);



				SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.gameName = SubView.GameName();
				// The second argument reads the static count on SlotsSpinController, not this
				// class's static_RESUME_AUTOSPIN_COUNT.
				yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0), SUBVIEW_HUD_ITEM_DELAY_INTERVAL*2f));
				freeSpinWinTotal = 0;
				
				SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

				SubView.freespinEffects.SetActive(false);
				SubView.standardEffects.SetActive(true);
				freeSpinsGiven = new List<int>();
				SubView.SpinCompleteHandler.ExitCurrentState();
			}
		}
		/// <summary>
		/// Passing 0 to BeginFreeSpins adds no spins. In free-spin mode that sends the next
		/// request; with the mode off, the first branch would set the count to 0 and end free
		/// spins.
		/// </summary>
		public void EndChipBonus() {
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.sheerluck_freespin_musicLoop);
			if (GameDataManager.UsingGenericPayline(SubView.GameID)) {
				SubView.paylineColor = GameDataManager.FSAccumulatorColor(SubView.GameID);
			}

			StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

			// There may still be free spins because we previously gave free spins and still have some remaining
			if (remainingFreeSpinCount > 0) {
				StartCoroutine(BeginFreeSpins(0));
			}
			else {
				SubView.freespinEffects.SetActive(false);
				SubView.standardEffects.SetActive(true);
				freeSpinsGiven = new List<int>();
				SubView.SpinCompleteHandler.ExitCurrentState();
			}
		}

		/// <summary>
		/// Shows "FREE SPINS" with the given number on the spin button.
		/// </summary>
		protected void UpdateRemainingFreeSpins(int remaining) {
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
		}

		/// <summary>
		/// Virtual so a subclass can supply different payout text.
		/// </summary>
		public virtual string GetFreeSpinPayoutValue() {
			return "3X PAYOUTS";
		}

		public virtual string GetFreeSpinMessage() {
			return "All line wins 3x";
		}

		/// <summary>
		/// Logs a win event, choosing the progressive or regular event, and records whether a
		/// blocking bonus is in progress. It then pads the spin to MIN_SPIN_TIME, stops the reels,
		/// drains suppressed events and displays results. A reply that arrives 0.3 seconds after
		/// Spin waits about 0.7 seconds more.
		/// </summary>
		public IEnumerator HandleSpinResult(ISpinResult spinResult) {
			if (spinResult.TotalPayout > 0) {
				if (MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified()) { // This is before the progressive win is incrememted because of this spinresult (only incremented for base game wins)
					UniversalAnalyticsManager.Instance.LogEventWithParameters(
						ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
						new Dictionary<string, string>() { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } }, null);
				}
				else {
					UniversalAnalyticsManager.Instance.LogEventWithParameters(
						ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
						new Dictionary<string, string>() { { "st2", SubView.GameID }, { "v", spinResult.TotalPayout.ToString() } }, null);
				}
			}
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

			while (Time.time - spinStartTime < MIN_SPIN_TIME) {
				yield return null;
			}
			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

			SubView.OnSpinComplete();

			if (spinResult.Common.ChallengeCompletedEvent != null) {
				Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
			}

			yield return DrainSuppressionQueue();

			yield return StartCoroutine(DisplaySpinResults(spinResult));
		}

		/// <summary>
		/// Continues the chain when spins remain and no pause is set. With the pause set and a
		/// non-negative count, this method sends nothing further and only clears the flag.
		/// Otherwise it ends free spins and calls SpinResultHelper after 4 seconds.
		/// </summary>
		public virtual IEnumerator HandleFreeSpinResult(ISpinResult spinResult) {

			yield return StartCoroutine(HandleSpinResult(spinResult));

			// Free spins interfere with the balance update, so update the balance after free spins have completed
			EventManager.OnUpdateChipDisplay(true, true);

			if (remainingFreeSpinCount > 0 && !PauseFreeSpins) {
				SendFreeSpinRequest();
			}
			else if (remainingFreeSpinCount >= 0 && PauseFreeSpins) {
				PauseFreeSpins = false;
			}
			else {
				StartCoroutine(EndFreeSpins());
				yield return new WaitForSeconds(4f);
				StartCoroutine(SpinResultHelper(spinResult));
			}
			// Clears the pause flag whichever branch ran.
			PauseFreeSpins = false;
		}
		
		/// <summary>
		/// In free-spin mode it only adds the payout to the running total, leaving the button and
		/// message locked. Outside it, and when no blocking bonus is in progress, it re-enables
		/// input and shows the win or the idle loop. Paylines are shown only for wins, before bonus
		/// events are handled.
		/// </summary>
		protected virtual IEnumerator DisplaySpinResults(ISpinResult spinResult) {
			if (IsFreeSpinMode()) {
				freeSpinWinTotal += spinResult.TotalPayout;
			}

			else if (!SubView.SpinCompleteHandler.blockingBonusInProgress) {
				
				spinButton.SetButtonEnabled(true);
				popsicle.Unlock();
				
				if (spinResult.TotalPayout == 0) {
					SubView.StartCoroutine("LoopIdleMessages");
				}
				else {
					popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
				}
				
				if (!willEnterBonusGame) {
					EventManager.OnUnlockView(); // Unlock the view after the spin completes and the review prompt has completed
				}
			}

			SetSpinning(false, spinResult);

			//start anim if they won
			if (spinResult.TotalPayout > 0) {
				SubView.CalculateOffset();

				yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
			}

			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

			SlotsEventManager.OnSpinComplete(spinResult);

			yield return StartCoroutine(SpinResultHelper(spinResult)); // Finish the spin result for freespin (simulate the behavior of SlotsSubView)
		}

		/// <summary>
		/// Handles each triggered OnReelChoiceBasedFreeSpinModel component: it clears the choice
		/// flag, plays the sound, disables the button, sets PauseFreeSpins when pick game
		/// information exists, and highlights the first pick.
		/// </summary>
		public virtual IEnumerator HandleBonusResult(ISpinResult spinResult) { // Handles the bonus part of the spinresult
			yield return null;
			foreach (ISlotsModelComponent component in spinResult.BonusComponents) {
				if (component is OnReelChoiceBasedFreeSpinModel && ((OnReelChoiceBasedFreeSpinModel)component).HasTriggered()) {
					OnReelChoiceBasedFreeSpinModel fsComponent = ((OnReelChoiceBasedFreeSpinModel)component);

					((OnReelChoiceBasedFreeSpinModel)component).BonusChoiceActivated = false;

					SubView.handleFreeSpinInstantSound();

					SubView.spinButton.SetButtonEnabled(false);

					if (((OnReelChoiceBasedFreeSpinModel)component).PickGameInformation.Count > 0) {
						PauseFreeSpins = true;
					}

					SubView.SheerluckHoundHandleBonusHighlights(spinResult.ReelsBySymbolIndex, fsComponent.PickGameInformation.First(), this, true);
				}
			}
		}

		public void Enter() {
		}
		
		public void Exit() {
		}
		
		public void Suspend() {
		}
		
		public void Resume() {
		}
		
		/// <summary>
		/// Returns false, so this controller does not start auto-spins; the other auto-spin and
		/// lifecycle members below have no behaviour.
		/// </summary>
		public bool TryStartAutoSpin(int autospins) {
			return false;
		}
		
		public bool IsAutoSpinMode() {
			return false;
		}
		
		public void StopAutoSpin(bool preserve = false) {
		}
		
		public void RestartAutoSpins() {
		}
		
		public void EndAutoSpins() {
		}
		
		public bool WillExitAutoSpinMode() {
			return false;
		}
		
		public void OnViewWillDisappear()
		{
		}
	}
}
