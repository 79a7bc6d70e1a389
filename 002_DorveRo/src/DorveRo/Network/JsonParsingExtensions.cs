using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DorveRo.Network
{
    /// <summary>
    /// Reads values out of parsed JSON: the plain trees JSONWrapper and the other parsers give
    /// (dictionaries, lists or arrays, numbers, strings, booleans) and Json.NET tokens alike.
    /// The Get methods read one field of an object: a missing field throws KeyNotFoundException,
    /// except in the OrDefault and Nullable forms and GetObjectDictionary, which give the default
    /// or null. Numbers convert with the invariant culture.
    /// </summary>
    public static class JsonParsingExtensions
    {
        public static int GetInt(this IDictionary<string, object> obj, string key)
        {
            return obj[key].AsInt();
        }

        public static long GetLong(this IDictionary<string, object> obj, string key)
        {
            return obj[key].AsLong();
        }

        public static decimal GetDecimal(this IDictionary<string, object> obj, string key)
        {
            return obj[key].AsDecimal();
        }

        public static float GetFloat(this IDictionary<string, object> obj, string key)
        {
            return (float)obj[key].AsDouble();
        }

        public static bool GetBool(this IDictionary<string, object> obj, string key)
        {
            return Convert.ToBoolean(Unwrap(obj[key]), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// False when the field is missing or null.
        /// </summary>
        public static bool GetBoolOrDefault(this IDictionary<string, object> obj, string key)
        {
            object value;
            return obj.TryGetValue(key, out value) && Unwrap(value) != null && Convert.ToBoolean(Unwrap(value), CultureInfo.InvariantCulture);
        }

        public static string GetString(this IDictionary<string, object> obj, string key)
        {
            return obj[key].AsString();
        }

        /// <summary>
        /// Null when the field is missing or null.
        /// </summary>
        public static string GetNullableString(this IDictionary<string, object> obj, string key)
        {
            object value;
            return obj.TryGetValue(key, out value) ? value.AsString() : null;
        }

        /// <summary>
        /// ISO 8601 text; a time without zone counts as UTC.
        /// </summary>
        public static DateTime GetDateTime(this IDictionary<string, object> obj, string key)
        {
            object value = Unwrap(obj[key]);
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            return DateTime.Parse(value.AsString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// Null when the field is missing, null or empty.
        /// </summary>
        public static DateTime? GetNullableDateTime(this IDictionary<string, object> obj, string key)
        {
            object value;
            if (!obj.TryGetValue(key, out value) || string.IsNullOrEmpty(value.AsString()))
            {
                return null;
            }
            return obj.GetDateTime(key);
        }

        /// <summary>
        /// The field's items; null when the field is missing or null (callers test an optional field so).
        /// </summary>
        public static IEnumerable<object> GetEnumerable(this IDictionary<string, object> obj, string key)
        {
            object value;
            return obj.TryGetValue(key, out value) ? value.AsEnumerable() : null;
        }

        public static List<object> GetList(this IDictionary<string, object> obj, string key)
        {
            return obj[key].AsEnumerable().ToList();
        }

        /// <summary>
        /// Null when the field is missing or is not an object.
        /// </summary>
        public static IDictionary<string, object> GetObjectDictionary(this IDictionary<string, object> obj, string key)
        {
            object value;
            return obj != null && obj.TryGetValue(key, out value) ? value.AsObjectDictionary() : null;
        }

        /// <summary>
        /// The enum member named by the text (any case) or numbered by the number.
        /// </summary>
        public static T GetEnum<T>(this IDictionary<string, object> obj, string key) where T : struct
        {
            object value = Unwrap(obj[key]);
            if (value is string)
            {
                return (T)Enum.Parse(typeof(T), (string)value, true);
            }
            return (T)Enum.ToObject(typeof(T), value.AsLong());
        }

        /// <summary>
        /// default(T) when the field is missing or names no member.
        /// </summary>
        public static T GetEnumOrDefault<T>(this IDictionary<string, object> obj, string key) where T : struct
        {
            object value;
            if (!obj.TryGetValue(key, out value) || Unwrap(value) == null)
            {
                return default(T);
            }
            try
            {
                T parsed = obj.GetEnum<T>(key);
                return Enum.IsDefined(typeof(T), parsed) ? parsed : default(T);
            }
            catch (ArgumentException)
            {
                return default(T);
            }
        }

        public static int AsInt(this object value)
        {
            return Convert.ToInt32(Unwrap(value), CultureInfo.InvariantCulture);
        }

        public static long AsLong(this object value)
        {
            return Convert.ToInt64(Unwrap(value), CultureInfo.InvariantCulture);
        }

        public static decimal AsDecimal(this object value)
        {
            return Convert.ToDecimal(Unwrap(value), CultureInfo.InvariantCulture);
        }

        public static double AsDouble(this object value)
        {
            return Convert.ToDouble(Unwrap(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null for null; numbers are written with the invariant culture.
        /// </summary>
        public static string AsString(this object value)
        {
            value = Unwrap(value);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The items of a list, array or Json.NET array; null for null.
        /// </summary>
        public static IEnumerable<object> AsEnumerable(this object value)
        {
            if (value == null)
            {
                return null;
            }
            JArray array = value as JArray;
            if (array != null)
            {
                return array.Select(token => (object)token).ToList();
            }
            return ((IEnumerable)value).Cast<object>();
        }

        /// <summary>
        /// The items of a list, array or Json.NET array as a list; null for null.
        /// </summary>
        public static IList<object> AsList(this object value)
        {
            IEnumerable<object> items = value.AsEnumerable();
            return items == null ? null : items.ToList();
        }

        /// <summary>
        /// Null when the value is not an object.
        /// </summary>
        public static IDictionary<string, object> AsObjectDictionary(this object value)
        {
            JObject jsonObject = value as JObject;
            if (jsonObject != null)
            {
                return jsonObject.Properties().ToDictionary(property => property.Name, property => (object)property.Value);
            }
            return value as IDictionary<string, object>;
        }

        /// <summary>
        /// The plain value inside a Json.NET token; anything else as it is.
        /// </summary>
        private static object Unwrap(object value)
        {
            JValue token = value as JValue;
            return token != null ? token.Value : value;
        }
    }
}
