using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using System.Diagnostics;

namespace EvvaRel.Games.Beanstalk {
	public class BeanstalkSlotsSpinController : SlotsSpinController {

		public static bool WillResumeAutoSpin()
		{
			return static_RESUME_AUTOSPIN_COUNT > 0;
		}

		public override void Enter() 
		{
			StartCoroutine(coEnter());
		}

		protected IEnumerator coEnter()
		{					
			EventManager.OnUnlockView();
			popsicle.gameObject.SetActive(true);			
			spinButton.SetTypeText(string.Empty);
			spinButton.SetSpinText("SPIN");
			spinButton.SetAmount(SubView.GetSpinCost());
			spinButton.SetButtonEnabled(false);
			yield return new WaitForSeconds(1f);
			int reelIndex = 0;
			// Five reels start their intro one after another, 0.1 s apart.
			while (reelIndex < 5)
			{
				StartCoroutine(slotReels[reelIndex].IntroAnimation());
				yield return new WaitForSeconds(0.1f);
				reelIndex++;
			}

			yield return new WaitForSeconds(0.5f);

			spinButton.GetComponent<HUDItem>().Show();
			// A saved autospin count resumes autospin and keeps the button and popsicle locked.
			if (static_RESUME_AUTOSPIN_COUNT > 0)
			{
				StartCoroutine(WaitBeforeRestartingAutoSpins());
			}
			else
			{
				popsicle.Unlock();
				spinButton.SetButtonEnabled(true);
			}
		}

		public override IEnumerator SpinResultHelper( ISpinResult spinResult){


			yield return StartCoroutine(Base_SlotsSpinController_SpinResultHelper(spinResult));
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult) 
		{
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}

		public override void Exit()
		{
			if (IsAutoSpinMode() == true)
			{
				StopAutoSpin(true);
				EndAutoSpins();
			}
		}

		protected override IEnumerator DisplaySpinResults (ISpinResult spinResult) 
		{
			if (SubView.GetSpinController<AccumulatedFreeSpinController>() != null)
			{
				yield return StartCoroutine(SubView.GetSpinController<AccumulatedFreeSpinController>().FreeSpinAccumulation(spinResult));
			}
			
			// During autospin the button and view stay locked for the next automatic spin.
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode())
			{
				if(!MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
					popsicle.Unlock ();
				if (spinResult.TotalPayout == 0)
				{
					SubView.StartCoroutine("LoopIdleMessages");
				}
				else
					popsicle.SetMessage ("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT));
				
				if (!SubView.SpinCompleteHandler.willEnterBonusGame && !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
					EventManager.OnUnlockView();
			}
			
			SetSpinning(false, spinResult);
			
			if (spinResult.TotalPayout > 0)
			{
				SubView.CalculateOffset();
				yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
				
				// In autospin the payline cycle starts only once autospin ends.
				if (!autoSpinMode)
				{
					SubView.ClearPayLines(true);
					StartCoroutine(SubView.StartPaylineCycle(spinResult));
				}
			}
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode() && !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
			{
				spinButton.SetButtonEnabled(true);
			}
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
			
			// This could potentially yield a null reference exception because we allow the base game 
			// controller to be destroyed by the free spin game manager. If the free spin game manager 
			// is destroyed in the above bonus event related coroutines, then stopping the auto spin at 
			// this point would be pointless, but would also cause this null reference exception. A proper 
			// solution might be to kill the destroying of the base game manager untill later than it currently 
			// happens
			if (SubView.CurrentSpinController is BeanstalkSlotsSpinController)
			{
				if (IsAutoSpinMode())
				{
					// Autospin ends when asked to or when no autospins remain.
					if(willExitAutoSpinMode || remainingAutoSpinCount <= 0)
					{
						EndAutoSpins();
						if (spinResult.TotalPayout > 0)
						{
							SubView.ClearPayLines(true);
							StartCoroutine(SubView.StartPaylineCycle(spinResult));
						}
					}
				}
				
				SlotsEventManager.OnSpinComplete(spinResult);
				EventManager.OnWagerComplete();
				
				// Sending automatically the next autospin request
				if (IsAutoSpinMode())
					AutoSpin();
				
			}
			else
				Trace.TraceWarning("Other controller still in effect.");
		}
	}
}
