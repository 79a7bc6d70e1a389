/*
 * Registers a device-based user account by posting the device and advertising identifiers, and
 * returns a Transaction typed for the issued credentials.
 */
using DorveRo.Network.Models;
using System.Collections.Generic;

namespace DorveRo.Network.Controllers
{
    public class UsersController : ApiController
    {
        public UsersController(string path) : base(path)
        {
        }

        public Transaction<DeviceAccountCredentials> PostDeviceUser(string deviceId, string deviceAdId, DeviceProfile deviceProfile)
        {
            DeviceAccountId body = new DeviceAccountId()
            {
                DeviceId = deviceId,
                DeviceAdId = deviceAdId
            };

            // Profile data is sent as headers, which AuthenticationUtils fills into this fresh
            // dictionary, while the identifiers go in the body.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            AuthenticationUtils.AddDeviceProfileHeaders(deviceProfile, headers);

            RequestBuilder request = RequestBuilder.Post(GetPath("device"), body, headers);
            return new Transaction<DeviceAccountCredentials>(request, null);
        }
    }
}
