/*
 * Switches the Velnonex slots view between normal spins, free spins and spin-til-win spins.
 * TransitionToState records the state being left, exits the old spin controller, swaps in the new
 * one and enters it. ExitCurrentState picks the next state from the current and previous ones.
 * After a spin, the Triggered checks and HandleBonusEvents read the result's bonus components to
 * choose a bonus mode. Spin-til-win started during free spins pauses the free-spin controller,
 * which is resumed afterwards with the spin-til-win total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Framework;

namespace EvvaRel.Games.Velnonex
{
    public class VelnonexSpinCompleteHandler : SpinCompleteHandler
    {

        public VelnonexSpinCompleteHandler()
        {
        }

        /// <summary>
        /// Infers the starting state from the subview's current controller. If that is neither the
        /// free spin nor the spin-til-win controller, CurrentSpinState keeps its existing value.
        /// PreviousSpinState is reset to SPIN in every case.
        /// </summary>
        public override void Initialize(SlotsSubView subview)
        {
            this.SubView = subview;
            if (SubView.CurrentSpinController is VelnonexFreeSpinController)
            {
                CurrentSpinState = SpinState.FREESPIN;
            } 
            else if (SubView.CurrentSpinController is VelnonexSTWSpinController)
            {
                CurrentSpinState = SpinState.SPINTILWIN;
            }

            this.PreviousSpinState = SpinState.SPIN;
        }

        public override void Activate()
        {

        }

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
                case SpinState.SPINTILWIN:
                    // If spin-til-win was entered from free spins, the free spin controller is
                    // resumed with the spin-til-win win total before switching back. Otherwise
                    // play returns to normal spins.
                    if (this.PreviousSpinState == SpinState.FREESPIN)
                    {
                        VelnonexFreeSpinController freeController = SubView.GetSpinController<VelnonexFreeSpinController>();
                        VelnonexSTWSpinController STWController = SubView.GetSpinController<VelnonexSTWSpinController>();
                        freeController.SetPauseForSpinTilWin(false, STWController.SpinWinTotal);
                        TransitionToState(SpinState.FREESPIN);
                    }
                    else
                    {
                        TransitionToState(SpinState.SPIN);
                    }
                    break;
            }
        }

        public override void TransitionToState(SpinState newState)
        {
            // Overwritten even when newState equals the current state, so a repeated call makes
            // both equal. For example, calling with SPINTILWIN while already in SPINTILWIN makes a
            // later ExitCurrentState go to SPIN rather than FREESPIN.
            PreviousSpinState = CurrentSpinState;

            if (newState != CurrentSpinState)
            {
                CurrentSpinState = newState;
                // The old controller exits before the new one is chosen. Enter runs only after the
                // case-specific setup below, so the night-time and pause settings are applied
                // before the new controller enters.
                SubView.CurrentSpinController.Exit();

                switch (newState)
                {
                    // The cast below requires the subview to be a VelnonexSlotsSubView. Night time
                    // is off for normal spins and on for free spins.
                    case SpinState.SPIN:
                        SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController>();
                        ((VelnonexSlotsSubView)SubView).SetNightTime(false);
                        if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                        {
                            MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
                        }
                        break;
                    case SpinState.FREESPIN:
                        SubView.CurrentSpinController = SubView.GetSpinController<VelnonexFreeSpinController>();
                        ((VelnonexSlotsSubView)SubView).SetNightTime(true);
                        
                        break;
                    case SpinState.SPINTILWIN:
                        // PreviousSpinState now holds the state just left. Entering spin-til-win
                        // from free spins therefore pauses the free spin controller with a total
                        // of 0.
                        if (this.PreviousSpinState == SpinState.FREESPIN)
                        {
                            SubView.GetSpinController<VelnonexFreeSpinController>().SetPauseForSpinTilWin(true, 0);
                        }
                        SubView.CurrentSpinController = SubView.GetSpinController<VelnonexSTWSpinController>();
                        break;
                }

                SubView.CurrentSpinController.Enter();
            }
        }

        /// <summary>
        /// Returns true as soon as any instant free spins component reports it has triggered. An
        /// empty component list gives false.
        /// </summary>
        public override bool FreeSpinTriggered(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same check, applied to the spin-til-win component.
        /// </summary>
        public override bool BonusTriggered(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is SpinTilWinSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the components in list order. For each one that has triggered, it switches state
        /// and waits for the new controller's HandleBonusResult. With SpinResult's order, a spin
        /// that triggers both enters free spins first. It then enters spin-til-win with
        /// PreviousSpinState FREESPIN, which pauses the free spin controller.
        /// </summary>
        public override IEnumerator HandleBonusEvents(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
                {
                    TransitionToState(SpinState.FREESPIN);
                    yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
                } 
                else if (component is SpinTilWinSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
                {
                    TransitionToState(SpinState.SPINTILWIN);
                    yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
                }
            }
        }

    }
}
