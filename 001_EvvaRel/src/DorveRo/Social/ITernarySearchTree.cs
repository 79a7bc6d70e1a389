/*
 * String-keyed ternary search tree contract supporting lookup, membership, insertion and prefix
 * search over keys and values.
 */
using System.Collections.Generic;

namespace DorveRo.Social
{
	public interface ITernarySearchTree<T>
	{
		T[] this[string key]{ get; }
		bool Contains(string key);
		void Add(string key, T nodeValue);
		IEnumerable<string> GetPrefixMatches(string prefix);
		IEnumerable<T> PrefixSearch(string prefix);
	}
}
