/*
 * Request and entry shapes for a wheel bonus game, plus a cosmetic table of slice values.
 */
using System;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace DorveRo.Network.Models.Games.BonusGameModels
{
	namespace WG_13_003
	{
		/// <summary>
		/// Has the same three members as the WG_13_001 request: an int advance count with Clear and
		/// Claim.
		/// </summary>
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
		/// Future and Past are arrays of Entry. WheelDisplayFactor is an int, unlike the decimal
		/// MoneyLeft.
		/// </summary>
		public class WheelMiniGameEntryDTO
		{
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
			
			public decimal MoneyLeft
			{
				get;
				set;
			}
			
			public int WheelDisplayFactor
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
				
				public decimal[] WC
				{ 
					get;
					set;
				}
			}
		}

		#region Cosmetic support elements

		/// <summary>
		/// Not referenced by the request or entry types in this file.
		/// </summary>
		public class CosmeticSupport
		{
			/**
				Chip: Wheel lines.
				Ordered Wheels StackedTwo: Wheel lines with wheel index:
				Index 0: WheelIndex (0, 1).
				Index 1: SliceIndex (0, 1, ..., 15).
				Index 2: slice items:
			 */
			public decimal[][][] IndexedWheelSlicesForOrderedWheels
			{
				get;
				set;
			}
		}

		#endregion
	}
}
