using UnityEngine;

/// <summary>
/// Tab button is a button specialized for selecting one option between multiple options
/// </summary>
public class TabButton : ToggleButton
{
    #region Derived Function Implementation

    /// <summary>
    /// The selected tab is disabled so it cannot be pressed again and deselect itself; only
    /// selecting another tab and clearing this one re-enables it.
    /// </summary>
    protected override void OnButtonActiveChanged()
    {
        base.OnButtonActiveChanged();
        if (IsButtonActive)
        {
            // Then it is the current tab, let us disable it which should disable it's input
            SetButtonEnabled(false);
        }
        else
        {
            // Then enable input as we are no longer the selected tab
            SetButtonEnabled(true);
        }
    }

    protected override void ButtonPressed(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        // The base press has already flipped the state, so this enforces the same rule after the
        // press handling completes.
        base.ButtonPressed(isPlayingSound, isFiringEvent);
        if (IsButtonActive)
        {
            // Then it is the current tab, let us disable it which should disable it's input
            SetButtonEnabled(false);
        }
        else
        {
            // Then enable input as we are no longer the selected tab
            SetButtonEnabled(true);
        }
    }
    #endregion
}
