/*
 * Two bonus components read the golf bonus out of a spin result's dictionary and report themselves
 * as triggered once they hold state. The in-progress component takes the first GolfBonus entry,
 * and if there is none it wraps the first PossibleGolfGameOver entry. The triggered component
 * takes the first GolfBonusTriggered entry and passes it straight to the activation callback
 * supplied at construction.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Collections.Generic;
using System;
using UnityEngine;
using DorveRo.Network;
using System.Linq;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	public class GolfBonusInProgressComponent : SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public GolfBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus) { }

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.GolfBonus);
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
			// Starts empty so that an absent or empty GolfBonus list falls through to the
			// game-over check below.
			object[] array = new object[0];
			if (dictionary.ContainsKey("GolfBonus"))
			{
				array = dictionary.GetEnumerable("GolfBonus").ToArray();
			}
			if (array.Length > 0)
			{
				// Only the first element is kept; any further entries are ignored.
				bonusState = array[0].AsObjectDictionary();
				return;
			}

			// Non-connected devices require this triggering bonus event, since
			// they arent noified of stand alone bonus events
			if (dictionary.ContainsKey("PossibleGolfGameOver"))
			{
				array = dictionary.GetEnumerable("PossibleGolfGameOver").ToArray();
			}
			if (array.Length > 0)
			{
				// The game-over payload is nested under its own key rather than stored directly.
				// If neither key has entries, bonusState stays null and HasTriggered returns
				// false.
				bonusState = new Dictionary<string, object>
				{ {"PossibleGolfGameOver", array[0].AsObjectDictionary()} };
			}
		}
	}

	public class GolfBonusTriggeredComponent : SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public GolfBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus) { }

		public override string GetName() { return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.GolfBonus); }
		public override bool HasTriggered() { return bonusState != null; }
		public override object GetData() { return bonusState; }

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			object[] array;
			if (dictionary.ContainsKey("GolfBonusTriggered"))
			{
				array = dictionary.GetEnumerable("GolfBonusTriggered").ToArray();
			}
			else
			{
				return;
			}
			if (array.Length > 0)
			{
				bonusState = array[0].AsObjectDictionary();
				// Activation fires during parsing, using the configured golf bonus name; an empty
				// list leaves the state null and skips the callback.
				ActivateAndInitBonus(GetName(), bonusState);
			}
		}
	}
}
