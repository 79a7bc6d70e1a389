/*
 * Toggle button that keeps an active/inactive flag and shows it by painting the fill gradient
 * inherited from ScalingButton with one of two color pairs. Each press flips the flag through
 * SetButtonActive, which runs the OnButtonActiveChanged hook, repaints and raises
 * ButtonToggledEvent. At Awake one of the two pairs can be seeded from the fill's own colors. The
 * base's button-up recoloring is switched off, so ButtonUp repaints the toggle colors instead.
 */
using UnityEngine;

/// <summary>
/// Toggle Button is a button specialized for selecting one option between multiple options
/// </summary>
public class ScalingToggleButton : ScalingButton
{
    
    #region Enum
    /// <summary>
    /// Picks which pair, if any, Awake overwrites with the fill gradient's starting colors.
    /// </summary>
    private enum ScalingToggleButtonDefaultColorEnum
    {
        ActiveIsDefaultColors,
        InActiveIsDefaultColors,
        IgnoreDefaultColors,
    }
    #endregion

    #region Member Variables
    [SerializeField]
    private bool m_isButtonActive = false;

    [SerializeField]
    private ScalingToggleButtonDefaultColorEnum m_defaultColorUseEnum = ScalingToggleButtonDefaultColorEnum.IgnoreDefaultColors;

    /// <summary>
    /// Colors for the active state
    /// </summary>
    [SerializeField]
    private ColorUtils.ColorGradient m_activeGradientColors = new ColorUtils.ColorGradient();

    /// <summary>
    /// Colors for the inactive state
    /// </summary>
    [SerializeField]
    private ColorUtils.ColorGradient m_inActiveGradientColors = new ColorUtils.ColorGradient();


    #endregion

    #region Delegates
    public delegate void ToggleButtonHandlerDelegate(ScalingToggleButton button);
    #endregion

    #region Events
    /// <summary>
    /// ButtonToggled event: fired when the ScalingToggleButton is toggled
    /// </summary>
    public event ToggleButtonHandlerDelegate ButtonToggledEvent = null;
    #endregion

    #region Properties
    /// <summary>
    /// Virtual, and UpdateToggleButtonVisual reads this property rather than the field, so an
    /// override changes which pair is painted.
    /// </summary>
    public virtual bool IsButtonActive
    {
        get
        {
            return m_isButtonActive;
        }
    }

    /// <summary>
    /// Assigning a new gradient does not repaint; it shows on the next SetButtonActive call or on
    /// ButtonUp while enabled.
    /// </summary>
    public ColorUtils.ColorGradient ActiveGradientColors
    {
        get
        {
            return m_activeGradientColors;
        }
        set
        {
            m_activeGradientColors = value;
        }
    }

    public ColorUtils.ColorGradient InActiveGradientColors
    {
        get
        {
            return m_inActiveGradientColors;
        }
        set
        {
            m_inActiveGradientColors = value;
        }
    }

    #endregion

    #region Virtual Function Implementation
    protected override void Awake()
    {
        base.Awake();
        // Without this, ScalingButton.ButtonUp would put the fill back to its own start and end
        // colors; this class's ButtonUp repaints the toggle pair instead.
        IsHandlingButtonUpColor = false;

        // Reads the fill's GradientController directly, so the button needs a Base/Fill child
        // carrying one.
        ColorUtils.ColorGradient defaultColorGradient = GetDefaultButtonFillGradientColors();
        switch(m_defaultColorUseEnum)
        {
            case ScalingToggleButtonDefaultColorEnum.ActiveIsDefaultColors:
                {
                    m_activeGradientColors.StartColor = defaultColorGradient.StartColor;
                    m_activeGradientColors.EndColor = defaultColorGradient.EndColor;
                }
                break;
            case ScalingToggleButtonDefaultColorEnum.InActiveIsDefaultColors:
                {
                    m_inActiveGradientColors.StartColor = defaultColorGradient.StartColor;
                    m_inActiveGradientColors.EndColor = defaultColorGradient.EndColor;
                }
                break;
            case ScalingToggleButtonDefaultColorEnum.IgnoreDefaultColors:
            default:
                break;
        }
        // Paints the fill for the serialized starting state so it shows before the first press.
        UpdateToggleButtonVisual();
    }

    protected override void ButtonUp(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        base.ButtonUp(isPlayingSound, isFiringEvent);
        if (IsEnabled)
        {
            // Clears the grey flag as well, so the next disable greys the button again.
            ColorButtonDeactivated(false);
            UpdateToggleButtonVisual();
        }
    }

    /// <summary>
    /// The flag flips and ButtonToggledEvent fires before base.ButtonPressed, so anything the base
    /// triggers already sees the new state.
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
        // There is no check for a change: setting the current state again still runs the hook and
        // repaints, and it fires the event when isFiringToggleEvent is true.
        m_isButtonActive = state;
        OnButtonActiveChanged();
        UpdateToggleButtonVisual();
        if (isFiringToggleEvent && null != ButtonToggledEvent)
        {
            ButtonToggledEvent(this);
        }

    }

    private void UpdateToggleButtonVisual()
    {
        if (IsButtonActive)
        {
            SetButtonFillGradientColors(
                m_activeGradientColors.StartColor,
                m_activeGradientColors.EndColor);
        }
        else
        {
            SetButtonFillGradientColors(
                m_inActiveGradientColors.StartColor,
                m_inActiveGradientColors.EndColor);
        }
    }

    #endregion
}
