/*
 * Slot model component that detects a newly triggered hi-lo bonus in a state dictionary and
 * activates it at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace EvvaRel.Games.Frontier
{
    public class HiLoBonusTriggeredComponent : SlotsBonusComponent
    {
        private IDictionary<string, object> bonusState;

        public HiLoBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
            : base(gameName, activateAndInitBonus)
        {
        }

        public override string GetName()
        {
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.HiLoBonus);
        }

        public override bool HasTriggered()
        {
            return bonusState != null;
        }

        public override object GetData()
        {
            return bonusState;
        }

        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            var triggered = dictionary.GetEnumerable("HiLoGameTriggered").ToArray();

            if (triggered.Length > 0)
            {
                // The first HiLoGameTriggered entry becomes the bonus data and is passed, with the
                // hi-lo bonus game name, to the callback given at construction. An empty array
                // neither clears earlier data nor fires the callback.
                bonusState = triggered[0].AsObjectDictionary();
                ActivateAndInitBonus(GetName(), bonusState);
            }
        }
    }
}
