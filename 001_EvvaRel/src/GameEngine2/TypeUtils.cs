using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameEngine2
{
	/// <summary>
	/// Finds a type by its full name in any assembly loaded in the program (Type.GetType alone
	/// sees only the calling assembly and mscorlib).
	/// </summary>
	public static class TypeUtils
	{
		public static Type GetType(string name)
		{
			Type type = Type.GetType(name);
			if (type != null)
			{
				return type;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(name);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>
		/// The dictionary's value for key as T; defaultValue when the key is missing or null.
		/// Numbers read from JSON arrive as long or double, so another type is converted to T.
		/// </summary>
		public static T DictionaryValueOrDefault<T>(string key, IDictionary<string, object> dictionary, T defaultValue)
		{
			object value;
			if (dictionary == null || !dictionary.TryGetValue(key, out value) || value == null)
			{
				return defaultValue;
			}
			if (value is T)
			{
				return (T)value;
			}
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
	}
}
