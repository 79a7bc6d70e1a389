/*
 * Shows a checkbox's state by switching child GameObjects: one visual for checked, one for
 * unchecked, and an optional one for disabled. The visuals come from the inspector or, when left
 * empty, from children named "checked", "unchecked" and "disabled". Those children are looked up
 * while CheckboxBase.Awake runs, through SetupDerivedCheckbox. Each state override runs the base
 * method first, so IsChecked already holds the new value when the visuals are switched, and the
 * sound and event fire before the visuals change.
 */
using UnityEngine;

/// <summary>
/// Checkbox that is backed by two game objects, one for the checked state, and one for the unchecked state
/// </summary>
public class GameObjectCheckbox : CheckboxBase
{
    #region Member Variables
    [SerializeField]
    protected GameObject m_checkboxCheckedVisual;
    [SerializeField]
    protected GameObject m_checkboxUncheckedVisual;
    [SerializeField]
    protected GameObject m_checkboxDisabledVisual;
    #endregion

    #region Virtual Function Implementation
    /// <summary>
    /// Set up the specific checkbox.
    /// </summary>
    protected override void SetupDerivedCheckbox()
    {
        base.SetupDerivedCheckbox();

        // Get GameObjects.
        if (null == m_checkboxCheckedVisual)
        {
            // Lookup runs only for fields left unassigned in the inspector; the disabled visual is
            // optional and may stay null.
            m_checkboxCheckedVisual = GameObjectUtils.GetChildGameObjectByName(gameObject, "checked");
        }
        if (null == m_checkboxUncheckedVisual)
        {
            m_checkboxUncheckedVisual = GameObjectUtils.GetChildGameObjectByName(gameObject, "unchecked");
        }
        if(null == m_checkboxDisabledVisual)
        {
            m_checkboxDisabledVisual = GameObjectUtils.GetChildGameObjectByName(gameObject, "disabled");
        }

        // Make sure no error occur
        if (null == m_checkboxCheckedVisual || null == m_checkboxUncheckedVisual)
        {
            PSLog.LogError(this, "Checkbox named \"" + name + "\" is lacking a check or unchecked state and isn't going to function correctly!");
            // Returning here leaves the visuals as they stand in the scene, not matched to the
            // serialized checked state.
            return;
        }

        // Toggle visual
        if(IsChecked)
        {
            // Syncs the visuals to the serialized m_isChecked without sound or event, since this
            // runs during Awake.
            CheckCheckbox(false, false);
        }
        else
        {
            UncheckCheckbox(false, false);
        }
    }

    protected override void CheckCheckbox(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        base.CheckCheckbox(isPlayingSound, isFiringEvent);
        
        // toggle visual
        if(null != m_checkboxCheckedVisual)
        {
            m_checkboxCheckedVisual.SetActive(IsChecked);
        }
        if(null != m_checkboxUncheckedVisual)
        {
            m_checkboxUncheckedVisual.SetActive(!IsChecked);
        }
        if(null != m_checkboxDisabledVisual)
        {
            // Hiding the disabled visual here means SetCheckboxEnabled(true), which calls
            // UncheckCheckbox, also clears the disabled look.
            m_checkboxDisabledVisual.SetActive(false);
        }
    }

    protected override void UncheckCheckbox(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        base.UncheckCheckbox(isPlayingSound, isFiringEvent);

        // toggle visual
        if (null != m_checkboxUncheckedVisual)
        {
            m_checkboxUncheckedVisual.SetActive(!IsChecked);
        }
        if (null != m_checkboxCheckedVisual)
        {
            m_checkboxCheckedVisual.SetActive(IsChecked);
        }
        if(null != m_checkboxDisabledVisual)
        {
            m_checkboxDisabledVisual.SetActive(false);
        }
    }

    /// <summary>
    /// Set up the checkbox to disabled visual
    /// </summary>
    protected override void CheckboxDisabled()
    {
        // The base stops input and cancels any press, but m_isChecked is kept, so only the
        // disabled visual shows, or nothing if there is none.
        base.CheckboxDisabled();

        // toggle visual
        if (null != m_checkboxDisabledVisual)
        {
            m_checkboxDisabledVisual.SetActive(true);
        }
        if (null != m_checkboxCheckedVisual)
        {
            m_checkboxCheckedVisual.SetActive(false);
        }
        if (null != m_checkboxUncheckedVisual)
        {
            m_checkboxUncheckedVisual.SetActive(false);
        }
    }
    #endregion
}
