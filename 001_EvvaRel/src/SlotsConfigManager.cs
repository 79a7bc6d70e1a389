/// <summary>
/// Logs the choice, then hands slots game, network and analytics configs to the base Initialize.
/// </summary>
public class SlotsConfigManager : ConfigManager
{
    protected override void Initialize()
    {
        System.Diagnostics.Trace.TraceInformation("ConfigManager: Using SLOTS Configuration");

        Initialize(new SlotsConfig(), new SlotsNetworkConfig(), new SlotsAnalyticsConfig());
    }
}
