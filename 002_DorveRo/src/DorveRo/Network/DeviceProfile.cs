namespace DorveRo.Network
{
    /// <summary>
    /// What the client says about itself on each request: AuthenticationUtils.AddDeviceProfileHeaders
    /// turns it into the client version, device id, ad id, platform and store headers.
    /// </summary>
    public class DeviceProfile
    {
        public DeviceProfile(string clientVersion, string deviceId, string deviceAdId, PlatformType platformType, StoreType storeType)
        {
            ClientVersion = clientVersion;
            DeviceId = deviceId;
            DeviceAdId = deviceAdId;
            PlatformType = platformType;
            StoreType = storeType;
        }

        public string ClientVersion { get; private set; }

        public string DeviceId { get; private set; }

        /// <summary>
        /// Null or empty when the platform gives no advertising id; the header is then omitted.
        /// </summary>
        public string DeviceAdId { get; private set; }

        public PlatformType PlatformType { get; private set; }

        public StoreType StoreType { get; private set; }
    }
}
