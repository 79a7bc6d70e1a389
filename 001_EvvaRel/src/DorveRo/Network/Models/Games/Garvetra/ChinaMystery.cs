/*
 * Holds the data shapes for a machine that has a Balance of Fortune feature, along with a cheat
 * request carrying only a CheatType string. Each class is public auto-properties with no logic or
 * checks. BalanceOfFortuneAvailableDTO appears in the spin, the free-spin package and the
 * free-spin state, so any of them can offer it.
 */
namespace DorveRo.Network.Models.Games.Garvetra {
	// ReSharper disable once InconsistentNaming
	namespace ChinaMystery {
		public class ChinaMysteryCheat {
			public string CheatType { get; set; }
		}
		
		/// <summary>
		/// The spin request, with the same short keys as the other Garvetra machines: SO the reels
		/// held, CLP the wager (total, lines, per line; or the free-spin wager), FSRT the free spins
		/// remaining then each batch's total, SW the side wager.
		/// </summary>
		public class ChinaMysterySpinRequest {
			public int[] SO { get; set; }
			public long[] CLP { get; set; }
			public int[] FSRT { get; set; }
			public long SW { get; set; }
		}

		public class ReelSpinEventDTO {
			public FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
		}
		
		public class ReelSpinDTO {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			/// <summary>
			/// Win thresholds are sent as strings with each spin.
			/// </summary>
			public string[] WinThresholds { get; set; }
			public ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
			public BalanceOfFortuneAvailableDTO[] BalanceOfFortuneAvailable { get; set; }
		}

		public class BalanceOfFortuneAvailableDTO {
			public bool BScreen { get; set; }
			/// <summary>
			/// Gives a chip range from MinChips to MaxChips, with a BScreen flag.
			/// </summary>
			public long MinChips { get; set; }
			public long MaxChips { get; set; }
		}

		public class FreeSpinPackageDTO {
			/// <summary>
			/// A jagged array named for mapping a payline index to free-spin counts.
			/// </summary>
			public int[][] PaylineIndexToNumFreeSpins { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long RequiredWager { get; set; }
			public BalanceOfFortuneAvailableDTO[] BalanceOfFortuneAvailable { get; set; }
		}

		public class BalanceOfFortuneState {
			public int BasisFreeSpinCount { get; set; }
			/// <summary>
			/// MoneyLeft and the claimed Amount are decimal, while wagers here are long.
			/// </summary>
			public decimal MoneyLeft { get; set; }
		}
		
		public class ClientFreeSpinState {
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
			public BalanceOfFortuneAvailableDTO[] BalanceOfFortuneAvailable { get; set; }
		}
		
		public class BalanceOfFortuneClaimResult {
			public Common Common { get; set; }
			public decimal Amount { get; set; }
		}
		
		public class ChinaMysteryGameStateDTO {
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public ClientFreeSpinState[] FreeSpinState { get; set; }
			public BalanceOfFortuneState[] BalanceOfFortuneState { get; set; }
			/// <summary>
			/// A single minimum free-spin count for the Balance of Fortune, beside its state array.
			/// </summary>
			public int BalanceOfFortuneFreeSpinMinimum { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	}
}
