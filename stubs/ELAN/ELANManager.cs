// Stands in for the ELAN local-notification plugin's ELANManager, as NotificationManager calls it.
// It posts nothing on the device: it keeps each scheduled notification under the id it returns,
// until it is cancelled.
using System.Collections.Generic;

public static class ELANManager
{
	/// <summary>A local notification as it was scheduled.</summary>
	public class ScheduledNotification
	{
		public string Title;
		public string Message;
		public long DelaySeconds;
	}

	private static readonly Dictionary<int, ScheduledNotification> scheduled = new Dictionary<int, ScheduledNotification>();
	private static int nextId;

	public static IDictionary<int, ScheduledNotification> Scheduled { get { return scheduled; } }

	/// <summary>Schedules a notification delaySeconds from now and returns its id.</summary>
	public static int SendNotification(string title, string message, long delaySeconds)
	{
		int id = ++nextId;
		scheduled[id] = new ScheduledNotification { Title = title, Message = message, DelaySeconds = delaySeconds };
		return id;
	}

	public static void CancelLocalNotification(int id)
	{
		scheduled.Remove(id);
	}

	public static void CancelAllNotifications()
	{
		scheduled.Clear();
	}
}
