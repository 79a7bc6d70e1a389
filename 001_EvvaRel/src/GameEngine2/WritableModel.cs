/*
 * Stores values under string keys in one dictionary, with typed reads that fall back to a default
 * and in-place numeric increments; absent keys read as null.
 */
using System.Collections.Generic;

namespace GameEngine2
{
    public class WritableModel
    {
        public Dictionary<string, object> Data = new Dictionary<string, object>();

        public WritableModel () {}

        public void SetElement(string key, object value)
        {
            // Adds or replaces, so setting an existing key overwrites its value.
            Data[key] = value;
        }

        public void UnsetElement(string key)
        {
            if (Data.ContainsKey(key))
            {
                Data.Remove(key);
            }
        }

        public object GetElement(string key)
        {
            if (Data.ContainsKey(key))
            {
                return Data[key];
            }
            return null;
        }

        public void SetTypedElement<T>(string key, T element)
        {
            SetElement(key, element);
        }

        public T GetTypedElement<T>(string key, T def = default(T))
        {
			T val;
            object element = GetElement(key);
			// A stored value whose type is not T makes the cast throw; the default is returned
			// only when the key is absent or holds null.
			if (element != null && (T)element != null)
			{
				val = (T)element;
			}
			else
			{
				val = def;
			}
			return val;
        }

        public void ModifyInt(string key, int amount)
        {
            // Absent keys stay absent rather than being created at zero, and the stored value must
            // be a boxed int, so a long stored here throws on unboxing; stored 5 with amount 3
            // becomes 8.
            int val = 0;
            object element = GetElement(key);
            if (element != null)
            {
                val = (int)element;
                val += amount;
                SetElement(key, val);
            }
        }
        
        public void ModifyLong(string key, long amount)
        {
            long val = 0;
            object element = GetElement(key);
            if (element != null)
            {
                val = (long)element;
                val += amount;
                SetElement(key, val);
            }
        }

        public void ModifyFloat(string key, float amount)
        {
            float val = 0;
            object element = GetElement(key);
            if (element != null)
            {
                val = (float)element;
                val += amount;
                SetElement(key, val);
            }
        }


    }
}
