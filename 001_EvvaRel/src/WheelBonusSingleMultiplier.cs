/*
 * Runs a wheel bonus in two spins on one wheel: a chip spin, then a multiplier spin, then
 * completion. The state moves from Chip to Multiplier to Complete, and each step is reported to
 * the server. Subclasses supply slice values, stop indices, server messages and the final step
 * through the abstract members. PrepareView resumes in the Multiplier state when the chip wheel
 * has already been shown, redrawing the earlier result before asking for the second spin.
 * isReadyToSpin and isWheelUpdateRequired decide when a spin is allowed and when the labels must
 * change from chip values to multipliers.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public abstract class WheelBonusSingleMultiplier : WheelBonusSubView
{
    protected enum WheelState
    {
        Chip,
        Multiplier,
        Complete
    }

    /// <summary>
    /// Chip until the chip spin ends, then Multiplier, then Complete; SpinButtonPressed ignores
    /// presses once Complete.
    /// </summary>
    protected WheelState currentWheelState;

    protected abstract void SetWheelBonusState();
    protected abstract int GetMultiplierWheelSlicesLength();
    protected abstract int GetMultiplierWheelSliceAtIndex(int i);
    protected abstract int GetMultiplierWheelStopIndex();
    protected abstract int GetChipWheelSlicesLength();
    protected abstract int GetChipWheelSliceAtIndex(int i);
    protected abstract int GetChipWheelStopIndex();
    protected abstract bool GetHasChipWheelBeenShown();
    protected abstract bool GetHasMultipWheelBonusBeenShown();
    protected abstract void SendChipCompleteMessageToServer();
    protected abstract void SendMultiCompleteMessageToServer();
    protected abstract IEnumerator BonusGameFinalize();

    public override IEnumerator PrepareView()
    {
        SetWheelBonusState();
        DetermineInitialWheelState();

        yield return StartCoroutine(Base_WheelBonusSubView_PrepareView());
        // When resuming after the chip spin, the chip values and the winning chip wedge are shown
        // first, and then the labels switch to multipliers.
        if (currentWheelState != WheelState.Chip)
        {
            ShowChipWheelDisplay();
            EffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[GetChipWheelStopIndex()], null, true, true, true);

            ShowMultiWheelDisplay();
        }

        if (currentWheelState == WheelState.Chip)
        {
            EffectsManager.GetInstance().DisplayHintText("SPIN THE WHEEL");
        }
        else
        {
            // Waits 4 seconds before prompting for the multiplier spin.
            yield return new WaitForSeconds(4.0f);

            EffectsManager.GetInstance().DisplayHintText("SPIN TO MULTIPLY", true);
        }
    }

    /// <summary>
    /// Returns Multiplier if the chip wheel was already shown, otherwise Chip.
    /// </summary>
    protected void DetermineInitialWheelState()
    {
        bool hasChipWheelBeenShown = GetHasChipWheelBeenShown();
        if (hasChipWheelBeenShown)
        {
            currentWheelState = WheelState.Multiplier;
        }
        else
        {
            currentWheelState = WheelState.Chip;
        }
    }

    protected IEnumerator Base_WheelBonusSingleMultiplier_BuildGameView()
    {
        if (currentWheelState == WheelState.Chip)
        {
            ShowChipWheelDisplay();
        }
        else
        {
            ShowMultiWheelDisplay();
        }
        yield return null;
    }

    protected override IEnumerator BuildGameView()
    {
        yield return StartCoroutine(Base_WheelBonusSingleMultiplier_BuildGameView());
    }

    /// <summary>
    /// Labels each slice with its chip value in short format. The array holds 10 entries, so the
    /// slice count may not exceed 10. It also marks the largest-value wedge with the highlight
    /// colour.
    /// </summary>
    protected virtual void ShowChipWheelDisplay()
    {
        wheelCore.SetMaxWedgeColor(GetLargestValueIndex());
        isWheelUpdateRequired = false;
        string[] CashValues = new string[10];
        for (int i = 0; i < GetChipWheelSlicesLength(); i++)
        {
            CashValues[i] = "" + NumberFormatter.FormatNumber(GetChipWheelSliceAtIndex(i), NumberFormatter.FORMATTING.SHORT_TWO_ZEROS);
        }
        StartCoroutine(wheelCore.updateDisplayValues(CashValues));
    }

    /// <summary>
    /// Switches the wheel to horizontal labels such as "3X" and allows a spin. Labels containing
    /// "X" also get the wide wrap width in updateDisplayValues.
    /// </summary>
    protected void ShowMultiWheelDisplay(bool shouldShowEffects = false)
    {
        wheelCore.SetMaxWedgeColor(GetLargestValueIndex());
        isReadyToSpin = true;
        isWheelUpdateRequired = false;
        wheelCore.horizontalDisplay = true;
        string[] MultiplierValues = new string[10];
        for (int i = 0; i < GetMultiplierWheelSlicesLength(); i++)
        {
            MultiplierValues[i] = "" + GetMultiplierWheelSliceAtIndex(i) + "X";
        }
        StartCoroutine(wheelCore.updateDisplayValues(MultiplierValues, shouldShowEffects));
    }

    public override void SpinButtonPressed()
    {
        // Presses are ignored while the wheel spins, after completion, or before the view allows a
        // spin.
        if (wheelCore.IsSpinning() || currentWheelState == WheelState.Complete || !isReadyToSpin)
        {
            return;
        }

        // If the player spins before ChipWheelFinalize has switched the labels, the multiplier
        // labels are applied here before the wheel moves.
        if (isWheelUpdateRequired)
        {
            ShowMultiWheelDisplay();
        }

        isReadyToSpin = false;
        wheelCore.Spin();
        spinStartTime = Time.time;

        // Each state stops at its own server-provided index and then runs the matching finalize
        // step.
        if (currentWheelState == WheelState.Chip)
        {
            StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(), () =>
            {
                HandleChipWheelFinalize();
            }));

        }
        else if (currentWheelState == WheelState.Multiplier)
        {
            StartCoroutine(StopWheelAtIndex(GetMultiplierWheelStopIndex(), () =>
            {
                HandleMultiWheelFinalize();
            }));
        }

        base.SpinButtonPressed();
    }

    /// <summary>
    /// Moves to the Multiplier state and reports the chip result before the labels change.
    /// </summary>
    private void HandleChipWheelFinalize()
    {
        currentWheelState = WheelState.Multiplier;
        SendChipCompleteMessageToServer();

        StartCoroutine(ChipWheelFinalize());
    }

    protected IEnumerator ChipWheelFinalize()
    {
        EnableSpinButton(true);
        isReadyToSpin = true;
        // Marks the labels as still showing chip values, so an early spin press refreshes them
        // first.
        isWheelUpdateRequired = true;

        EffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[GetChipWheelStopIndex()], null, false, true, true);        
		yield return new WaitForSeconds(4.0f);

        // isReadyToSpin turns false if the player spins during the wait; the hint and the delayed
        // label change are then skipped, because SpinButtonPressed has already applied the labels.
        if (isReadyToSpin)
        {
            EffectsManager.GetInstance().DisplayHintText("SPIN TO MULTIPLY", true);
        }

        yield return new WaitForSeconds(0.1f);
        if (isReadyToSpin)
        {
            ShowMultiWheelDisplay(true);
        }
        yield return null;
    }

    /// <summary>
    /// Highlights the multiplier wedge, marks the game complete so no further spin is accepted,
    /// reports to the server, and runs the subclass's final step.
    /// </summary>
    private void HandleMultiWheelFinalize()
    {
        EffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[GetMultiplierWheelStopIndex()], this.GameName(), false, true);
        currentWheelState = WheelState.Complete;
        SendMultiCompleteMessageToServer();
        StartCoroutine(BonusGameFinalize());
    }
}
