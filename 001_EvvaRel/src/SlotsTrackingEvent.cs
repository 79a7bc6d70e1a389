/*
 * Holds one analytics event: its id, name, type, string parameters and the third-party services it
 * goes to. The constructor fills in defaults and splits the flag set into one boolean per service.
 */
using DorveRo.Social;
using System.Collections.Generic;
using DorveRo.Analytics;

public class SlotsTrackingEvent : ITrackingEvent
{
    public TrackingSlots eventId { get; private set; }
    public string eventIdStr { get { return eventId.ToString(); } }
    public string eventName { get; private set; }
    public TrackingEventTypes eventType { get; private set; }

    public Dictionary<string, string> parameters { get; private set; }
    public Dictionary<string, string> jsonParameters { get; private set; }

    public ThirdParty thirdPartyFlags { get; private set; }

    public bool useAdjust { get; private set; }
    public bool useKontagent { get; private set; }
    public bool useOtherLevels { get; private set; }

    public SlotsTrackingEvent(TrackingSlots id, string name, TrackingEventTypes type = TrackingEventTypes.Misc, Dictionary<string, string> parameters = null, ThirdParty flags = ThirdParty.Kontagent)
    {
        eventId = id;
        eventName = name;
        eventType = type;

        // A dictionary that is passed in is used as given, not copied, so the "st1" entry below
        // lands in the caller's own dictionary.
        this.parameters = (parameters == null) ? new Dictionary<string, string>() : parameters;

        // A "st1" that the caller supplies is kept, and Misc events get no type entry.
        if (type != TrackingEventTypes.Misc && !this.parameters.ContainsKey("st1"))
        {
            this.parameters.Add("st1", type.ToString());
        }

        jsonParameters = new Dictionary<string, string>();

        thirdPartyFlags = flags;

        // Each flag is tested on its own, so the default Kontagent flag alone sets only
        // useKontagent.
        useAdjust = (flags & ThirdParty.AdjustEvent) == ThirdParty.AdjustEvent;
        useKontagent = (flags & ThirdParty.Kontagent) == ThirdParty.Kontagent;
        useOtherLevels = (flags & ThirdParty.OtherLevels) == ThirdParty.OtherLevels;
    }

    public SlotsTrackingEvent(TrackingSlots id, string name, TrackingEventTypes type, ThirdParty flags) : this(id, name, type, null, flags)
    {
    }

    public SlotsTrackingEvent CreateCopy()
    {
        // The copy gets its own parameter dictionary, but jsonParameters is not carried over and
        // starts empty.
        return new SlotsTrackingEvent(eventId, eventName, eventType, new Dictionary<string, string>(parameters), thirdPartyFlags);
    }
}
