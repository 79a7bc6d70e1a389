/*
 * A slots model component that reads an int[][] WildLockOverlay grid from a parsed JSON
 * dictionary, either at the top level or from the first entry of a FreeSpinState list.
 */
using System.Collections.Generic;
using System.Linq;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;

namespace GameEngine2
{
    public class WildLockOverlayComponent : ISlotsModelComponent
    {
        //Name of this component on json
        public string GetName()
        {
            // This name identifies the component in the JSON.
            return "WildLockOverlay";
        }

        public object GetData()
        {
            // Returns the component itself, so callers read the WildLockOverlay field directly.
            return this;
        }

        public int[][] WildLockOverlay;

        public void FromDictionary(IDictionary<string, object> dictionary)
        {
            // The top-level key takes precedence, and FreeSpinState is only consulted when it is
            // absent.
            if (dictionary.ContainsKey("WildLockOverlay"))
            {
                ParseWildLockOverlay(dictionary);
            }
            else if (dictionary.ContainsKey("FreeSpinState"))
            {
                //attempt to parse from FreeSpinState
                var dicts = from x in dictionary.GetEnumerable("FreeSpinState") select x.AsObjectDictionary();
                var freeSpinStateDictionary = dicts.ToArray();
                // An empty list, a null first entry, or a first entry without the key leaves
                // WildLockOverlay as it was.
                if (freeSpinStateDictionary.Length > 0 && freeSpinStateDictionary[0] != null)
                {
                    ParseWildLockOverlay(freeSpinStateDictionary[0]);
                }
            }
        }

        private void ParseWildLockOverlay(IDictionary<string, object> dict)
        {
            if (dict.ContainsKey("WildLockOverlay"))
            {
                // Each inner element is converted with AsInt, giving one int array per outer
                // entry.
                WildLockOverlay =(from x in dict.GetEnumerable("WildLockOverlay")
                    select (from y in x.AsEnumerable()
                        select y.AsInt()).ToArray()).ToArray();
            }
        }
    }
}
