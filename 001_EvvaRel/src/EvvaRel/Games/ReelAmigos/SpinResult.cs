/*
 * Builds this game's spin result from a network DTO by passing a configured SpinResultBuilder and
 * a one-item bonus component list to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;
using Newtonsoft.Json;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Nero;

namespace EvvaRel.Games.ReelAmigos {
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult {
		public SpinResult(ReelSpinDTO reelSpinDto) : base(
				GetSpinResultBuilder(reelSpinDto),
				GetBonusComponents()
			) {
		}

		/// <summary>
		/// The list holds one component, an OnReelChoiceBasedFreeSpinModel.
		/// </summary>
		private static List<ISlotsModelComponent> GetBonusComponents() {
			
			var bonusComponents = new List<ISlotsModelComponent>();
			
			bonusComponents.Add(new OnReelChoiceBasedFreeSpinModel());
			
			return bonusComponents;
		}

		private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto) {
			var spinResultBuilder = new SpinResultBuilder(
				reelSpinDto.Common,
				reelSpinDto.ReelIndex,
				reelSpinDto.ReelsBySymbolIndex,
				reelSpinDto.PLW,
				reelSpinDto
			);

			if (reelSpinDto.ReelSpinEvents != null) {
				// Each entry is serialized with Newtonsoft and then parsed back through MiniJson
				// into a dictionary. A null entry, or one that does not parse to a dictionary,
				// becomes null. When the whole list is null, the setter is skipped.
				spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(
					entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.MiniJson) as IDictionary<string, object>).ToList());
			}

			if (reelSpinDto.Progressive != null) {
				spinResultBuilder.SetProgressives(reelSpinDto.Progressive.Select(
					entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.MiniJson) as IDictionary<string, object>).ToList());
			}

			spinResultBuilder.SetTransformTargetSymbolIndex(reelSpinDto.TransformSymbolTargetIndex);
			
			return spinResultBuilder;
		}
	}
}
