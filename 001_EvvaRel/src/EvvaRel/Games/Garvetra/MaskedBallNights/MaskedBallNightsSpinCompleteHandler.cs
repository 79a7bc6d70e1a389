/*
 * Switches the slot view between its normal and free-spin controllers as spins finish. Initialize
 * must run first, since every other method reads SubView; it starts in FREESPIN when the view's
 * current controller is already the free-spin one. After a spin, FreeSpinTriggered and
 * HandleBonusEvents look for a triggered InstantFreeSpinsSpinResult among the bonus components.
 * HandleBonusEvents then moves to free spins and hands the result to the controller that is now
 * current.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections;
using EvvaRel.Framework;
using SpinCompleteHandler = EvvaRel.Framework.SpinCompleteHandler;
namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
	public class MaskedBallNightsSpinCompleteHandler : SpinCompleteHandler
	{
		public MaskedBallNightsSpinCompleteHandler():base()
		{
		}

		public override void Initialize(SlotsSubView subview)
		{
			SubView = subview;
			if (SubView.CurrentSpinController is MaskedBallNightsFreeSpinController)
			{
				CurrentSpinState = SpinState.FREESPIN;
			}
		}

		public override void Activate()
		{
			
		}

		/// <summary>
		/// Exits the current state and initializes the next state.
		/// </summary>
		public override void ExitCurrentState()
		{
			// Toggles between the two states; any other state value leaves things unchanged.
			switch( CurrentSpinState )
			{
				case SpinState.SPIN:
					TransitionToState( SpinState.FREESPIN );
					break;
				case SpinState.FREESPIN:
					TransitionToState( SpinState.SPIN );
					break;
			}
		}


		public override void TransitionToState(SpinState newState)
		{
			// Asking for the current state does nothing, so the active controller is not exited
			// and re-entered.
			if( newState != CurrentSpinState )
			{
				CurrentSpinState = newState;
				// The old controller exits before the swap, and the new one enters after it.
				SubView.CurrentSpinController.Exit();

				switch( newState )
				{
					case SpinState.SPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController>();
						break;
					case SpinState.FREESPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<MaskedBallNightsFreeSpinController>();
						break;
				}
				SubView.CurrentSpinController.Enter();
			}
		}

		public override bool FreeSpinTriggered(ISpinResult spinResult)
		{   
			// Check if the spin result has triggered the Free Spins bonus
			foreach (ISlotsModelComponent bonusResult in spinResult.BonusComponents)
			{
				// Handle free spins bonus round
				if (bonusResult is InstantFreeSpinsSpinResult && (bonusResult as InstantFreeSpinsSpinResult).HasTriggered())
				{
					return true;
				}
			}
			return false;
		}

		public override bool BonusTriggered (ISpinResult spinResult)
		{
			// Always false; only the free-spins component is checked, in FreeSpinTriggered.
			return false;
		}

		public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
		{   
			// Check if the spin result has triggered the Free Spins bonus
			foreach (ISlotsModelComponent bonusResult in spinResult.BonusComponents)
			{
				// Handle free spins bonus round
				if (bonusResult is InstantFreeSpinsSpinResult && (bonusResult as InstantFreeSpinsSpinResult).HasTriggered())
				{
					// A trigger during free spins keeps the free-spin state. The loop does not
					// stop after a match, so every triggered component is handed on in turn.
					if( CurrentSpinState == SpinState.SPIN )
					{
						TransitionToState( SpinState.FREESPIN );
					}

					SubView.GetPopsicle().Lock();
					yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
				}
			}
		}
	}
}
