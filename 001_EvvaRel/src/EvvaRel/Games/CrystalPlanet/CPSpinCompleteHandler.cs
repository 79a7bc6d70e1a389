/*
 * Runs the Crystal Planet spin state machine, switching between the base spin controller and the
 * free spin controller. A transition exits the current controller, swaps it on the subview and
 * enters the new one, and the progressive display is restored when returning to base spins. After
 * a spin, the trigger checks scan the result's bonus components. HandleBonusEvents then moves to
 * free spins and hands the result to the free spin controller, or sets the bonus flags and plays
 * bonus highlights.
 */
using System.Collections;
using EvvaRel.Framework;
using UnityEngine;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPSpinCompleteHandler : SpinCompleteHandler
    {
		public override void Initialize(EvvaRel.Framework.SlotsSubView subview)
        {
            SubView = subview;

            // Only a free spin controller changes the state here. Otherwise CurrentSpinState keeps
            // whatever value it already had.
            if (SubView.CurrentSpinController is CPFreeSpinController)
                CurrentSpinState = SpinState.FREESPIN;
        }

		public override void Activate ()
		{

		}

		public override void ExitCurrentState()
		{
			// Toggles between the two states, and any other state is left unchanged.
			switch (CurrentSpinState)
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
			// Requesting the current state does nothing, so the current controller is not exited
			// and re-entered.
			if (newState != CurrentSpinState)
			{
				CurrentSpinState = newState;
				// Exit runs on the outgoing controller before CurrentSpinController is replaced,
				// so the old controller tears down before the new one enters.
				SubView.CurrentSpinController.Exit();

				switch (newState)
				{
					case SpinState.SPIN:
                        // Returning to base spins re-enables progressive symbols and their
                        // container, but only for games that report a progressive.
                        if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null))
                        {
                            MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = true;
                            MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
                        }
	                    SubView.CurrentSpinController = SubView.GetSpinController<CPSlotsSpinController>();
						break;
					case SpinState.FREESPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<CPFreeSpinController>();
						break;
				}

				SubView.CurrentSpinController.Enter();
			}
		}

		public override bool FreeSpinTriggered(ISpinResult spinResult)
		{
			// Only ChoiceBasedAccumFreeSpinResult components count. An activated choice or a
			// non-null instant trigger returns true at the first match, and a result with no
			// components gives false.
			foreach (var component in spinResult.BonusComponents)
			{
				if (component is ChoiceBasedAccumFreeSpinResult)
				{
					var fsComponent = (ChoiceBasedAccumFreeSpinResult) component;
					if (fsComponent.freeSpinChoiceActivated)
						return true;
					else if (fsComponent.FreeSpinsTriggerInstant != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		public override bool BonusTriggered(ISpinResult spinResult)
		{
			foreach (var component in spinResult.BonusComponents)
			{
				// Returns true at the first SlotsBonusComponent that reports HasTriggered.
				if (component is SlotsBonusComponent && ((SlotsBonusComponent) component).HasTriggered())
				{
					return true;
				}
			}
			return false;
		}
	
		public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
		{
			yield return null;
			// Components are handled in order, and the loop continues after a match, so several
			// triggering free spin components each run HandleBonusResult. After the first,
			// TransitionToState is a no-op because the state is already FREESPIN. A component that
			// passes an earlier type test never reaches the later branches.
			foreach (var component in spinResult.BonusComponents)
			{
				if (component is AccumulatedFreeSpinsSpinResult)
				{
                    var fsComponent = (AccumulatedFreeSpinsSpinResult)component;

                    if (fsComponent.FreeSpinsTriggerFromAccumulated != null ||
                        fsComponent.FreeSpinsTriggerInstant != null)
                    {
                        // The state switch happens before HandleBonusResult, so
                        // CurrentSpinController is the free spin controller when the result is
                        // handed over.
                        TransitionToState(SpinState.FREESPIN);
                        yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
                    }
				}
				else if (component is ChoiceBasedAccumFreeSpinResult)
				{
					var fsComponent = (ChoiceBasedAccumFreeSpinResult) component;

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
				else if (component is SlotsBonusComponent && ((SlotsBonusComponent) component).HasTriggered())
				{
					// Memory cleanup is started without waiting. The highlights and a 1.2 second
					// pause are awaited before the next component.
					StartCoroutine(SubView.CleanUpMemory());
					willEnterBonusGame = false;
					blockingBonusInProgress = true;
					yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
					yield return new WaitForSeconds(1.2f);
				}
			}
		}
    }
}
