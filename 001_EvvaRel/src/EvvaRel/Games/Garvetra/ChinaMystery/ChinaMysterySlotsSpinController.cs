/*
 * Adapts the base slots spin controller for this game's normal spins and autospins. Enter runs an
 * intro and ends by either resuming autospins or enabling the button. Each server spin is applied
 * to the cached state and passed to HandleSpinResult. The DisplaySpinResults override unlocks the
 * UI, runs bonus events and ends or continues autospins. It then shows wins, and finally launches
 * a pending bonus game or the next autospin. CMEndAutoSpins and SkipCoreography reset and resume
 * autospin play.
 */
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;

using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Analytics;
namespace EvvaRel.Games.Garvetra.ChinaMystery
{
    public class ChinaMysterySlotsSpinController : SlotsSpinController
    {

    	public override void Enter()
    	{
    		// Enter returns at once while the intro plays as a coroutine.
    		StartCoroutine ( coEnter() );
    	}
    	
		protected IEnumerator coEnter()
	    {
	    	// Any value of zero or less resets the button to a normal spin with the current cost
	    	// before the intro plays.
	    	if(static_RESUME_AUTOSPIN_COUNT <= 0)
			{
				EventManager.OnUnlockView();
		        popsicle.Unlock();
		        
		        spinButton.SetTypeText(string.Empty);
		        spinButton.SetSpinText("SPIN");
		        spinButton.SetAmount(SubView.GetSpinCost());
				spinButton.spinText.transform.localPosition = new Vector3 (-8f, 20f, -2f);
			}
			// The button stays disabled during the intro in both cases.
			spinButton.SetButtonEnabled(false);
			
			yield return new WaitForSeconds(1f);
			
			// Uses exactly five reels, so slotReels needs at least five entries. Each intro starts
			// 0.1 s after the previous one and is not awaited, so the last starts 0.4 s after the
			// first.
			for(int reelIndex = 0; reelIndex < 5; reelIndex ++)
			{
				StartCoroutine( slotReels[reelIndex].IntroAnimation());
				yield return new WaitForSeconds(0.1f);
			}

			yield return new WaitForSeconds(0.5f);
			spinButton.GetComponent<HUDItem>().Show(0.25f);
				
			// A positive resume count continues autospins instead of waiting for a press.
			if (static_RESUME_AUTOSPIN_COUNT > 0)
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
			DotNetMobileServer.GetInstance()
				.Slots_Spin(SubView.GameName(), wagerPerLine, SubView.NUMBER_OF_PAYLINES,
					new System.Action<DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult>(spinResult =>
					{
						// The result is stored on the view before it is applied to the state.
						SubView.mostRecentResult = spinResult;
						
						// LionFestival's spin controller sends its spins through this one too, with its own State.
						var state = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State) GameManager.GetInstance().GetMetaData().GetState("SlotsState");
						if (state != null)
						{
							state.ApplySpinResult(spinResult);
						}
						
						StartCoroutine(HandleSpinResult(spinResult));
					}), () => { }, SubView.GameID);
		}


		public override IEnumerator SpinResultHelper (ISpinResult spinResult)
		{
			yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
		}
		
		/// <summary>
		/// Actually swipes the reels.
		/// </summary>
		protected override IEnumerator SpinHelper()
		{
			resultIndex ++;

			yield return StartCoroutine( SubView.coKillPaylineCycle() );
			
			foreach (SlotReel sr in slotReels)
		    {
		        sr.Spin();
		    }
		}
		
		/// <summary>
		/// Stops the spin.
		/// </summary>
		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			// Unlike the free-spin StopSpin, this leaves VariableReelStopTime unchanged.
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
		

		protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			// The UI unlocks early only when no blocking bonus runs and autospin is off.
			if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsAutoSpinMode())
			{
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
				
				if (!SubView.SpinCompleteHandler.willEnterBonusGame)
				{
					EventManager.OnUnlockView();
				}
			}
			
			SetSpinning(false, spinResult);

			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

			// With no bonus game coming, autospin ends once its count reaches zero or an exit was
			// requested.
			if (!SubView.SpinCompleteHandler.willEnterBonusGame)
			{
				if ( willExitAutoSpinMode || remainingAutoSpinCount <= 0 )
				{
					CMEndAutoSpins();
					((ChinaMysterySlotsSubView)SubView).DisableSkip();
				}
			}
			
			EventManager.OnWagerComplete();

			if (spinResult.TotalPayout > 0)
			{
				// Wins can be skipped only during autospin or before a bonus game.
				if (IsAutoSpinMode() || SubView.SpinCompleteHandler.willEnterBonusGame)
				{
					((ChinaMysterySlotsSubView)SubView).EnableSkip();
				}
				
				SubView.CalculateOffset();
				ChinaMysterySlotsSubView chinaView = (ChinaMysterySlotsSubView) SubView;
				yield return chinaView.coroutainer.StartCoroutine(chinaView.ShowAllPaylineWin(spinResult));					
			}
			
			// The rest runs only while the view's current controller is a SlotsSpinController.
			if (SubView.CurrentSpinController is SlotsSpinController)
			{
				if ( IsAutoSpinMode() )
				{
					if ( willExitAutoSpinMode || remainingAutoSpinCount <= 0 )
					{
						CMEndAutoSpins();
						((ChinaMysterySlotsSubView)SubView).DisableSkip();
					}
				}
				SlotsEventManager.OnSpinComplete( spinResult );
				
				yield return StartCoroutine(SpinResultHelper(spinResult));
				
				// The bonus game starts only after the payline cycle has finished.
				if ( SubView.SpinCompleteHandler.willEnterBonusGame )
				{
					((ChinaMysterySpinCompleteHandler)(SubView.SpinCompleteHandler)).PlayBonusGame();
				}
				
				// The next autospin starts right away unless a bonus game is starting.
				if ( IsAutoSpinMode() && !SubView.SpinCompleteHandler.willEnterBonusGame )
				{
					((ChinaMysterySlotsSubView)SubView).DisableSkip();
					
					AutoSpin();
					spinButton.spinText.transform.localPosition = new Vector3 (-8f, 20f, -2f);;
				}
			}
	    }
	    
	    
	    
	    public IEnumerator SkipCoreography()
		{
			StopAllCoroutines();
			
			yield return null;
			
			// Cancels the choreography and shows the remaining autospin count. Unless a bonus game
			// is pending, autospin continues after 0.5 s.
			spinButton.SetButtonEnabled(false);
			
			if (!SubView.SpinCompleteHandler.willEnterBonusGame)
			{
				spinButton.SetTypeText("AUTO");
				spinButton.SetSpinText("SPIN");
				spinButton.SetAmount(remainingAutoSpinCount);
				spinButton.spinText.transform.localPosition = new Vector3 (-8f, 20f, -2f);;
				
				yield return new WaitForSeconds(0.5f);
				
				if (IsAutoSpinMode())
				{
					AutoSpin();
				}
			}
		}
		
		public void CMEndAutoSpins()
		{
			// The UI is restored only when no bonus game follows and no progressive was won on
			// this spin; the autospin state below is always reset.
			if (
				!SubView.SpinCompleteHandler.willEnterBonusGame &&
				!SlotsMetaControllers.GetInstance().SlotsProgressiveController.progressiveWonOnSpin()
				)
			{
				EventManager.OnUnlockView();
				popsicle.Unlock();
				if (SubView.GetHelpButton () != null)
				{
					SubView.GetHelpButton ().GetComponent<HUDItem> ().Show (0.25f);
				}
	            spinButton.SetButtonEnabled(true);
	            SetNormalSpinButton();
			}

			popsicle.StopAutospin();
			remainingAutoSpinCount = 0;
			willExitAutoSpinMode = false;
			
			SetAutoSpinMode(false);
		}
		
		
	}
}
