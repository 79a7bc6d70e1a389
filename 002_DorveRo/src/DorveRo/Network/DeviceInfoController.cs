/*
 * Sends the device's hardware and system details to the server, wrapped in an untyped Transaction.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network
{
    public class DeviceInfoController : ApiController
    {
        public DeviceInfoController(string path) : base(path)
        {
        }

        public Transaction PutDeviceInfo(string deviceName, int memorySizeMegabytes, string modelName,
            string operatingSystemName, string processorName)
        {
            var deviceInfo = new DeviceInfo
            {
                DeviceName = deviceName,
                MemorySizeMegabytes = memorySizeMegabytes,
                ModelName = modelName,
                OperatingSystemName = operatingSystemName,
                ProcessorName = processorName
            };
            // PUTs the DeviceInfo model to the base path itself; the memory size goes through
            // unchanged, in megabytes.
            var request = RequestBuilder.Put(GetPath(), deviceInfo);
            return new Transaction(request, null, true);
        }
    }
}
