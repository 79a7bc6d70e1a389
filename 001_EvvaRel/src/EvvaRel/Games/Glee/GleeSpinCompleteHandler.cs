/*
 * Switches a Glee slot view between its paid-spin and free-spin controllers and reacts to the
 * bonus components of each spin result. Initialize must run first, since the other methods use
 * SubView. TransitionToState exits the current controller, swaps in the one for the new state and
 * enters it. HandleBonusEvents is a coroutine that walks the result's bonus components in order. A
 * triggered instant free-spin component moves the view to FREESPIN and waits on that controller.
 * Any other triggered bonus component highlights the win and tries to open the bonus game.
 */
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;

namespace EvvaRel.Games.Glee
{
    public class GleeSpinCompleteHandler : SpinCompleteHandler 
    {
        public GleeSpinCompleteHandler()
        { }

        public override void Initialize(SlotsSubView subview)
        {
            SubView = subview;

            // If the view already holds the free-spin controller, the state is set to match, so a
            // later request for FREESPIN becomes a no-op instead of re-entering it.
            if (SubView.CurrentSpinController is GleeFreeSpinController)
            {
                CurrentSpinState = SpinState.FREESPIN;
            }
        }

        public override void Activate()
        { }

        public override void ExitCurrentState()
        {
            // Toggles between the two spin states. Any other state is left as it is.
            switch (CurrentSpinState)
            {
                case SpinState.SPIN:
                    TransitionToState(SpinState.FREESPIN);
                    break;
                case SpinState.FREESPIN:
                    TransitionToState(SpinState.SPIN);
                    break;
                default:
                    break;
            }
        }

        public override void TransitionToState(SpinState newState)
        {
            // The early return stops Exit and Enter from running on the same controller when the
            // state does not change.
            if (newState == CurrentSpinState) return;

            CurrentSpinState = newState;

            SubView.CurrentSpinController.Exit();
            switch (newState)
            {
                case SpinState.SPIN:
                    // Returning to paid spins shows the progressive container again when the game
                    // has one.
                    if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null))
                    {
                        MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = true;
                        MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
                    }
                    SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController>(); 
                    break;
                case SpinState.FREESPIN:
                    SubView.CurrentSpinController = SubView.GetSpinController<GleeFreeSpinController>();
                    break;
            }
            SubView.CurrentSpinController.Enter();
        }

        public override bool FreeSpinTriggered(ISpinResult spinResult)
        {
            // Only triggered instant free-spin components make this true. Other bonus kinds are
            // ignored.
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is InstantFreeSpinsSpinResult)
                {
                    if (((SlotsBonusComponent)component).HasTriggered())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override bool BonusTriggered(ISpinResult spinResult)
        {
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is SlotsBonusComponent)
                {
                    if (((SlotsBonusComponent)component).HasTriggered())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
        {
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                // The free-spin check comes first, so an instant free-spin component never reaches
                // the bonus-game branch.
                if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    TransitionToState(SpinState.FREESPIN);
                    yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
                }
                else if (component is SlotsBonusComponent && ((SlotsBonusComponent)component).HasTriggered())
                {
                    // Memory cleanup starts without being waited on and runs alongside the
                    // highlights. The flag is raised before any yield.
                    StartCoroutine(SubView.CleanUpMemory());
                    willEnterBonusGame = true;
                    yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                    // A fixed 1.2-second pause follows the highlights before the bonus game opens.
                    yield return new WaitForSeconds(1.2f);
                    // Any exception while opening the bonus game is logged and the bonus
                    // entry cleared, so the coroutine goes on to the remaining components.
                    TryPlayBonusGame((SlotsBonusComponent)component);
                }
            }
        }
    }
}
