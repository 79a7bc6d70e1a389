/*
 * Holds an id and password pair, both strings that stay null until set.
 */
namespace DorveRo.Network.Models
{
    public class DeviceAccountCredentials
    {
        public DeviceAccountCredentials() { }

        public string Id { get; set; }

        public string Password { get; set; }
    }
}
