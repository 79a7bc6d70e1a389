/*
 * Detects a newly triggered pick bonus in a spin's server dictionary and starts it. FromDictionary
 * keeps the first state entry and, in the same call, passes it with the configured game name to
 * ActivateAndInitBonus. HasTriggered and GetData then expose that state.
 */
namespace EvvaRel.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using DorveRo.Network;

	public class PickBonusTriggeredComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public PickBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus)
		{
		}

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.PickBonus);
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
			object[] states;

			if (dictionary.ContainsKey("PickGameTriggered"))
			{
				// A null list under this key becomes an empty array, so the length check below
				// skips activation instead of failing.
				states = (dictionary.GetEnumerable("PickGameTriggered") ?? new object[0]).ToArray();
			}
			else if (dictionary.ContainsKey("PickBonusTriggered"))
			{
				states = dictionary.GetEnumerable("PickBonusTriggered").ToArray();
			}
			else
			{
				return;
			}

			if (states.Length > 0)
			{
				bonusState = states[0].AsObjectDictionary();
				ActivateAndInitBonus(GetName(), bonusState);
			}
		}
	}
}
