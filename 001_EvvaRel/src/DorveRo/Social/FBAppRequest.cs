/*
 * Turns one parsed JSON request object into flat, non-null fields. Node and Read replace any
 * missing or wrongly typed level with an empty dictionary or an empty string, so the constructor
 * can chain lookups without null checks. Numbers and times that fail to parse fall back to 0 and
 * the default DateTime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace DorveRo.Social
{
    /// <summary>
    /// One app request as the Graph API lists it (/me/apprequests): id, message, from and to
    /// (id and name), created_time, and the game's data field read as FBRequestData (null when it
    /// is missing or not that JSON).
    /// </summary>
    internal class FBAppRequest : IFBAppRequest
    {
        public FBAppRequest(Dictionary<string, object> request)
        {
            // A null argument is treated as an empty object, leaving every string empty and every
            // number 0.
            request = request ?? new Dictionary<string, object>();
            RequestId = Read(request, "id");
            Message = Read(request, "message");

            long id;
            Dictionary<string, object> from = Node(request, "from");
            // TryParse always assigns its out value, 0 on failure, so reusing id for the to field
            // cannot carry the from id over.
            long.TryParse(Read(from, "id"), out id);
            FromId = id;
            FromName = Read(from, "name");

            Dictionary<string, object> to = Node(request, "to");
            long.TryParse(Read(to, "id"), out id);
            ToId = id;
            ToName = Read(to, "name");

            DateTime created;
            // A time with an offset is converted to UTC. Text that fails to parse leaves
            // DateTime.MinValue.
            DateTime.TryParse(Read(request, "created_time"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out created);
            RequestDateTime = created;

            try
            {
                string data = Read(request, "data");
                RequestData = string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<FBRequestData>(data);
            }
            catch (JsonException)
            {
                RequestData = null;
            }
        }

        public string RequestId { get; private set; }
        public string Message { get; private set; }
        public long FromId { get; private set; }
        public string FromName { get; private set; }
        public long ToId { get; private set; }
        public string ToName { get; private set; }
        public DateTime RequestDateTime { get; private set; }
        public FBRequestData RequestData { get; private set; }

        private static Dictionary<string, object> Node(Dictionary<string, object> request, string key)
        {
            object node;
            // A value that is not a string-keyed dictionary, such as a bare string, counts as
            // missing and yields an empty dictionary.
            return request.TryGetValue(key, out node) && node is Dictionary<string, object> ? (Dictionary<string, object>)node : new Dictionary<string, object>();
        }

        private static string Read(Dictionary<string, object> node, string key)
        {
            object value;
            return node.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }
    }
}
