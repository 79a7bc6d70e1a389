/*
 * Runs a wheel bonus in which chip slices show values and a slice with value 0 shows a multiplier.
 * Landing on the wheel either finishes the bonus or, when a multiplier applies, grants one more
 * spin in the Froggy state. The state moves from Chip to Complete, or from Chip to Froggy to
 * Complete, and each outcome is reported to the server. Subclasses supply slice values, the stop
 * index, the multiplier and the server messages, and may override DetermineInitialWheelState to
 * resume in another state.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class WheelBonusSliceMultiplier : WheelBonusSubView
{
    protected enum WheelState
    {
        Chip,
        Froggy,
        Complete
    }

    /// <summary>
    /// Stays at its default, Chip, unless DetermineInitialWheelState is overridden or a spin result
    /// changes it.
    /// </summary>
    protected WheelState currentWheelState;

    public override IEnumerator PrepareView()
    {
        SetWheelBonusState();
        DetermineInitialWheelState();

        yield return StartCoroutine(Base_WheelBonusSubView_PrepareView());
    }

    protected abstract void SetWheelBonusState();

    protected virtual void DetermineInitialWheelState()
    {
    }

    protected abstract int GetChipWheelSlicesLength();
    protected abstract int GetChipWheelSliceAtIndex(int i);
    protected abstract int GetChipWheelStopIndex();

    protected abstract decimal GetMultiplier();
    protected abstract bool GetHasMultiplier();

    protected abstract void SendChipCompleteMessageToServer();
    protected abstract void SendShowMultiplierMessageToServer();

    protected abstract IEnumerator BonusGameFinalize();

    protected IEnumerator Base_WheelBonusSliceMultiplier_BuildGameView()
    {
        ShowChipWheelDisplay();

        // In any state other than Chip, wedge 0 is highlighted and the multiplier prompt follows
        // after 4 seconds.
        if (currentWheelState == WheelState.Chip)
        {
            EffectsManager.GetInstance().DisplayHintText("SPIN THE WHEEL");
        }
        else
        {
            EffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[0], null, true, true, true);
            yield return new WaitForSeconds(4.0f);

            EffectsManager.GetInstance().DisplayHintText("SPIN TO MULTIPLY", true);
        }
        yield return null;
    }

    protected override IEnumerator BuildGameView()
    {
        yield return StartCoroutine(Base_WheelBonusSliceMultiplier_BuildGameView());
    }

    /// <summary>
    /// Zero-valued slices are labelled with the multiplier, such as "2.5X", and other slices with
    /// their short-formatted chip value. The array holds 10 entries, so the slice count may not
    /// exceed 10.
    /// </summary>
    protected void ShowChipWheelDisplay()
    {
        wheelCore.SetMaxWedgeColor(GetLargestValueIndex());
        isWheelUpdateRequired = false;
        string[] CashValues = new string[10];
        for (int i = 0; i < GetChipWheelSlicesLength(); i++)
        {
            int sliceValue = GetChipWheelSliceAtIndex(i);
            if (sliceValue == 0)
            {
                if (GetHasMultiplier())
                {
                    CashValues[i] = "" + GetMultiplier() + "X";
                }
                else
                {
                    // When no multiplier is flagged, GetMultiplier is still tried; if it throws, a
                    // random whole number from 3 to 9 is shown instead.
                    try
                    {
                        CashValues[i] = "" + GetMultiplier() + "X";
                    }
                    catch
                    {
                        CashValues[i] = "" + UnityEngine.Random.Range(3, 10) + "X";
                    }

                }
            }
            else
            {
                CashValues[i] = "" + NumberFormatter.FormatNumber(GetChipWheelSliceAtIndex(i), NumberFormatter.FORMATTING.SHORT_TWO_ZEROS);
            }
        }
        StartCoroutine(wheelCore.updateDisplayValues(CashValues));
    }

    public override void SpinButtonPressed()
    {
        if (wheelCore.IsSpinning() || currentWheelState == WheelState.Complete || !isReadyToSpin)
        {
            return;
        }
        // The spin is blocked before the labels are refreshed, so a second press during this call
        // is ignored.
        isReadyToSpin = false;

        if (isWheelUpdateRequired)
        {
            ShowChipWheelDisplay();
        }

        wheelCore.Spin();
        spinStartTime = Time.time;

        // In the Chip state the stop routine depends on whether a multiplier applies. Both stop at
        // the chip stop index but can be overridden separately, and later spins use StopWheelChip.
        if (currentWheelState == WheelState.Chip)
        {
            if (GetHasMultiplier())
            {
                StartCoroutine(StopWheelMultiplier());
            }
            else
            {
                StartCoroutine(StopWheelChip());
            }
        }
        else
        {
            StartCoroutine(StopWheelChip());
        }
        base.SpinButtonPressed();
    }

    protected virtual IEnumerator StopWheelMultiplier()
    {
        yield return StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(), () =>
        {
            HandleChipWheelFinalize();
        }));
    }


    protected IEnumerator Base_WheelBonusSliceMultiplier_StopWheelChip()
    {
        yield return StartCoroutine(StopWheelAtIndex(GetChipWheelStopIndex(), () =>
        {
            HandleChipWheelFinalize();
        }));
    }

    protected virtual IEnumerator StopWheelChip()
    {
        yield return StartCoroutine(Base_WheelBonusSliceMultiplier_StopWheelChip());
    }

    /// <summary>
    /// The wedge effect flags differ depending on whether a multiplier applies.
    /// </summary>
    private void HandleChipWheelFinalize()
    {
        if (!GetHasMultiplier())
        {
            EffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[this.GetChipWheelStopIndex()], null, false, false, true);            
        }
        else
        {
            EffectsManager.GetInstance().CreateWedgeEffect(wheelCore.WheelPiecesReference[this.GetChipWheelStopIndex()], null, false, true, false);
        }

        // The bonus completes if there is no multiplier or this was already the second spin;
        // otherwise the multiplier is reported and a second spin is granted.
        if (!GetHasMultiplier() || currentWheelState == WheelState.Froggy)
        {
            currentWheelState = WheelState.Complete;
            SendChipCompleteMessageToServer();
        }
        else
        {
            SendShowMultiplierMessageToServer();

            StartCoroutine(ChangeStateToSecondSpin());
        }
    }

    /// <summary>
    /// Allows one more spin in the Froggy state and shows the prompt after 4 seconds, unless the
    /// player has already spun again.
    /// </summary>
    private IEnumerator ChangeStateToSecondSpin()
    {
        isReadyToSpin = true;
        EnableSpinButton(true);
        currentWheelState = WheelState.Froggy;
        yield return new WaitForSeconds(4.0f);

        if (isReadyToSpin)
        {
            EffectsManager.GetInstance().DisplayHintText("SPIN TO MULTIPLY", true);
        }
    }
}
