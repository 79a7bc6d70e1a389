/*
 * Carries a VIP event, status and bonus to handlers. Status comes from the event's CurrentStatus
 * unless a non-null vipStatus is passed, which wins because it is applied afterwards. Null
 * arguments leave their properties null.
 */
using System;
using DorveRo.Network.Models;

public class VIPEventArgs : EventArgs
{
    public VIPEventArgs(VIPEvent vipEvent, VIPStatus vipStatus, VIPBonusInfo vipBonus)
    {
        if (vipEvent != null)
        {
            Event = vipEvent;
            Status = Event.CurrentStatus != null ? Event.CurrentStatus : null;
            Status = (Status == null && vipStatus != null) ? vipStatus : Status;
        }

        if (vipStatus != null)
        {
            Status = vipStatus;
        }

        if (vipBonus != null)
        {
            Bonus = vipBonus;
        }
    }

    public VIPEvent Event { get; protected set; }
    public VIPStatus Status { get; protected set; }
    public VIPBonusInfo Bonus { get; protected set; }
}
