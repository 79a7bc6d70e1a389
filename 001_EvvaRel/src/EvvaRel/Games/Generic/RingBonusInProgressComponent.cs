/*
 * Keeps a ring bonus that the loaded game state shows as already in progress. FromDictionary
 * stores the first entry under its key, and HasTriggered and GetData then report that entry and
 * hand it on. Unlike the triggered component, it never calls the activation callback itself.
 */
namespace EvvaRel.Games.Generic
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DorveRo.Network;

	/// <summary>
	/// Holds a ring bonus that was already running when the game state was loaded; the state's
	/// bonus check starts it.
	/// </summary>
	public class RingBonusInProgressComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public RingBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus)
		{
		}

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.RingBonus);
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
			// When the key is absent, any state read earlier stays in place, so HasTriggered keeps
			// answering true.
			if (!dictionary.ContainsKey("RingBonusInProgress"))
			{
				return;
			}

			object[] states = dictionary.GetEnumerable("RingBonusInProgress").ToArray();
			if (states.Length > 0)
			{
				bonusState = states[0].AsObjectDictionary();
			}
		}
	}
}
