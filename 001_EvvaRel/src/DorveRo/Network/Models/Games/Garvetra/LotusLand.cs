using DorveRo.Network.Models;

namespace DorveRo.Network.Models.Games.Garvetra {
	// ReSharper disable once InconsistentNaming
	/// <summary>
	/// Messages of the Garvetra machine with per-reel multipliers and scatter pays; property names
	/// are the server's keys. Its free spins come as instant free-spin packages, as LionFestival's.
	/// </summary>
	namespace LotusLand {
		public class FreeSpinPackageDTO {
			/// <summary>
			/// One pair a line: a payline index and the free spins it grants.
			/// </summary>
			public int[][] PaylineIndexToNumFreeSpins { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long RequiredWager { get; set; }
		}

		public class ReelSpinEventDTO {
			public LotusLand.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
		}

		/// <summary>
		/// A win paid for scatter symbols anywhere on the reels, apart from the paylines.
		/// </summary>
		public class ScatterPayWinDTO {
			public long Chips { get; set; }
		}

		public class ReelSpinDTO {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public LotusLand.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
			/// <summary>
			/// For each reel, the multipliers it may apply; empty when none applies.
			/// </summary>
			public int[][] PossiblePerReelMultipliers { get; set; }
			/// <summary>
			/// Optional-array field: empty, or one scatter win.
			/// </summary>
			public LotusLand.ScatterPayWinDTO[] PossibleScatterPayWin { get; set; }
		}

		public class ClientFreeSpinState {
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
		}

		public class LotusLandGameStateDTO {
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public LotusLand.ClientFreeSpinState[] FreeSpinState { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	}
}
