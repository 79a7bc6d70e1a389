// Stands in for SimpleJSON (JSON.Parse and JSONNode), which NotificationManager reads a push
// notification's payload with. The parsing is handed on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return new JSONNode(JToken.Parse(json));
        }
    }

    public class JSONNode
    {
        private readonly JToken _token;

        public JSONNode(JToken token)
        {
            _token = token;
        }

        /// <summary>The member named key; a node holding nothing when there is none.</summary>
        public JSONNode this[string key]
        {
            get
            {
                JObject obj = _token as JObject;
                return new JSONNode(obj != null ? obj[key] : null);
            }
        }

        /// <summary>The node's text: a string's value, other values as JSON text, null when absent.</summary>
        public string Value
        {
            get
            {
                if (_token == null || _token.Type == JTokenType.Null)
                    return null;
                return _token.Type == JTokenType.String ? (string)_token : _token.ToString(Newtonsoft.Json.Formatting.None);
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
