/*
 * Drives base-game spins for this game on top of SlotsSpinController. Enter plays a staggered reel
 * intro, then resumes pending auto-spins or enables the button. A spin request's success callback
 * stores and applies the result and runs HandleSpinResult, which leads to DisplaySpinResults: it
 * shows the win, celebrates any instant free-spin trigger, handles bonus events and, in auto-spin
 * mode, starts the next spin. currentSpinResult and bonusTriggered carry the last result and
 * trigger state to SkipCoreography.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Analytics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Collections.Generic;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
	public class MaskedBallNightsSlotsSpinController : SlotsSpinController
	{
		/// <summary>
		/// True from a celebrated free-spin trigger until bonus events are handed off; it keeps
		/// auto-spin from ending and makes SkipCoreography run the bonus events.
		/// </summary>
		bool bonusTriggered;

		/// <summary>
		/// Last result shown, kept for SkipCoreography.
		/// </summary>
		DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult currentSpinResult;
		
		public override void Enter ()
		{		
			StartCoroutine(coEnter());
		}
		
		protected IEnumerator coEnter()
		{
			// The spin button is reset only when the resume count is zero or less; a pending
			// auto-spin resume skips the reset.
			if(static_RESUME_AUTOSPIN_COUNT <= 0)
			{
				EventManager.OnUnlockView();
				this.popsicle.Unlock();
				spinButton.SetTypeText(string.Empty);
				spinButton.SetSpinText("SPIN");
				spinButton.SetAmount(SubView.GetSpinCost());
				spinButton.spinText.transform.localPosition = new Vector3(-8,20,-2);
			}

			spinButton.SetButtonEnabled(false);

			yield return new WaitForSeconds(1f);

			// Needs at least five reels; each starts its intro 0.1 seconds after the previous one.
			for (int reelIndex = 0; reelIndex < 5; reelIndex++)
			{
				StartCoroutine(slotReels[reelIndex].IntroAnimation());
				yield return new WaitForSeconds(0.1f);
			}

			yield return new WaitForSeconds(0.5f);
			this.spinButton.GetComponent<HUDItem>().Show(0.25f);
			
			if(static_RESUME_AUTOSPIN_COUNT > 0)
			{
				StartCoroutine(WaitBeforeRestartingAutoSpins());
			}
			else
			{
				spinButton.SetButtonEnabled(true);	
			}	
		}
		
		protected override void SendSpinReelsRequest(long wagerPerLine)
		{
			// Applies the result to the slots state before handling it; the failure callback does
			// nothing.
			DotNetMobileServer.GetInstance().Slots_Spin("Maskedballnights", wagerPerLine, SubView.NUMBER_OF_PAYLINES, (spinResult) => {
				SubView.mostRecentResult = spinResult;
				var slotsState =  (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)GameManager.GetInstance().GetMetaData().GetState("SlotsState");
				if(slotsState != null)
				{
					slotsState.ApplySpinResult(spinResult);
				}
				
				StartCoroutine(HandleSpinResult(spinResult));
				return;
			}, () => {


				return;
			},SubView.GameID);
		}
		
		protected override IEnumerator SpinHelper ()
		{
			++resultIndex;
			yield return StartCoroutine (SubView.coKillPaylineCycle ());

			foreach (SlotReel sr in slotReels)
			{
				sr.Spin ();
			}
		}
		
		public override IEnumerator StopSpin (int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			yield return StartCoroutine (SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine (WaitForReelSpinCompletion());
		}
		
		public override IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			yield return StartCoroutine (SubView.StartPaylineCycle (spinResult));
		}
		
		/// <summary>
		/// In auto-spin mode the button, popsicle and view are not released between spins.
		/// </summary>
		protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			currentSpinResult = spinResult;
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode ())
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
				
				if (!SubView.SpinCompleteHandler.willEnterBonusGame)
				{
					EventManager.OnUnlockView();
				}
			}
			
			SetSpinning(false, spinResult);
			
			yield return StartCoroutine (BonusSymbolsCelebration(spinResult));

			// Auto-spin ends once its count is used up or an exit was requested, unless a
			// free-spin trigger was just celebrated.
			if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
			{	
				if(!bonusTriggered){
					EndAutoSpins();
				}
			}
			
			EventManager.OnWagerComplete();
			
			// ShowAllPayLines
			if(spinResult.TotalPayout > 0)
			{
				if (IsAutoSpinMode())
				{
					((SubView as MaskedBallNightsSlotsSubView)).EnableSkip();
				}

				SubView.CalculateOffset();
				MaskedBallNightsSlotsSubView mbnView = SubView as MaskedBallNightsSlotsSubView;
				yield return mbnView.coroutainer.StartCoroutine (mbnView.ShowAllPaylineWin (spinResult));
			}
				
			SlotsEventManager.OnSpinComplete(spinResult);
			yield return StartCoroutine (this.SpinResultHelper (spinResult));

			// Cleared before the bonus events run, so a skip after this point does not run them
			// again.
			bonusTriggered = false;
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents (spinResult));

			// Keeps auto-spinning only when no bonus game is coming, hiding skip first.
			if (this.IsAutoSpinMode() && !SubView.SpinCompleteHandler.willEnterBonusGame)
			{
				(SubView as MaskedBallNightsSlotsSubView).DisableSkip();
				AutoSpin();
				spinButton.spinText.transform.localPosition = new Vector3(-8,20,-2);
			}
		}

		/// <summary>
		/// For each triggered instant free-spin award, sets bonusTriggered, waits for the bonus
		/// symbols to cycle and for the plaque with the awarded count, then enables skip.
		/// </summary>
		private IEnumerator BonusSymbolsCelebration(ISpinResult spinResult)
		{
			yield return null;
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					bonusTriggered = true;
					MaskedBallNightsSlotsSubView mbnview = SubView as MaskedBallNightsSlotsSubView;
					InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
					yield return new WaitForSeconds(.6f);

					yield return StartCoroutine(mbnview.CycleBonusSymbols(spinResult));
					yield return mbnview.coroutainer.StartCoroutine(mbnview.ShowFSPlaque(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
					mbnview.EnableSkip();
				}
			}	
		}

		/// <summary>
		/// Stops this behaviour's coroutines and disables the button. If a trigger was celebrated
		/// but not yet handed off, its bonus events run from the stored result; otherwise the
		/// button shows the remaining auto-spin count. After half a second auto-spinning continues
		/// if still on.
		/// </summary>
		public IEnumerator SkipCoreography ()
		{
			
			StopAllCoroutines ();
			yield return null;
			spinButton.SetButtonEnabled(false);
			if (bonusTriggered)
			{
				bonusTriggered = false;
				yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents (currentSpinResult));
			}
			else
			{
				spinButton.SetTypeText("AUTO");
				spinButton.SetSpinText("SPIN");
				spinButton.SetAmount(remainingAutoSpinCount);
			}
			spinButton.spinText.transform.localPosition = new Vector3(-8,20,-2);
			yield return new WaitForSeconds (0.5f);

			if (IsAutoSpinMode())
			{
				AutoSpin();
			}
		}
	}
}
