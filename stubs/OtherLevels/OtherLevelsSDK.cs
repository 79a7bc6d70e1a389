// Stands in for the OtherLevels push and local-notification SDK (global OtherLevelsSDK and
// OtherLevelsPreferences) as the NotificationManagers call it. It reaches no service and posts
// nothing on the device: it keeps what it is sent, and each scheduled notification gets an id
// that cancelling removes.
using System.Collections.Generic;

public class OtherLevelsPreferences
{
	/// <summary>The campaign token for local notifications; none is configured here.</summary>
	public string localnotif_token = string.Empty;

	public static OtherLevelsPreferences Load()
	{
		return new OtherLevelsPreferences();
	}
}

public static class OtherLevelsSDK
{
	/// <summary>A local notification as it was scheduled.</summary>
	public class ScheduledNotification
	{
		public string Message;
		public string CampaignToken;
		public int SecondsIntoFuture;
		public string Metadata;
	}

	private static readonly List<KeyValuePair<string, string>> events = new List<KeyValuePair<string, string>>();
	private static readonly Dictionary<string, ScheduledNotification> scheduled = new Dictionary<string, ScheduledNotification>();
	private static int nextNotificationId;

	public static string DeviceToken { get; private set; }
	public static string TrackingId { get; private set; }
	public static int NotificationColor { get; private set; }
	public static IList<KeyValuePair<string, string>> Events { get { return events; } }
	public static IDictionary<string, ScheduledNotification> Scheduled { get { return scheduled; } }

	public static void RegisterDevice(string deviceToken)
	{
		DeviceToken = deviceToken;
	}

	public static void RegisterDevice(string trackingId, string deviceToken)
	{
		TrackingId = trackingId;
		DeviceToken = deviceToken;
	}

	public static void SetTrackingID(string trackingId)
	{
		TrackingId = trackingId;
	}

	public static void RegisterEvent(string eventName, string eventLabel)
	{
		events.Add(new KeyValuePair<string, string>(eventName, eventLabel));
	}

	public static void SetupNotificationColor(int color)
	{
		NotificationColor = color;
	}

	/// <summary>Keeps the notification and returns its id.</summary>
	public static string ScheduleLocalNotificationWithMetadata(string message, string campaignToken, int secondsIntoFuture, string metadata)
	{
		string id = (++nextNotificationId).ToString();
		scheduled[id] = new ScheduledNotification
		{
			Message = message,
			CampaignToken = campaignToken,
			SecondsIntoFuture = secondsIntoFuture,
			Metadata = metadata
		};
		return id;
	}

	public static void CancelScheduledLocalNotification(string id)
	{
		scheduled.Remove(id);
	}

	public static void ClearLocalNotificationsPending()
	{
		scheduled.Clear();
	}
}
