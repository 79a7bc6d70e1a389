/*
 * Merges two string dictionaries into a new one: all lhs entries are copied, then rhs entries are
 * added only for keys lhs lacks, so lhs wins on conflicts.
 */
using System.Collections.Generic;

namespace DorveRo.Network
{
	public static class HashtableExtensions
	{
		public static IDictionary<string, string> SupplementedBy(this IDictionary<string, string> lhs, IDictionary<string, string> rhs)
		{
			var result = new Dictionary<string, string>();
			foreach (var kvp in lhs)
			{
				result.Add(kvp.Key, kvp.Value);
			}
			foreach (var kvp in rhs)
			{
				if (!result.ContainsKey(kvp.Key))
				{
					result.Add(kvp.Key, kvp.Value);
				}
			}
			return result;
		}
	}
}
