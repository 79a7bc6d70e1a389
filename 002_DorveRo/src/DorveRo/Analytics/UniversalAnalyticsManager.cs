namespace DorveRo.Analytics
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	/// <summary>
	/// The one door for analytics events. It keeps the session-wide parameters (common, tracker and
	/// debug), merges them with each event's own fields and the caller's parameters, and writes
	/// the result to the trace log for the vendors the event names. The vendor services themselves
	/// (Kinesis, Kontagent, Adjust, OtherLevels) are not part of this build, so nothing leaves the
	/// device.
	/// </summary>
	public class UniversalAnalyticsManager : Singleton<UniversalAnalyticsManager>, IUniversalAnalyticsManager
	{
		public enum AdjustAttributions
		{
			Network,
			Campaign,
			AdGroup,
			Creative
		}

		/// <summary>
		/// Raised once the install attribution is known.
		/// </summary>
		public static event Action InstallAttributionAvailable;

		private readonly Dictionary<string, string> commonParams = new Dictionary<string, string>();
		private readonly Dictionary<string, string> kontagentParams = new Dictionary<string, string>();
		private readonly Dictionary<string, string> debugParams = new Dictionary<string, string>();
		private readonly Dictionary<AdjustAttributions, string> attribution = new Dictionary<AdjustAttributions, string>();
		private Dictionary<TrackingCommon, string> adjustTokens = new Dictionary<TrackingCommon, string>();
		private Func<object, string> serializer;
		private bool kinesisEnabled;
		private bool otherLevelsEnabled;
		private string kontagentApiKey;
		private string adjustAppToken;

		/// <summary>
		/// A null key or token turns that tracker off.
		/// </summary>
		public void Init(string appVersion, bool kinesisEnabled, bool otherLevelsEnabled, string kontagentApiKey, string adjustAppToken, Dictionary<TrackingCommon, string> adjustTokens, Func<object, string> serializer)
		{
			this.kinesisEnabled = kinesisEnabled;
			this.otherLevelsEnabled = otherLevelsEnabled;
			this.kontagentApiKey = kontagentApiKey;
			this.adjustAppToken = adjustAppToken;
			this.adjustTokens = adjustTokens ?? new Dictionary<TrackingCommon, string>();
			this.serializer = serializer;
			commonParams["app_version"] = appVersion;
		}

		public void SetCommonParam(string key, string value)
		{
			commonParams[key] = value;
		}

		/// <summary>
		/// The sender id the Kontagent SDK gives this device; the SDK is not part of this build, so
		/// there is none (null).
		/// </summary>
		public string Kontagent_SenderId { get; private set; }

		public void Kontagent_SetParam(string key, string value)
		{
			kontagentParams[key] = value;
		}

		public void SetDebugParam(string key, string value)
		{
			debugParams[key] = value;
		}

		public bool Adjust_HasAttribution()
		{
			return attribution.Count > 0;
		}

		/// <summary>
		/// Null until the attribution is known.
		/// </summary>
		public string Adjust_GetAttributionValue(AdjustAttributions key)
		{
			string value;
			return attribution.TryGetValue(key, out value) ? value : null;
		}

		public void LogEvent(ITrackingEvent tEvent)
		{
			LogEventWithParameters(tEvent, null, null);
		}

		/// <summary>
		/// The message travels as the event's "message" parameter.
		/// </summary>
		public void LogEvent(ITrackingEvent tEvent, string message)
		{
			LogEventWithParameters(tEvent, message == null ? null : new Dictionary<string, string> { { "message", message } }, null);
		}

		/// <summary>
		/// With includeCommonParams false only the event's own fields are sent.
		/// </summary>
		public void LogEvent(ITrackingEvent tEvent, bool includeCommonParams)
		{
			Send(tEvent, null, null, includeCommonParams);
		}

		public void LogEventWithParameters(ITrackingEvent tEvent, Dictionary<string, string> parameters, Dictionary<string, string> jsonParameters = null)
		{
			Send(tEvent, parameters, jsonParameters, true);
		}

		private void Send(ITrackingEvent tEvent, Dictionary<string, string> parameters, Dictionary<string, string> jsonParameters, bool includeCommonParams)
		{
			if (tEvent == null)
			{
				Trace.TraceWarning("Analytics: no tracking event to log");
				return;
			}

			Dictionary<string, string> merged = new Dictionary<string, string>();
			if (includeCommonParams)
			{
				Merge(merged, commonParams);
				if (tEvent.useKontagent && kontagentApiKey != null)
				{
					Merge(merged, kontagentParams);
				}
				Merge(merged, debugParams);
			}
			Merge(merged, tEvent.parameters);
			Merge(merged, parameters);

			Dictionary<string, string> mergedJson = new Dictionary<string, string>();
			Merge(mergedJson, tEvent.jsonParameters);
			Merge(mergedJson, jsonParameters);

			List<string> vendors = new List<string>();
			if (kinesisEnabled)
			{
				vendors.Add("kinesis");
			}
			if (tEvent.useKontagent && kontagentApiKey != null)
			{
				vendors.Add("kontagent");
			}
			string adjustToken;
			if (tEvent.useAdjust && adjustAppToken != null && tEvent is CommonTrackingEvent
				&& adjustTokens.TryGetValue(((CommonTrackingEvent)tEvent).eventId, out adjustToken))
			{
				vendors.Add("adjust:" + adjustToken);
			}
			if (tEvent.useOtherLevels && otherLevelsEnabled)
			{
				vendors.Add("otherlevels");
			}

			var payload = new Dictionary<string, object>
			{
				{ "id", tEvent.eventIdStr },
				{ "name", tEvent.eventName },
				{ "type", tEvent.eventType.ToString() },
				{ "params", merged },
				{ "json", mergedJson },
				{ "vendors", vendors }
			};
			string eventText = serializer != null ? serializer(payload) : tEvent.eventName;
			Trace.TraceInformation("Analytics event {0}", eventText);
		}

		private static void Merge(Dictionary<string, string> into, Dictionary<string, string> from)
		{
			if (from == null)
			{
				return;
			}
			foreach (KeyValuePair<string, string> pair in from)
			{
				into[pair.Key] = pair.Value;
			}
		}
	}
}
