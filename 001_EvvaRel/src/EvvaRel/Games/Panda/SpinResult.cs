/*
 * Builds the Panda game's spin result from either a paid or a free reel-spin DTO. A generic helper
 * turns the DTO into a SpinResultBuilder. A fixed list of bonus components is attached:
 * choice-based free spins plus the wheel bonus and missile bonus triggers. Reel-spin events and
 * progressives become plain dictionaries by serializing each entry to JSON and reading it back.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Panda;
using Newtonsoft.Json;
using DorveRo.Network;

namespace EvvaRel.Games.Panda
{
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
    {
		public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Paid> reelSpinDto)
			: base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
		{
		}

		public SpinResult(ReelSpinDTO<ReelSpinEventDTO_Free> reelSpinDto)
			: base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
		{
		}

		/// <summary>
		/// Builds a new list on each call, so every spin result gets its own component instances.
		/// </summary>
		private static List<ISlotsModelComponent> GetBonusComponents()
		{
			return new List<ISlotsModelComponent>
			{
			    new ChoiceBasedAccumFreeSpinResult(),
				new WheelBonusTriggeredComponent(
					"Panda", // Needs to be game ID
					BonusModelUpdater.ActivateAndInitBonus), // Callback for bonus to use to activate and init

				new MissileBonusTriggeredComponent(
					"Panda", // Needs to be game ID
					BonusModelUpdater.ActivateAndInitBonus) // Callback for bonus to use to activate and init
			};
		}

		private static SpinResultBuilder GetSpinResultBuilder<TType>(ReelSpinDTO<TType> reelSpinDto)
		{
			var spinResultBuilder =
				new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex,
					PLWA_To_PLW(reelSpinDto.PLWA), reelSpinDto);

			// A null list is never passed to the builder. Null entries become null dictionaries,
			// so positions stay aligned.
			if (reelSpinDto.ReelSpinEvents != null)
            {
				spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents
					.Select(entry =>
					{
						if (entry == null)
						{
							return null;
						}

						// The Json.NET round trip turns the typed entry into a string-keyed
						// dictionary; the as cast gives null if the result is not one.
						return JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JSONDotNet) as IDictionary<string, object>;
					})
					.ToList());
			}

			if (reelSpinDto.Progressive != null)
            {
				spinResultBuilder.SetProgressives(reelSpinDto.Progressive
					.Select(entry =>
					{
						if (entry == null)
						{
							return null;
						}

						return JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JSONDotNet) as IDictionary<string, object>;
					})
					.ToList());
			}

			return spinResultBuilder;
		}

		/// <summary>
		/// Flattens each entry's PLW array into one array, keeping order. For example, entries
		/// [5,0] and [10] give [5,0,10]. A null input returns null, while a null entry or PLW
		/// throws.
		/// </summary>
		private static long[] PLWA_To_PLW(DorveRo.Network.Models.Games.FixedReel.PLWAFormPaylineWinnings.PLWAEntry[] plwa)
		{
			if (plwa == null)
			{
				return null;
			}

			var plw = new List<long>();
			for (var index = 0; index < plwa.Length; index++)
			{
				var plwaWIn = plwa[index].PLW;
				for (var plwIndex = 0; plwIndex < plwaWIn.Length; plwIndex++)
				{
					plw.Add(plwaWIn[plwIndex]);
				}
			}

			return plw.ToArray();
		}
	}
}
