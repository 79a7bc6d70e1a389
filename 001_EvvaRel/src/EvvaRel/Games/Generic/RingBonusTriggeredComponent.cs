namespace EvvaRel.Games.Generic
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DorveRo.Network;

	/// <summary>
	/// Detects a newly triggered ring bonus in a spin's events and starts it through the activation
	/// callback, as the wheel bonus component does for wheels.
	/// </summary>
	public class RingBonusTriggeredComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public RingBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus)
		{
		}

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.RingBonus);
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
			if (!dictionary.ContainsKey("RingBonusTriggered"))
			{
				return;
			}

			object[] states = dictionary.GetEnumerable("RingBonusTriggered").ToArray();
			if (states.Length > 0)
			{
				bonusState = states[0].AsObjectDictionary();
				ActivateAndInitBonus(GetName(), bonusState);
			}
		}
	}
}
