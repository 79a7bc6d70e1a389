/*
 * Lets a Dictionary survive Unity serialization: before saving, its entries are copied into two
 * parallel serialized lists, and after loading they are re-added by matching index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	[SerializeField]
	private List<TKey> keys = new List<TKey>();  
	[SerializeField]
	private List<TValue> values = new List<TValue>();
	
	public void OnBeforeSerialize()
	{
		keys.Clear();
		values.Clear();
		foreach (KeyValuePair<TKey, TValue> item in this)
		{
			keys.Add(item.Key);
			values.Add(item.Value);
		}
	}
	
	public void OnAfterDeserialize()
	{
		this.Clear();
		// If the counts differ, the lists cannot be paired by index, so loading stops with an
		// exception; a duplicate key also makes Add throw.
		if (keys.Count != values.Count)
			throw new System.Exception(
                string.Format("there are {0} keys and {1} values after deserialization. "+
              "Make sure that both key and value types are serializable.", keys.Count, values.Count)
            );
		for (int i = 0; i < keys.Count; i++)
			this.Add(keys[i], values[i]);
	}
}
