/*
 * Reads the in-progress swipe bonus out of a response dictionary. It takes the first element of
 * "MusketeerBonusInProgress" as the bonus state. When that list is absent or empty, it wraps the
 * first "CriticsPrizeAvailable" element under a "CriticsPrize" key, which is the key
 * SwipeBonusState.Update turns into its CriticsPrize field. HasTriggered and GetData both expose
 * the stored dictionary. Unlike the triggered component, nothing here calls ActivateAndInitBonus.
 */
namespace EvvaRel.Games.Glee
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.Network;    

    public class SwipeBonusInProgressComponent : SlotsBonusComponent
    {
        private IDictionary<string, object> bonusState;

        public SwipeBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus)
        {
        }

        public override string GetName()
        {
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.SwipeBonus);
        }

        public override object GetData()
        {
            return bonusState;
        }

        public override bool HasTriggered()
        {
            return bonusState != null;
        }

        /// <summary>
        /// When neither key yields an element, bonusState is not reassigned and keeps whatever it
        /// held before.
        /// </summary>
        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
            // Starting from an empty array lets the Length checks below treat a missing key like
            // an empty list.
            var tripper = new object[0];
            if (dictionary.ContainsKey("MusketeerBonusInProgress"))
            {
                tripper = dictionary.GetEnumerable("MusketeerBonusInProgress").ToArray();
            }
            if (tripper.Length > 0)
            {
                bonusState = tripper[0].AsObjectDictionary();
                return;
            }
            else
            {
                // Reached only when the in-progress list was missing or empty, so tripper is still
                // a zero-length array unless this key fills it.
                if (dictionary.ContainsKey("CriticsPrizeAvailable"))
                {
                    tripper = dictionary.GetEnumerable("CriticsPrizeAvailable").ToArray();
                }

                // Example: with no in-progress entry and a CriticsPrizeAvailable list of [P], the
                // state becomes { "CriticsPrize": P as a dictionary }.
                if (tripper.Length > 0)
                {
                    bonusState = new Dictionary<string, object>
                    {
                        {                           
                            "CriticsPrize",
                            tripper[0].AsObjectDictionary()
                        }
                    };
                }

                return;
            }

        }
    }
}
