/*
 * Data-transfer classes for a third game's server messages, with no logic. A reel spin's events
 * may trigger instant free-spin packages or list possible wild features. GameStateDTO holds the
 * full state, including those wild features and free-spin states.
 */
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.Network.Models.Games.Tiberius;
using System;

namespace DorveRo.Network.Models.Games
{
	namespace Otho
	{
		public class WildFeatureDisplayDTO
		{
			public WildFeatureDisplayDTO() { }
			public int[][] PerReelRowIndicesForOverlay {get;set;}
			public int[] PossibleMultiplier {get;set;}
			public string[] Aux {get;set;}
		}

		public class ReelSpinEventDTO
		{
			public ReelSpinEventDTO() { }
			/// <summary>
			/// Same key as the second one InstantFreeSpinsSpinResult tries when parsing.
			/// </summary>
			public FreeSpinPackageDTO[] FreeSpinsTriggerInstant { get; set; }
			public WildFeatureDisplayDTO[] PossibleWildFeature { get; set; }
		}

		public class ReelSpinDTO
		{
			public ReelSpinDTO() { }
			public Common Common { get; set; }
			public int[] ReelIndex {get;set;}
			
			public int[][] ReelsBySymbolIndex { get; set; }
			public Int64[] PLW { get; set; }

			public ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public ProgressiveDTO[] Progressive { get; set; }
		}

		public class GameStateDTO
		{
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public Int64[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public WildFeatureDisplayDTO[] PossibleWildFeature { get; set; }
			public ClientFreeSpinState[] FreeSpinState {get;set;}
			public WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
            public UInt64[] PaylinesForm1 { get; set; }
        }
	}
}
