/// <summary>
/// Three video zone kinds, with None as the zero value.
/// </summary>
public enum ADCVideoZoneType
{
	None,
	Interstitial,
	V4VC
}
