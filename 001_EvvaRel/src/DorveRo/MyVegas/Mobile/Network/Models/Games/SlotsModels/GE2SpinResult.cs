/*
 * Spin result that, after the base parse, hands the same response dictionary to every extension
 * component so each reads its own fields; it also opts out of common events.
 */
using System.Collections.Generic;
using GameEngine2;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
    public class GE2SpinResult : SpinResult
    {
        public IList<ISlotsModelComponent> ExtensionComponents;

        public GE2SpinResult()
        {
            // Both lists start empty, so FromDictionary runs no extensions until callers add
            // components.
            ExtensionComponents = new List<ISlotsModelComponent>();
            BonusComponents = new List<ISlotsModelComponent>();
        }

        public override bool ShouldTriggerCommonEvents
        {
            get
            {
                return false;
            }
        }

        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            base.FromDictionary(dictionary);
            foreach (ISlotsModelComponent cmp in ExtensionComponents)
            {
                cmp.FromDictionary(dictionary);
            }
        }
    }
}
