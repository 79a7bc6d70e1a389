using System.Linq;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.Network.Models.Games
{
	/// <summary>
	/// Claudius data contracts.
	/// </summary>
	public class Claudius
	{
		/// <summary>
		/// Reel spin event.
		/// </summary>
		public class ReelSpinEventDTO
		{
			/// <summary>
			/// Free spins triggered instant.
			/// </summary>
			public FreeSpinPackageDTO[] FreeSpinsTriggeredInstant
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Reel spin result.
		/// </summary>
		public class ReelSpinDTO
		{
			/// <summary>
			/// Holds the fields shared by the reel spin reply types.
			/// </summary>
			public Common Common
			{
				get;
				set;
			}

			/// <summary>
			/// A zero based index referring to ReelSetIndex[IndexRow] from ReelSpinGameConfiguration.
			/// This value will be persisted and only be changed (if ever) by either the PickGame or Wheel (choosing from Choices)
			/// and can be referred to ownership of the data by utilizing "ChoiceSource":PickGame/WheelGame in ChoiceData.
			/// </summary>
			public int[] ReelIndex
			{ 
				get;
				set;
			}

			/// <summary>
			/// This array contains the same data as reel data contained in ReelSpinGameConfiguration, however,
			/// since this data cannot be sent in it's current state (its string constants are larger than the
			/// int indices they reference), this data will serve as a replacement for that data.
			/// 
			/// Additionally, all data that is seen here will be sent only once upon first loading into the game,
			/// and the client will be expected to store this value for reference thereafter.
			/// </summary>
			public int[][] ReelsBySymbolIndex
			{ 
				get;
				set;
			}

			/// <summary>
			/// This array contains the per blockDataId (paylines) winning payouts, including if any
			/// have been gambled and won. To obtain the total win for a given frame, simply sum all of this
			/// data together.
			/// 
			/// Note: This data represents the current SLOT winnings for this reel spin, and does not include
			/// award values from Pick nor Wheel games.
			/// </summary>
			public long[] PLW
			{ 
				get;
				set;
			}

			/// <summary>
			/// Reel spin events.
			/// </summary>
			public ReelSpinEventDTO[] ReelSpinEvents
			{
				get;
				set;
			}

			/// <summary>
			/// Progressive.
			/// </summary>
			public ProgressiveDTO[] Progressive
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Shape of ReelSpinDTO without Progressive, used for free spins.
		/// </summary>
		public class ReelSpinDTO_Free
		{
			public Common Common
			{
				get;
				set;
			}

			public int[] ReelIndex
			{ 
				get;
				set;
			}

			public int[][] ReelsBySymbolIndex
			{ 
				get;
				set;
			}

			public long[] PLW
			{ 
				get;
				set;
			}

			public ReelSpinEventDTO[] ReelSpinEvents
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Describes the core game state as of the last data persisted to the client. Some data, such as that described as "Client", will be
		/// done in memory, and not persisted to the client. This object will always be included in a reply, but may be empty (null in the case of the nullable arrays below);
		/// therefore, readers should check for null on each array before indexing a value therein.
		/// Common state for ValraVex and Tiberius etc.
		/// </summary>
		public class GameStateDTO
		{
			public Common Common
			{
				get;
				set;
			}
			
			/// <summary>
			/// Every array here may be null, as the class summary warns, so check each one before
			/// indexing.
			/// </summary>
			public string[] SymbolsAtIndexPosition
			{
				get;
				set;
			}
			
			public long[] ValidPaylineWagers
			{
				get;
				set;
			}
			
			public int[][] ReelsBySymbolIndex
			{ 
				get;
				set;
			}
			
			public TypicalDTO.ClientFreeSpinState[] FreeSpinState
			{ 
				get;
				set;
			}

			/// <summary>
			/// In addition to the above, the following types will be sent by Tiberius and ValraVex; Claudius will only request and receive this data for Tiberius
			/// </summary>
			public WinCelebrationThresholdData WinCelebrationThresholds
			{
				get;
				set;
			}
		}
	}
}
