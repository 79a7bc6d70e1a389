/// <summary>
/// Distinguishes a first connection from a later reconnect.
/// </summary>
public enum ConnectionType
{
	Initial,
	Reconnect,
	/// <summary>The first connect of a session, which may change the device id the server knows.</summary>
	ChangesDeviceId,
	/// <summary>A reconnect that refreshes the player's slots info.</summary>
	UpdateSlotsUserInfo
}
