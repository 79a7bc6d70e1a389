/*
 * Switches the slot view between its normal and free-spin controllers and routes the bonus
 * components of a finished spin. CurrentSpinState and SubView.CurrentSpinController change
 * together: TransitionToState exits the old controller, selects the one for the new state and
 * enters it. HandleBonusEvents walks the components in order, either moving into free spins or
 * highlighting a bonus and launching it. Initialize must run first, because every other method
 * reads SubView.
 */
namespace EvvaRel.Games.EvmelorTwo
{
  using EvvaRel.Framework;

  public class EvmelorTwoSpinCompleteHandler : SpinCompleteHandler
  {
    public EvmelorTwoSpinCompleteHandler()
      : base()
    {
    }

    public override void Initialize(SlotsSubView subview)
    {
      this.SubView = subview;
      // Brings the state into line with a view that already sits on the free-spin controller;
      // otherwise the state is left unchanged.
      var isFreespinState = this.SubView.CurrentSpinController is EvmelorTwoFreeSpinController;
      if (isFreespinState)
      {
        this.CurrentSpinState = SpinState.FREESPIN;
      }
    }

    public override void Activate()
    {
    }

    public override void ExitCurrentState()
    {
      // Toggles between the two spin states, and any other state is left alone.
      switch (this.CurrentSpinState)
      {
        case SpinState.SPIN:
          this.TransitionToState(SpinState.FREESPIN);
          break;
        case SpinState.FREESPIN:
          this.TransitionToState(SpinState.SPIN);
          break;
      }
    }

    public override void TransitionToState(SpinState newState)
    {
      // A request for the current state does nothing, so Exit and Enter are not called twice.
      if (newState != this.CurrentSpinState)
      {
        this.CurrentSpinState = newState;
        // The old controller is exited before the swap and the new one entered after it. A state
        // other than SPIN or FREESPIN keeps the same controller but still runs Exit and then Enter
        // on it.
        this.SubView.CurrentSpinController.Exit();
        switch (newState)
        {
          case SpinState.SPIN:
            this.SubView.CurrentSpinController = this.SubView.GetSpinController<SlotsSpinController>();
            break;
          case SpinState.FREESPIN:
            this.SubView.CurrentSpinController = this.SubView.GetSpinController<EvmelorTwoFreeSpinController>();
            break;
        }
        this.SubView.CurrentSpinController.Enter();
      }
    }

    public override bool FreeSpinTriggered(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
    {
      foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
      {
        // The cast means a component matched here must also be a SlotsBonusComponent.
        if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
        {
          return true;
        }
      }
      return false;
    }

    public override bool BonusTriggered(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
    {
      foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
      {
        // This test is broader than FreeSpinTriggered, since any triggered SlotsBonusComponent
        // counts.
        if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
        {
          return true;
        }
      }
      return false;
    }

    public override System.Collections.IEnumerator HandleBonusEvents(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
    {
      foreach (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent component in spinResult.BonusComponents)
      {
        // The free-spin branch is tested first, so a free-spin component never reaches the
        // bonus-game branch.
        if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.InstantFreeSpinsSpinResult && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
        {
          this.TransitionToState(SpinState.FREESPIN);
          yield return base.StartCoroutine(this.SubView.CurrentSpinController.HandleBonusResult(spinResult));
        }
        else if (component is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent && ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component).HasTriggered())
        {
          // Memory cleanup is started without waiting and runs alongside the highlights.
          base.StartCoroutine(this.SubView.CleanUpMemory());
          this.willEnterBonusGame = true;
          yield return base.StartCoroutine(this.SubView.coHandleBonusHighlights(spinResult));
          // The highlights finish, then a 1.2-second pause follows before the bonus is launched.
          yield return new UnityEngine.WaitForSeconds(1.2f);

          // The loop goes on afterwards, so each triggered component is handled in turn.
          this.TryPlayBonusGame((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent)component);
        }
      }
    }
  }
}
