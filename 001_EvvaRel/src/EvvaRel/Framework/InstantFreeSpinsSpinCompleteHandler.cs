using System.Collections;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Framework
{
    /// <summary>
    /// Spin-complete handler of a game whose only bonus is instant free spins: SPIN runs the
    /// game's TSpin controller, FREESPIN its TFree controller, and a free-spin award moves to
    /// FREESPIN and hands the result to the free-spin controller.
    /// </summary>
    public abstract class InstantFreeSpinsSpinCompleteHandler<TSpin, TFree> : SpinCompleteHandler
        where TSpin : ISpinController
        where TFree : ISpinController
    {
        public override void Initialize(SlotsSubView subview)
        {
            SubView = subview;
            // Created while free spins are resumed, the handler starts in FREESPIN so the next
            // exit returns to normal spins.
            if (SubView.CurrentSpinController is TFree)
            {
                CurrentSpinState = SpinState.FREESPIN;
            }
        }

        public override void Activate()
        {
        }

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
            if (newState != CurrentSpinState)
            {
                CurrentSpinState = newState;
                SubView.CurrentSpinController.Exit();
                switch (newState)
                {
                    case SpinState.SPIN:
                        willEnterBonusGame = false;
                        SubView.CurrentSpinController = SubView.GetSpinController<TSpin>();
                        break;
                    case SpinState.FREESPIN:
                        SubView.CurrentSpinController = SubView.GetSpinController<TFree>();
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

        public override bool BonusTriggered(ISpinResult spinResult)
        {
            return FreeSpinTriggered(spinResult);
        }

        public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
        {
            if (FreeSpinTriggered(spinResult))
            {
                willEnterBonusGame = CurrentSpinState == SpinState.SPIN;
                TransitionToState(SpinState.FREESPIN);
                yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
            }
        }
    }
}
