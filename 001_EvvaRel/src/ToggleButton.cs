/*
 * Toggle button built on GameObjectButton with two child containers, "inactive" and "active", each
 * holding "up", "down" and "disabled" visuals. SetupDerivedButton caches both sets. ToggleVisual
 * shows the container for the current state and hides the other. It also points the base's up,
 * down and disabled visual fields at that container's children, so the base's state handling works
 * on the right set. A press flips the flag through SetButtonActive, which runs the
 * OnButtonActiveChanged hook, fires ButtonToggledEvent and then swaps the visuals.
 */
using UnityEngine;

/// <summary>
/// Toggle Button is a button specialized for selecting one option between multiple options
/// </summary>
public class ToggleButton : GameObjectButton
{
    #region Child Class
    /// <summary>
    /// Caches the three state children of one container, so a toggle only reassigns references and
    /// needs no new lookup.
    /// </summary>
    private struct GameObjectButtonVisualStatesStruct
    {
        public GameObject UpVisual;
        public GameObject DownVisual;
        public GameObject DisabledVisual;

        public GameObjectButtonVisualStatesStruct(GameObject upVisual, GameObject downVisual, GameObject disableVisual)
        {
            UpVisual = upVisual;
            DownVisual = downVisual;
            DisabledVisual = disableVisual;
        }
    }
    #endregion
    #region Delegates
    public delegate void ToggleButtonHandlerDelegate(ToggleButton button);
    #endregion

    #region Events
    /// <summary>
    /// ButtonToggled event: fired when the GameObjectButton is toggled
    /// </summary>
    public event ToggleButtonHandlerDelegate ButtonToggledEvent = null;
    #endregion

    #region Member Variables
    /// <summary>
    /// Serialized starting state, applied to the visuals at setup.
    /// </summary>
    [SerializeField]
    private bool m_isButtonActive = false;

    [SerializeField]
    private GameObject m_inactiveContainer;
    private GameObjectButtonVisualStatesStruct m_inactiveVisualStates;

    [SerializeField]
    private GameObject m_activeContainer;
    private GameObjectButtonVisualStatesStruct m_activeVisualStates;
    #endregion

    #region Properties
    public virtual bool IsButtonActive
    {
        get
        {
            return m_isButtonActive;
        }
    }
    #endregion

    #region Virtual Functions

    protected override void SetupDerivedButton()
    {
        // Containers assigned in the inspector skip the lookup; the visual states are read from
        // the containers either way.
        if (null == m_inactiveContainer)
        {
            m_inactiveContainer = GameObjectUtils.GetChildGameObjectByName(gameObject, "inactive");
        }
        m_inactiveVisualStates = new GameObjectButtonVisualStatesStruct(
            GameObjectUtils.GetChildGameObjectByName(m_inactiveContainer, "up"),
            GameObjectUtils.GetChildGameObjectByName(m_inactiveContainer, "down"),
            GameObjectUtils.GetChildGameObjectByName(m_inactiveContainer, "disabled")
            );
        // Either up or down alone passes this check; only both missing fails it.
        if (null == m_inactiveVisualStates.UpVisual && null == m_inactiveVisualStates.DownVisual)
        {
            PSLog.LogError(this, "Button \"" + name + "\" is lacking both a down and up state for inactive state and isn't going to function correctly!");
            // Each error return in this method skips ToggleVisual and base.SetupDerivedButton,
            // leaving both containers as the scene has them.
            return;
        }
        if (null == m_activeContainer)
        {
            m_activeContainer = GameObjectUtils.GetChildGameObjectByName(gameObject, "active");
        }
        m_activeVisualStates = new GameObjectButtonVisualStatesStruct(
            GameObjectUtils.GetChildGameObjectByName(m_activeContainer, "up"),
            GameObjectUtils.GetChildGameObjectByName(m_activeContainer, "down"),
            GameObjectUtils.GetChildGameObjectByName(m_activeContainer, "disabled")
            );
        if (null == m_activeVisualStates.UpVisual && null == m_activeVisualStates.DownVisual)
        {
            PSLog.LogError(this, "Button named \"" + name + "\" is lacking both a down and up state for active state and isn't going to function correctly!");
            return;
        }
        // Checked after the child lookups; ToggleVisual dereferences both containers, and this
        // check is what guards that call during setup.
        if (null == m_inactiveContainer || null == m_activeContainer)
        {
            PSLog.LogError(this, "Button named \"" + name + "\" is lacking active or inactive state and isn't going to function correctly!");
            return;
        }

        // Runs before base setup, so the base's visual fields already point at the current state's
        // children when it starts.
        ToggleVisual();
        base.SetupDerivedButton();
    }

    /// <summary>
    /// Button pressed called on mouseclick/touchencounter
    /// </summary>
    protected override void ButtonPressed(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        SetButtonActive(!m_isButtonActive);

        base.ButtonPressed(isPlayingSound, isFiringEvent);
    }

    #endregion

    #region Derived Function Implementation
    protected virtual void OnButtonActiveChanged()
    {

    }
    #endregion

    #region Helper Functions
    public void SetButtonActive(bool state, bool isFiringToggleEvent = true)
    {
        m_isButtonActive = state;
        // TabButton overrides this hook to disable input on the selected tab and enable it on the
        // others.
        OnButtonActiveChanged();
        // Listeners run before the ToggleVisual call below, so during the event the base's visual
        // fields still point at the previous state's children.
        if (isFiringToggleEvent && null != ButtonToggledEvent)
        {
            ButtonToggledEvent(this);
        }
        ToggleVisual();
    }

    private void ToggleVisual()
    {

        if (IsButtonActive)
        {
            // The new container is shown before the old one is hidden; the children inside keep
            // whatever active state they had, since only the references change here.
            m_activeContainer.SetActive(true);
            m_buttonUpVisual = m_activeVisualStates.UpVisual;
            m_buttonDownVisual = m_activeVisualStates.DownVisual;
            m_buttonDisabledVisual = m_activeVisualStates.DisabledVisual;
            m_inactiveContainer.SetActive(false);
        }
        else
        {
            m_inactiveContainer.SetActive(true);
            m_buttonUpVisual = m_inactiveVisualStates.UpVisual;
            m_buttonDownVisual = m_inactiveVisualStates.DownVisual;
            m_buttonDisabledVisual = m_inactiveVisualStates.DisabledVisual;
            m_activeContainer.SetActive(false);
        }
    }

    #endregion
}
