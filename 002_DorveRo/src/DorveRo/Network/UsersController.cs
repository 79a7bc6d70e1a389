/*
 * Builds the user account requests: registering a device user, which returns its credentials, and
 * attaching a Facebook user.
 */
using DorveRo.Network.Models;
using System.Collections.Generic;

namespace DorveRo.Network
{
    public class UsersController : ApiController
    {
        public UsersController(string path) : base(path)
        {
        }

        public Transaction<DeviceAccountCredentials> PostDeviceUser(string deviceId, string deviceAdId)
        {
            var request = new DeviceAccountId
            {
                DeviceId = deviceId,
                DeviceAdId = deviceAdId
            };
            var headers = new Dictionary<string, string>();
            // POSTs the IDs to base/device with an empty header map; the ad ID may be null when it
            // comes from GetDeviceAdId off Android.
            var uploadRequest = RequestBuilder.Post(GetPath("device"), request, headers);
            return new Transaction<DeviceAccountCredentials>(uploadRequest, null, false);
        }

        public Transaction PutFacebookUser(string facebookAccessToken)
        {
            // The raw token string itself is the PUT body sent to base/facebook.
            var uploadRequest = RequestBuilder.Put(GetPath("facebook"), facebookAccessToken);
            return new Transaction(uploadRequest, null, true);
        }
    }
}
