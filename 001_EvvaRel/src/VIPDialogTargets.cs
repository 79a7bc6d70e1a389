// List of Dialog Target names
public enum VIPDialogTargets
{
    /// <summary>
    /// NONE is 0, so it is the default value of this enum.
    /// </summary>
    NONE = 0,
    STATUS,
    BENEFITS,
    HELP,
    LEVEL_UP,
    MAINTAIN,
    MILESTONE,
    /// <summary>
    /// The closed state is the no-dialog state: the controller treats state 0 as closed.
    /// </summary>
    CLOSED = NONE
}; // setDialogTarget()

// List of VIP dialog button presses, as VIPInfoDialog sends them
public enum DialogButtonPresses
{
    CLOSE = 0,
    BACK,
    TARGET
}

// List of VIP Events
public enum VIPEventEnum
{
    Up = 0,
    Down,
    RetainThreshold,
    RetainEndOfStatus,
    NoChange,
    /// <summary>
    /// Set to int.MaxValue to mark an event that has not been assigned.
    /// </summary>
    UNASSIGNED = 0x7fffffff // should never get this via normal usage
} // setCurrentVipEvent()

// List of VIP Button Sprite States
public enum VIP_BUTTON_STATE
{
    /// <summary>
    /// NORMAL is 0, so it is the default value of this enum.
    /// </summary>
    NORMAL = 0,
    READY
}; // setVIPButtonState()

// List of Tracking Events
public enum VIP_TRACKING_EVENT
{
    STATUS_SHOWN = 0,
    STATUS_CLOSED,
    STATUS_HOW_TO_CLICK,
    STATUS_BENEFITS_CLICK,
    BENEFITS_SHOWN,
    BENEFITS_CLOSED,
    HOW_TO_SHOWN,
    HOW_TO_CLOSED,
    LEVEL_UP_SHOWN,
    LEVEL_UP_CLOSED,
    LEVEL_UP_STATUS_CLICK,
    MAINTAIN_SHOWN,
    MAINTAIN_CLOSED,
    MAINTAIN_STATUS_CLICK,
    PERIOD_END_MAINTAIN_SHOWN,
    PERIOD_END_MAINTAIN_CLOSED,
    PERIOD_END_MAINTAIN_STATUS_CLICK,
    COLLECT_DAILY,
    COLLECT_HOURLY,
    COLLECT_PURCHASE,
    /// <summary>
    /// Set to -1 so it stays outside the range of real events, which start at 0.
    /// </summary>
    UNKNOWN = -1
}
