/*
 * Builds the Lion Festival spin result from a reel spin contract. The base slots SpinResult
 * receives a builder made from the contract plus one instant free spins component, and this class
 * adds the balance of fortune offers. Null entries in the contract stay null at the same positions
 * in BOFA and in the reel spin events.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DorveRo;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Garvetra.LionFestival;
using UnityEngine;
using Trace = System.Diagnostics.Trace;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
	{
		/// <summary>
		/// Null when the contract has no offers; the balance view reads only entry 0.
		/// </summary>
		public BalanceOfFortuneAvailable[] BOFA;

		public SpinResult(ReelSpinDTO reelSpinDto)
			: base(GetSpinResultBuilder(reelSpinDto), GetBonusComponents())
		{
			if (reelSpinDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(ReelSpinDTO), GetType()));
				return;
			}
			if (reelSpinDto.BalanceOfFortuneAvailable != null)
			{
				BOFA = reelSpinDto.BalanceOfFortuneAvailable.Select((BalanceOfFortuneAvailableDTO entry) => (entry == null) ? null : new BalanceOfFortuneAvailable(entry)).ToArray();
			}
		}

		private static List<ISlotsModelComponent> GetBonusComponents()
		{
			List<ISlotsModelComponent> list = new List<ISlotsModelComponent>();
			list.Add(new InstantFreeSpinsSpinResult());
			return list;
		}

		private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO reelSpinDto)
		{
			// The builder takes the common data, reel index, symbol reels and PLW from the
			// contract, along with the contract itself.
			SpinResultBuilder spinResultBuilder = new SpinResultBuilder(reelSpinDto.Common, reelSpinDto.ReelIndex, reelSpinDto.ReelsBySymbolIndex, reelSpinDto.PLW, reelSpinDto);
			if (reelSpinDto.ReelSpinEvents != null)
			{
				// Each event is serialized with Newtonsoft and parsed back into a dictionary by
				// JSONWrapper using JsonFx.
				spinResultBuilder.SetReelSpinEvents(reelSpinDto.ReelSpinEvents
					.Select((ReelSpinEventDTO entry) => (entry == null) ? null : (JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>))
					.ToList());
			}
			return spinResultBuilder;
		}
	}
}
