// Stands in for the Leanplum segmentation SDK (namespace LeanplumSDK) as LeanplumManager calls it.
// It reaches no service: it keeps what it is sent (app id, user, attributes, tracked events),
// Start reports started at once, and every variable keeps its default, since no server sends
// other values.
using System;
using System.Collections.Generic;

namespace LeanplumSDK
{
	/// <summary>One event handed to Leanplum.Track, as it was sent.</summary>
	public class TrackedEvent
	{
		public string Name;
		public double? Value;
		public IDictionary<string, object> Parameters;
	}

	public static class Leanplum
	{
		private static readonly List<TrackedEvent> trackedEvents = new List<TrackedEvent>();
		private static readonly Dictionary<string, object> userAttributes = new Dictionary<string, object>();

		public delegate void StartHandler(bool success);
		public delegate void VariablesChangedHandler();

		public static event StartHandler Started;
		public static event VariablesChangedHandler VariablesChanged;

		public static string AppId { get; private set; }
		public static string AccessKey { get; private set; }
		public static bool IsDevelopmentMode { get; private set; }
		public static string UserId { get; private set; }
		public static string GcmSenderId { get; private set; }
		public static bool HasStarted { get; private set; }
		public static IDictionary<string, string> TrafficSourceInfo { get; private set; }
		public static IDictionary<string, object> UserAttributes { get { return userAttributes; } }
		public static IList<TrackedEvent> TrackedEvents { get { return trackedEvents; } }

		public static void SetAppIdForProductionMode(string appId, string accessKey)
		{
			AppId = appId;
			AccessKey = accessKey;
			IsDevelopmentMode = false;
		}

		public static void SetAppIdForDevelopmentMode(string appId, string accessKey)
		{
			AppId = appId;
			AccessKey = accessKey;
			IsDevelopmentMode = true;
		}

		public static void SetUserId(string userId)
		{
			UserId = userId;
		}

		public static void SetGcmSenderId(string senderId)
		{
			GcmSenderId = senderId;
		}

		public static void Start(string userId)
		{
			Start(userId, null);
		}

		/// <summary>Starts at once: the variables keep their defaults, and Started reports success.</summary>
		public static void Start(string userId, IDictionary<string, object> attributes)
		{
			UserId = userId;
			if (attributes != null)
				SetUserAttributes(attributes);
			HasStarted = true;
			if (VariablesChanged != null)
				VariablesChanged();
			if (Started != null)
				Started(true);
		}

		public static void SetUserAttributes(IDictionary<string, object> attributes)
		{
			foreach (KeyValuePair<string, object> attribute in attributes)
				userAttributes[attribute.Key] = attribute.Value;
		}

		public static void SetTrafficSourceInfo(IDictionary<string, string> info)
		{
			TrafficSourceInfo = new Dictionary<string, string>(info);
		}

		public static void Track(string eventName)
		{
			Record(eventName, null, null);
		}

		public static void Track(string eventName, IDictionary<string, object> parameters)
		{
			Record(eventName, null, parameters);
		}

		public static void Track(string eventName, double value)
		{
			Record(eventName, value, null);
		}

		public static void Track(string eventName, double value, IDictionary<string, object> parameters)
		{
			Record(eventName, value, parameters);
		}

		private static void Record(string eventName, double? value, IDictionary<string, object> parameters)
		{
			trackedEvents.Add(new TrackedEvent
			{
				Name = eventName,
				Value = value,
				Parameters = parameters == null ? null : new Dictionary<string, object>(parameters)
			});
		}
	}

	public static class Var
	{
		public static Var<T> Define<T>(string name, T defaultValue)
		{
			return new Var<T>(name, defaultValue);
		}
	}

	/// <summary>A remote variable; with no server its value is its default.</summary>
	public class Var<T>
	{
		internal Var(string name, T defaultValue)
		{
			Name = name;
			Value = defaultValue;
		}

		public string Name { get; private set; }
		public T Value { get; private set; }
	}

	/// <summary>The platform SDK the calls go to; every platform here is this stand-in.</summary>
	public abstract class LeanplumSDKObject
	{
	}

	public class LeanplumNative : LeanplumSDKObject
	{
	}

	public class LeanplumAndroid : LeanplumSDKObject
	{
	}

	public static class LeanplumFactory
	{
		public static LeanplumSDKObject SDK { get; set; }
	}

	public class SocketUtils
	{
	}

	public static class SocketUtilsFactory
	{
		public static SocketUtils Utils { get; set; }
	}
}
