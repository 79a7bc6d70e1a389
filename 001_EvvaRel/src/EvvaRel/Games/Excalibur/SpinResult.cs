/*
 * Turns an Excalibur reel-spin DTO into the shared SpinResult model. It hands the base class a
 * configured builder plus components that detect free spins and newly triggered pick and wheel
 * bonuses.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_001;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_001;
using DorveRo.Network.Models.Games.Tiberius;
using EvvaRel.Framework;

namespace EvvaRel.Games.Excalibur
{
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
	{
		public SpinResult(ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO> reelSpinDto)
			: base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
		{
		}

		/// <summary>
		/// Builds a fresh list per call, so every spin result owns its own component instances;
		/// both bonus components get ActivateAndInitBonus as their trigger callback.
		/// </summary>
		private static List<ISlotsModelComponent> GetBonusComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new AccumulatedFreeSpinsSpinResult(),
				new PickBonusTriggeredComponent("Excalibur", BonusModelUpdater.ActivateAndInitBonus),
				new WheelBonusTriggeredComponent("Excalibur", BonusModelUpdater.ActivateAndInitBonus)
			};
		}
		/// <summary>
		/// reelSpinDto must not be null, since its members are read straight away.
		/// </summary>
		private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO> reelSpinDto)
		{
			var builder = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
			
			// Each event is round-tripped through JSON, serialized with Newtonsoft and parsed back
			// with JsonFx, to get a plain dictionary. Null entries stay null so positions match
			// the DTO, and a missing collection leaves the setter uncalled.
			if (reelSpinDto.ReelSpinEvents != null) builder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>).ToList());
			// Progressive entries go through the same JSON round-trip and null handling as the
			// events above.
			if (reelSpinDto.Progressive != null) builder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>).ToList());

			return builder;
		}
	}
}
