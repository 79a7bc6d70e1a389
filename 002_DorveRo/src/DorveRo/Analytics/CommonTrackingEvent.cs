namespace DorveRo.Analytics
{
	using System.Collections.Generic;

	/// <summary>
	/// One entry of the AnalyticsConfig event table: the tracking id, the name sent out, its
	/// category, the fixed sub-type fields and the vendors it goes to.
	/// </summary>
	public class CommonTrackingEvent : ITrackingEvent
	{
		public CommonTrackingEvent(TrackingCommon eventId, string eventName, TrackingEventTypes eventType, Dictionary<string, string> parameters, ThirdParty thirdPartyFlags)
		{
			this.eventId = eventId;
			this.eventName = eventName;
			this.eventType = eventType;
			this.parameters = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
			this.jsonParameters = new Dictionary<string, string>();
			this.thirdPartyFlags = thirdPartyFlags;
		}

		/// <summary>
		/// An event with no sub-type fields.
		/// </summary>
		public CommonTrackingEvent(TrackingCommon eventId, string eventName, TrackingEventTypes eventType, ThirdParty thirdPartyFlags)
			: this(eventId, eventName, eventType, null, thirdPartyFlags)
		{
		}

		#region PROPERTIES /////////////////////////////////////////////////////
		public TrackingCommon eventId { get; private set; }
		public string eventIdStr { get { return ((int)eventId).ToString(); } }
		public string eventName { get; private set; }
		public TrackingEventTypes eventType { get; private set; }
		public Dictionary<string, string> parameters { get; private set; }
		public Dictionary<string, string> jsonParameters { get; private set; }
		public ThirdParty thirdPartyFlags { get; private set; }
		public bool useAdjust { get { return (thirdPartyFlags & ThirdParty.ADJUST) == ThirdParty.ADJUST; } }
		public bool useKontagent { get { return (thirdPartyFlags & ThirdParty.KONTAGENT) == ThirdParty.KONTAGENT; } }
		public bool useOtherLevels { get { return (thirdPartyFlags & ThirdParty.OTHERLEVELS) == ThirdParty.OTHERLEVELS; } }
		#endregion PROPERTIES //////////////////////////////////////////////////

		/// <summary>
		/// A copy with its own parameter dictionaries, so a caller's changes stay off the table entry.
		/// </summary>
		public CommonTrackingEvent CreateCopy()
		{
			CommonTrackingEvent copy = new CommonTrackingEvent(eventId, eventName, eventType, parameters, thirdPartyFlags);
			copy.jsonParameters = new Dictionary<string, string>(jsonParameters);
			return copy;
		}
	}
}
