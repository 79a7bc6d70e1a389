/*
 * Defines the slots game's tracking events and measures how long each slots game session lasts.
 * The constructor fills a fixed event table and subscribes to EventManager's SubViewLoaded and
 * GameExit events. Loading a SlotsSubView starts the clock once per game, and a game exit clears
 * that flag and reports the elapsed milliseconds to both UniversalAnalyticsManager and
 * LeanplumManager. GetSlotsTrackingEvent hands out copies of table entries, or null for an id not
 * in the table.
 */
using System.Collections.Generic;
using DorveRo.Analytics;
using UnityEngine;
using System.Linq;
using EvvaRel.Framework;

public class SlotsAnalyticsConfig : AnalyticsConfig
{
    private List<SlotsTrackingEvent> events;

    public SlotsAnalyticsConfig()
    {
        // Slots_ReelWin and Slots_ReelWinProgressive share the name reel_win and differ only by
        // their st3 parameter.
        events = new List<SlotsTrackingEvent>
        {
            new SlotsTrackingEvent(TrackingSlots.Slots_BetMax, "betmax", TrackingEventTypes.CLICK, null, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_FreeSpin, "freespin", TrackingEventTypes.CLICK, new Dictionary<string, string>{ {"st3","Spin" } }, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_ReelWin, "reel_win", TrackingEventTypes.CLICK, null, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive, "reel_win", TrackingEventTypes.CLICK, new Dictionary<string, string>{ {"st3","ProgressiveJackpot" } }, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_SpinAuto, "auto", TrackingEventTypes.CLICK, new Dictionary<string, string>{ {"st3","Spin" } }, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_SpinAutoProgressive, "auto_prog", TrackingEventTypes.CLICK, new Dictionary<string, string>{ {"st3","Spin" } }, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_SpinAutoSelect, "auto_select", TrackingEventTypes.CLICK, new Dictionary<string, string>{ {"st3","Spin" } }, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_SpinManual, "manual", TrackingEventTypes.CLICK, new Dictionary<string, string>{ {"st3","Spin" } }, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_SpinManualProgreessive, "manual_prog", TrackingEventTypes.CLICK, new Dictionary<string, string>{ {"st3","Spin" } }, ThirdParty.FACEBOOK),
            new SlotsTrackingEvent(TrackingSlots.Slots_StopSpin, "stop_spin", TrackingEventTypes.CLICK, null, ThirdParty.FACEBOOK)

        };

        EventManager.SubViewLoaded += OnSubViewLoaded;
        EventManager.GameExit += OnGameExit;

	}

	public SlotsTrackingEvent GetSlotsTrackingEvent(TrackingSlots eventId)
	{
		if (this.events.Any(x => x.eventId == eventId))
		{
			// Find returns the first entry with the id, and a copy of it is returned, so the
			// caller gets a separate instance rather than the table entry itself.
			return this.events.Find(x => x.eventId == eventId ? true : false).CreateCopy();
		}
		else
		{
			return null;
		}
	}

    private float slotsStartTime = 0f;
    private bool inActiveGame = false;

    void OnSubViewLoaded(SubViewController subView)
    {
        // The flag stops later sub-view loads within the same game from restarting the clock.
        if(subView is SlotsSubView && !inActiveGame)
        {
            slotsStartTime = Time.realtimeSinceStartup;
            inActiveGame = true;
        }
    }

    void OnGameExit(string gameName)
    {
        inActiveGame = false;

        // The duration is the elapsed seconds times 1000, cut to an int: a 12.3456 s session gives
        // 12345, sent as a string under v here and as an int under duration below. If no
        // SlotsSubView has loaded since startup, slotsStartTime is still 0 and the value covers
        // the whole time since startup.
        Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(GetCommonTrackingEvent(TrackingCommon.Common_GameSession), new Dictionary<string, string> {
            { "st2", gameName },
            { "v", ((int)((Time.realtimeSinceStartup - slotsStartTime) * 1000f)).ToString() }
        });

        DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(
            DorveRo.Segmentation.LeanplumEventId.GameSession,
            new Dictionary<string,object>()
            {
                {"game", gameName},
                {"duration", (int)((Time.realtimeSinceStartup - slotsStartTime) * 1000f)}
            }
        );
    }
}
