/*
 * Builds and sends analytics events for adventure stage and node progress. Each public method
 * fills a four-key dictionary (st2, st3, n, v) with the caller's values. HandleTrackingEvent then
 * takes over: it finds the configured event by using the enum value as an index into
 * _trackingEvents, and reshapes the values for each event type through the Generate helpers. It
 * also adds the adventure id and the raw n value as a second dictionary. SendTrackingEvent traces
 * both dictionaries and logs them through the analytics manager captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Analytics;

public class AdventureAnalyticsTracker
{
	#region Const Variables
	/// <summary>
	/// Values 0 to 3 are used directly as indexes into _trackingEvents, so their order must match
	/// that array; NONE is -1 so it takes the error path in GetTrackingEvent.
	/// </summary>
	enum TrackingEvent
	{
		STAGE_START = 0,
		NODE_ACCRUE,
		STAGE_COMPLETE,
		NODE_COMPLETE,

		NONE = -1
	}

	/// <summary>
	/// Order lines up one to one with the TrackingEvent values above.
	/// </summary>
	static TrackingCommon[] _trackingEvents = {
		TrackingCommon.Stage_Started,
		TrackingCommon.Node_Accrual,
		TrackingCommon.Stage_Complete,
		TrackingCommon.Node_Complete
	};
	#endregion
	IUniversalAnalyticsManager _analytics;

	public AdventureAnalyticsTracker()
	{
		// The instance is read once here; if it is null at construction, SendTrackingEvent skips
		// every event for the life of this tracker.
		_analytics = UniversalAnalyticsManager.Instance != null ? UniversalAnalyticsManager.Instance : null;
	}

	public void StageStarted(string gameName, string stageID, int stageIndex, string adventureID)
	{
		var overrides = CreateDefaultOverrides();

		// An empty or null game name falls back to the current game's name from GameManager.
		overrides["st2"] = string.IsNullOrEmpty(gameName) ? GameManager.GetInstance().GetGameName() : gameName;
		overrides["n"] = stageID;
		// Indexes are zero-based, so stageIndex 2 gives "3", which GenerateVID later turns into
		// "Stage 3".
		overrides["v"] = string.Format("{0}", stageIndex + 1);

		HandleTrackingEvent(TrackingEvent.STAGE_START, overrides, adventureID);
	}

	public void NodeAccrued(string gameName, string goal, string goalText, int nodeIndex, string adventureID)
	{
		var overrides = CreateDefaultOverrides();

		overrides["st2"] = string.IsNullOrEmpty(gameName) ? GameManager.GetInstance().GetGameName() : gameName;
		overrides["st3"] = goal;
		// GenerateNID later turns spaces into underscores, so "Spin 50 times" is sent as
		// "Spin_50_times", while n_parameter keeps the original text.
		overrides["n"] = goalText;
		overrides["v"] = string.Format("{0}", nodeIndex + 1);

		HandleTrackingEvent(TrackingEvent.NODE_ACCRUE, overrides, adventureID);
	}

	public void StageCompleted(string gameName, int stageIndex, long collected, string adventureID)
	{
		var overrides = CreateDefaultOverrides();

		overrides["st2"] = string.IsNullOrEmpty(gameName) ? GameManager.GetInstance().GetGameName() : gameName;
		// stageIndex 2 gives "3", and GenerateST3ID turns it into "Stage 3"; n stays empty here
		// and becomes "stage_collect".
		overrides["st3"] = string.Format("{0}", stageIndex + 1);
		overrides["v"] = string.Format("{0}", collected);

		HandleTrackingEvent(TrackingEvent.STAGE_COMPLETE, overrides, adventureID);
	}

	public void NodeCompleted(string gameName, int nodeIndex, long collected, string adventureID)
	{
		var overrides = CreateDefaultOverrides();

		overrides["st2"] = string.IsNullOrEmpty(gameName) ? GameManager.GetInstance().GetGameName() : gameName;
		// nodeIndex 0 gives "1", which GenerateST3ID turns into "Goal 1"; n becomes
		// "goal_collect".
		overrides["st3"] = string.Format("{0}", nodeIndex + 1);
		overrides["v"] = string.Format("{0}", collected);

		HandleTrackingEvent(TrackingEvent.NODE_COMPLETE, overrides, adventureID);
	}

	/// <summary>
	/// All four keys are preset to empty so HandleTrackingEvent can read each one with the indexer
	/// even when a caller leaves one unset; for example, StageStarted never sets st3.
	/// </summary>
	Dictionary<string, string> CreateDefaultOverrides()
	{
		Dictionary<string, string> overrides = new Dictionary<string, string>
		{
			{"st2", string.Empty},
			{"st3", string.Empty},
			{"n", string.Empty},
			{"v", string.Empty}
		};

		return overrides;
	}

	void HandleTrackingEvent(TrackingEvent eventType, Dictionary<string, string> overrides, string adventureID)
	{
		var trackingEvent = GetTrackingEvent(eventType);
		var parameters = GetTrackingParameters(eventType,
											   overrides["st2"],
											   overrides["st3"],
											   overrides["n"],
											   overrides["v"]);
		// n_parameter carries n before GenerateNID rewrites it, so completion events send an empty
		// value here.
		Dictionary<string, string> jsonParameters = new Dictionary<string, string>()
		{
			{"Adventure_Quest", adventureID},
			{"n_parameter", overrides["n"]}
		};
		
		SendTrackingEvent(trackingEvent, parameters, jsonParameters);
	}

	CommonTrackingEvent GetTrackingEvent(TrackingEvent eventType)
	{
		if((int)eventType > -1)
		{
			return ConfigManager.Analytics.GetCommonTrackingEvent(_trackingEvents[(int)eventType]);
		}
		else	// NONE or unknown event type
		{
			// The NONE value (-1) is the only one that reaches this branch.
			Trace.TraceError("EVENT TYPE DOESN'T EXIST, RETURNING NULL");
			return null;
		}
	}

	Dictionary<string, string> GetTrackingParameters(TrackingEvent eventType, string st2ID, string st3ID, string nID, string vID)
	{
		Dictionary<string, string> eventParameters = new Dictionary<string, string>
		{
			{"st2", st2ID},
			{"st3", GenerateST3ID(eventType, st3ID)},
			{"n", GenerateNID(eventType, nID)},
			{"v", GenerateVID(eventType, vID)}
		};
		return eventParameters;
	}

	/// <summary>
	/// STAGE_START ignores the description and sends "Stage"; NODE_ACCRUE falls to the default and
	/// passes the goal through unchanged.
	/// </summary>
	string GenerateST3ID(TrackingEvent eventType, string description = "")
	{
		string result = string.Empty;
		switch (eventType)
		{
			case TrackingEvent.STAGE_START:
				result = "Stage";
				break;
			case TrackingEvent.NODE_COMPLETE:
				result = string.Format("Goal {0}", description);
				break;
			case TrackingEvent.STAGE_COMPLETE:
				result = string.Format("Stage {0}", description);
				break;
			case TrackingEvent.NONE:
			default:
				result = description;
				break;
		}
		return result;
	}

	string GenerateNID(TrackingEvent eventType, string description = "")
	{
		string result = string.Empty;
		switch (eventType)
		{
			case TrackingEvent.NODE_COMPLETE:
				result = "goal_collect";
				break;
			case TrackingEvent.STAGE_COMPLETE:
				result = "stage_collect";
				break;
			case TrackingEvent.NONE:
			case TrackingEvent.STAGE_START:
			case TrackingEvent.NODE_ACCRUE:
			default:
				result = description;
				break;
		}
		// Applied after every case, including the fixed names, which have no spaces.
		result = result.Replace(' ', '_');
		return result;
	}

	string GenerateVID(TrackingEvent eventType, string description = "")
	{
		string result = string.Empty;
		switch (eventType)
		{
			case TrackingEvent.STAGE_START:
				result = string.Format("Stage {0}", description);
				break;
			case TrackingEvent.NODE_ACCRUE:
				result = string.Format("Goal {0}", description);
				break;
			case TrackingEvent.NONE:
			case TrackingEvent.STAGE_COMPLETE:
			case TrackingEvent.NODE_COMPLETE:
			default:
				result = description;
				break;
		}
		return result;
	}

	void SendTrackingEvent(CommonTrackingEvent trackingEvent, Dictionary<string, string> parameters, Dictionary<string, string> jsonParameters = null)
	{
		if (_analytics != null)
		{
			// Builds a readable dump of both dictionaries for trace output before the actual log
			// call.
			var commandText = string.Format("Analytics Event {0}\n\n", trackingEvent.eventId);
			foreach(var parameter in parameters)
			{
				commandText += string.Format("KEY {0} VALUE {1}\n", parameter.Key, parameter.Value);
			}
			foreach (var parameter in jsonParameters)
			{
				commandText += string.Format("KEY {0} VALUE {1}\n", parameter.Key, parameter.Value);
			}

			Trace.TraceInformation(commandText);
			_analytics.LogEventWithParameters(trackingEvent, parameters, jsonParameters);
		}
	}
}
