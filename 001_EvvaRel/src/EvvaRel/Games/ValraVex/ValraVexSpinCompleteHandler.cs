/*
 * Switches between the base and free-spin controllers and routes triggered bonus components after
 * a spin. Every state change goes through TransitionToState, which exits the current controller,
 * takes the other one from the subview and enters it; asking for the current state does nothing.
 * An instant free-spin trigger switches to free spins and locks the popsicle before the free-spin
 * controller handles the result. Any other triggered bonus component launches a bonus game after a
 * pause.
 */
using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;

namespace EvvaRel.Games.ValraVex
{
    public class ValraVexSpinCompleteHandler : SpinCompleteHandler
    {
        /// <summary>
        /// Starts in FREESPIN when the subview's current controller is already the free-spin one;
        /// otherwise CurrentSpinState is left unchanged.
        /// </summary>
        public override void Initialize(SlotsSubView subview)
        {
            SubView = subview;
            if(SubView.CurrentSpinController is ValraVexFreeSpinController)
            {
                CurrentSpinState = SpinState.FREESPIN;
            }
        }

        public override void Activate()
        {
        }
        public override void ExitCurrentState()
        {
            // Toggles between the two states; any other state is left as it is.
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
            // A request for the current state returns without calling Exit or Enter, so a
            // controller is never exited and re-entered in place.
            if (newState != CurrentSpinState)
            {
                CurrentSpinState = newState;
                SubView.CurrentSpinController.Exit();
                switch (newState)
                {
                    case SpinState.SPIN:
                        // Going back to base spins clears willEnterBonusGame.
                        willEnterBonusGame = false;
                        SubView.CurrentSpinController = 
                                SubView.GetSpinController<ValraVexSlotsSpinController>();
                        break;
                    case SpinState.FREESPIN:
                        SubView.CurrentSpinController =
                                SubView.GetSpinController<ValraVexFreeSpinController>();
                        break;
                }
                SubView.CurrentSpinController.Enter();
            }
        }


        public override bool FreeSpinTriggered(ISpinResult spinResult)
        {
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {       
                if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    return true;
                }
            }       
                return false;
        }

        /// <summary>
        /// An instant free-spin component passes the SlotsBonusComponent cast used in
        /// FreeSpinTriggered, so a triggered one also makes this return true.
        /// </summary>
        public override bool BonusTriggered(ISpinResult spinResult)
        {
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {         
                if (component is SlotsBonusComponent && ((SlotsBonusComponent)component).HasTriggered())
                {
                    return true;
                }
            }       
                return false;
        }


        public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
        {
            yield return null;
            // Every triggered component is handled, in order, so one spin can both start free
            // spins and launch a bonus game.
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {      

                // Checked before the general bonus case, because an instant free-spin component
                // also passes that test.
                if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                {
                    willEnterBonusGame = true;
                    TransitionToState(SpinState.FREESPIN);
                    SubView.GetPopsicle().Lock();
                    yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
                }else if (component is SlotsBonusComponent && ((SlotsBonusComponent)component).HasTriggered())
                {
                    // The memory cleanup runs alongside the 1.2-second wait and is not awaited.
                    StartCoroutine(SubView.CleanUpMemory());
                    willEnterBonusGame = true;

                    yield return new WaitForSeconds(1.2f);
                    // Any exception from launching the bonus game is logged and the bonus
                    // entry cleared, so the loop goes on to the remaining components.
                    TryPlayBonusGame(((SlotsBonusComponent)component));
                }
            }           
        }

    }
}
