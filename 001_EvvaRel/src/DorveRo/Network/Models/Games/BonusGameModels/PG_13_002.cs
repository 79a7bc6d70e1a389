using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace DorveRo.Network.Models.Games.BonusGameModels
{
	/// <summary>
	/// Namespace "PG_13_002" - Mini game id: 13 - Game id: 002
	/// </summary>
	namespace PG_13_002
	{
		/// <summary>
		/// Christmas present smash game.
		/// </summary>
		public class PickGameRequestDTO
		{
			/// <summary>
			/// Pick IDs sent for game 002. Clear and Claim travel in the same request.
			/// </summary>
			public int[] Picks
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
		/// Christmas present smash game.
		/// </summary>
		public class PickMiniGameEntryDTO
		{
			/// <summary>
			/// Jagged per-pick chip values: future, already won, and never picked.
			/// </summary>
			public decimal[][] ChipPicksFuture
			{ 
				get;
				set;
			}

			public decimal[][] ChipPicksWinHistory
			{ 
				get;
				set;
			}

			public decimal[][] ChipPicksUnpicked { get; set; }

			public decimal MoneyLeft
			{
				get;
				set;
			}
		}
	}
}
