/*
 * Plain data shapes for a two-wheel bonus game. The request carries two bool flags plus Clear and
 * Claim. The entry holds one chip wheel and one multiplier wheel with their slice lists and
 * MoneyLeft.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace DorveRo.Network.Models.Games.BonusGameModels
{
	namespace WG_13_002
	{

		/// <summary>
		/// Carries no wheel index or advance count, only flags and the Clear and Claim values.
		/// </summary>
		public class WheelGameRequestDTO
		{
			public bool JustShowedChip
			{
				get;
				set;
			}

			public bool JustShowedMultiplier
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
		/// Holds two Entry objects, one per wheel, beside the slice arrays. ChipWheelSlices here is
		/// decimal, while the chip list in CosmeticSupport is int.
		/// </summary>
		public class WheelMiniGameEntryDTO
		{
			public decimal ChipWheelFactor
			{ 
				get;
				set;
			}

			public Entry ChipWheel
			{ 
				get;
				set;
			}

			public Entry MultWheel
			{ 
				get;
				set;
			}
			
			public decimal MoneyLeft
			{
				get;
				set;
			}
			
			public decimal[] ChipWheelSlices
			{ 
				get;
				set;
			}

			public decimal[] MultiplierWheelSlices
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

				public int N
				{ 
					get;
					set;
				}

				public bool SH
				{
					get;
					set;
				}
			}
		}

		#region Cosmetic support elements

		/// <summary>
		/// Separate from the request and entry types, which do not reference it.
		/// </summary>
		public class CosmeticSupport
		{
			/// <summary>
			/// List of available chip values for chip wheel.
			/// </summary>
			public int[] WheelSlicesChipWheel { get; set; }
			
			/// <summary>
			/// List of available multipliers for multiplier wheel.
			/// </summary>
			public decimal[] WheelSlicesMultiplierWheel { get; set; }
		}

		#endregion
	}
}
