/*
 * Describes one analytics event: its id string, name, type, plain and JSON parameter maps, a
 * ThirdParty destination mask, and one boolean per destination.
 */
namespace DorveRo.Analytics
{
	using System.Collections.Generic;

	public interface ITrackingEvent
	{		
		#region PROPERTIES /////////////////////////////////////////////////////
		string eventIdStr { get; }
		string eventName { get; }
		TrackingEventTypes eventType { get; }
		Dictionary<string, string> parameters { get; }
		Dictionary<string, string> jsonParameters { get; }
		ThirdParty thirdPartyFlags { get; }
		bool useAdjust { get; }
		bool useKontagent { get; }
		bool useOtherLevels { get; }
		#endregion PROPERTIES //////////////////////////////////////////////////
	}
}
