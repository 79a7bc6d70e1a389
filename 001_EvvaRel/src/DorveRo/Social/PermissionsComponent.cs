using System.Collections.Generic;
using System.Linq;
using DorveRo.Helpshift;
using Newtonsoft.Json.Linq;

namespace DorveRo.Social
{
    /// <summary>
    /// The permissions a Facebook user gave the app, read from the raw reply of /me/permissions
    /// ({"data":[{"permission":"email","status":"granted"}, ...]}).
    /// </summary>
    public class PermissionsComponent
    {
        private const string GrantedStatus = "granted";

        /// <summary>
        /// A reply that is not that JSON gives no permissions.
        /// </summary>
        public PermissionsComponent(string rawResult)
        {
            Permissions = new List<FBPermissionModel>();
            JToken data = null;
            try
            {
                data = string.IsNullOrEmpty(rawResult) ? null : JObject.Parse(rawResult)["data"];
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
            if (data is JArray)
            {
                foreach (JToken entry in data)
                {
                    Permissions.Add(new FBPermissionModel((string)entry["permission"], (string)entry["status"]));
                }
            }
        }

        public List<FBPermissionModel> Permissions { get; private set; }

        /// <summary>
        /// The granted permissions, comma separated, as support sees them.
        /// </summary>
        [IsHelpshiftMetaData]
        public string GrantedPermissions
        {
            get { return string.Join(",", Permissions.Where(p => p.status == GrantedStatus).Select(p => p.permission).ToArray()); }
        }
    }
}
