namespace DorveRo.Analytics
{
	/// <summary>
	/// Builds the business-intelligence form of a tracking event (the store's add-to-cart and
	/// open-store events). UniversalAnalyticsManager sends every event it logs to the BI stream
	/// (Kinesis) when that is on, so the BI form is the event itself.
	/// </summary>
	public static class BIEventTrigger
	{
		public static ITrackingEvent constructEvent(ITrackingEvent trackingEvent)
		{
			return trackingEvent;
		}
	}
}
