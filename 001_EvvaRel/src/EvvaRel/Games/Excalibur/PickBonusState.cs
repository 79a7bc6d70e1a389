/*
 * Holds the progress of an Excalibur pick bonus as decimal arrays and a money balance. These are
 * filled from a server entry DTO at construction, or later from a loosely typed dictionary through
 * Update.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_001;

namespace EvvaRel.Games.Excalibur
{
	public sealed class PickBonusState : BonusState
	{
		public PickBonusState(PickMiniGameEntryDTO pickMiniGameEntryDto)
			: base()
		{
			Type = ConfigManager.Config.GetGameName("Excalibur", CommonConfig.CommonGameTypes.PickBonus);

			// Type is set before this check, so even an empty state reports the pick bonus game
			// name; with no DTO every array stays null and MoneyLeft stays 0.
			if (pickMiniGameEntryDto == null)
			{
				return;
			}

			ChipsPFuture = pickMiniGameEntryDto.ChipsPFuture;
			ChipsUnpicked = pickMiniGameEntryDto.ChipsUnpicked;
			ChoiceAndMultipliersHistory = pickMiniGameEntryDto.ChoiceAndMultipliersHistory;
			ChoiceChipsPHistory = pickMiniGameEntryDto.ChoiceChipsPHistory;
			MoneyLeft = pickMiniGameEntryDto.MoneyLeft;
			MultipliersFuture = pickMiniGameEntryDto.MultipliersFuture;
			
		}

		public decimal[][] ChipsPFuture { get; private set; }
		public decimal[][] ChipsUnpicked { get; private set; }
		public decimal[][] ChoiceAndMultipliersHistory { get; private set; }
		public decimal[][] ChoiceChipsPHistory { get; private set; }
		public decimal MoneyLeft { get; private set; }
		public decimal[] MultipliersFuture { get; private set; }

		/// <summary>
		/// Replaces all six values at once; every field except MultipliersFuture is read as a list
		/// of lists and converted element by element into jagged decimal arrays.
		/// </summary>
		public void Update(IDictionary<string, object> dictionary)
		{
			ChipsPFuture = dictionary.GetEnumerable("ChipsPFuture").Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();

			ChoiceChipsPHistory = dictionary.GetEnumerable("ChoiceChipsPHistory").Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();
			
			ChipsUnpicked = dictionary.GetEnumerable("ChipsUnpicked").Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();

			MultipliersFuture = dictionary.GetEnumerable("MultipliersFuture").Select(x => x.AsDecimal()).ToArray();
			
			ChoiceAndMultipliersHistory = dictionary.GetEnumerable("ChoiceAndMultipliersHistory").Select(x => x.AsEnumerable().Select(y => y.AsDecimal()).ToArray()).ToArray();

			// MoneyLeft is read through the indexer rather than a helper, so the key must be
			// present and its value convertible to decimal.
			MoneyLeft = System.Convert.ToDecimal(dictionary["MoneyLeft"]);			
		}
	}
}
