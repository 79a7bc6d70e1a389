using System;

/// <summary>
/// A bonus controller (daily or hourly) that raises OnVIPEventOccured when a collected bonus
/// carries a VIP event, so the VIP controller can hand it on.
/// </summary>
public interface IVIPEventController
{
	event EventHandler OnVIPEventOccured;
}
