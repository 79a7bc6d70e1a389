using System;

/// <summary>
/// Developer switches that pick the game server SlotsNetworkConfig talks to. Setting
/// GAME_SERVER_URL (environment) turns on the local server on device and desktop; the rest
/// stay off, so production is the default.
/// </summary>
public static class LocalNetworkConfig
{
	public static bool FORCE_PROD = false;
	public static bool FORCE_STAGE = false;
	public static bool FORCE_QA = false;
	public static bool FORCE_LOCAL = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"));
	public static bool FORCE_DEVICE_LOCAL = FORCE_LOCAL;
}
