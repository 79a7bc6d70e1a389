/*
 * Switches this game's subview between its base spin controller and its free-spin controller, and
 * reacts to finished spins. Initialize must run first: it sets SubView and picks FREESPIN when the
 * free-spin controller is already current. The bonus components of a result decide what happens.
 * Accumulated or choice-based free-spin triggers move to FREESPIN and hand the result to that
 * controller. A triggered bonus component plays its highlights and then starts the bonus game.
 */
using System.Collections;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using EvvaRel.Framework;


namespace EvvaRel.Games.Atw
{
	public class AtwSpinCompleteHandler : SpinCompleteHandler
	{
		public override void Initialize(SlotsSubView subview)
		{
			SubView = subview;
			if (SubView.CurrentSpinController is AtwFreeSpinController)
			{
				CurrentSpinState = SpinState.FREESPIN;
			}
		}
		
		public override void Activate()
		{
		}
		
		public override void ExitCurrentState()
		{
			// Toggles between the two states; any other state value leaves the controller
			// unchanged.
			switch(CurrentSpinState)
			{
				case SpinState.SPIN:
					TransitionToState(SpinState.FREESPIN);
				break;
				case SpinState.FREESPIN:
					TransitionToState(SpinState.SPIN);
				break;
			}
		}

		public override void TransitionToState(SpinState newState)
		{	
			// A request for the state already current does nothing, so the active controller is
			// not exited and re-entered.
			if(newState != CurrentSpinState)
			{
				CurrentSpinState = newState;
				// Exit runs on the old controller before the swap, and Enter runs on the new one
				// after it.
				SubView.CurrentSpinController.Exit();
				
				switch(newState)
				{
					case SpinState.SPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<AtwSlotsSpinController>();
					break;
					case SpinState.FREESPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<AtwFreeSpinController>();
					break;
				}
				SubView.CurrentSpinController.Enter();
			}
		}
	
		public override bool FreeSpinTriggered(ISpinResult spinResult)
		{
			// Returns true at the first choice-based component that was either activated by choice
			// or carries an instant trigger. Other component types, including accumulated free
			// spins, are not checked here.
			foreach (ISlotsModelComponent c in spinResult.BonusComponents)
			{
				if (c is ChoiceBasedAccumFreeSpinResult)
				{
					ChoiceBasedAccumFreeSpinResult component = (ChoiceBasedAccumFreeSpinResult)c;
					if (component.freeSpinChoiceActivated)
					{
						return true;
					}
					else if (component.FreeSpinsTriggerInstant != null)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public override bool BonusTriggered(ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent c in spinResult.BonusComponents)
			{
				if (c is SlotsBonusComponent && ((SlotsBonusComponent)c).HasTriggered())
				{
					return true;
				}
			}
			return false;
		}
		
		public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
		{
			yield return null;//Let the spin complete before we do anything.
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is AccumulatedFreeSpinsSpinResult)
				{
					AccumulatedFreeSpinsSpinResult fsComponent = (AccumulatedFreeSpinsSpinResult) component;
					// Either an accumulated or an instant trigger counts. If several components
					// trigger, each one switches state (a no-op after the first) and hands the
					// result over again.
					if (fsComponent.FreeSpinsTriggerFromAccumulated != null || fsComponent.FreeSpinsTriggerInstant != null)
					{
						TransitionToState(SpinState.FREESPIN);
						yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
					}
				}
				else if (component is ChoiceBasedAccumFreeSpinResult)
				{
					ChoiceBasedAccumFreeSpinResult fsComponent = (ChoiceBasedAccumFreeSpinResult) component;
					if (fsComponent.freeSpinChoiceActivated)
					{
						TransitionToState(SpinState.FREESPIN);
						yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
					}
					else if (fsComponent.FreeSpinsTriggerInstant != null)
					{
						TransitionToState(SpinState.FREESPIN);
						yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
					}
				}
				else if (component is SlotsBonusComponent && ((SlotsBonusComponent)component).HasTriggered())
				{
					// Memory cleanup is started without waiting, so it runs alongside the
					// highlights.
					StartCoroutine(SubView.CleanUpMemory());
					willEnterBonusGame = true;
					yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
					yield return new WaitForSeconds(1.2f); //Give time for last spin to settle & animations to complete.		
					// Any exception thrown while starting the bonus game is logged, and
					// willEnterBonusGame, already set, is cleared again.
					TryPlayBonusGame((SlotsBonusComponent)component);
				}
			}
		}
	}
}
