/*
 * Holds two device identifier strings: an ad id and a device id.
 */
namespace DorveRo.Network.Models
{
    public class DeviceAccountId
    {
        public DeviceAccountId() { }

        public string DeviceAdId { get; set; }

        public string DeviceId { get; set; }
    }
}
