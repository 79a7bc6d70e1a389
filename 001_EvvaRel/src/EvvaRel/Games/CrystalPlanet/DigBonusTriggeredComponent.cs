/*
 * Detects a newly triggered dig bonus in a spin's result dictionary and starts it through the
 * callback given at construction.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvvaRel.Games.CrystalPlanet
{
	public class DigBonusTriggeredComponent : SlotsBonusComponent
	{
        private Array bonusState;

        public DigBonusTriggeredComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus) { }

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.DigBonus);
		}

        public override bool HasTriggered()
        {
            return (bonusState != null);
        }

		public override object GetData()
		{
			return bonusState;
		}

		public override void FromDictionary(IDictionary<string, object> dictionary)
        {
			Array triggered;
			// A missing key returns early and leaves any earlier bonusState in place.
			if (dictionary.ContainsKey("DigBonusPlanetChoiceTriggered"))
			{
				triggered = dictionary.GetEnumerable("DigBonusPlanetChoiceTriggered").ToArray();
			}
			else
			{
				return;
			}

			// An empty trigger list counts as not triggered. Otherwise the full dictionary, not
			// only the trigger entries, is passed on; in SpinResult that callback is
			// BonusModelUpdater.ActivateAndInitBonus, which deserializes the dictionary into
			// DigBonusState.
			if (triggered.Length > 0)
			{
				bonusState = triggered;
				ActivateAndInitBonus(GetName(), dictionary);
			}
        }
    }
}
