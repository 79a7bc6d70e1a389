/*
 * Switches a slot subview between its normal spin controller and its accumulated free-spin
 * controller, and routes bonus results after a spin. TransitionToState is the single switch point:
 * it exits the old controller, takes the new one from the subview and enters it. HandleBonusEvents
 * checks each bonus component of a spin result. It either moves to FREESPIN and hands the result
 * to the new controller's HandleBonusResult, or plays a triggered bonus game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;


namespace EvvaRel.Framework
{
    public class DefaultSpinCompleteHandler : SpinCompleteHandler
    {
        public DefaultSpinCompleteHandler() : base() { }

        public override void Initialize(SlotsSubView subview)
        {
            SubView = subview;

            // Starting in FREESPIN when the current controller is already a free-spin controller,
            // subclasses included, keeps state and controller in step; otherwise the state is left
            // as it was.
            if (SubView.CurrentSpinController is AccumulatedFreeSpinController)
            {
                CurrentSpinState = SpinState.FREESPIN;
            }
        }

        public override void Activate()
        {
        }

        /// <summary>
        /// Toggles between the two states; any other state is left alone.
        /// </summary>
        public override void ExitCurrentState()
        {
            switch (CurrentSpinState)
            {
                case SpinState.SPIN: TransitionToState(SpinState.FREESPIN); break;
                case SpinState.FREESPIN: TransitionToState(SpinState.SPIN); break;
            }
        }

        public override void TransitionToState(SpinState newState)
        {
            // A request for the current state is ignored, so a controller is never exited and
            // re-entered for the same state. The state is stored before Exit runs, and Enter is
            // called on the newly chosen controller.
            if (newState != CurrentSpinState)
            {
                CurrentSpinState = newState;
                SubView.CurrentSpinController.Exit();

                switch (newState)
                {
                    case SpinState.SPIN:
                        if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null))
                        {
                            MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = true;
                            MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
                        }
                        // Returning to normal spins clears willEnterBonusGame and, for games with
                        // a progressive, shows the progressive container again.
                        willEnterBonusGame = false;
                        SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController>();
                        break;

                    case SpinState.FREESPIN: SubView.CurrentSpinController = SubView.GetSpinController<AccumulatedFreeSpinController>(); break;
                }

                SubView.CurrentSpinController.Enter();
            }
        }

        public override bool FreeSpinTriggered(ISpinResult spinResult)
        {
            // Only choice-based results count: an activated choice or an instant trigger each
            // signal free spins.
            foreach (ISlotsModelComponent component in spinResult.BonusComponents)
            {
                if (component is ChoiceBasedAccumFreeSpinResult)
                {
                    var freeSpinResult = (ChoiceBasedAccumFreeSpinResult)component;
                    if (freeSpinResult.freeSpinChoiceActivated) return true;
                    else if (freeSpinResult.FreeSpinsTriggerInstant != null) return true;
                }
            }
            return false;
        }

        public override bool BonusTriggered(ISpinResult spinResult)
        {
            // True as soon as any bonus component reports HasTriggered.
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
            yield return null;

            foreach (ISlotsModelComponent bonusComponent in spinResult.BonusComponents)
            {
                // For the plain accumulated result either trigger sets willEnterBonusGame; the
                // choice-based branch below transitions without setting it. Each branch waits for
                // HandleBonusResult, so components are handled one after another.
                if (bonusComponent is AccumulatedFreeSpinsSpinResult)
                {
                    AccumulatedFreeSpinsSpinResult fsComponent = (AccumulatedFreeSpinsSpinResult)bonusComponent;
                    if (fsComponent.FreeSpinsTriggerFromAccumulated != null || fsComponent.FreeSpinsTriggerInstant != null)
                    {
                       willEnterBonusGame = true;
                        TransitionToState(SpinState.FREESPIN);
                        yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
                    }
                }
                else if (bonusComponent is ChoiceBasedAccumFreeSpinResult)
                {
                    ChoiceBasedAccumFreeSpinResult fsComponent = (ChoiceBasedAccumFreeSpinResult)bonusComponent;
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
                else if (bonusComponent is SlotsBonusComponent)
                {
                    if (((SlotsBonusComponent)bonusComponent).HasTriggered())
                    {
                        // Memory cleanup is started without waiting, then highlights and a 1.2
                        // second pause run before TryPlayBonusGame.
                        StartCoroutine(SubView.CleanUpMemory());
                        willEnterBonusGame = true;
                        yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                        yield return new WaitForSeconds(1.2f);
                        TryPlayBonusGame((SlotsBonusComponent)bonusComponent);
                    }
                }
            }
        }
    }
}
