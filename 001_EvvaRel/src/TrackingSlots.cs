// ReSharper disable InconsistentNaming
public enum TrackingSlots
{
    /// <summary>
    /// _MIN is 0 and _MAX is 12, bracketing the eleven tracking entries declared between them.
    /// </summary>
    _MIN,
    Slots_BetMax,
    Slots_FreeSpin,
    Slots_ReelWin,
    Slots_ReelWinProgressive,
    Slots_SpinAuto,
    Slots_SpinAutoProgressive,
    Slots_SpinAutoSelect,
    Slots_SpinManual,
    Slots_SpinManualProgreessive,
    Slots_StopSpin,
    Lobby_PlayBlackjackMenuCardClick,
    _MAX
}
// ReSharper restore InconsistentNaming
