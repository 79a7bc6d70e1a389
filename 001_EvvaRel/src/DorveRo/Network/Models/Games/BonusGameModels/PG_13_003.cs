using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace DorveRo.Network.Models.Games.BonusGameModels
{
	/// <summary>
	/// Namespace "PG_13_003" - Mini game id: 13 - Game id: 003
	/// </summary>
	namespace PG_13_003
	{
		/// <summary>
		/// Christmas jail break game.
		/// </summary>
		public class PickGameRequestDTO
		{
			/// <summary>
			/// Request shape matches game 002, with its own pick IDs.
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
		/// Christmas jail break game.
		/// </summary>
		public class PickMiniGameEntryDTO
		{
			/// <summary>
			/// Server state for game 003. Future and Past hold entries of different types, and only
			/// PastEntry carries a PID.
			/// </summary>
			public decimal LineWagerBasis
			{ 
				get;
				set;
			}
			
			public FutureEntry[] Future
			{ 
				get;
				set;
			}
			
			public PastEntry[] Past
			{ 
				get;
				set;
			}

			/// <summary>
			/// Jagged int arrays, one inner array per entry.
			/// </summary>
			public int[][] SuperCollects
			{ 
				get;
				set;
			}
			
			public int[][] PostJailReveals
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
			/// Future entry class.
			/// </summary>
			public sealed class FutureEntry
			{
				/// <summary>
				/// Gets or sets set of chips earned per pick.
				/// </summary>
				public int[] CH
				{ 
					get;
					set;
				}

				/// <summary>
				/// Gets or sets set of chips choice per pick.
				/// </summary>
				public bool[] CO
				{ 
					get;
					set;
				}
			}

			/// <summary>
			/// Past entry class.
			/// </summary>
			public class PastEntry
			{
				public int PID
				{ 
					get;
					set;
				}
				
				public int[] CH
				{ 
					get;
					set;
				}
				
				public bool[] CO
				{ 
					get;
					set;
				}
			}
		}
	}
}
