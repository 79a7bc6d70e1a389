/*
 * Looks for a missile bonus trigger in a spin-result dictionary. When one is present, it keeps the
 * first entry as the bonus state and passes it to the activation callback under the game's
 * missile-bonus name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;

namespace EvvaRel.Games.Panda
{
	public class MissileBonusTriggeredComponent : SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public MissileBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) 
			: base(gameName, activateAndInitBonus)
		{
		}

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.MissileBonus);
		}

		/// <summary>
		/// True only after FromDictionary has stored a state. Later calls without an entry leave
		/// that state in place.
		/// </summary>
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
			if (!dictionary.ContainsKey("MissileBonusTriggered"))
			{
				return;
			}

			var missileBonusTriggered = dictionary.GetEnumerable("MissileBonusTriggered").ToArray();
			// A missing key or an empty array returns early, with no activation and no change to
			// stored state.
			if (missileBonusTriggered.Length <= 0)
			{
				return;
			}

			bonusState = missileBonusTriggered[0].AsObjectDictionary();
			ActivateAndInitBonus(GetName(), bonusState);
		}
	}
}
