/*
 * Data-transfer classes for another game's server messages, with no logic. A reel spin's events
 * can trigger pick games, each with a primary choice, alternate choices and an int[][] of
 * positions; a choice lists chip amounts and free-spin counts. PickToClaimChipsResponseDTO returns
 * a chip amount. GameStateDTO holds the full state, including free-spin and pick-game states and a
 * transform-symbol index.
 */
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.Network.Models.Games.Tiberius;
using System;

namespace DorveRo.Network.Models.Games
{
	namespace Nero
	{
		/// <summary>
		/// Spin count, wager sample array and required wager, the same fields FreeSpinState takes
		/// from a package.
		/// </summary>
		public class FreeSpinPackageDTO
		{
			public FreeSpinPackageDTO() { }
			public int NumFreeSpins { get; set; }
			public Int64[] SampleCompliantFreeSpinWagers { get; set; }
			public Int64 RequiredWager { get; set; }
		}
		
		public class PickToClaimChipsResponseDTO
		{
			public PickToClaimChipsResponseDTO() { }
			public Common Common { get; set; }
			public Int64 Chips { get; set; }
		}

		public class ReelSpinEventDTO
		{
			public ReelSpinEventDTO() { }
			public PickGameDTO[] PickGameTriggered { get; set; }
		}

		public class ReelSpinDTO
		{
			public ReelSpinDTO() { }
			public Common Common { get; set; }
			public int[] ReelIndex {get;set;}
			
			public int[][] ReelsBySymbolIndex { get; set; }
			/// <summary>
			/// GameStateDTO names its counterpart TransformSymbolTargetSymbolIndex, so the two
			/// messages use different property names.
			/// </summary>
			public int TransformSymbolTargetIndex { get; set; }

			public Int64[] PLW { get; set; }
			public ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public ProgressiveDTO[] Progressive { get; set; }
		}

		/// <summary>
		/// Same five fields as Galba's ClientFreeSpinState.
		/// </summary>
		public class ClientFreeSpinStateDTO
		{
			public ClientFreeSpinStateDTO() { }
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public Int64 RequiredWager { get; set; }
			public Int64[] SampleCompliantFreeSpinWagers { get; set; }
			public Int64 AmountWonInBatchSoFar { get; set; }
		}

		public class PickGameChoiceDTO
		{
			public PickGameChoiceDTO() { }
			public Int64[] Chips {get;set;}
			public int[] FreeSpins {get;set;}
		}

		public class PickGameDTO
		{
			public PickGameDTO() { }
			public PickGameChoiceDTO Primary {get;set;}
			/// <summary>
			/// An array, so one pick game can offer several alternates besides the primary choice.
			/// </summary>
			public PickGameChoiceDTO[] Alternates {get;set;}
			public int[][] PositionsAsReelRows {get;set;}
		}

		public class GameStateDTO
		{
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public Int64[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int TransformSymbolTargetSymbolIndex { get; set; }		
			public ClientFreeSpinStateDTO[] FreeSpinState {get;set;}
			public PickGameDTO[] PickGameState { get; set; }
            public WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
            public UInt64[] PaylinesForm1 { get; set; }
        }
	}
}
