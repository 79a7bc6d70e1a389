/*
 * Turns VIP screen and bonus events into analytics calls. ExecuteAnalyticsCall maps a
 * VIP_TRACKING_EVENT to a configured tracking event and builds four short parameters from the
 * event kind and an optional awarded value. It passes both, with a snapshot of the controller's
 * VIP status, to the analytics manager. After a successful log it raises EventTriggered with
 * parameters and status merged; the VIPLeanplumAdapter made in the constructor listens there.
 * Nothing is sent if no analytics manager instance existed at construction, or after Dispose.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.Network.Models;

public class VIPAnalyticsTracker : System.IDisposable
{
    /// <summary>
    /// Receives the TrackingCommon id of the logged event and the merged parameters, with empty
    /// keys or values removed.
    /// </summary>
    public delegate void OnTrackingEventTriggered(TrackingCommon id, Dictionary<string, string> parameters);

    public event OnTrackingEventTriggered EventTriggered;

    public VIPAnalyticsTracker(VIPController controller)
    {
        _vipController = controller;
        // The instance is read once here. If none exists, every later send is skipped.
        _analytics = Singleton<UniversalAnalyticsManager>.Instance != null ? Singleton<UniversalAnalyticsManager>.Instance : null;

        // The adapter hooks itself to EventTriggered when it is built, but only if a Leanplum
        // manager exists at that moment.
        if (_leanPlumEnabled)
        {
            _leanplum = new VIPLeanplumAdapter(this);
        }
    }

    private IUniversalAnalyticsManager _analytics = null;
    private VIPController _vipController = null;
    private VIPLeanplumAdapter _leanplum = null;

    private bool _leanPlumEnabled = true;

    /// <summary>
    /// Indexed directly by the VIP_TRACKING_EVENT value, so the order here must follow that enum's
    /// numbering. The trailing comments name the matching member.
    /// </summary>
    private static TrackingCommon[] _trackingEvents =
    {
        TrackingCommon.VIP_StatusScreen_Shown,            //VIP_TRACKING_EVENT.STATUS_SHOWN;
        TrackingCommon.VIP_StatusScreen_Closed,           //VIP_TRACKING_EVENT.STATUS_CLOSED;
        TrackingCommon.VIP_StatusScreen_HowTo_Click,    //VIP_TRACKING_EVENT.STATUS_HOW_TO_CLICK;
        TrackingCommon.VIP_StatusScreen_Benefits_Click, //VIP_TRACKING_EVENT.STATUS_BENEFITS_CLICK;
        TrackingCommon.VIP_Benefits_Shown,          //VIP_TRACKING_EVENT.BENEFITS_SHOWN;
        TrackingCommon.VIP_Benefits_Closed,         //VIP_TRACKING_EVENT.BENEFITS_CLOSED;
        TrackingCommon.VIP_HowTo_Shown,             //VIP_TRACKING_EVENT.HOW_TO_SHOWN;
        TrackingCommon.VIP_HowTo_Closed,            //VIP_TRACKING_EVENT.HOW_TO_CLOSED;
        TrackingCommon.VIP_LevelUp_Shown,           //VIP_TRACKING_EVENT.LEVEL_UP_SHOWN;
        TrackingCommon.VIP_LevelUp_Closed,          //VIP_TRACKING_EVENT.LEVEL_UP_CLOSED;
        TrackingCommon.VIP_LevelUp_Status_Click,  //VIP_TRACKING_EVENT.LEVEL_UP_STATUS_CLICK;
        TrackingCommon.VIP_Maintain_Shown,          //VIP_TRACKING_EVENT.MAINTAIN_SHOWN;
        TrackingCommon.VIP_Maintain_Closed,         //VIP_TRACKING_EVENT.MAINTAIN_CLOSED;
        TrackingCommon.VIP_Maintain_Status_Click, //VIP_TRACKING_EVENT.MAINTAIN_STATUS_CLICK;
        TrackingCommon.VIP_PeriodEnd_Shown, // VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_SHOWN;
        TrackingCommon.VIP_PeriodEnd_Closed, // VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_CLOSED;
        TrackingCommon.VIP_PeriodEnd_Status_Click, //VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_STATUS_CLICK;
        TrackingCommon.VIP_Collect_Daily,         //VIP_TRACKING_EVENT.COLLECT_DAILY;
        TrackingCommon.VIP_Collect_Hourly,        //VIP_TRACKING_EVENT.COLLECT_HOURLY;
        TrackingCommon.VIP_Collect_Purchase,      //VIP_TRACKING_EVENT.COLLECT_PURCHASE;
    };

    /// <summary>
    /// Clears the references, so later calls log nothing and never reach GetDataBlob.
    /// </summary>
    public void Dispose()
    {
        _analytics = null;
        _leanplum = null;
        _vipController = null;
    }

    /// <summary>
    /// valueAwarded only matters for the three COLLECT events, where it becomes the v parameter.
    /// All other events ignore it.
    /// </summary>
    public void ExecuteAnalyticsCall(VIP_TRACKING_EVENT eventType, decimal? valueAwarded = null)
    {
        CommonTrackingEvent trackingEvent = GetTrackingEvent(eventType);
        Dictionary<string, string> parameters = CreateTrackingParameters(eventType, valueAwarded);

        SendTrackingEvent(trackingEvent, parameters);
    }

    #region Helper Methods
    private CommonTrackingEvent GetTrackingEvent(VIP_TRACKING_EVENT eventType)
    {
        // UNKNOWN and anything ordered before it give null. Every later value is used as an array
        // index, so the array needs an entry for each of them or the lookup throws.
        if (eventType > VIP_TRACKING_EVENT.UNKNOWN)
        {
            return ConfigManager.Analytics.GetCommonTrackingEvent(_trackingEvents[(int)eventType]);
        }
        else
        {
            Trace.TraceError("EVENT TYPE DOESN'T EXIST, RETURNING NULL");
            return null;
        }
    }

    /// <summary>
    /// Logs to the analytics manager first and only then builds the merged dictionary for
    /// EventTriggered, so listeners only see events that logged without throwing. Any exception is
    /// traced with the event type and thrown again to the caller.
    /// </summary>
    private void SendTrackingEvent(CommonTrackingEvent trackingEvent, Dictionary<string, string> parameters)
    {
        if (_analytics != null)
        {
            try
            {
                // The status snapshot is rebuilt on each send, so it reflects the controller's
                // status at that moment.
                Dictionary<string, string> dataBlob = GetDataBlob();

                _analytics.LogEventWithParameters(trackingEvent, parameters, dataBlob);
                
                if (_leanPlumEnabled && EventTriggered != null)
                {
                    TrackingCommon id = trackingEvent.eventId;

                    // Empty keys and values are dropped, and data blob entries are added last, so
                    // on a key clash the blob value wins. Example: COLLECT_DAILY with 500 passes
                    // st2 DailyBonusReward, n chips_awarded, v 500 and the five c_ status values,
                    // while the empty st3 is left out.
                    Dictionary<string, string> combinedParameters = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> pair in parameters)
                    {
                        if (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                        {
                            combinedParameters[pair.Key] = pair.Value;
                        }
                    }

                    foreach (KeyValuePair<string, string> pair in dataBlob)
                    {
                        if (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                        {
                            combinedParameters[pair.Key] = pair.Value;
                        }
                    }

                    EventTriggered(id, combinedParameters);
                }
            }
            catch (System.Exception ex)
            {
                Trace.TraceWarning("EXCEPTION :: {0}", ex);
                Trace.TraceWarning("TRACKING :: > {0}", trackingEvent.eventType);
                throw ex;
            }
        }
    }

    /// <summary>
    /// All four keys are always present. An event a helper does not list gets an empty string for
    /// that key.
    /// </summary>
    private Dictionary<string, string> CreateTrackingParameters(VIP_TRACKING_EVENT vipEvent, decimal? valueAwarded = null)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>()
        {
            { "st2", CreateST2Value(vipEvent) },
            { "st3", CreateST3Value(vipEvent) },
            { "n",   CreateNValue(vipEvent) },
            { "v",   CreateVValue(vipEvent, valueAwarded) },
        };

        return parameters;
    }



    /// <summary>
    /// Groups events by the screen they come from. COLLECT events get their own reward names
    /// instead.
    /// </summary>
    private string CreateST2Value(VIP_TRACKING_EVENT vipEvent)
    {
        string result = string.Empty;
        switch (vipEvent)
        {
            case VIP_TRACKING_EVENT.BENEFITS_SHOWN:
            case VIP_TRACKING_EVENT.BENEFITS_CLOSED:
                result = "BenefitsMatrix_Blocker";
                break;
            case VIP_TRACKING_EVENT.COLLECT_DAILY:
                result = "DailyBonusReward";
                break;
            case VIP_TRACKING_EVENT.COLLECT_HOURLY:
                result = "HourlyBonusReward";
                break;
            case VIP_TRACKING_EVENT.COLLECT_PURCHASE:
                result = "PurchaseReward";
                break;
            case VIP_TRACKING_EVENT.HOW_TO_SHOWN:
            case VIP_TRACKING_EVENT.HOW_TO_CLOSED:
                result = "HowToEarn_Blocker";
                break;
            case VIP_TRACKING_EVENT.LEVEL_UP_SHOWN:
            case VIP_TRACKING_EVENT.LEVEL_UP_CLOSED:
            case VIP_TRACKING_EVENT.LEVEL_UP_STATUS_CLICK:
                result = "StatusUp_Blocker";
                break;
            case VIP_TRACKING_EVENT.MAINTAIN_SHOWN:
            case VIP_TRACKING_EVENT.MAINTAIN_CLOSED:
            case VIP_TRACKING_EVENT.MAINTAIN_STATUS_CLICK:
                result = "StatusMaintain_Blocker";
                break;
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_SHOWN:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_CLOSED:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_STATUS_CLICK:
                result = "PeriodEnd_Blocker";
                break;
            case VIP_TRACKING_EVENT.STATUS_SHOWN:
            case VIP_TRACKING_EVENT.STATUS_CLOSED:
            case VIP_TRACKING_EVENT.STATUS_HOW_TO_CLICK:
            case VIP_TRACKING_EVENT.STATUS_BENEFITS_CLICK:
                result = "StatusScreen_Blocker";
                break;
            case VIP_TRACKING_EVENT.UNKNOWN:
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Only the click events that lead to another screen get a label. Every other event returns
    /// empty.
    /// </summary>
    private string CreateST3Value(VIP_TRACKING_EVENT vipEvent)
    {
        string result = string.Empty;
        switch (vipEvent)
        {
            case VIP_TRACKING_EVENT.LEVEL_UP_STATUS_CLICK:
            case VIP_TRACKING_EVENT.MAINTAIN_STATUS_CLICK:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_STATUS_CLICK:
                result = "Learn More";
                break;
            case VIP_TRACKING_EVENT.STATUS_BENEFITS_CLICK:
                result = "VIP Benefits";
                break;
            case VIP_TRACKING_EVENT.STATUS_HOW_TO_CLICK:
                result = "How to Earn MVPs";
                break;
            case VIP_TRACKING_EVENT.UNKNOWN:
            case VIP_TRACKING_EVENT.STATUS_SHOWN:
            case VIP_TRACKING_EVENT.STATUS_CLOSED:
            case VIP_TRACKING_EVENT.COLLECT_DAILY:
            case VIP_TRACKING_EVENT.COLLECT_HOURLY:
            case VIP_TRACKING_EVENT.COLLECT_PURCHASE:
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Classifies the action as view, close or click, or as chips_awarded for the three COLLECT
    /// events.
    /// </summary>
    private string CreateNValue(VIP_TRACKING_EVENT vipEvent)
    {
        string result = string.Empty;
        switch (vipEvent)
        {
            case VIP_TRACKING_EVENT.STATUS_SHOWN:
            case VIP_TRACKING_EVENT.BENEFITS_SHOWN:
            case VIP_TRACKING_EVENT.HOW_TO_SHOWN:
            case VIP_TRACKING_EVENT.LEVEL_UP_SHOWN:
            case VIP_TRACKING_EVENT.MAINTAIN_SHOWN:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_SHOWN:
                result = "view";
                break;
            case VIP_TRACKING_EVENT.STATUS_CLOSED:
            case VIP_TRACKING_EVENT.BENEFITS_CLOSED:
            case VIP_TRACKING_EVENT.HOW_TO_CLOSED:
            case VIP_TRACKING_EVENT.LEVEL_UP_CLOSED:
            case VIP_TRACKING_EVENT.MAINTAIN_CLOSED:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_CLOSED:
                result = "close";
                break;
            case VIP_TRACKING_EVENT.STATUS_HOW_TO_CLICK:
            case VIP_TRACKING_EVENT.STATUS_BENEFITS_CLICK:
            case VIP_TRACKING_EVENT.LEVEL_UP_STATUS_CLICK:
            case VIP_TRACKING_EVENT.MAINTAIN_STATUS_CLICK:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_STATUS_CLICK:
                result = "click";
                break;
            case VIP_TRACKING_EVENT.COLLECT_DAILY:
            case VIP_TRACKING_EVENT.COLLECT_HOURLY:
            case VIP_TRACKING_EVENT.COLLECT_PURCHASE:
                result = "chips_awarded";
                break;
            case VIP_TRACKING_EVENT.UNKNOWN:
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Only COLLECT events carry a value: the awarded amount as text, or the literal VALUE NOT
    /// PASSED if the caller gave none.
    /// </summary>
    private string CreateVValue(VIP_TRACKING_EVENT vipEvent, decimal? valueAwarded = null)
    {
        string result = string.Empty;

        switch (vipEvent)
        {
            case VIP_TRACKING_EVENT.COLLECT_DAILY:
            case VIP_TRACKING_EVENT.COLLECT_HOURLY:
            case VIP_TRACKING_EVENT.COLLECT_PURCHASE:
                result = valueAwarded.HasValue ? string.Format("{0}", valueAwarded.Value) : "VALUE NOT PASSED";
                break;
            case VIP_TRACKING_EVENT.UNKNOWN:
            case VIP_TRACKING_EVENT.STATUS_SHOWN:
            case VIP_TRACKING_EVENT.STATUS_CLOSED:
            case VIP_TRACKING_EVENT.STATUS_HOW_TO_CLICK:
            case VIP_TRACKING_EVENT.STATUS_BENEFITS_CLICK:
            case VIP_TRACKING_EVENT.BENEFITS_SHOWN:
            case VIP_TRACKING_EVENT.BENEFITS_CLOSED:
            case VIP_TRACKING_EVENT.HOW_TO_SHOWN:
            case VIP_TRACKING_EVENT.HOW_TO_CLOSED:
            case VIP_TRACKING_EVENT.LEVEL_UP_SHOWN:
            case VIP_TRACKING_EVENT.LEVEL_UP_CLOSED:
            case VIP_TRACKING_EVENT.LEVEL_UP_STATUS_CLICK:
            case VIP_TRACKING_EVENT.MAINTAIN_SHOWN:
            case VIP_TRACKING_EVENT.MAINTAIN_CLOSED:
            case VIP_TRACKING_EVENT.MAINTAIN_STATUS_CLICK:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_SHOWN:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_CLOSED:
            case VIP_TRACKING_EVENT.PERIOD_END_MAINTAIN_STATUS_CLICK:
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Reads the controller's Status directly, so it needs a live controller and a non-null status.
    /// </summary>
    private Dictionary<string, string> GetDataBlob()
    {
        VIPStatus vipStatusResults = _vipController.Status;
        System.DateTime dateTime = System.DateTime.UtcNow;
        // Time left until EndTime, measured against UTC now. It is negative once EndTime has
        // passed.
        System.TimeSpan ts = (vipStatusResults.EndTime - dateTime);


        // c_vip_days_remaining holds the TimeSpan's full string form, such as 2.03:00:00 for two
        // days and three hours, not a whole number of days.
        Dictionary<string, string> dataBlob = new Dictionary<string, string>()
        {
                { "c_vip", string.Format("{0}", vipStatusResults.CurrentAmount) }, 
                { "c_vip_status", string.Format("{0}", vipStatusResults.Tier) }, 
                { "c_vip_days_remaining", string.Format("{0}", ts) }, 
                { "c_mvp_needed_to_maintain", string.Format("{0}", vipStatusResults.RetainAmount) }, 
                { "c_mvp_needed_to_tier_up", string.Format("{0}", vipStatusResults.TierUpAmount) }
        };

        return dataBlob;
    }
    #endregion
}
