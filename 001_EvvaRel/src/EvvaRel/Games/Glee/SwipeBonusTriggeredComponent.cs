/*
 * Watches a response dictionary for the swipe bonus being triggered. When
 * "MusketeerBonusTriggered" holds at least one element, it keeps the first as the bonus state and
 * at once calls ActivateAndInitBonus with the swipe-bonus name and that state. GetName derives the
 * same name as the in-progress component.
 */
namespace EvvaRel.Games.Glee
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.Network;    

    public class SwipeBonusTriggeredComponent : SlotsBonusComponent
    {
        private IDictionary<string, object> bonusState;

        public SwipeBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus)
        {
        }

        public override string GetName()
        {
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.SwipeBonus);
        }

        public override bool HasTriggered()
        {
            return bonusState != null;
        }

        public override object GetData()
        {
            return bonusState;
        }

        /// <summary>
        /// A missing key or an empty list returns without touching bonusState, so HasTriggered
        /// keeps its earlier answer.
        /// </summary>
        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            object[] tripper;
            if (dictionary.ContainsKey("MusketeerBonusTriggered"))
            {
                tripper = dictionary.GetEnumerable("MusketeerBonusTriggered").ToArray();
            }
            else
            {
                return;
            }
            // Activation happens on every call that finds an element, with the freshly stored
            // dictionary.
            if (tripper.Length > 0)
            {
                bonusState = tripper[0].AsObjectDictionary();
                ActivateAndInitBonus(GetName(), bonusState);
            }
        }
    }
}
