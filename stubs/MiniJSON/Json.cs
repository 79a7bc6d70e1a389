// Stands in for MiniJSON's Json class in its AOT-safe copy (namespace MiniJSON_AOTSafe), which
// MiniJsonExtensions calls. The JSON work is handed on to Newtonsoft.Json; values come back in
// MiniJSON's shapes (the project's own JSONWrapper builds them): Dictionary<string, object>,
// List<object>, string, long, double, bool, null.
using DorveRo.Network;
using Newtonsoft.Json;

namespace MiniJSON_AOTSafe
{
    public static class Json
    {
        /// <summary>Parses json; null when it is null or not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                return JSONWrapper.Deserialize(json, JSONWrapper.JSONLibrary.MiniJSON);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
