/*
 * Holds a reel's symbol indices as a linked list and reads them back one at a time, moving
 * backwards from a pointer and wrapping from the head to the tail. Result symbols can be appended
 * at the tail and later removed by Reset, so the base strip stays the same between spins. Callers
 * aim the pointer either relative to the tail with SetPointerLast or at a random node picked out
 * earlier by SetSingles. ReelStripContainerByIndex builds a list of strips from a dictionary and
 * finds them by name.
 */
using DorveRo.Network;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace EvvaRel.Framework
{
    public class ReelStrip
    {
        public string name = string.Empty;
        private LinkedList<int> StripData = null;
        private List<LinkedListNode<int>> DisplayingSymbolsNodes = null;
        private LinkedListNode<int> StripDataPointer = null;
        private Random randomGen = new Random(Guid.NewGuid().GetHashCode());
        /// <summary>
        /// Nodes collected by SetSingles; these are the only starting points SetPointerRandom can
        /// choose.
        /// </summary>
        private List<LinkedListNode<int>> Singles=null;
        public ReelStrip(IEnumerable<int> indices, string key = "")
        {
            StripData = new LinkedList<int>(indices);
            name = key;
            Init();
        }
        public ReelStrip(IDictionary<string, object> obdict)
        {
            name = obdict.GetString("Name");
            StripData = new LinkedList<int>();
            foreach (var x in obdict.GetList("Symbols"))
            {
                StripData.AddLast(x.AsInt());
            }
            Init();
        }
        public ReelStrip(IList<object> oblist)
        {
            StripData = new LinkedList<int>();
            foreach (var x in oblist)
            {
                StripData.AddLast(x.AsInt());
            }
            Init();
        }
        private void Init()
        {
            DisplayingSymbolsNodes = new List<LinkedListNode<int>>();
            Singles = new List<LinkedListNode<int>>();
            StripDataPointer = StripData.First;
        }
        /// <summary>
        /// Each symbol gets its own node, which is also remembered so Reset can remove exactly
        /// these nodes and leave the base strip as it was.
        /// </summary>
        public void InsertSymbols(IEnumerable<int> symbols)
        {
            foreach(var x in symbols)
            {
                LinkedListNode<int> Node = new LinkedListNode<int>(x);
                StripData.AddLast(Node);
                DisplayingSymbolsNodes.Add(Node);
            }
        }
        /// <summary>
        /// Scans every node and keeps those whose value is in list; a value listed twice adds its
        /// nodes twice, which doubles their chance in SetPointerRandom.
        /// </summary>
        public void SetSingles(IList<int> list)
        {
            Singles.Clear();
            LinkedListNode<int> Node = StripData.First;
            while (Node!=null)
            {
                foreach (var x in list)
                {
                    if (Node.Value==x)
                    {
                        Singles.Add(Node);
                    }
                }
                Node = Node.Next;
            }
        }
        /// <summary>
        /// Removes only the nodes added by InsertSymbols; call it before inserting a new result so
        /// earlier results don't pile up at the tail.
        /// </summary>
        public void Reset()
        {
            foreach (var x in DisplayingSymbolsNodes)
            {
                StripData.Remove(x);
            }
            DisplayingSymbolsNodes.Clear();
        }
        public override string ToString()
        {
            int[] a = new int[StripData.Count];
            if (StripData!=null)
            {
                StripData.CopyTo(a, 0);
            }
            return name + ":" + a.ToMyString();
        }
        /// <summary>
        /// Returns the current value, then steps backwards and wraps to the tail past the head. For
        /// strip A,B,C with X,Y,Z inserted and the pointer on A, calls return A, Z, Y, X, C, B. The
        /// strip must not be empty.
        /// </summary>
        public int FetchNext()
        {
            int RetValue = StripDataPointer.Value;
            StripDataPointer = StripDataPointer.Previous;
            if (StripDataPointer==null)
            {
                StripDataPointer = StripData.Last;
            }
            return RetValue;
        }
        /// <summary>
        /// Starts at the tail and moves steps nodes forward, wrapping to the head. With steps 0 the
        /// next FetchNext returns the tail; with steps 1 it returns the head and then the tail.
        /// </summary>
        public void SetPointerLast(int steps=0)
        {
            StripDataPointer = StripData.Last;
            while(steps>0)
            {
                StripDataPointer = StripDataPointer.Next;
                if (StripDataPointer==null)
                {
                    StripDataPointer = StripData.First;
                }
                --steps;
            }
        }
        /// <summary>
        /// SetSingles must have matched at least one node, otherwise Singles[0] is read from an
        /// empty list and throws.
        /// </summary>
        public void SetPointerRandom()
        {
            int r = randomGen.Next(Singles.Count);
            StripDataPointer = Singles[r];
        }
    }

    public class ReelStripContainerByIndex
    {
        public List<ReelStrip> ReelStripList = null;
        public ReelStripContainerByIndex()
        {
            ReelStripList = new List<ReelStrip>();
            Trace.TraceWarning("This class has been deprecated, please use IReelStripContainer implementation.");
        }
        public void FromDictionary(IDictionary<string, object> dictionary, string dataKey)
        {
            // Replaces the whole list; each item under dataKey must convert to a dictionary with
            // Name and Symbols.
            ReelStripList = dictionary.GetEnumerable(dataKey).Select(x => new ReelStrip(x.AsObjectDictionary())).ToList();
        }
        public void FromJson(object parsedJson, string dataKey)
        {
            FromDictionary(parsedJson as IDictionary<string, object>, dataKey);
        }
        public ReelStrip GetStripByName(string stripname)
        {
            // First match wins; First throws InvalidOperationException when no strip has that
            // name.
            return ReelStripList.Where(x => x.name == stripname).First();
        }
    }

}
