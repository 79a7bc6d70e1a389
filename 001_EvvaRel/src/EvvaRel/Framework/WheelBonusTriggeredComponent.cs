/*
 * Detects a newly triggered wheel bonus in a spin's server dictionary, accepting either
 * WheelBonusTriggered or WheelGameTriggered, with the former taking priority. The first state
 * entry becomes the bonus state and is passed straight to ActivateAndInitBonus under the
 * configured wheel game name.
 */
namespace EvvaRel.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using DorveRo.Network;

	public class WheelBonusTriggeredComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public WheelBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus)
		{
		}

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.WheelBonus);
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

			if (dictionary.ContainsKey("WheelBonusTriggered"))
			{
				states = dictionary.GetEnumerable("WheelBonusTriggered").ToArray();
			}
			else if (dictionary.ContainsKey("WheelGameTriggered"))
			{
				states = dictionary.GetEnumerable("WheelGameTriggered").ToArray();
			}
			else
			{
				return;
			}

			// An empty list leaves the state unchanged and skips activation, so HasTriggered stays
			// as it was before.
			if (states.Length > 0)
			{
				bonusState = states[0].AsObjectDictionary();

				ActivateAndInitBonus(GetName(), bonusState);
			}
		}
	}
}
