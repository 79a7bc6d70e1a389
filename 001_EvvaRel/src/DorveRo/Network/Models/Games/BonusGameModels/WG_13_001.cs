using System;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace DorveRo.Network.Models.Games.BonusGameModels
{
	/// <summary>
	/// Wheel mini game 13, game 001. The client asks for a number of wheel advances and reads
	/// entries back.
	/// </summary>
	namespace WG_13_001
	{
		public class WheelGameRequestDTO
		{
			public int NumAdvance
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
		/// Future and Past share one Entry type. LineWagerBasis is an int here but a decimal in
		/// PG_13_003.
		/// </summary>
		public class WheelMiniGameEntryDTO
		{
			public int LineWagerBasis
			{ 
				get;
				set;
			}

			public Entry[] Future
			{ 
				get;
				set;
			}

			public Entry[] Past
			{ 
				get;
				set;
			}

			public int[] PossibleFrogSlotMultiplier
			{
				get;
				set;
			}

			public decimal MoneyLeft
			{
				get;
				set;
			}

			/// <summary>
			/// Wheel entry.
			/// </summary>
			public class Entry
			{
				public int SI
				{ 
					get;
					set;
				}

				public decimal[] W
				{ 
					get;
					set;
				}

				public decimal[] MOR
				{
					get;
					set;
				}
			}
		}

		#region Cosmetic support elements

		/// <summary>
		/// Data needed to spin one wheel.
		/// </summary>
		public class CosmeticSupport
		{
			/// <summary>
			/// Slices grouped into two dims:
			/// Index 1: base forward index. Delta sub indexing relative to this.
			/// Index 2: indexed on current locked wheel-stop, as final wheel movement result will be deltas from this.
			/// </summary>
			public decimal[][] IndexedPrimarySlices { get; set; }
		}

		#endregion
	}
}
