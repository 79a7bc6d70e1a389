/*
 * Replaces the base-game result display, inheriting everything else from
 * ChinaMysterySlotsSpinController. After a spin it re-enables input unless a blocking bonus or
 * auto spin is running, and it handles bonus events and ends auto spin once the count is spent or
 * an exit was requested. It then shows payline wins and, while the subview's current controller is
 * a SlotsSpinController, launches the bonus game or fires the next auto spin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Games.Garvetra.ChinaMystery;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalSlotsSpinController : ChinaMysterySlotsSpinController
	{
		protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if( !SubView.SpinCompleteHandler.blockingBonusInProgress && IsAutoSpinMode() == false )
			{
					// Enable spin button
					spinButton.SetButtonEnabled(true);
					popsicle.Unlock();

					if (spinResult.TotalPayout == 0)
						SubView.StartCoroutine("LoopIdleMessages");
					else
						popsicle.SetMessage("Total Win: " +
						                    NumberFormatter.FormatNumber(spinResult.TotalPayout,
						                                                 NumberFormatter.FORMATTING.SHORT, 2));

					if( !SubView.SpinCompleteHandler.willEnterBonusGame )
					{
						EventManager.OnUnlockView();
					}
			}

			SetSpinning( false, spinResult );

			yield return StartCoroutine( SubView.SpinCompleteHandler.HandleBonusEvents( spinResult ) );
			// With no bonus game to follow, auto spin ends here, before the win display, once its
			// count is spent or an exit was requested.
			if(!SubView.SpinCompleteHandler.willEnterBonusGame)
			{
			if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
				{
					EndAutoSpins();
					(SubView as LionFestivalSlotsSubView).DisableSkip();
				}
			}
			EventManager.OnWagerComplete();

			if (spinResult.TotalPayout > 0)
			{
				// Skip is offered for a win only during auto spin or ahead of a bonus game.
				if (IsAutoSpinMode() || SubView.SpinCompleteHandler.willEnterBonusGame)
				{
					(SubView as LionFestivalSlotsSubView).EnableSkip();
				}

				SubView.CalculateOffset();
				LionFestivalSlotsSubView subView = (SubView as LionFestivalSlotsSubView);
				yield return subView.coroutainer.StartCoroutine(subView.ShowAllPaylineWin(spinResult));
			}

			if ((SubView.CurrentSpinController as SlotsSpinController) != null)
			{
				if (IsAutoSpinMode())
				{
					if (willExitAutoSpinMode || remainingAutoSpinCount <= 0)
					{
						EndAutoSpins();
						(SubView as LionFestivalSlotsSubView).DisableSkip();
					}
				}

				SlotsEventManager.OnSpinComplete(spinResult);
				// This sets the view to a non-spinning state.  
				yield return StartCoroutine(SpinResultHelper(spinResult));


				// The bonus game starts only after the payline cycle has finished.
				if (SubView.SpinCompleteHandler.willEnterBonusGame)
				{
					(SubView.SpinCompleteHandler as LionFestivalSpinCompleteHandler).PlayBonusGame();
				}

				// Fires the next auto spin and puts the label back at the same offset the
				// free-spin controller uses.
				if (IsAutoSpinMode() && !SubView.SpinCompleteHandler.willEnterBonusGame)
				{
					(SubView as LionFestivalSlotsSubView).DisableSkip();
					AutoSpin();
					spinButton.spinText.transform.localPosition = new Vector3(-8f, 20f, -2f);
				}
			}
		}

	}
}
