// Stands in for the Google Cloud Messaging plugin's receiver (GCMReceiver) that the
// NotificationManagers subscribe to: the events it raises when the device is registered for push
// and when a push message arrives. No push service is reached here, so the device is never
// registered and no message arrives; the handlers are kept.
using System;

public static class GCMReceiver
{
	/// <summary>Raised with the registration token once the device is registered for push.</summary>
	public static Action<string> _onRegistered;

	/// <summary>Raised with a push message's payload when one arrives.</summary>
	public static Action<string> _onMessage;
}
