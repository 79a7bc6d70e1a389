/*
 * Data-transfer classes for another game family. They are generic over its wheel, pick and
 * wheel-cosmetic bonus types, so each game supplies its own bonus DTOs. A spin response holds
 * events listing accumulated symbols, free spins triggered from accumulation or instantly, and
 * triggered wheel or pick bonuses. The game state holds the common reel and wager fields plus
 * bonuses in progress. StateBuilder turns WinCelebrationThresholdData entries into
 * CelebrationThreshHolds.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models.Games
{
	namespace Tiberius
	{
		public class BonusGameResultDTO
		{
			public Common Common {get;set;}
		}

		public class ReelSpinEventDTO<Wheel, Pick>
		{
			public ReelSpinEventDTO()
			{
			}
			public int[] AccumulatedSymbols {get;set;}
			public DorveRo.Network.Models.Games.TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredFromAccumulated {get;set;}
			public DorveRo.Network.Models.Games.TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant {get;set;}

			/// <summary>
			/// These are public fields, not properties; Json.NET still serializes them by default.
			/// </summary>
			public Wheel[] WheelBonusTriggered;
			public Pick[] PickBonusTriggered;
		}
		public class ReelSpinDTO<Wheel, Pick>
		{
			public ReelSpinDTO()
			{
			}
			public Common Common {get;set;}
			public int[] ReelIndex {get;set;}
			public int[][] ReelsBySymbolIndex {get;set;}
			public long[] PLW {get;set;}
			public Tiberius.ReelSpinEventDTO<Wheel, Pick>[] ReelSpinEvents {get;set;}
			public DorveRo.Network.Models.Games.TypicalDTO.ProgressiveDTO[] Progressive {get;set;}

		}
		public class GameStateDTO<Wheel, Pick, WheelCosmetic>
		{
			public GameStateDTO()
			{
			}

			public Common Common { get; set; }

			public string[] SymbolsAtIndexPosition { get; set; }

			public long[] ValidPaylineWagers { get; set; }

			public int[][] ReelsBySymbolIndex { get; set; }

			public int FreeSpinAccumulatorSymbols { get; set; }

			public DorveRo.Network.Models.Games.TypicalDTO.ClientFreeSpinState[] FreeSpinState { get; set; }

			public Wheel[] WheelBonusInProgress { get; set; }

			public Pick[] PickBonusInProgress { get; set; }

			public WheelCosmetic WheelCosmeticSupport { get; set; }

            public WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
        }

        /// <summary>
        /// Entries is passed whole to StateBuilder, which wraps each non-null Entry.
        /// </summary>
        public class WinCelebrationThresholdData
        {
            public WinCelebrationThresholdData()
            {
            }

            public Entry[] Entries { get; set; }

            public class Entry
            {
				public long Max { get; set; }

				public string Level { get; set; }
            }
        }
	}
}
