/*
 * Slot model component that picks up an in-progress hi-lo bonus from a state dictionary and
 * exposes it as raw data. Unlike HiLoBonusTriggeredComponent, it never calls the activation
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace EvvaRel.Games.Frontier
{
    public class HiLoBonusInProgressComponent : SlotsBonusComponent
    {
        private IDictionary<string, object> bonusState;

        public HiLoBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
            : base(gameName, activateAndInitBonus)
        {
        }

        public override string GetName()
        {
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.HiLoBonus);
        }

        public override object GetData()
        {
            return bonusState;
        }

        public override bool HasTriggered()
        {
            return bonusState != null;
        }

        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            // Only the first HiLoGameInProgress entry is kept. An empty array leaves any earlier
            // bonusState in place, so HasTriggered stays true once it has been set.
            var inProgress = dictionary.GetEnumerable("HiLoGameInProgress").ToArray();

            if (inProgress.Length > 0)
            {
                bonusState = inProgress[0].AsObjectDictionary();
            }
        }
    }
}
