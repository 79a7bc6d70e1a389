/*
 * Keeps class values in a SortedDictionary from priority to a FIFO Queue, so Dequeue serves the
 * largest key first and, within one key, the oldest item first. Count is kept by hand beside the
 * dictionary, and each method that empties a key's queue also removes that key, so every queue
 * left in the dictionary holds at least one item. The int subclass adds threshold checks against
 * the largest key, and the GetItem lookups read by position without removing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PriorityQueue<TValue> : PriorityQueue<TValue, int> where TValue: class
{
	public PriorityQueue ():base()
    {
    }

    public bool ItemsExistWithHigherPriority(int priority)
    {
        if (Empty)
        {
            return false;
        }

        int highestPriority = -1;
        // SortedDictionary enumerates keys in ascending order, so after the loop highestPriority
        // holds the largest key; the -1 start never survives because Empty was ruled out.
        foreach (var pair in dict)
        {
            highestPriority = pair.Key;
        }

        return highestPriority > priority;
    }

    /// <summary>
    /// Takes the oldest item of the largest key only when that key is strictly greater than
    /// priority; with keys 2 and 5, a threshold of 5 returns null and 4 returns the oldest item at
    /// 5.
    /// </summary>
    public TValue DequeueIfAbovePriority(int priority)
    {
        if (Count > 0)
        {
            int highestPriority = -1;
            Queue<TValue> highestList = null;
            foreach (var pair in dict)
            {
                highestPriority = pair.Key;
                highestList = pair.Value;
            }
            if (highestPriority > priority && highestList != null)
            {
                if (highestList.Count == 1)
                {
                    dict.Remove(highestPriority);
                }
                Count--;
                return highestList.Dequeue();
            }
        }
        return null;
    }
}

public class PriorityQueue<TValue, TPriority> where TValue : class where TPriority : IComparable
{
    protected SortedDictionary<TPriority, Queue<TValue>> dict = new SortedDictionary<TPriority, Queue<TValue>>();

    public PriorityQueue()
    {
    }

    public int Count { get; protected set; }

    public bool Empty
    {
        get { return Count == 0; }
    }

    public void Enqueue(TValue val)
    {
        Enqueue(val, default(TPriority));
    }

    public void Enqueue(TValue val, TPriority pri)
    {
        Count++;
        Queue<TValue> queue = null;
        if (!dict.ContainsKey(pri))
        {
            queue = new Queue<TValue>();
            dict.Add(pri, queue);
        }
        else
        {
            queue = dict[pri];
        }
        queue.Enqueue(val);
    }

    /// <summary>
    /// Places value at the front of its priority's queue, so it is the next item dequeued at that
    /// priority.
    /// </summary>
    public void PushAtPriority(TPriority priority, TValue value)
    {
        Count++;
        if (dict.ContainsKey(priority))
        {
            // Queue cannot insert at the front, so the queue is copied to a list, value goes in at
            // index 0 and a new queue is built from it.
            List<TValue> items = dict[priority].ToList();
            items.Insert(0, value);
            dict[priority] = new Queue<TValue>(items);
        }
        else
        {
            Queue<TValue> queue = new Queue<TValue>();
            queue.Enqueue(value);
            dict.Add(priority, queue);
        }
    }

    public TValue Dequeue()
    {
        if (Count > 0)
        {
            Count--;
            TPriority highestPriority = default(TPriority);
            Queue<TValue> highestList = null;
            foreach (var pair in dict)
            {
                highestPriority = pair.Key;
                highestList = pair.Value;
            }
            if (highestList.Count == 1)
            {
                dict.Remove(highestPriority);
            }
            return highestList.Dequeue();
        }
        return null;
    }

    /// <summary>
    /// Drops every item stored at exactly this priority and returns how many there were, or 0 when
    /// the key is absent.
    /// </summary>
    public int DequeueWithPriority(TPriority priority)
    {
        int removedCount = 0;
        if (Count > 0 && dict.ContainsKey(priority))
        {
            removedCount = dict[priority].Count;
            Count -= dict[priority].Count;
            dict.Remove(priority);
        }
        return removedCount;
    }

    /// <summary>
    /// Removes only the first match, by Equals, in the lowest key that holds it; the loop breaks
    /// right after dict is changed, so the enumeration is never advanced past the change.
    /// </summary>
    public bool Remove(TValue removeValue)
    {
        bool removed = false;
        if (Count > 0)
        {
            foreach (var pair in dict)
            {
                List<TValue> items = pair.Value.ToList();
                if (items.Remove(removeValue))
                {
                    if (items.Count == 0)
                    {
                        dict.Remove(pair.Key);
                    }
                    else
                    {
                        dict[pair.Key] = new Queue<TValue>(items);
                    }
                    removed = true;
                    Count--;
                    break;
                }
            }
        }
        return removed;
    }

    /// <summary>
    /// Positions run across keys in ascending order, the reverse of Dequeue's order: with 1:[a,b]
    /// and 3:[c], position 2 skips two items (offset 2) and lands on index 0 of key 3, giving c.
    /// With NullIfOutOfBounds false, a negative position gives the first item of the lowest key and
    /// one past the end gives the last item of the largest key; otherwise both give null.
    /// </summary>
    public TValue GetItem(int position, bool NullIfOutOfBounds = true)
    {
        TValue item = null;
        int offset = 0;
        TValue lastItem = null;
        bool found = false;
        foreach (var pair in dict)
        {
            int queueCount = pair.Value.Count;
            if (queueCount > 0 && position < 0 && !NullIfOutOfBounds)
            {
                return pair.Value.First();
            }
            if (offset + queueCount <= position)
            {
                offset += queueCount;
            }
            else if (position >= 0 && offset + queueCount > position)
            {
                int index = position - offset;
                List<TValue> items = pair.Value.ToList();
                item = items[index];
                found = true;
                break;
            }
            lastItem = pair.Value.Last();
        }
        if (!NullIfOutOfBounds && !found)
        {
            item = lastItem;
        }
        return item;
    }

    /// <summary>
    /// Applies the same position rules within one key's queue; an absent key gives null whatever
    /// the flag, and offset stays 0 here.
    /// </summary>
    public TValue GetItemWithPriority(int position, TPriority priority, bool NullIfOutOfBounds = true)
    {
        TValue item = null;
        int offset = 0;
        if (!dict.ContainsKey(priority))
        {
            return null;
        }
        List<TValue> items = dict[priority].ToList();
        if (position < 0 && !NullIfOutOfBounds)
        {
            return items.First();
        }
        int count = items.Count;
        if (position >= 0 && offset + count > position)
        {
            item = items[position];
        }
        else
        {
            item = null;
        }
        if (!NullIfOutOfBounds && item == null)
        {
            item = items[items.Count - 1];
        }
        return item;
    }

    public void Clear()
    {
        dict.Clear();
        Count = 0;
    }
}
