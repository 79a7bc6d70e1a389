/*
 * Switches the Sheerluck Hound subview between two spin states, SPIN and FREESPIN, by exiting the
 * current spin controller and entering the one for the new state. A spin result triggers free
 * spins when any of its bonus components is an OnReelChoiceBasedFreeSpinModel with pick-game
 * information. HandleBonusEvents then moves to FREESPIN and lets the free-spin controller process
 * the result. This game never reports any other bonus.
 */
using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using OnReelChoiceBasedFreeSpinModel = EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;

namespace EvvaRel.Games.SheerluckHound
{
    public class SheerluckHoundSpinCompleteHandler : SpinCompleteHandler
    {
        public override void Initialize(SlotsSubView subview)
        {
            SubView = subview;

            // Any other controller leaves CurrentSpinState unchanged.
            if (SubView.CurrentSpinController is SheerluckHoundFreeSpinController)
            {
                this.CurrentSpinState = SpinState.FREESPIN;
            }
        }

        public override void Activate()
        {
        }

        /// <summary>
        /// Toggles between the two states; any other state does nothing.
        /// </summary>
        public override void ExitCurrentState()
        {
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
            // Asking for the current state is a no-op, so the current controller is neither exited
            // nor re-entered.
            if (newState != CurrentSpinState)
            {
                this.CurrentSpinState = newState;

                // The old controller is exited before CurrentSpinController is reassigned, so its
                // Exit runs, for example to end auto-spins.
                SubView.CurrentSpinController.Exit();

                switch (newState)
                {
                    case SpinState.SPIN:
                        // Returning to SPIN clears both bonus flags, so the base controller's UI
                        // unlock checks pass again.
                        willEnterBonusGame = false;
                        blockingBonusInProgress = false;
						SubView.CurrentSpinController = SubView.GetSpinController<SheerluckHoundSlotsSpinController>();
                        break;
                    case SpinState.FREESPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<SheerluckHoundFreeSpinController>();
                        break;
                }

                SubView.CurrentSpinController.Enter();
            }
        }

        public override bool FreeSpinTriggered(ISpinResult spinResult)
        {
            foreach (var component in spinResult.BonusComponents)
            {
                if (component is OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel && ((OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel) component).PickGameInformation != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This game has no bonus outside the free-spin pick, so this always returns false.
        /// </summary>
        public override bool BonusTriggered(ISpinResult spinResult)
        {
            return false;
        }

        public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
        {
            // If several components match, only the first TransitionToState changes controllers;
            // later ones are no-ops. HandleBonusResult still runs once per match.
            foreach (var component in spinResult.BonusComponents)
            {
                if (component is OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel && ((OnReelChoiceBasedFreeSpinModel.OnReelChoiceBasedFreeSpinModel) component).PickGameInformation != null)
                {
                    TransitionToState(SpinState.FREESPIN);
                    yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
                }
            }
        }
    }
}
