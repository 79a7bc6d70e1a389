using System.Collections.Generic;

namespace DorveRo.Social
{
    /// <summary>
    /// A ternary search tree from string keys to values: each node holds one character, with
    /// smaller, equal (next character) and larger branches. A key may hold several values, and
    /// prefix searches walk the subtree under the prefix. Keys compare by ordinal character.
    /// </summary>
    public class TernaryTreeSearch<T> : ITernarySearchTree<T>
    {
        private class Node
        {
            public char Character;
            public Node Lower;
            public Node Equal;
            public Node Higher;
            public List<T> Values;
        }

        private Node root;

        /// <summary>
        /// The values stored under exactly this key; empty when there are none.
        /// </summary>
        public T[] this[string key]
        {
            get
            {
                Node node = Find(key);
                return node != null && node.Values != null ? node.Values.ToArray() : new T[0];
            }
        }

        public bool Contains(string key)
        {
            Node node = Find(key);
            return node != null && node.Values != null;
        }

        /// <summary>
        /// An empty or null key is not stored.
        /// </summary>
        public void Add(string key, T nodeValue)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            if (root == null)
            {
                root = new Node { Character = key[0] };
            }
            Node node = root;
            int i = 0;
            while (true)
            {
                char c = key[i];
                if (c < node.Character)
                {
                    node = node.Lower ?? (node.Lower = new Node { Character = c });
                }
                else if (c > node.Character)
                {
                    node = node.Higher ?? (node.Higher = new Node { Character = c });
                }
                else if (i + 1 < key.Length)
                {
                    i++;
                    node = node.Equal ?? (node.Equal = new Node { Character = key[i] });
                }
                else
                {
                    if (node.Values == null)
                    {
                        node.Values = new List<T>();
                    }
                    node.Values.Add(nodeValue);
                    return;
                }
            }
        }

        /// <summary>
        /// Every stored key that starts with prefix, the prefix itself included, in key order.
        /// </summary>
        public IEnumerable<string> GetPrefixMatches(string prefix)
        {
            List<string> keys = new List<string>();
            Node node = Find(prefix);
            if (node != null)
            {
                if (node.Values != null)
                {
                    keys.Add(prefix);
                }
                Collect(node.Equal, prefix, keys, null);
            }
            return keys;
        }

        /// <summary>
        /// The values of every key that starts with prefix.
        /// </summary>
        public IEnumerable<T> PrefixSearch(string prefix)
        {
            List<T> values = new List<T>();
            Node node = Find(prefix);
            if (node != null)
            {
                if (node.Values != null)
                {
                    values.AddRange(node.Values);
                }
                Collect(node.Equal, prefix, null, values);
            }
            return values;
        }

        private Node Find(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            Node node = root;
            int i = 0;
            while (node != null)
            {
                char c = key[i];
                if (c < node.Character)
                {
                    node = node.Lower;
                }
                else if (c > node.Character)
                {
                    node = node.Higher;
                }
                else if (i + 1 < key.Length)
                {
                    i++;
                    node = node.Equal;
                }
                else
                {
                    return node;
                }
            }
            return null;
        }

        private static void Collect(Node node, string prefix, List<string> keys, List<T> values)
        {
            if (node == null)
            {
                return;
            }
            Collect(node.Lower, prefix, keys, values);
            string key = prefix + node.Character;
            if (node.Values != null)
            {
                if (keys != null)
                {
                    keys.Add(key);
                }
                if (values != null)
                {
                    values.AddRange(node.Values);
                }
            }
            Collect(node.Equal, key, keys, values);
            Collect(node.Higher, prefix, keys, values);
        }
    }
}
