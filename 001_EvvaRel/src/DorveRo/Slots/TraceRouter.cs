/*
 * Connects System.Diagnostics tracing to the game's logs, analytics, performance tracking and
 * network logging. Initialize registers one trace listener. Its fail, error, warning and
 * information callbacks go straight to PSLog. Its category and object callbacks go to
 * RouteCategory, which picks a destination from the category's prefix. Nothing is routed until
 * Initialize has been called, and each further call adds another listener that receives the same
 * traces.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using DorveRo.Slots;
using DorveRo.Analytics;
using DorveRo.Network;
using Newtonsoft.Json.Linq;

namespace DorveRo.Slots
{
	internal static class TraceRouter
	{
		public static void Initialize()
		{
			Trace.Listeners.Add(new DorveRo.UnityTraceListener.UnityTracer
			{
				OnTraceFail = delegate (string message, string detailMessage)
				{
					PSLog.LogError(message);
				},
				OnTraceError = delegate (string message)
				{
					PSLog.LogError(message);
				},
				OnTraceWarning = delegate (string message)
				{
					PSLog.LogWarning(message);
				},
				OnTraceInformation = delegate (string message)
				{
					PSLog.Log(message);
				},
				OnTraceCategory = delegate (string category, string message)
				{
					RouteCategory(category, message, null);
				},
				OnTraceObject = delegate (string category, object obj)
				{
					RouteCategory(category, null, obj);
				}
			});
		}
		
		/// <summary>
		/// The prefixes are checked in order and the first match wins. A category that matches none
		/// is dropped. The "network/request/" check is case-sensitive, while the others ignore
		/// case.
		/// </summary>
		private static void RouteCategory(string category, string message, object obj)
		{
			if (category.StartsWith("analytics/", StringComparison.InvariantCultureIgnoreCase))
			{
				string route = category.Substring("analytics/".Length);
				// Enum.Parse is case-sensitive and throws if the remainder does not name a
				// TrackingCommon member. For example, "analytics/Foo" needs a member named Foo.
				TrackingCommon common = (TrackingCommon)System.Enum.Parse(typeof(TrackingCommon), route);
				DorveRo.Analytics.CommonTrackingEvent commonTrackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(common);
				Singleton<UniversalAnalyticsManager>.Instance.LogEvent(commonTrackingEvent, message);
			}
			else if (category.StartsWith("perf/", StringComparison.InvariantCultureIgnoreCase))
			{
				PerfTracker.Instance.Track(message, category.Substring("perf/".Length));
			}
			else if (category.StartsWith("remotelog/", StringComparison.InvariantCultureIgnoreCase))
			{
				PSLog.RemoteLogFromTrace(message, category.Substring("remotelog/".Length));
			}
			else if (category.StartsWith("logs/", StringComparison.InvariantCultureIgnoreCase))
			{
				PSLog.LogFromTrace(message, category.Substring("logs/".Length));
			}
			else if (category.StartsWith("network/request/"))
			{
				LogNetworkRequst(obj as byte[], category.Split('/'));
			}
			else if (category.StartsWith("network/response/", StringComparison.InvariantCultureIgnoreCase))
			{
				LogNetworkResponse(category, message, obj);
			}
		}
		
		private static void LogNetworkRequst(byte[] postBytes, string[] route)
		{
			// For example, "network/request/GET/user" splits into four segments. Segments from
			// index 2 onward become the label "GET user ". A shorter route, or a non-byte[]
			// object, logs nothing.
			if (route.Length >= 4 && postBytes != null)
			{
				string s = System.Text.Encoding.Default.GetString(postBytes);
				var sb = new StringBuilder("SERVER RESPONSE: [");
				for (int i = 2; i < route.Length; ++i)
				{
					sb.Append(route[i] + " ");
				}
				sb.Append("]</color>\n {0}");
				PSLog.Log(string.Format((sb.ToString().Colored(LogColor.cyan)) + "\n {0}\n", s));
			}
		}
		
		private static void LogNetworkResponse(string category, string message, object obj)
		{
			string[] route = category.Split('/');
			// The route must have the form network/response/<type>/<responseType>/<label...>. For
			// example, "network/response/success/POST/startup" gives type "success", responseType
			// "POST" and label "startup ".
			if (route.Length < 5)
				return;

			string type = route[2];
			string responseType = route[3];
			var sb = new StringBuilder();
			for (int i = 4; i < route.Length; ++i)
			{
				sb.Append(route[i] + " ");
			}
			string messageWithoutCategory = sb.ToString();

			// A type outside the four handled cases logs nothing.
			switch (type)
			{
				case "success":
				{
					if (message != null)
					{
						PSLog.Log(string.Format(("[SERVER RESPONSE: {0} {1}]".Colored(LogColor.cyan)) + "\n {2}\n", responseType, messageWithoutCategory, message));
					}
					else if (messageWithoutCategory.Contains("startup"))
					{
						IDictionary<string, JToken> data = obj as IDictionary<string, JToken>;
						if (data != null)
						{
							foreach (var pair in data)
							{
								if (pair.Key == "Promos")
								{
									PSLog.Log(string.Format(("[{0}]".Colored(LogColor.cyan)) + "\n {1}\n", pair.Key, JSONWrapper.Serialize(pair.Value, JSONWrapper.JSONLibrary.JsonFx)));
								}
							}
						}
					}
					break;
				}
				case "timeout":
				{
					PSLog.LogError(string.Format("[SERVER RESPONSE TIMEOUT: {0} {1}]".Colored(LogColor.red), responseType, messageWithoutCategory));
					break;
				}
				case "exception":
				{
					if (message != null)
					{
						PSLog.LogError(string.Format(("[SERVER RESPONSE EXCEPTION: {0} {1}]".Colored(LogColor.red)) + "\n {2}\n", responseType, messageWithoutCategory, message));
					}
					break;
				}
				case "failure":
				{
					// A failure body may arrive as raw bytes. These are decoded with the platform
					// default encoding and replace any message text.
					byte[] bytes = obj as byte[];
					if (bytes != null)
					{
						message = System.Text.Encoding.Default.GetString(bytes);
					}

					if (message != null)
					{
						PSLog.LogError(string.Format(("[SERVER RESPONSE FAILURE: {0} {1}]".Colored(LogColor.magenta)) + ":\n {2}\n", responseType, messageWithoutCategory, message));
					}
					break;
				}
			}
		}
	}
}
