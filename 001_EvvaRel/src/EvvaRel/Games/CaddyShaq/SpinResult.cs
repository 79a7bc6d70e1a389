using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.CaddyShaq;
using Newtonsoft.Json;

namespace EvvaRel.Games.CaddyShaq
{
	/// <summary>
	/// Spin result of a paid, a free or a Shaq spin; each carries the Shaq-spin and instant
	/// free-spin components, and a paid spin may also trigger the golf bonus.
	/// </summary>
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
	{
		public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Paid> reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
		{
		}

		public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Free> reelSpinDto) : base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
		{
		}

		/// <summary>
		/// A Shaq spin: the reels and line wins, and whether the Shaq spins end with it.
		/// </summary>
		public SpinResult(ShaqSpinResultDTO shaqSpinResultDto) : base(GetSpinResultBuilder(shaqSpinResultDto), GetBonusComponents())
		{
		}

		private static SpinResultBuilder GetSpinResultBuilder(ShaqSpinResultDTO shaqSpinResultDto)
		{
			var spinResultBuilder = new SpinResultBuilder(shaqSpinResultDto.Common, shaqSpinResultDto.ReelIndex, shaqSpinResultDto.ReelsBySymbolIndex, shaqSpinResultDto.PLW, shaqSpinResultDto);
			spinResultBuilder.SetSpinsToWinEnd(shaqSpinResultDto.SpinsEnd);
			return spinResultBuilder;
		}

		private static List<ISlotsModelComponent> GetBonusComponents()
		{
			return new List<ISlotsModelComponent>
			{
				new InstantFreeSpinsSpinResult(),
				new ShaqSpinsSpinResult(),
				new GolfBonusTriggeredComponent("CaddyShaq", BonusModelUpdater.ActivateAndInitBonus)
			};
		}

		/// <summary>
		/// Events and progressives go through JSON so each entry becomes a plain dictionary; a
		/// null list leaves the builder unset.
		/// </summary>
		private static SpinResultBuilder GetSpinResultBuilder<TEvent>(ReelSpinDTO<TEvent> reelSpinDto)
		{
			var spinResultBuilder = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
			if (reelSpinDto.ReelSpinEvents != null)
			{
				spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents.Select(entry => entry == null ? null : ToDictionary(entry)).ToList());
			}
			if (reelSpinDto.Progressive != null)
			{
				spinResultBuilder.SetProgressives(reelSpinDto.Progressive.Select(entry => entry == null ? null : ToDictionary(entry)).ToList());
			}
			return spinResultBuilder;
		}

		private static IDictionary<string, object> ToDictionary(object entry)
		{
			return JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>;
		}
	}
}
