using System;
using System.Collections.Generic;

/// <summary>
/// List&lt;T&gt;.RemoveAll for linked lists (CardSliderView drops its destroyed cards with it).
/// </summary>
public static class LinkedListExtensions
{
	/// <summary>Removes every element that match accepts; returns how many were removed.</summary>
	public static int RemoveAll<T>(this LinkedList<T> list, Predicate<T> match)
	{
		int removed = 0;
		LinkedListNode<T> node = list.First;
		while (node != null)
		{
			LinkedListNode<T> next = node.Next;
			if (match(node.Value))
			{
				list.Remove(node);
				removed++;
			}
			node = next;
		}
		return removed;
	}
}
