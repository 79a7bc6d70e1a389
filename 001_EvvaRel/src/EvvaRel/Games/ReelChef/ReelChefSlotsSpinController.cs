/*
 * Adjusts the base spin controller's startup for a game whose saved state may hold pending
 * free-spin choices. Initialize scans the state's components and records whether choices remain.
 * PlayOpeningAnimation then resumes pending auto spins, unlocks the view and spin button, or locks
 * both and moves the completion handler into the free-spin state. The flag only matters if
 * Initialize runs before the opening animation.
 */
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace EvvaRel.Games.ReelChef
{
	public class ReelChefSlotsSpinController : SlotsSpinController
	{
		/// <summary>
		/// Defaults to true, so a null state or one without a choice-based model unlocks the view.
		/// </summary>
		private bool unlockView = true;

        public ReelChefSlotsSpinController() 
		{
        }

        public override IEnumerator PlayOpeningAnimation()
		{
			yield return null;

			// Resuming auto spins takes priority; the unlock flag is not consulted then.
			if (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0)
			{
				StartCoroutine(WaitBeforeRestartingAutoSpins());
			}
			else
			{
				if (unlockView)
				{
					EventManager.OnUnlockView();
					SubView.GetPopsicle().Unlock();
					spinButton.SetButtonEnabled(true);
                }
				else
				{
					SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.FREESPIN);
					EventManager.OnLockView(true);
					SubView.GetPopsicle().Lock();
					spinButton.SetButtonEnabled(false);
				}
			}
		}

		public override void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
		{
			base.Initialize(subview, slotsState);

			if (slotsState != null)
			{
				foreach (ISlotsModelComponent component in slotsState.ModelComponents)
				{
					// With several such models, the last one scanned decides the flag.
					if (component is ChoiceBasedAccumFreeSpinModel)
					{
						if ((component as ChoiceBasedAccumFreeSpinModel).freeSpinChoices.Count > 0)
						{
							unlockView = false;
						}
						else
						{
							unlockView = true;
						}
					}
				}
			}
		}

		public override void SetFreeSpinMode(bool isFreeSpinMode)
		{
			// Ignores isFreeSpinMode and enables the button in both modes.
			spinButton.SetButtonEnabled(true);
		}
	}
}
