/*
 * Entry point for logging an ITrackingEvent, either alone or with an extra string map and an
 * optional JSON map.
 */
namespace DorveRo.Analytics
{
	using System.Collections.Generic;
	public interface IUniversalAnalyticsManager
	{
		void LogEvent(ITrackingEvent tEvent);

		void LogEventWithParameters(ITrackingEvent tEvent, Dictionary<string,string> parameters, Dictionary<string, string> jsonParameters = null);
	}
}
