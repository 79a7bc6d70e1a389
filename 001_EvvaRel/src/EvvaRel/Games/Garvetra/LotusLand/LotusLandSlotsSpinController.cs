/*
 * Drives ordinary Lotus Land spins, including auto-spins, on top of SlotsSpinController. Enter
 * plays a staggered reel intro and then either re-enables the button or resumes pending
 * auto-spins. SendSpinReelsRequest passes each server result to HandleSpinResult, and
 * DisplaySpinResults shows the win and chains the next auto-spin. Unlike the free-spin controller,
 * it raises the spin-complete event before the payline cycle and bonus events.
 */
using System;
using System.Collections;
using UnityEngine;
using EvvaRel.Framework;
using Object = System.Object;
using Random = UnityEngine.Random;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Analytics;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	public class LotusLandSlotsSpinController : SlotsSpinController
	{
		public override void Enter()
		{
			StartCoroutine(coEnter());
		}

		protected IEnumerator coEnter()
		{
			// Zero or less resets the button to normal spin; a pending auto-spin resume keeps the
			// view locked.
			if (static_RESUME_AUTOSPIN_COUNT <= 0)
			{
				EventManager.OnUnlockView();
				popsicle.Unlock();

				spinButton.SetTypeText(string.Empty);
				spinButton.SetSpinText("SPIN");
				spinButton.SetAmount(SubView.GetSpinCost());
				spinButton.spinText.transform.localPosition = new Vector3(-8, 20, -2);
			}

			spinButton.SetButtonEnabled(false);

			yield return new WaitForSeconds(1);

			// Starts the intro on reels 0 to 4 at 0.1 s intervals without waiting for each one, so
			// slotReels needs at least five entries. With the waits before and after, the button
			// starts showing 2 s after entry (1 + 5 × 0.1 + 0.5).
			int reelIndex = 0;
			
			while (reelIndex < 5)
			{
				StartCoroutine(slotReels[reelIndex].IntroAnimation());
				yield return new WaitForSeconds(0.1f);
				reelIndex++;
			}

			yield return new WaitForSeconds(0.5f);
			spinButton.GetComponent<HUDItem>().Show(0.25f);

			// The resume check is repeated after the intro, so the button stays disabled while
			// auto-spins restart.
			if (static_RESUME_AUTOSPIN_COUNT > 0)
			{
				StartCoroutine(WaitBeforeRestartingAutoSpins());
			}
			else
			{
				spinButton.SetButtonEnabled(true);
			}
		}

		/// <summary>
		/// Requests a spin on every payline at the given per-line wager. The success callback
		/// stores and applies the result and starts HandleSpinResult; the failure callback does
		/// nothing.
		/// </summary>
		protected override void SendSpinReelsRequest(long wagerPerLine)
		{
			DotNetMobileServer.GetInstance().Slots_Spin(SubView.GameName(), wagerPerLine, SubView.NUMBER_OF_PAYLINES , (spinResult) =>
			{
				if (spinResult.ShouldTriggerCommonEvents) TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
				
				SubView.mostRecentResult = spinResult;

				var slotsState = (State)GameManager.GetInstance().GetMetaData().GetState("SlotsState");
				
				if (slotsState != null)
				{
					slotsState.ApplySpinResult(spinResult);
				}

				StartCoroutine(HandleSpinResult(spinResult));
				
			}, () => 
			{
				return;
			}, SubView.GameID);
		}

		protected override IEnumerator SpinHelper()
		{
			resultIndex++;
			
			yield return StartCoroutine(SubView.coKillPaylineCycle());
			
			foreach (SlotReel sr in slotReels) sr.Spin();
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
		
		public override IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
			yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
		}

		/// <summary>
		/// The button and message bar are released only when no blocking bonus or auto-spin is
		/// active and no progressive was won. Auto-spins end once flagged or counted out, unless
		/// the result triggered a bonus.
		/// </summary>
		protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode())
			{
				if (!MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
				{
					spinButton.SetButtonEnabled(true);
					popsicle.Unlock();
				}

				if (spinResult.TotalPayout == 0)
				{
					SubView.StartCoroutine("LoopIdleMessages");
				}
				else
				{
					popsicle.SetMessage("Total Win: " + Util.formatNumber(spinResult.TotalPayout));
				}
 
				if (!SubView.SpinCompleteHandler.willEnterBonusGame && 
				    !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
				{
					EventManager.OnUnlockView();
				}
			}

			SetSpinning(false, spinResult);
			
			yield return StartCoroutine((SubView as LotusLandSlotsSubView).ShowBonusTriggeredAnims(spinResult));

			if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
			{
				if (!(SubView as LotusLandSlotsSubView).isBonusTriggered(spinResult))
				{
					EndAutoSpins();
				}
			}

			EventManager.OnWagerComplete();

			if (spinResult.TotalPayout > 0)
			{
				if (IsAutoSpinMode())
				{
					(SubView as LotusLandSlotsSubView).EnableSkip();
				}
				SubView.CalculateOffset();
				var lotusView = (SubView as LotusLandSlotsSubView);
				yield return lotusView.Coroutainer.StartCoroutine(lotusView.ShowAllPaylineWin(spinResult));
			}			
			
			SlotsEventManager.OnSpinComplete(spinResult);

			yield return StartCoroutine(SpinResultHelper(spinResult));
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
			
			// Chains the next auto-spin only after bonus events finish and only when no bonus game
			// follows.
			if (IsAutoSpinMode() && !SubView.SpinCompleteHandler.willEnterBonusGame)
			{
				(SubView as LotusLandSlotsSubView).DisableSkip();			
				AutoSpin();
				spinButton.spinText.transform.localPosition = new Vector3(-8, 20, -2);
			}
		}

		/// <summary>
		/// Redraws the button as AUTO SPIN with the remaining count, then after half a second
		/// continues auto-spinning if still in that mode.
		/// </summary>
		public IEnumerator SkipCoreography()
		{
			spinButton.SetTypeText("AUTO");
			spinButton.SetSpinText("SPIN");
			spinButton.SetAmount(remainingAutoSpinCount);
			spinButton.spinText.transform.localPosition = new Vector3(-8, 20, -2);

			yield return new WaitForSeconds(0.5f);
			
			if (IsAutoSpinMode())
			{
				AutoSpin();
			}
		}
	}
}
