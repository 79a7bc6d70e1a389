/*
 * Decides whether the Panda slot view opens ready to play or locked into free spins. Initialize
 * sets unlockView from any choice-based free-spin model in the state, based on whether it has
 * pending choices. PlayOpeningAnimation applies that choice unless auto-spins are resuming, in
 * which case it starts the restart wait instead.
 */
namespace EvvaRel.Games.Panda
{
  using System.Collections;
  using System.Collections.Generic;


  using EvvaRel.Framework;

  using DorveRo.Analytics;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
  using DorveRo.Segmentation;

  public class PandaSlotsSpinController : SlotsSpinController
  {
    /// <summary>
    /// Starts true. Each ChoiceBasedAccumFreeSpinModel found overwrites it, so the last one
    /// decides; with no such model or a null state, it keeps its earlier value.
    /// </summary>
    private bool unlockView = true;

    /// <summary>
    /// Play the opening animations for the view immediately after all effects are complete
    /// </summary>
    public override IEnumerator PlayOpeningAnimation()
    {
      yield return null;
      // Play any subview-specific opening animations. Defaults immediately to finish.

      if (static_RESUME_AUTOSPIN_COUNT > 0)
      {
        // Resuming auto-spins skips both the unlock and the lock branch below.
        StartCoroutine(WaitBeforeRestartingAutoSpins());
      }
      else
      {
        if (unlockView)
        {
          EventManager.OnUnlockView();

          this.SubView.GetPopsicle().Unlock();
          spinButton.SetButtonEnabled(true);
        }
        else
        {
          // When free-spin choices are pending, the handler moves to FREESPIN, and the view,
          // popsicle and spin button are all locked.
          this.SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.FREESPIN);

          EventManager.OnLockView(true);

          this.SubView.GetPopsicle().Lock();
          spinButton.SetButtonEnabled(false);
        }
      }
    }

    public override void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
    {
      base.Initialize(subview, slotsState);
      if (slotsState != null)
      {
        foreach (var component in slotsState.ModelComponents)
        {
          if (component is ChoiceBasedAccumFreeSpinModel)
          {
            if ((component as ChoiceBasedAccumFreeSpinModel).freeSpinChoices.Count > 0)
            {
              unlockView = false;
            }
            else
            {
              unlockView = true;
            }
          }
        }
      }
    }

    public override void SetFreeSpinMode(bool isFreeSpinMode)
    {
      // Ignores the argument and enables the spin button in both modes.
      spinButton.SetButtonEnabled(true);
    }
  }
}
