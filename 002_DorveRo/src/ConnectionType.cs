/// <summary>
/// Distinguishes a first connection from a later reconnect.
/// </summary>
public enum ConnectionType
{
	Initial,
	Reconnect
}
