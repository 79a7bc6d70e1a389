/*
 * Holds the Excalibur wheel bonus. The wheel's slice table comes once from CosmeticSupport at
 * construction. Past and future spins, balances and multipliers arrive later through Update from a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_001;

namespace EvvaRel.Games.Excalibur
{
	public sealed class WheelBonusState : BonusState
	{
		public WheelBonusState(CosmeticSupport cosmeticSupport)
			: base()
		{
			Type = ConfigManager.Config.GetGameName("Excalibur", CommonConfig.CommonGameTypes.WheelBonus);

			// Type is already set, so a null CosmeticSupport only logs a warning and leaves
			// IndexedPrimarySlices null.
			if (cosmeticSupport == null)
			{
				System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(CosmeticSupport), GetType()));
				return;
			}

			IndexedPrimarySlices = cosmeticSupport.IndexedPrimarySlices;			
		}		

		public WheelMiniGameEntryDTO.Entry[] Future { get; private set; }
		public decimal[][] IndexedPrimarySlices { get; private set; }
		public decimal LineWagerBasis { get; private set; }
		public decimal MoneyLeft { get; private set; }
		public WheelMiniGameEntryDTO.Entry[] Past { get; private set; }
		public decimal[] PossibleFrogSlotMultiplier { get; private set; }
		
		/// <summary>
		/// Replaces everything except IndexedPrimarySlices, which Update never touches and so keeps
		/// its constructor value.
		/// </summary>
		public void Update(IDictionary<string, object> dictionary)
		{			
			Past = dictionary.GetEnumerable("Past").Select(x => GetEntryFromDictionary(x.AsObjectDictionary())).ToArray();
			Future = dictionary.GetEnumerable("Future").Select(x => GetEntryFromDictionary(x.AsObjectDictionary())).ToArray();

			MoneyLeft = dictionary.GetDecimal("MoneyLeft");
			LineWagerBasis = dictionary.GetDecimal("LineWagerBasis");
			PossibleFrogSlotMultiplier = dictionary.GetEnumerable("PossibleFrogSlotMultiplier").Select(x => x.AsDecimal()).ToArray();		
		}

		/// <summary>
		/// Rebuilds one wheel entry: MOR and W become decimal arrays via Convert.ToDecimal per
		/// element, and SI is read as an int.
		/// </summary>
		private WheelMiniGameEntryDTO.Entry GetEntryFromDictionary(IDictionary<string, object> dictionary)
		{
			return new WheelMiniGameEntryDTO.Entry()
			{
				MOR = dictionary.GetEnumerable("MOR").Select(x => Convert.ToDecimal(x)).ToArray(),
				SI = dictionary.GetInt("SI"),
				W = dictionary.GetEnumerable("W").Select(x => Convert.ToDecimal(x)).ToArray()
			};
		}
	}
}
