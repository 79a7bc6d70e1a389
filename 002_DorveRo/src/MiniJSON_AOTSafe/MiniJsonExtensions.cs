/*
 * Extension methods that pass their work to Json.Serialize and Json.Deserialize, so dictionaries
 * and lists gain a toJson call and strings gain typed parsing into a list, dictionary or
 * Hashtable.
 */
using System.Collections.Generic;

namespace MiniJSON_AOTSafe
{
    public static class MiniJsonExtensions
    {
        public static string toJson( this Dictionary<string,object> obj )
        {
            return Json.Serialize( obj );
        }

        public static string toJson( this List<Dictionary<string,object>> obj )
        {
            return Json.Serialize( obj );
        }

        public static string toJson( this List<object> obj )
        {
            return Json.Serialize( obj );
        }

        /// <summary>
        /// The direct cast throws InvalidCastException when the parsed top level is not a
        /// List&lt;object&gt;; a null result passes through as null.
        /// </summary>
        public static List<object> listFromJson( this string json )
        {
            return (List<object>)Json.Deserialize( json );
        }

        /// <summary>
        /// Same cast rule as listFromJson, but for a Dictionary&lt;string,object&gt; at the top
        /// level.
        /// </summary>
        public static Dictionary<string,object> dictionaryFromJson( this string json )
        {
            return (Dictionary<string,object>)Json.Deserialize( json );
        }

        /// <summary>
        /// Builds on dictionaryFromJson, so its cast rules apply here as well.
        /// </summary>
        public static System.Collections.Hashtable hashtableFromJson( this string json )
        {
            var dict = json.dictionaryFromJson();
            // The null check matters because the Hashtable constructor throws
            // ArgumentNullException on a null dictionary; otherwise entries are copied into a new
            // Hashtable.
            return dict == null ? null : new System.Collections.Hashtable( dict );
        }
    }
}
