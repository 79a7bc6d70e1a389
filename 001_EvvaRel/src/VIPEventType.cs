/*
 * Wraps a VIPEventEnum parsed from a string. Matching ignores case because the input is
 * lower-cased before lookup, so RetainThreshold in any casing maps to RetainThreshold. Unknown
 * strings and the parameterless constructor give UNASSIGNED, while a null string throws on
 * ToLowerInvariant.
 */
using System.Collections.Generic;

public class VIPEventType
{       
	public VIPEventType()
	{
		EventType = VIPEventEnum.UNASSIGNED;
	}

	public VIPEventType(string eventType)
	{
		EventType = GetEventTypeFromString(eventType);
	}
	
    private VIPEventEnum GetEventTypeFromString(string eventType)
    {
        string name = eventType.ToLowerInvariant();
        VIPEventEnum vipEvent;
        if (_enumMapping.TryGetValue(name, out vipEvent))
        {
            return vipEvent;
        }

        return VIPEventEnum.UNASSIGNED;
    }

    private static Dictionary<string, VIPEventEnum> _enumMapping = new Dictionary<string, VIPEventEnum>()
    {
		{"up", VIPEventEnum.Up}, 
		{"down", VIPEventEnum.Down}, 
		{"retainthreshold", VIPEventEnum.RetainThreshold}, 
		{"retainendofstatus", VIPEventEnum.RetainEndOfStatus},
		{"nochange", VIPEventEnum.NoChange}
    };
	
    public VIPEventEnum EventType
    {
        get;
        protected set;
    }

}
