/*
 * Runs the reel-stop sequence, bonus detection and the free-spin loop for this slot game. A
 * free-spin batch opens through BeginFreeSpins, which on first entry calls UpdateFSInfo to lock
 * the view and swap the symbol art. SendFreeSpin then asks the server for each spin, and
 * HandleFreeSpinResult shows the result and either sends the next spin or calls EndFreeSpins and
 * FinishFreeSpins to restore normal play. freeSpinMode, remainingFreeSpins, freeSpinWinTotal and
 * freeSpinsGiven are shared by these coroutines and by DisplaySpinResults, which adds up batch
 * winnings and halts everything when a bonus lands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Nero;
using EvvaRel.Framework;
using DorveRo.Analytics;
using EvvaRel.Audio;
using OnReelChoiceBasedFreeSpinModel = EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;

namespace EvvaRel.Games.ReelAmigos {
	public class ReelAmigosSlotsSpinController : SlotsSpinController {

		/// <summary>
		/// Holds the award count recorded by UpdateFSInfo and is sent with every free-spin request.
		/// Extra spins added mid-batch in BeginFreeSpins are not appended, and the list is cleared
		/// in FinishFreeSpins.
		/// </summary>
		private List<int> freeSpinsGiven = new List<int>();
		public bool freeSpinMode = false;
		public int remainingFreeSpins = 0;
		/// <summary>
		/// Running payout of the current batch: DisplaySpinResults adds to it, Initialize restores
		/// it on resume, and EndFreeSpins resets it.
		/// </summary>
		protected long freeSpinWinTotal;
		public long requiredFreeSpinWager;
		/// <summary>
		/// Turned off for the length of a free-spin batch and back on in FinishFreeSpins.
		/// SlamStopEnable reports this flag.
		/// </summary>
		private bool allowSlampStop = true;

		protected override bool SlamStopEnable
		{
			get { return allowSlampStop; }
		}

		public override void Initialize( SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState ) {
			base.Initialize(subview, slotsState);

			VariableMinSpinTime = 1f;
			VariableReelStopTime = 0.3f;

			base.Initialize(subview, slotsState);
			// A batch still running on the server, with spins remaining, brings back its winnings
			// so far, so the end-of-batch total includes spins played before the reload.
			if (slotsState.FreeSpinState != null && slotsState.FreeSpinState.Length > 0)
			{
				if (slotsState.FreeSpinState[0].NumRemainingFreeSpins > 0)
            	{
            		freeSpinWinTotal = slotsState.FreeSpinState[0].AmountWonInBatchSoFar;
            	}
			}
		}

		/// <summary>
		/// Skipped during free spins so that pending auto-spins are not resumed in the middle of a
		/// batch.
		/// </summary>
		public override IEnumerator PlayOpeningAnimation() {
			if (freeSpinMode) {
				yield break;
			}
			if (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0) {
				this.StartCoroutine(WaitBeforeRestartingAutoSpins());
			}
			yield return null;
		}

		/// <summary>
		/// Either resumes pending auto-spins or, when none are pending, unlocks the view and the
		/// message bar itself.
		/// </summary>
		public IEnumerator ShouldRestartAutoSpinsWithDelay() {
			if (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0) {
				this.StartCoroutine(WaitBeforeRestartingAutoSpins());
			} else {
				EventManager.OnUnlockView();
				SubView.GetPopsicle().Unlock();
			}
			yield return null;
		}

		/// <summary>
		/// The first award in a batch sets up free-spin mode. A later award while already in the
		/// mode only adds to remainingFreeSpins and shows the "+N" text. Either way SendFreeSpin
		/// starts the next spin, which restarts the loop after a bonus has halted it.
		/// </summary>
		public IEnumerator BeginFreeSpins(int numberOfFreeSpins, long requieredWager) {
			VariableMinSpinTime = 1f;
			VariableReelStopTime = 0.3f;
			allowSlampStop = false;
			SubView.ClearPayLines(true);
			yield return StartCoroutine (SlotsEffectsManager.GetInstance().coClearAllEffects ());
			// The progressive display is hidden and disabled for the length of the batch, and
			// FinishFreeSpins turns it back on.
			if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null))
			{
				MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
				MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
				MetaControllers.GetInstance().ProgressiveController.isEnabled = false;
			}

			if (!freeSpinMode) {
				UpdateFSInfo(numberOfFreeSpins,requieredWager);
			} else {
				if (numberOfFreeSpins > 0) {
					remainingFreeSpins += numberOfFreeSpins;
					yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + numberOfFreeSpins.ToString(), "MORE FREE SPINS", 0.7f, 0.7f, 3.5f, null));
				}

			}
			SendFreeSpin();
			yield return null;
		}


		/// <summary>
		/// Each symbol controller must have three child objects named as below, because Find
		/// returns null for a missing child and the sprite call would then throw.
		/// </summary>
		public void UpdateFSInfo(int numberOfFreeSpins, long requieredWager)
		{
			freeSpinMode = true;
			EventManager.OnLockView(true);
			remainingFreeSpins = numberOfFreeSpins;
			requiredFreeSpinWager = requieredWager;
			(SubView as ReelAmigosSlotsSubView).SetFSFXState(true);
			freeSpinsGiven.Add(numberOfFreeSpins);
			
			// The button is disabled because the free-spin loop drives spins itself, and it shows
			// the count, which SendFreeSpin then keeps up to date.
			spinButton.SetButtonEnabledWithColor( false, SpinButtonBase.COLOR_FREESPIN);
			UpdateSpinButton(numberOfFreeSpins);
			//Go through all reels
			foreach (SlotReel r in SubView.SlotReels)
			{
				//Change all sprites
				foreach(SlotSymbolController symctrl in r.symbolControllers)
				{
					symctrl.transform.Find("CARLOS").GetComponent<tk2dSprite> ().SetSprite ("JuanFS");
					symctrl.transform.Find("PABLO").GetComponent<tk2dSprite> ().SetSprite ("PabloFS");
					symctrl.transform.Find("MARIA").GetComponent<tk2dSprite> ().SetSprite ("MariaFS");
				}
			}
		}

		public void UpdateSpinButton(int freeSpinsCount)
		{
			// Zero means the spin just sent is the batch's last one, so the button reads "Last
			// Free Spin" instead of a count.
			if (freeSpinsCount > 0)
			{
				spinButton.SetTypeText("FREE");
				spinButton.SetSpinText("SPINS");
				spinButton.SetAmount(freeSpinsCount);
			}
			else
			{
				spinButton.SetTypeText("Last");
				spinButton.SetSpinText("Free");
				tk2dTextMeshUtils.SetText(spinButton.amountText, "Spin");
			}
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult) {

			for (int i = 0; i < slotReels.Length; i++) {
				var sr = slotReels[i];
				// Before the fourth reel stops, unless the reels are being stopped early, a
				// 2-second anticipation effect plays. It plays as a hit when a bonus will occur,
				// or as a miss when the bonus only reaches the middle reels, and otherwise nothing
				// plays.
				if (!StopReels && (i == 3)) {
					Vector3 pos = ScreenUtils.GetReelsCenter().transform.position + Vector3.right * 333 - Vector3.up * 54;
					// Show anticipation screen
					if (SubView.BonusWillOccur(spinResult)) {
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
						yield return new WaitForSeconds(2f);
					} else if (SubView.BonusInMidReels(spinResult)) {
						sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
						SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
						yield return new WaitForSeconds(2f);
					}
				}

				// Each reel's stop runs as its own coroutine, so reels overlap, staggered by the
				// waits below.
				this.StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SubView.SendStopAlert(i, reelsBySymbolIndex);

				// The last reel waits a fixed 0.3 s, and the others wait VariableReelStopTime,
				// before waiting for every reel to finish.
				if (slotReels.Length - 1 == i) {
					yield return new WaitForSeconds (.3f);
				} else {
					yield return new WaitForSeconds(VariableReelStopTime);
				}
			}
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}


		/// <summary>
		/// The count drops before the request, so the server gets the count left after this spin. A
		/// batch of 10 sends 9, 8, and so on down to 0, which is 10 spins, and HandleFreeSpinResult
		/// ends the batch once the count reaches 0.
		/// </summary>
		public void SendFreeSpin() {
			Spin();
			popsicle.SetMessage("All wins 2x");
			remainingFreeSpins -= 1;

			UpdateSpinButton(remainingFreeSpins);

			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent (TrackingSlots.Slots_FreeSpin),
				new Dictionary<string, string> { {"st2", SubView.GameName()}, {"v", "0"}}, null);

			// The failure callback is empty, so a failed request starts no next spin.
			DotNetMobileServer.GetInstance().Slots_FreeSpin(SubView.GameName(), requiredFreeSpinWager, remainingFreeSpins, freeSpinsGiven.ToArray(),
				(spinResult) => {
					if (spinResult.ShouldTriggerCommonEvents) {
						TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
					}
					MetaControllers.GetInstance().ProgressiveController.isEnabled = false;
					SubView.mostRecentResult = spinResult;
					// Applies the result to the stored slot state before the result is shown, so
					// the model matches the reels.
					var currentState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State) SubView.metaData.GetState("SlotsState");
					if (currentState != null) {
						currentState.ApplySpinResult(spinResult);
					}
					StartCoroutine(HandleFreeSpinResult(spinResult));
				},
				() => {
				}, SubView.GameName());
		}
	

		public IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
		{
			yield return StartCoroutine(HandleSpinResult(spinResult));
			EventManager.OnUpdateChipDisplay(true, true);

			// Waits for the reels to settle before deciding whether to send another spin or end
			// the batch.
			yield return StartCoroutine(WaitForReelSpinCompletion());
			spinButton.SetSpinText("SPINS");
			if (remainingFreeSpins > 0) {
				yield return new WaitForSeconds(0.75f);
				SendFreeSpin();
			} else {
				yield return StartCoroutine(EndFreeSpins(spinResult));
			}
		}

		/// <summary>
		/// Closes the batch after its last free spin, or after the pick that spin won, and shows
		/// its total.
		/// </summary>
		public IEnumerator EndFreeSpins(ISpinResult spinResult)
		{
			// StartCoroutine runs FinishFreeSpins at once up to its only yield, so its "Free Spins
			// Total" message reads freeSpinWinTotal before that total is reset further down.
			StartCoroutine(FinishFreeSpins());
			SoundManager.GetInstance ().PlaySoundEffect (ConfigManager.Config.GetBundleForGame("Reelamigos"), "Audio/ReelAmigos_endFreespins", 0.5f);
			SoundManager.GetInstance ().StopLoopingSoundEffect ("ReelAmigos_bonusMusicLoop");
			SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.gameName = SubView.GameName();
			yield return StartCoroutine (SlotsEffectsManager.GetInstance ().FreeSpinEffectsCtrller.coShowFreeSpinResult (freeSpinWinTotal,
				SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0, 4));
			// Reset only after the result display has used the total, so the next batch starts
			// from zero.
			freeSpinWinTotal = 0;

			StartCoroutine(SpinResultHelper(spinResult));

			SlotsEffectsManager.GetInstance ().TriggerFreeSpinEffects (spinButton.gameObject, SubView.GameName(), false);
		}


		/// <summary>
		/// Undoes BeginFreeSpins and UpdateFSInfo: it re-enables slam stop, clears the award list,
		/// and restores the progressive display, normal button and normal symbol sprites.
		/// </summary>
		public IEnumerator FinishFreeSpins() {
			StartCoroutine (SlotsEffectsManager.GetInstance().coClearAllEffects());
			allowSlampStop = true;
			freeSpinMode = false;
			freeSpinsGiven.Clear();
			SetNormalSpinButton();

			popsicle.SetMessage("Free Spins Total: " + freeSpinWinTotal);
			(SubView as ReelAmigosSlotsSubView).SetFSFXState(false);

			MetaControllers.GetInstance().ProgressiveController.isEnabled = true;
			if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null))
			{
				MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
			}

			(SubView as ReelAmigosSlotsSubView).curState = ReelAmigosSlotsSubView.ReelAmigosSTATE.NORMAL;
			foreach (SlotReel r in SubView.SlotReels)
			{
				//Change all sprites
				foreach(SlotSymbolController symctrl in r.symbolControllers)
				{
					symctrl.transform.Find("CARLOS").GetComponent<tk2dSprite> ().SetSprite ("Juan");
					symctrl.transform.Find("PABLO").GetComponent<tk2dSprite> ().SetSprite ("Pablo");
					symctrl.transform.Find("MARIA").GetComponent<tk2dSprite> ().SetSprite ("Maria");
				}
			}
			this.StartCoroutine(ShouldRestartAutoSpinsWithDelay());
			yield return null;
		}


		/// <summary>
		/// In free-spin mode this only adds the payout and shows wins. The auto-spin, unlock and
		/// spin-complete handling below runs only for normal spins, because the free-spin loop
		/// continues from HandleFreeSpinResult.
		/// </summary>
		protected override IEnumerator DisplaySpinResults( ISpinResult spinResult ) {
			if (!freeSpinMode) {
				if (!IsAutoSpinMode() && SubView.GetHelpButton() != null) {
					SubView.GetHelpButton().GetComponent<HUDItem>().Show(.25f);
				}
			} else {
				freeSpinWinTotal += spinResult.TotalPayout;
			}
			SetSpinning(false , spinResult);
			if (spinResult.TotalPayout > 0) {
				SubView.CalculateOffset();
				popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
				yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
			} else if (!freeSpinMode) {
				SubView.StartCoroutine("LoopIdleMessages");
			}
			// A bonus in normal play stops auto-spins and flags entry to the bonus game.
			// StopAllCoroutines then ends every coroutine this controller started, including a
			// running free-spin loop, so play must be resumed from elsewhere, for example by
			// BeginFreeSpins or EndFreeSpins.
			if (BonusTriggered(spinResult)) {
				if (!freeSpinMode) {
					StopAutoSpin(true);
					SubView.SpinCompleteHandler.willEnterBonusGame = true;
					EndAutoSpins();
				}
				spinButton.SetButtonEnabled(false);
				yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
				StopAllCoroutines();
			} else if (!freeSpinMode) {
				if (IsAutoSpinMode()) {
					if (willExitAutoSpinMode || remainingAutoSpinCount <= 0) {
						EndAutoSpins();
					}
				} else {
					EventManager.OnUnlockView();
				}

				SlotsEventManager.OnSpinComplete(spinResult);
				EventManager.OnWagerComplete();
				 
				yield return StartCoroutine(SpinResultHelper(spinResult));

				if (IsAutoSpinMode()) {
					AutoSpin();
				}
			}
		}


		/// <summary>
		/// Relies on BonusComponents[0] being the choice-based free-spin component, which State
		/// registers as its only component. The cast throws for any other type, and a non-null
		/// pick-game list counts as a triggered bonus.
		/// </summary>
		public bool BonusTriggered(ISpinResult spinResult) {
			if (((OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel) ((object) spinResult.BonusComponents[0])).PickGameInformation != null) {
				return true;
			} else {
				return false;
			}
		}
	}
}
