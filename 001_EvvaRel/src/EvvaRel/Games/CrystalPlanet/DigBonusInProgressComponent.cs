/*
 * Restores a dig bonus that is already underway from a saved game-state dictionary. FromDictionary
 * takes the first planet-chosen entry under MidGame and keeps it as a plain dictionary. GetData
 * hands that dictionary out, and HasTriggered reports whether it is set.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using DorveRo.Network.Models.Games.CrystalPlanet;
using System;
using System.Collections.Generic;

namespace EvvaRel.Games.CrystalPlanet
{
	public class DigBonusInProgressComponent : SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public DigBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus) : base(gameName, activateAndInitBonus) { }

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.DigBonus);
		}

		public override object GetData()
		{
			return bonusState;
		}

        public override bool HasTriggered()
        {
            return (bonusState != null);
        }

        public override void FromDictionary(IDictionary<string, object> dictionary)
        {
			// A missing MidGame key returns early without clearing bonusState, so a value from an
			// earlier call stays.
			List<MidGameStateDTO> triggered = new List<MidGameStateDTO>();
			
			if ( dictionary.ContainsKey("MidGame") )
			{
				// The serialize-then-deserialize round trip converts the loosely typed MidGame
				// value into typed DTOs with Json.NET.
				var jsonTriggered = JsonConvert.SerializeObject(dictionary.GetEnumerable("MidGame"));
				triggered = JsonConvert.DeserializeObject<List<MidGameStateDTO>>(jsonTriggered);
			}
            else
			{
				return;
			}

			if (triggered.Count > 0 && triggered[0].InBonus.Length > 0 && triggered[0].InBonus[0].OnPlanetChosen.Length > 0)
            {
				// Only the first MidGame, first InBonus and first OnPlanetChosen entry are kept;
				// later entries are ignored.
				var dictionaryJson = JsonConvert.SerializeObject(triggered[0].InBonus[0].OnPlanetChosen[0]);
				bonusState = JsonConvert.DeserializeObject<IDictionary<string, object>>(dictionaryJson);

			}
        }
    }
}
