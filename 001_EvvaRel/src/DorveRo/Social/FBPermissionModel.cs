/*
 * Holds one permission name paired with its status as a JSON-serializable model. The parameterless
 * constructor sets both to empty strings rather than null, and ToString prints each value on its
 * own tab-indented line.
 */
using UnityEngine;
using System.Net.NetworkInformation;
using DorveRo.Network;

namespace DorveRo.Social
{
    public class FBPermissionModel
    {
        private const string toStringFormatting = "\n\t{0},\n\t{1}\n";

        public FBPermissionModel()
        {
            permission = status = string.Empty;
        }

        public FBPermissionModel(string permission, string status)
        {
            this.permission = permission;
            this.status = status;
        }

        [Newtonsoft.Json.JsonProperty]
        public string permission { get; set; }
        
        [Newtonsoft.Json.JsonProperty]
        public string status { get; set; }

        public override string ToString()
        {
            return string.Format(toStringFormatting, permission, status);
        }
    }
}
