/*
 * Describes a device by name, model, operating system and processor, plus memory as a whole number
 * of megabytes.
 */
namespace DorveRo.Network.Models
{
    public class DeviceInfo
    {
        public DeviceInfo() { }

        public string DeviceName { get; set; }

        public int MemorySizeMegabytes { get; set; }

        public string ModelName { get; set; }

        public string OperatingSystemName { get; set; }

        public string ProcessorName { get; set; }
    }
}
