using System.Collections.Generic;

namespace DorveRo.Social
{
    /// <summary>
    /// Generic ternary search tree keyed by strings
    /// </summary>
    /// <typeparam name="T">The type of data to store in the tree</typeparam>
    public interface ITernarySearchTree<T>
    {
        /// <summary>
        /// The indexer returns an array, so one key can map to several values.
        /// </summary>
        T[] this[string key] { get; }
        bool Contains(string key);
        void Add(string key, T nodeValue);
        IEnumerable<string> GetPrefixMatches(string prefix);
        IEnumerable<T> PrefixSearch(string prefix);
    }
}
