// Stands in for JsonSerializer.addPropertyOverride, a member of the Json.NET fork the project was
// built with that the served Newtonsoft.Json package lacks (GE2ComponentModel calls it). It renames,
// for one serializer, the JSON name a property of a type is read from and written to; renaming it
// back restores it. The renaming is done by a contract resolver that the serializer is given.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Serialization;

namespace Newtonsoft.Json
{
	public static class JsonSerializerOverrides
	{
		private static readonly ConditionalWeakTable<JsonSerializer, Dictionary<Type, Dictionary<string, string>>> renames =
			new ConditionalWeakTable<JsonSerializer, Dictionary<Type, Dictionary<string, string>>>();

		/// <summary>
		/// From now on the property of type whose JSON name is now propertyName is read from (and
		/// written as) jsonName; calling again with the two names swapped puts it back.
		/// </summary>
		public static void addPropertyOverride(this JsonSerializer serializer, Type type, string propertyName, string jsonName)
		{
			Dictionary<Type, Dictionary<string, string>> byType = renames.GetOrCreateValue(serializer);
			Dictionary<string, string> names;
			if (!byType.TryGetValue(type, out names))
				byType[type] = names = new Dictionary<string, string>();
			// names maps a property's own JSON name to the name it is renamed to.
			string original = propertyName;
			foreach (KeyValuePair<string, string> entry in names)
			{
				if (entry.Value == propertyName)
				{
					original = entry.Key;
					break;
				}
			}
			if (original == jsonName)
				names.Remove(original);
			else
				names[original] = jsonName;
			// A new resolver each time, so no contract built under the old names is reused.
			serializer.ContractResolver = new RenamingContractResolver(byType);
		}

		private class RenamingContractResolver : DefaultContractResolver
		{
			private readonly Dictionary<Type, Dictionary<string, string>> byType;

			public RenamingContractResolver(Dictionary<Type, Dictionary<string, string>> byType)
			{
				this.byType = byType;
			}

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
				foreach (KeyValuePair<Type, Dictionary<string, string>> entry in byType)
				{
					if (!entry.Key.IsAssignableFrom(type))
						continue;
					foreach (JsonProperty property in properties)
					{
						string renamed;
						if (entry.Value.TryGetValue(property.PropertyName, out renamed))
							property.PropertyName = renamed;
					}
				}
				return properties;
			}
		}
	}
}
