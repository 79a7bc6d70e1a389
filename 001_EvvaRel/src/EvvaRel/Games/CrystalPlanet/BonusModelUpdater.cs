/*
 * Routes a named bonus trigger into the shared CrystalPlanet metadata. A dig bonus payload
 * refreshes DigBonusState and points GameToLaunch at it, a free-spin state type is skipped, and
 * any other type is logged.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using System.Diagnostics;

namespace EvvaRel.Games.CrystalPlanet
{
	internal static class BonusModelUpdater
	{
		public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
		{
			// The cast requires the registered metadata to be this game's MetaData, whose
			// constructor registers itself before CheckBonusGame can call back here.
			var metaData = (MetaData)GameManagerBase.GetInstance().GetMetaData();
			switch (bonusGameType.ToLowerInvariant())
			{
				case "crystalplanet_digbonus":
					metaData.DigBonusState.Update(bonusGameData);
					metaData.GameToLaunch = metaData.DigBonusState.Type;
					break;
				case "freespinstate":
					break;
				default:
					Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
					break;
			}
		}

		public static void ActivateAndInitFreeSpins(string bonusGameType, IDictionary<string, object> bonusGameData)
		{
			
		}


	}
}
