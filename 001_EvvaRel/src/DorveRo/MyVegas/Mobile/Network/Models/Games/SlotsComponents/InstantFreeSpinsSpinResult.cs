/*
 * Spin-result component that pulls at most one instant free-spin package out of a server
 * dictionary. FromDictionary tries four keys in a fixed order and uses only the first one present.
 * It parses that key's list into FreeSpinPackage objects and keeps a package only when the list
 * holds exactly one. HasTriggered reports whether a package was kept, and InstantFreeSpinsState
 * later applies it to the slots state.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using System.Collections.Generic;
using System.Linq;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents
{
    public class InstantFreeSpinsSpinResult : SlotsBonusComponent
    {
        public InstantFreeSpinsSpinResult() : base()
        {
        }

        [JsonProperty]
        public FreeSpinPackage FreeSpinsTriggerInstant { get; private set; }

        /// <summary>
        /// InstantFreeSpinsState returns the same name.
        /// </summary>
        public override string GetName()
        {
            return "InstantFreeSpins";
        }

        /// <summary>
        /// Returns the component itself, so callers read FreeSpinsTriggerInstant directly.
        /// </summary>
        public override object GetData()
        {
            return this;
        }

        /// <summary>
        /// True once a single package has been kept.
        /// </summary>
        public override bool HasTriggered()
        {
            return FreeSpinsTriggerInstant != null;
        }

        /// <summary>
        /// Keys are tried in this order: FreeSpinsTriggeredInstant, FreeSpinsTriggerInstant,
        /// FreeSpinsTriggered, BonusTriggeredInstant. Once one key is present the rest are ignored,
        /// even if its list is empty. With none present, the property keeps whatever value it had
        /// before.
        /// </summary>
        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey("FreeSpinsTriggeredInstant"))
            {
                // Each list element must be a string-keyed dictionary or the cast throws.
                var freeSpinsTriggerInstant = dictionary.GetEnumerable("FreeSpinsTriggeredInstant").Select(x => new FreeSpinPackage((IDictionary<string, object>)x)).ToArray();
                // Only a list of exactly one is kept. Zero entries, or two or more, set the
                // property to null, so two packages in one spin count as no trigger.
                FreeSpinsTriggerInstant = freeSpinsTriggerInstant.Length == 1 ? freeSpinsTriggerInstant[0] : null;
            }
            else if (dictionary.ContainsKey("FreeSpinsTriggerInstant"))
            {
                var freeSpinsTriggerInstant = dictionary.GetEnumerable("FreeSpinsTriggerInstant").Select(x => new FreeSpinPackage((IDictionary<string, object>)x)).ToArray();
                FreeSpinsTriggerInstant = freeSpinsTriggerInstant.Length == 1 ? freeSpinsTriggerInstant[0] : null;
            }
            else if (dictionary.ContainsKey("FreeSpinsTriggered"))
            {
                var freeSpinsTriggered = dictionary.GetEnumerable("FreeSpinsTriggered").Select(x => new FreeSpinPackage((IDictionary<string, object>)x)).ToArray();
                FreeSpinsTriggerInstant = freeSpinsTriggered.Length == 1 ? freeSpinsTriggered[0] : null;
            }
            else if (dictionary.ContainsKey("BonusTriggeredInstant"))
            {
                // Entries under the bonus key are parsed as free-spin packages too.
                var freeSpinsTriggered = dictionary.GetEnumerable("BonusTriggeredInstant").Select(x => new FreeSpinPackage((IDictionary<string, object>)x)).ToArray();
                FreeSpinsTriggerInstant = freeSpinsTriggered.Length == 1 ? freeSpinsTriggered[0] : null;
            }
        }
    }
}
