/*
 * Switches this slot between its base spin and free spin modes and reacts to the bonus components
 * of each spin result. TransitionToState changes SubView.CurrentSpinController, the reel strips
 * and the night-time look together. It exits the old controller first and enters the new one last.
 * HandleBonusEvents is awaited from the spin controller's result display and either starts the
 * free spin choice or moves into free spins, depending on which components have triggered.
 */
namespace EvvaRel.Games.MirageWildlife
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using EvvaRel.Framework;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

    public class MirageWildlifeSpinCompleteHandler : SpinCompleteHandler
    {
        // Public Methods
        public MirageWildlifeSpinCompleteHandler()
        {}

        public override void Initialize(SlotsSubView subview)
        {
            this.SubView = subview;
            // If free spins are already current when the handler starts, only the state is set; no
            // strips are assigned and no controller is entered.
            if (this.SubView.CurrentSpinController is MirageWildlifeFreeSpinController)
            {
                this.CurrentSpinState = SpinState.FREESPIN;
            }
        }

        public override void Activate()
        {
            Trace.TraceInformation("MirageWildlifeSpinCompleteHandler is activated.");
        }

        public override void ExitCurrentState()
        {
            // Toggles between the two modes; any other state is left unchanged.
            if (this.CurrentSpinState == SpinState.FREESPIN)
            {
                this.TransitionToState(SpinState.SPIN);
            }
            else if (this.CurrentSpinState == SpinState.SPIN)
            {
                this.TransitionToState(SpinState.FREESPIN);
            }
        }

        public override void TransitionToState(SpinState newState)
        {
            // Asking for the current state does nothing, so repeated triggers never re-enter a
            // controller.
            if (newState != this.CurrentSpinState)
            {
                this.CurrentSpinState = newState;
                // Exiting first lets the outgoing controller end its auto spins before the new one
                // takes over.
                this.SubView.CurrentSpinController.Exit();
                MetaControllers.GetInstance().ProgressiveController.ClearLastProgressiveIndices();
                switch (newState)
                {
                    case SpinState.SPIN:
                        this.SubView.CurrentSpinController = this.SubView.GetSpinController<SlotsSpinController>();
                        (this.SubView as MirageWildlifeSlotsSubView).AssignReelStrips(ReelStripType.MPF_REELS);
                        (this.SubView as MirageWildlifeSlotsSubView).SetNightTime(false);
                        // The flag is cleared on return to base spins, while entering free spins
                        // leaves it as it was.
                        this.willEnterBonusGame = false;
                        break;
                    case SpinState.FREESPIN:
                        this.SubView.CurrentSpinController = this.SubView.GetSpinController<MirageWildlifeFreeSpinController>();
                        (this.SubView as MirageWildlifeSlotsSubView).AssignReelStrips(ReelStripType.FREESPIN_REELS);
                        (this.SubView as MirageWildlifeSlotsSubView).SetNightTime(true);
                        break;
                    // For any other state, the same controller is exited and then entered again.
                    default:
                        break;
                }
                this.SubView.CurrentSpinController.Enter();
            }
        }
        /// <summary>
        /// Returns true as soon as any instant free spin component has triggered; an empty
        /// component list gives false.
        /// </summary>
        public override bool FreeSpinTriggered(ISpinResult spinResult)
        {
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is InstantFreeSpinsSpinResult && ((InstantFreeSpinsSpinResult)component).HasTriggered())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same scan as FreeSpinTriggered, but for the wild choice component.
        /// </summary>
        public override bool BonusTriggered(ISpinResult spinResult)
        {
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is WildChoiceSpinResult && ((WildChoiceSpinResult)component).HasTriggered())
                {
                    return true;
                }
            }
            return false;
        }
        public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
        {
            // Bonus Choice
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                // Instant BonusGame
                if (component is WildChoiceSpinResult && ((WildChoiceSpinResult)component).HasTriggered())
                {
                    // The flag is set before the choice goes to the sub view. One result can
                    // trigger both the choice and instant free spins, and they are handled in
                    // component order.
                    this.willEnterBonusGame = true;
                    (this.SubView as MirageWildlifeSlotsSubView).HandleFreespinChoice();
                }
                // Instant Freespins
                if (component is InstantFreeSpinsSpinResult && ((InstantFreeSpinsSpinResult)component).HasTriggered())
                {
                    this.TransitionToState(SpinState.FREESPIN);
                    // Waits on the free spin controller that the transition just installed, not on
                    // the controller that started this coroutine.
                    yield return this.StartCoroutine(this.SubView.CurrentSpinController.HandleBonusResult(spinResult));
                }
            }
            yield break;
        }
    }
}
