/*
 * Decides which spin controller is active and what follows each spin, switching between the
 * paid-spin and free-spin controllers of this slot. Every switch goes through TransitionToState,
 * which exits the old controller before entering the new one. After a spin, the trigger checks
 * inspect the result's bonus components, and HandleBonusEvents either moves into free spins or
 * highlights and launches a triggered bonus game.
 */
using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;

namespace EvvaRel.Games.VALRALIN
{
	public class VALRALINSpinCompleteHandler : SpinCompleteHandler
	{

		public override void Initialize(SlotsSubView subview)
		{
			SubView = subview;

			// Any other current controller leaves CurrentSpinState as it was.
			if (SubView.CurrentSpinController is VALRALINFreeSpinController)
			{
				CurrentSpinState = SpinState.FREESPIN;
			}
		}
		public override void Activate()
		{
		}

		public override void ExitCurrentState()
		{
			// Toggles between the two states; any other state does nothing.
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
			// Asking for the current state again does nothing, so Exit and Enter are not called
			// twice.
			if (newState != CurrentSpinState)
			{
				CurrentSpinState = newState;
				SubView.CurrentSpinController.Exit();
				switch (newState)
				{
					case SpinState.SPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<VALRALINSlotsSpinController>();
						break;
					case SpinState.FREESPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<VALRALINFreeSpinController>();
						break;
				}
				SubView.CurrentSpinController.Enter();
			}
		}

		public override bool FreeSpinTriggered(ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is BonusFreeSpinsSpinResult)
				{
					BonusFreeSpinsSpinResult fsComponent = (BonusFreeSpinsSpinResult)component;
					// Either trigger being set is enough, and the first matching component returns
					// true.
					if (fsComponent.FreeSpinsTriggerFromAccumulated != null ||
						fsComponent.FreeSpinsTriggerInstant != null)
						return true;
				}
			}
			return false;
		}

		public override bool BonusTriggered(ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is SlotsBonusComponent && ((SlotsBonusComponent)component).HasTriggered())
					return true;
			}
			return false;
		}

		public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
		{
			// Yields one frame before looking at the components.
			yield return null;
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is BonusFreeSpinsSpinResult)
                {
                    BonusFreeSpinsSpinResult fsComponent = (BonusFreeSpinsSpinResult)component;
                    if (fsComponent.FreeSpinsTriggerFromAccumulated != null ||
                        fsComponent.FreeSpinsTriggerInstant != null)
                    {
                        // Controllers are switched first so that HandleBonusResult runs on the
                        // free-spin controller.
                        TransitionToState(SpinState.FREESPIN);

                        yield return StartCoroutine(this.SubView.CurrentSpinController.HandleBonusResult(spinResult));
                    }
                }
				else if (component is SlotsBonusComponent && ((SlotsBonusComponent)component).HasTriggered())
				{
                    // Cleanup starts without being awaited; the flag is set before the highlights
                    // and the 1.2-second pause, and only then is the bonus launched. Each
                    // triggered component in the list is handled in turn.
                    StartCoroutine(SubView.CleanUpMemory());
                    willEnterBonusGame = true;
                    yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                    yield return new WaitForSeconds(1.2f);
                    TryPlayBonusGame((SlotsBonusComponent)component);
				}
            }
		}
	}
}
