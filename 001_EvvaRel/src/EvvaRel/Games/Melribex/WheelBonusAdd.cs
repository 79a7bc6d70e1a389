namespace EvvaRel.Games.Melribex
{
  using System.Collections;

  using UnityEngine;

  using EvvaRel.Framework;

  /// <summary>
  /// Used for interacting with the wheel bonus game level for BBlitz and Melribex
  /// </summary>
  public abstract class WheelBonusAdd : WheelBonusSubView
  {
    protected enum WheelState
    {
      First,
      Second,
      Third,
      Forth,
      Complete
    }

    /// <summary>
    /// Set to Complete after the last spin; the other values are not set in this file.
    /// </summary>
    protected WheelState currentWheelState = WheelState.First;
    /// <summary>
    /// Counts spins already taken and doubles as the index of the next SpinEntries and stage; it
    /// can reach GetEntryLength.
    /// </summary>
    public int timesSpinned = 0; //number of SuperSpins played so far

    #region Abstract-Functions

    protected abstract void SetWheelBonusState();

    protected abstract int GetChipWheelSlicesLength();

    protected abstract int GetChipWheelSliceAtIndex(int i, int stage);

    protected abstract int GetChipWheelStopIndex(int i);

    protected abstract int GetEntryLength();

    protected abstract bool GetHasChipWheelBeenShown();

    protected abstract void SendChipCompleteMessageToServer();

    protected abstract void SendMultiCompleteMessageToServer();

    protected abstract IEnumerator BonusGameFinalize();

    protected abstract bool GetHasBeenShownAtIndex(int i);

    #endregion

    #region Unity

    public override IEnumerator PrepareView()
    {
      SetWheelBonusState();

      yield return StartCoroutine(Base_WheelBonusSubView_PrepareView());

      // On resume, replays every spin already shown so the wheel shows the current stage before
      // play goes on.
      while (GetHasBeenShownAtIndex(timesSpinned))
      {
        int stop = GetChipWheelStopIndex(timesSpinned);

        wheelCore.SetMaxWedgeColor(GetLargestValueIndex());
        wheelCore.updateDisplayValue(GetChipWheelSliceAtIndex(stop, timesSpinned).ToString(), stop);
        SlotsEffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[stop], "Melribex", true, true);
        timesSpinned++;

        // The short wait yields one frame so the wedge effect starts before the wheel text is
        // replaced.
        yield return new WaitForSeconds(0.01f);
        ShowChipWheelDisplay();

      }

      // Zero means no spin was ever shown, so the player gets the first-spin hint instead of the
      // spin-again one.
      if (timesSpinned == 0)
      {
        yield return new WaitForSeconds(2f);

        SlotsEffectsManager.GetInstance().DisplayHintText("SPIN THE WHEEL");
      }
      else
      {
        // then determine what to tell users to do
        yield return new WaitForSeconds(4f);

        // The player may have spun during the 4 s wait; the hint is shown only if a spin is still
        // allowed.
        if (isReadyToSpin)
        {
          SlotsEffectsManager.GetInstance().DisplayHintText("NOW SPIN AGAIN", true);
        }
      }

    }

    protected void determineInitialWheelState()
    {
      /*  not needed  */
    }

    /// <summary>
    /// The common function used by WheelBonusAdd
    /// </summary>
    protected IEnumerator Base_WheelBonusAdd_BuildGameView()
    {
      ShowChipWheelDisplay();
      yield return null;
    }

    protected override IEnumerator BuildGameView()
    {
      yield return StartCoroutine(Base_WheelBonusAdd_BuildGameView());
    }

    protected virtual void ShowChipWheelDisplay(bool shouldShowEffects = false)
    {
      wheelCore.SetMaxWedgeColor(this.GetLargestValueIndex());

      isWheelUpdateRequired = false;

      var wheelSliceLength = GetChipWheelSlicesLength();
      var displayText = new string[wheelSliceLength];

      for (var i = 0; i < wheelSliceLength; ++i)
      {
        // Move over to 4 wheels from "New" system
        var wheelSliceValue = GetChipWheelSliceAtIndex(i, timesSpinned);

        // A zero slice is shown as COLLECT rather than "0".
        if (wheelSliceValue != 0)
          displayText[i] = string.Empty + NumberFormatter.FormatNumber(wheelSliceValue);
        else
          displayText[i] = "COLLECT";
      }

      StartCoroutine(wheelCore.updateDisplayValues(displayText, shouldShowEffects));
    }

    #endregion

    /// <summary>
    /// Spin Button Pulled
    /// </summary>
    public override void SpinButtonPressed()
    {
      // Guards against spinning twice, or spinning past the last pre-set entry.
      if (wheelCore.IsSpinning() || timesSpinned >= GetEntryLength() || !isReadyToSpin)
      {
        return;
      }

      if (isWheelUpdateRequired)
        ShowChipWheelDisplay();

      this.isReadyToSpin = false;
      // The counter goes up before the stop is chosen, so stop index timesSpinned - 1 is this
      // spin's entry.
      this.timesSpinned++;

      wheelCore.Spin();

      // No need to wait for server response, as we have pre-determined all the random spins for future wheel spins.
      this.spinStartTime = Time.time;

      // Note that we can call this method if there is no network response (as we have the entire server response)
      if (timesSpinned < GetEntryLength())
        StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(timesSpinned - 1), () => { HandleSpinFinalize(); }));
      else
        StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(timesSpinned - 1), () => { HandleLastSpinFinalize(); }));

      base.SpinButtonPressed();
    }

    /// <summary>
    /// Encapsulation method to reduce visual noise in SpinResultHandle
    /// </summary>
    private void HandleSpinFinalize()
    {
      SendChipCompleteMessageToServer();

      StartCoroutine(ChipWheelFinalize());
    }

    protected IEnumerator ChipWheelFinalize()
    {
      EnableSpinButton(true);
      isReadyToSpin = true;
      // The next spin press redraws the wheel for the new stage if the delayed redraw below has
      // not yet run.
      isWheelUpdateRequired = true;

      SlotsEffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[this.GetChipWheelStopIndex(timesSpinned - 1)], "Melribex", false, true);

      yield return new WaitForSeconds(4f);

      if (isReadyToSpin)
      {
        SlotsEffectsManager.GetInstance().DisplayHintText("NOW SPIN AGAIN", true);
      }

      yield return new WaitForSeconds(.1f);

      // Redraw only if no new spin has started in the 4.1 s since, so a spinning wheel is not
      // overwritten.
      if (isReadyToSpin)
      {
        ShowChipWheelDisplay(true);
      }

      yield return null;
    }

    /// <summary>
    /// Final encapsulation method to reduce visual noise when handling LastSpinFinalize
    /// </summary>
    private void HandleLastSpinFinalize()
    {
      // Runs after timesSpinned reaches the entry count, so timesSpinned - 1 is the last valid
      // entry.
      SlotsEffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[this.GetChipWheelStopIndex(timesSpinned - 1)], "Melribex", false, true);

      currentWheelState = WheelState.Complete;

      SendMultiCompleteMessageToServer();

      StartCoroutine(BonusGameFinalize());
    }
  }
}
