using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorveRo.Network
{
    /// <summary>
    /// Reads and writes JSON as plain object trees: objects become Dictionary&lt;string, object&gt;,
    /// arrays List&lt;object&gt;, whole numbers long, other numbers double. Callers name the JSON
    /// library they were written against; every one of them is served by Newtonsoft.Json, so
    /// they all give the same tree.
    /// </summary>
    public static class JSONWrapper
    {
        /// <summary>
        /// The libraries callers name, under each spelling they use.
        /// </summary>
        public enum JSONLibrary
        {
            BestFit,
            JsonFx,
            JSON_FX = JsonFx,
            JSONFX = JsonFx,
            JsonFxDotNet = JsonFx,
            Newtonsoft,
            NEWTONSOFT = Newtonsoft,
            NewtonSoft = Newtonsoft,
            NewtonsoftJSON = Newtonsoft,
            NewtonsoftJson = Newtonsoft,
            JSONNet = Newtonsoft,
            JsonNet = Newtonsoft,
            Json_NET = Newtonsoft,
            JSONDotNet = Newtonsoft,
            MiniJSON,
            MiniJson = MiniJSON,
            MiniJSON_AOTSafe = MiniJSON,
            SimpleJSON,
            SIMPLEJSON = SimpleJSON,
            LitJson,
            Facebook,
            StadiumLightningJSONLibrary,
            THIRD_PARTY
        }

        /// <summary>
        /// Null for null or empty text; throws JsonReaderException on text that is not JSON.
        /// </summary>
        public static object Deserialize(string json, JSONLibrary library)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            return ToPlain(JsonConvert.DeserializeObject<JToken>(json, settings));
        }

        public static string Serialize(object value, JSONLibrary library)
        {
            return JsonConvert.SerializeObject(value);
        }

        private static object ToPlain(JToken token)
        {
            if (token == null)
            {
                return null;
            }
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    return token.Children().Select(ToPlain).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
