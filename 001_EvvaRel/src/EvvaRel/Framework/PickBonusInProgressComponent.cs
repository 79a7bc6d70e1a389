/*
 * Restores a pick bonus that is still in progress from a server dictionary, keeping the first
 * state entry as the bonus state. HasTriggered and GetData both depend on that state, so they
 * report nothing until FromDictionary finds an entry. Unlike the triggered component, it does not
 * call the activation callback.
 */
namespace EvvaRel.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using DorveRo.Network;

	public class PickBonusInProgressComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
	{
		public PickBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus)
		{
		}

		[JsonProperty]
		private IDictionary<string, object> bonusState { get; set; }

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.PickBonus);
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
			if (dictionary.ContainsKey("PickGameInProgress") || dictionary.ContainsKey("PickBonusInProgress"))
			{
				object[] states;
				// When both keys are present, PickGameInProgress wins and PickBonusInProgress is
				// ignored.
				if (dictionary.ContainsKey("PickGameInProgress"))
				{
					states = dictionary.GetEnumerable("PickGameInProgress").ToArray();
				}
				else
				{
					states = dictionary.GetEnumerable("PickBonusInProgress").ToArray();
				}

				if (states.Length > 0)
				{
					bonusState = states[0].AsObjectDictionary();
				}
			}
		}
	}
}
