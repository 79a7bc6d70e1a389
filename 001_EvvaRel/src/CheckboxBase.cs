using UnityEngine;

/// <summary>
/// Checkbox widget base implementation
/// </summary>
public class CheckboxBase : GuiWidgetBase
{
    #region Delegates
    public delegate void CheckboxModifiedDelegate(CheckboxBase checkbox);
    #endregion

    #region Events
    /// <summary>
    /// Event fired when checkbox is checked or unchecked
    /// </summary>
    public event CheckboxModifiedDelegate OnCheckboxModifiedEvent;
    #endregion

    #region Member Variables
    /// <summary>
    /// The sounds that plays when the checkbox checked
    /// </summary>
    [SerializeField]
    private AudioClip checkboxCheckedSound;
    /// <summary>
    /// The sound that plays when the checkbox is unchecked
    /// </summary>
    [SerializeField]
    private AudioClip checkboxUncheckedSound;

    /// <summary>
    /// The tag to use any data you desire
    /// </summary>
    private System.Object m_tag;

    /// <summary>
    /// Whether the checkbox is checked
    /// </summary>
    [SerializeField]
    private bool m_isChecked = false;
    
    /// <summary>
    /// Whether the checkbox is enabled
    /// </summary>
    private bool m_isEnabled = true;
    #endregion

    #region Properties
    public System.Object Tag
    {
        get
        {
            return m_tag;
        }
        set
        {
            m_tag = value;
        }
    }

    public bool IsChecked
    {
        set
        {
            if (value)
            {
                // Setting the property is silent: no sound and no event.
                CheckCheckbox(false, false);
            }
            else
            {
                UncheckCheckbox(false, false);
            }
        }
        get
        {
            return m_isChecked;
        }
    }
    /// <summary>
    /// Returns whether the checkbox is enabled
    /// </summary>
    public bool IsEnabled
    {
        get { return m_isEnabled; }
    }
    #endregion

    #region Virtual Functions
    /// <summary>
    /// Virtual function for you to set up your own variables after base class is set up.
    /// </summary>
    protected virtual void SetupDerivedCheckbox()
    {
    }
    /// <summary>
    /// Derived Awake gets and caches components up the hierarchy.
    /// Make sure any scripts using anything from the initialization
    /// here are executing after InputEnabledBehaviour. For instance,
    /// [ExecuteInEditMode,RequireComponent(typeof(CheckboxBase))]
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (null != checkboxCheckedSound || null != checkboxUncheckedSound)
        {
            // Adds an AudioSource only when a sound is assigned and none exists; playOnAwake off
            // stops it sounding when the object loads.
            if (null == GetComponent<AudioSource>())
            {
                // Then add our audio source
                AudioSource audio = gameObject.AddComponent<AudioSource>();
                audio.playOnAwake = false;
            }
        }

        SetupDerivedCheckbox();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnCheckboxModifiedEvent = null;
    }
    #endregion

    #region Helper Functions

    /// <summary>
    /// Perform Checkbox Press.
    /// If Checkbox is pressed and released, the checkbox state changes, and on press event is fired
    /// </summary>
    protected override bool HandlePress()
    {
        // Check Input disable gui setting
        if(IsAcceptingInput)
        {
            // Get input point
            Vector2 startPoint = Vector2.zero;
            bool isStillActive = true;
            // With multitouch, only the touch that started the press (fingerId) is followed.
            if (Input.multiTouchEnabled)
            {
                bool isReleased = false;
                // isReleased is set only while that finger is still touching, so a true value
                // means the press continues; an ended or cancelled touch, or none found, counts as
                // released.
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    Touch touch = Input.GetTouch(i);
                    if(touch.fingerId == fingerId)
                    {
                        startPoint = touch.position;
                        if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        {
                            break;
                        }
                        isReleased = true;
                    }
                }
                if( !isReleased)
                {
                    isStillActive = false;
                }
            }
            else
            {
                if (!Input.GetMouseButton(0))
                {
                    isStillActive = false;
                }
                startPoint = Input.mousePosition;
            }

            // Get collider the input point is hitting
            RaycastHit hitInfo;
            // The hit test uses the last known position, so a release off the checkbox does not
            // toggle it.
            bool isColliderHit = ColliderHit(startPoint, out hitInfo);

            // If input is still down
            if(isStillActive)
            {
                // Wait for release
                return false;
            }

            if(isColliderHit)
            {
                // toggle Checkbox
                ToggleCheckbox();
            }

        }

        return true;
    }

    private void ToggleCheckbox()
    {
        // Flipped here and again set inside Check or Uncheck, so the stored value always ends
        // matching the branch taken.
        m_isChecked = !m_isChecked;
        if(m_isChecked)
        {
            CheckCheckbox();
        }
        else
        {
            UncheckCheckbox();
        }
    }
    
    protected virtual void CheckCheckbox(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        m_isChecked = true;
        if (isPlayingSound)
        {
            PlaySound(checkboxCheckedSound);
        }
        // The event fires after the value is stored, so handlers read the new IsChecked.
        if (isFiringEvent && null != OnCheckboxModifiedEvent)
        {
            OnCheckboxModifiedEvent(this);
        }
    }

    protected virtual void UncheckCheckbox(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        m_isChecked = false;
        if (isPlayingSound)
        {
            PlaySound(checkboxUncheckedSound);
        }
        if (isFiringEvent && null != OnCheckboxModifiedEvent)
        {
            OnCheckboxModifiedEvent(this);
        }
    }
    
    /// <summary>
    /// Sets the checkbox to enabled or disable
    /// </summary>
    /// <param name="isEnabled">Is enabled.</param>
    public void SetCheckboxEnabled(bool isEnabled)
    {
        if (isEnabled)
        {
            IsAcceptingInput = true;
            // Re-enabling always leaves the checkbox unchecked, discarding the state it had before
            // being disabled.
            UncheckCheckbox(false, false);
        }
        else
        {
            CheckboxDisabled();
        }
    }

    /// <summary>
    /// Virtual function call when checkbox is disabled.
    /// </summary>
    protected virtual void CheckboxDisabled()
    {
        IsAcceptingInput = false;
        // Cancels any press in progress so a release after disabling does not toggle it.
        PressCanceled();
    }
    #endregion
}
