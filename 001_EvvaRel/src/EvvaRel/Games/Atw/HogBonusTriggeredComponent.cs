/*
 * Slots model component that reads the first entry of a state dictionary's
 * "HiddenObjectGameTriggered" list and keeps it as bonus data. It also passes that entry, with the
 * configured hog bonus name, to the activation callback given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;

namespace EvvaRel.Games.Atw
{
	public class HogBonusTriggeredComponent : SlotsBonusComponent
	{
		public HogBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus)
		{
		}

		public override string GetName()
		{
            return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.HogBonus);
		}

		public override bool HasTriggered()
		{
			return bonusState != null;
		}

		public override object GetData()
		{
			return bonusState;
		}

		private IDictionary<string, object> bonusState;

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			object[] entries;
			if (dictionary.ContainsKey("HiddenObjectGameTriggered"))
			{
				entries = dictionary.GetEnumerable("HiddenObjectGameTriggered").ToArray();
			}
			else
			{
				return;
			}

			// The callback fires on every FromDictionary call that carries a non-empty list; a
			// missing key or an empty list leaves earlier state untouched.
			if (entries.Length > 0)
			{
				bonusState = entries[0].AsObjectDictionary();
				ActivateAndInitBonus(GetName(), bonusState);
			}
		}
	}
}
