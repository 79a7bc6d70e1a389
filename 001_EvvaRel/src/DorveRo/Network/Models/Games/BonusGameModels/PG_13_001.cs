/*
 * Request and entry shapes for one pick bonus game. The request carries chosen chip and multiplier
 * pick ids with Clear and Claim. The entry carries chip and multiplier arrays, their histories,
 * the unpicked chips and MoneyLeft.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace DorveRo.Network.Models.Games.BonusGameModels
{
	/// <summary>
	/// Namespace "PG_13_001" - Mini game id: 13 - Game id: 001
	/// </summary>
	namespace PG_13_001
	{
		public class PickGameRequestDTO
		{
			public int[] ChipPickIDs
			{ 
				get;
				set;
			}

			public int[] MultiplierPickIDs
			{ 
				get;
				set;
			}

			public bool Clear
			{ 
				get;
				set;
			}

			public decimal Claim
			{ 
				get;
				set;
			}
		}

		/// <summary>
		/// The history arrays are jagged, so their inner arrays may differ in length.
		/// </summary>
		public class PickMiniGameEntryDTO
		{
			public decimal[] ChipsFuture
			{
				get;
				set;
			}

			public decimal[][] ChoiceAndChipsAmountHistory
			{
				get;
				set;
			}

			public decimal[][] ChipsPFuture
			{
				get;
				set;
			}

			public decimal[][] ChoiceChipsPHistory
			{ 
				get; 
				set; 
			}

			public decimal[][] ChipsUnpicked { get; set; }

			public decimal[] MultipliersFuture
			{
				get;
				set;
			}

			public decimal[][] ChoiceAndMultipliersHistory
			{
				get;
				set;
			}

			public decimal MoneyLeft
			{
				get;
				set;
			}
		}
	}
}
