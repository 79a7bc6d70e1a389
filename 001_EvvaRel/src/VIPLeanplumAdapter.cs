/*
 * Forwards selected VIP analytics events to Leanplum. When a LeanplumManager instance exists at
 * construction, it subscribes to the tracker's EventTriggered. Each event is matched to a
 * LeanplumEventId and tracked with the status values renamed for Leanplum. Dispose unsubscribes
 * and drops both references.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.Segmentation;

public class VIPLeanplumAdapter : System.IDisposable
{
	public VIPLeanplumAdapter(VIPAnalyticsTracker analytics)
	{
		_analytics = analytics;
		
		if (_leanPlumEnabled && DorveRo.Segmentation.Singleton<LeanplumManager>.Instance != null)
		{
			_analytics.EventTriggered += OnEventTriggered;
			_leanPlum = DorveRo.Segmentation.Singleton<LeanplumManager>.Instance;
		}
	}

	private VIPAnalyticsTracker _analytics = null;
    private LeanplumManager _leanPlum = null;

    private bool _leanPlumEnabled = true;

	/// <summary>
	/// Keys match those built by the tracker's GetDataBlob; any other parameter is discarded during
	/// translation.
	/// </summary>
	private static Dictionary<string, string> _parameterMapping = new Dictionary<string, string>()
	{
		{ "c_vip", "mvps" }, 
		{ "c_vip_status", "tier" }, 
		{ "c_vip_days_remaining", "timeremaining" }, 
		{ "c_mvp_needed_to_maintain", "maintainAmount" }, 
		{ "c_mvp_needed_to_tier_up", "tierUpAmount" }
	};

	public void Dispose()
	{
		if (_analytics != null)
		{
			_analytics.EventTriggered -= OnEventTriggered;
			_analytics = null;
		}

		if (_leanPlum != null)
		{
			_leanPlum = null;
		}
	}

	/// <summary>
	/// Only nine TrackingCommon ids have a Leanplum counterpart. The rest, including the collect
	/// events, the non-period-end closes and several clicks, are traced as a warning and not
	/// tracked.
	/// </summary>
	private void OnEventTriggered(TrackingCommon id, Dictionary<string, string> eventParameters)
	{
		LeanplumEventId scriptId = LeanplumEventId.invalid;

		Dictionary<string, object> parameters = TranslateParameters(eventParameters);

		switch (id)
		{
			case TrackingCommon.VIP_LevelUp_Status_Click:
				scriptId = LeanplumEventId.eventid_vip_levelup_status_clicked;
				break;
			case TrackingCommon.VIP_PeriodEnd_Shown:
				scriptId = LeanplumEventId.eventid_vip_periodend_maintain_shown;
				break;
			case TrackingCommon.VIP_PeriodEnd_Status_Click:
				scriptId = LeanplumEventId.eventid_vip_periodend_maintain_status_clicked;
				break;
			case TrackingCommon.VIP_PeriodEnd_Closed:
				scriptId = LeanplumEventId.eventid_vip_periodend_maintain_closed;
				break;
			case TrackingCommon.VIP_Benefits_Shown:
				scriptId = LeanplumEventId.eventid_vip_benefits_shown;
				break;
            case TrackingCommon.VIP_HowTo_Shown:
				scriptId = LeanplumEventId.eventid_vip_howto_shown;
				break;
            case TrackingCommon.VIP_LevelUp_Shown:
                scriptId = LeanplumEventId.eventid_vip_levelup_shown;
                break;
			case TrackingCommon.VIP_Maintain_Shown:
				scriptId = LeanplumEventId.eventid_vip_maintain_shown;
				break;
			case TrackingCommon.VIP_StatusScreen_Shown:
                scriptId = LeanplumEventId.eventid_vip_status_shown;
				break;
			default:
				Trace.TraceWarning("Invalid LEAN PLUM EVENT ID {0}", id);
				break;
		}

		if (scriptId != LeanplumEventId.invalid)
		{
			_leanPlum.Track(scriptId, parameters);
		}
	}

	/// <summary>
	/// Keeps only the five c_ status keys, renamed through _parameterMapping, so c_vip becomes
	/// mvps; st2, st3, n and v are dropped. Values stay strings, boxed as object.
	/// </summary>
	private Dictionary<string, object> TranslateParameters(Dictionary<string, string> originalParameters)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		foreach (KeyValuePair<string, string> pair in originalParameters)
		{
			if (_parameterMapping.ContainsKey(pair.Key))
			{
				parameters[_parameterMapping[pair.Key]] = pair.Value;
			}
		}

		return parameters;
	}
}
