/*
 * Nullable heartbeat interval and device-info flag stay null when absent instead of reading as
 * zero or false.
 */
namespace DorveRo.Network.Models
{
    public class StartupInfoBase
    {
        public StartupInfoBase() { }

        public string AccessToken { get; set; }

        public int? HeartbeatIntervalSeconds { get; set; }

        public bool? SendDeviceInfo { get; set; }
    }
}
