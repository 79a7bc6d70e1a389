/*
 * Slots model component that keeps the first entry of a state dictionary's
 * "HiddenObjectGameInPlay" list as its bonus data, and reports a trigger whenever such data is
 * held. Unlike HogBonusTriggeredComponent, it never invokes the activation callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;

namespace EvvaRel.Games.Atw
{
	public class HogBonusInProgressComponent : SlotsBonusComponent
	{
		public HogBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus)
        {
        }

        public override string GetName()
		{
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.HogBonus);
		}

		public override object GetData()
		{
			return bonusState;
		}

		public override bool HasTriggered()
		{
			return bonusState != null;
		}

		private IDictionary<string, object> bonusState;

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			object[] entries;
			// A missing key or an empty list leaves any earlier bonusState in place, so
			// HasTriggered keeps its previous answer.
			if (dictionary.ContainsKey("HiddenObjectGameInPlay"))
			{
				entries = dictionary.GetEnumerable("HiddenObjectGameInPlay").ToArray();
			}
			else
			{
				return;
			}

			if (entries.Length > 0)
			{
				bonusState = entries[0].AsObjectDictionary();
			}
		}
	}
}
