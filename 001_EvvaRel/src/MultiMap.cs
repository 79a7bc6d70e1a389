using System.Collections.Generic;

/// <summary>
/// A map from each key to a list of values. The key and value lists it hands out are copies,
/// so a caller may remove entries while walking them.
/// </summary>
public class MultiMap<TKey, TValue>
{
	private readonly Dictionary<TKey, List<TValue>> map = new Dictionary<TKey, List<TValue>>();

	public void Add(TKey key, TValue value)
	{
		List<TValue> values;
		if (!map.TryGetValue(key, out values))
		{
			values = new List<TValue>();
			map[key] = values;
		}
		values.Add(value);
	}

	/// <summary>
	/// Removes one value under the key; a key left with no values is removed too.
	/// </summary>
	public bool Remove(TKey key, TValue value)
	{
		List<TValue> values;
		if (!map.TryGetValue(key, out values) || !values.Remove(value))
		{
			return false;
		}
		if (values.Count == 0)
		{
			map.Remove(key);
		}
		return true;
	}

	public List<TKey> GetKeyList()
	{
		return new List<TKey>(map.Keys);
	}

	/// <summary>
	/// The values under the key, an empty list for a key that has none.
	/// </summary>
	public List<TValue> GetValueList(TKey key)
	{
		List<TValue> values;
		return map.TryGetValue(key, out values) ? new List<TValue>(values) : new List<TValue>();
	}
}
