/*
 * Holds the planet-chosen data for the dig bonus. It is seeded from saved mid-game state and later
 * replaced by a bonus trigger payload.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.CrystalPlanet;
using System.Collections.Generic;

namespace EvvaRel.Games.CrystalPlanet
{
	public sealed class DigBonusState : BonusState
	{
		public PlanetChosenStateDTO OnPlanetChosenData;

		public DigBonusState(MidGameBonusStateDTO midGameBonusStateDto)
		{
			// Type is set before the null check, so it is filled even without bonus data.
			Type = ConfigManager.Config.GetGameName("CrystalPlanet", CommonConfig.CommonGameTypes.DigBonus);

			if (midGameBonusStateDto == null)
			{
				return;
			}

			OnPlanetChosenData = (midGameBonusStateDto.OnPlanetChosen == null || midGameBonusStateDto.OnPlanetChosen.Length == 0) ? null : midGameBonusStateDto.OnPlanetChosen[0];
		}

		public void Update(IDictionary<string, object> dictionary)
		{
			// The whole dictionary goes through Json.NET, so keys that match no
			// PlanetChosenStateDTO member are dropped.
			var dictionaryJson = JsonConvert.SerializeObject(dictionary);
			OnPlanetChosenData = JsonConvert.DeserializeObject<PlanetChosenStateDTO>(dictionaryJson);
		}
	}
}
