/*
 * Holds the data shapes for four reel games, each in its own nested namespace so that repeated
 * class names such as GameStateDTO and ReelSpinDTO stay apart. Every class is a bag of public
 * auto-properties with no constructor, check or logic, so nothing here enforces lengths, ranges or
 * non-null values; any property left unset stays null, false or zero. A game-state class carries
 * the symbol names, the allowed wagers, the current reels and any mode in progress. A spin class
 * carries the new reel positions, PLW and an events array whose entries point to the trigger
 * packages.
 */
namespace DorveRo.Network.Models.Games {
  // ReSharper disable once InconsistentNaming
	namespace Beanstalk {
		/// <summary>
		/// A grid position given by reel and row; both are byte, so each index is limited to 0 to
		/// 255.
		/// </summary>
		public class JackStatusDTO {
			public byte ReelIndex { get; set; }
			public byte RowIndex { get; set; }
		}
		
		/// <summary>
		/// Keeps one position in LeftMost apart from the rest in Others; nothing here checks that
		/// LeftMost is really left of the others or that Others leaves it out.
		/// </summary>
		public class RespinModeTriggerDTO {
			public JackStatusDTO LeftMost { get; set; }
			public JackStatusDTO[] Others { get; set; }
		}
		
		public class RespinModeStateDTO {
			public int[] EmptyLocked { get; set; }
			public JackStatusDTO LeftMost { get; set; }
			public JackStatusDTO[] Others { get; set; }
		}
		
		public class ClientFreeSpinStateDTO {
			/// <summary>
			/// OriginalTotalFreeSpins is an array beside a single NumRemainingFreeSpins, so it can
			/// hold several totals while the count left is one number.
			/// </summary>
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			/// <summary>
			/// RequiredWager and SampleCompliantFreeSpinWagers travel together, but nothing in this
			/// type ties the required wager to the sample list.
			/// </summary>
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
		}
		
		public class FreeSpinPackageDTO {
			public int NumFreeSpins { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long RequiredWager { get; set; }
			public int[] IndicatorReels { get; set; }
		}
		
		/// <summary>
		/// Each trigger field is an array, so one event can carry no trigger, one, or several of
		/// each kind.
		/// </summary>
		public class ReelSpinEventDTO_Paid {
			public FreeSpinPackageDTO[] FreeSpinsTriggerInstant { get; set; }
			public RespinModeTriggerDTO[] RespinTriggerInstant { get; set; }
		}
		
		public class ReelSpinDTO_Paid {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			/// <summary>
			/// The two padding arrays and the reels are jagged, so each inner array can have its
			/// own length rather than one fixed grid.
			/// </summary>
			public int[][] SpinResultPaddingBefore { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int[][] SpinResultPaddingAfter { get; set; }
			public long[] PLW { get; set; }
			public ReelSpinEventDTO_Paid[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		}

		public class ReelSpinEventDTO_Respin {
			public RespinModeTriggerDTO[] RespinTriggerInstant { get; set; }
		}
		
		/// <summary>
		/// Every reel field here has one more array level than in the paid spin (int[][] positions,
		/// int[][][] symbols), so one respin response holds several reel sets.
		/// </summary>
		public class ReelSpinDTO_Respin {
			public Common Common { get; set; }
			public int[][] PReelIndex { get; set; }
			public int[][][] PSpinResultPaddingBefore { get; set; }
			public int[][][] PReelsBySymbolIndex { get; set; }
			public int[][][] PSpinResultPaddingAfter { get; set; }
            /// <summary>
            /// A single int rather than an array, so one response names at most one reel for this
            /// value.
            /// </summary>
            public int ReelIndexOfRisingJack { get; set; }
			public long[] PLW { get; set; }
			public ReelSpinEventDTO_Respin[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		}

		public class ReelSpinEventDTO_Free {
			public FreeSpinPackageDTO[] FreeSpinsTriggerInstant { get; set; }
		}
		
		public class ReelSpinDTO_Free {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] SpinResultPaddingBefore { get; set; }
			/// <summary>
			/// The free spin sends the underlying symbols plus, per reel, the row indices for an
			/// overlay, as two separate jagged arrays.
			/// </summary>
			public int[][] ReelsBySymbolIndexUnderlying { get; set; }
			public int[][] SpinResultPaddingAfter { get; set; }
			public int[][] PerReelRowIndicesForOverlay { get; set; }
			public long[] PLW { get; set; }
			public ReelSpinEventDTO_Free[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		}
		
		/// <summary>
		/// The full state also carries the symbol names and valid wagers, and the free-spin and
		/// respin states as arrays that may be empty.
		/// </summary>
		public class GameStateDTO {
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			/// <summary>
			/// Maps a symbol name to its list of component names; being an interface type, any
			/// dictionary implementation may be assigned.
			/// </summary>
			public System.Collections.Generic.IDictionary<string, string[]> BaseTallSymbolToComponents { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] SpinResultPaddingBefore { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int[][] SpinResultPaddingAfter { get; set; }
			public ClientFreeSpinStateDTO[] FreeSpinState { get; set; }
			public RespinModeStateDTO[] RespinModeState { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	}

	// ReSharper disable once InconsistentNaming
	namespace Evmelor {
		/// <summary>
		/// Uses the shared TypicalDTO package and the property name FreeSpinsTriggeredInstant,
		/// where Beanstalk uses its own package and FreeSpinsTriggerInstant, so code reading one
		/// cannot read the other through the same type.
		/// </summary>
		public class ReelSpinEventDTO {
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
		}

		public class ReelSpinDTO {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		}

		public class GameStateDTO {
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public TypicalDTO.ClientFreeSpinState[] FreeSpinState { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	}

	// ReSharper disable once InconsistentNaming
	namespace Evmelor2 {

		/// <summary>
		/// Asks for a number of throws, with a Clear flag and an unsigned Claim amount.
		/// </summary>
		public class DiceGameRequestDTO {
			public int NumThrows { get; set; }
			public bool Clear { get; set; }
			public ulong Claim { get; set; }
		}
		
		public class DiceGameInPlayDTO {
			/// <summary>
			/// One dice throw: the two dice values, whether a multiplier is added, and the factors
			/// and pay; no formula links PayHere to the factors in this type.
			/// </summary>
			public class Throw {
				public int DiceA { get; set; }
				public int DiceB { get; set; }
				public bool AddMultiplier { get; set; }
				public ulong MultiplierHere { get; set; }
				public ulong BaseNumberHere { get; set; }
				public ulong DiceNumberFactor { get; set; }
				public ulong BaseNumberFactor { get; set; }
				public ulong PayHere { get; set; }
			}
			
			/// <summary>
			/// WagerBasis and MoneyLeft are signed long, while the throw amounts are unsigned
			/// ulong.
			/// </summary>
			public long WagerBasis { get; set; }
			/// <summary>
			/// Throws still to come and throws already made are sent as whole arrays.
			/// </summary>
			public Throw[] FutureThrows { get; set; }
			public Throw[] PastThrows { get; set; }
			public long[] PossibleCompletionBonus { get; set; }
			public long MoneyLeft { get; set; }
		}

		public class ReelSpinEventDTO {
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
			/// <summary>
			/// Adds the dice-game trigger next to the free-spin trigger, so one event can carry
			/// both.
			/// </summary>
			public DiceGameInPlayDTO[] DiceGameTriggered { get; set; }
		}

		public class ReelSpinDTO {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		}

		public class GameStateDTO {
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public TypicalDTO.ClientFreeSpinState[] FreeSpinState { get; set; }
			/// <summary>
			/// The in-progress dice game is an array like the free-spin state, so none can be sent.
			/// </summary>
			public DiceGameInPlayDTO[] DiceGameInPlay { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	}

	// ReSharper disable once InconsistentNaming
	namespace CaddyShaq {
		/// <summary>
		/// The same five fields as Beanstalk's ClientFreeSpinStateDTO, but a separate type.
		/// </summary>
		public class ClientFreeSpinState {
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
		}

		public class ShaqSpinStateDTO {
			/// <summary>
			/// Records the reel that triggered the spins, how many have been played so far and the
			/// wagers allowed.
			/// </summary>
			public int TriggeringReelIndex { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public int NumSpinsSoFar { get; set; }
			/// <summary>
			/// The spins left, the wager each must use and what the batch has won so far, as in a
			/// free-spin state.
			/// </summary>
			public int NumRemainingShaqSpins { get; set; }
			public long RequiredWager { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
		}
		
		public class ShaqSpinPackageDTO {
			public int TriggeringReelIndex { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			/// <summary>
			/// Tells whether the package came from free spins.
			/// </summary>
			public bool FromFreeSpins { get; set; }
			/// <summary>
			/// The spins awarded and the wager each must use.
			/// </summary>
			public int NumShaqSpins { get; set; }
			public long RequiredWager { get; set; }
		}

		public class SingleMovePackageDTO {
			/// <summary>
			/// A move's outcome as a Swing and a Gopher value.
			/// </summary>
			public int Swing { get; set; }
			public int Gopher { get; set; }
		}
		
		/// <summary>
		/// Holds one move package per quality level: worst, medium and best.
		/// </summary>
		public class ByQualityMoveBreakdownDTO { 
			public SingleMovePackageDTO Worst { get; set; } 
			public SingleMovePackageDTO Medium { get; set; }
			public SingleMovePackageDTO Best { get; set; }
		}
		
		public class GolfAdvanceRequestDTO {
			/// <summary>
			/// The quality is a plain string, so any text can be sent; nothing here limits it to
			/// the three levels of ByQualityMoveBreakdownDTO.
			/// </summary>
			public string MoveQuality { get; set; }
		}
		
		public class GolfAdvance2RequestDTO {
			public string MoveQuality { get; set; }
			/// <summary>
			/// Adds a flag for taking everything on the final swing.
			/// </summary>
			public bool TakeAllOnFinalSwing { get; set; }
		}

		public class GolfAdvanceResultDTO {
			public Common Common { get; set; }
			public long ChipsWon { get; set; }
			public ByQualityMoveBreakdownDTO[] NextMoveSetOnContinue { get; set; }			
			public GolfGameOverDTO[] PossibleGolfGameOver { get; set; }
		}

		public class GolfAdvanceResult2DTO {
			public Common Common { get; set; }
			public long ChipsWon { get; set; }
			/// <summary>
			/// The second result form adds the chip groups sent to the balance, as a jagged array.
			/// </summary>
			public int[][] PossibleChipGroupsSentToBalance { get; set; }
			public ByQualityMoveBreakdownDTO[] NextMoveSetOnContinue { get; set; }			
			public GolfGameOverDTO[] PossibleGolfGameOver { get; set; }
		}
		
		public class GolfGameOverResultDTO {
			public Common Common { get; set; }
			public TypicalDTO.FreeSpinPackageDTO FreeSpinsTriggeredHere { get; set; }
			public int[][] PossibleChipGroupsSentToBalance { get; set; }
		}
		
		/// <summary>
		/// The result of skipping: the wins of the skipped swings, the hole finished and its par,
		/// the next hole and any full-course bonus.
		/// </summary>
		public class GolfSkipResultDTO {
			public Common Common { get; set; }
			public TypicalDTO.FreeSpinPackageDTO FreeSpinsTriggeredHere { get; set; }
			public int[] SkippedSwingChipWins { get; set; }
			public int FinishedGolfHole { get; set; }
			public int ParThisHole { get; set; }
			public FullCourseBonusDTO[] PossibleFullCourseBonus { get; set; }
			public int NextGolfHole { get; set; }
			public PlayToCourseCompletionDTO FollowingPlayToCourseCompletion { get; set; }
		}
		
		/// <summary>
		/// The golf bonus in progress: the hole, the position along it, chips already paid and the
		/// single next move set.
		/// </summary>
		public class GolfBonusInPlayDTO {
			public int GolfHole { get; set; }
			public int PositionAlongLength { get; set; }
			public long[] ChipPayHistoryAlreadyPaid { get; set; }
			public ByQualityMoveBreakdownDTO NextMoveSet { get; set; }			
		}

		public class PlayToCourseCompletionDTO {
			/// <summary>
			/// Maps a hole number to an int array.
			/// </summary>
			public System.Collections.Generic.IDictionary<int, int[]> HoleToSwingCountChipsFS { get; set; }
		}
		
		public class FullCourseBonusDTO {
			public PlayToCourseCompletionDTO PlayForFullCourse { get; set; }
			public long ChipsWon { get; set; }
		}
		
		public class GolfGameOverDTO {
			public int FinishedGolfHole { get; set; }
			public int NumFreeSpinsWon { get; set; }
			public int[] ChipPayHistoryAlreadyPaid { get; set; }
			public int NumChipGroupsSentToBalance { get; set; }
			public int ParThisHole { get; set; }
			public FullCourseBonusDTO[] PossibleFullCourseBonus { get; set; }
			public int NextGolfHole { get; set; }
		}
			
		public class ReelSpinEventDTO_Paid {
			public ShaqSpinPackageDTO[] ShaqSpinsTriggered { get; set; }
			public GolfBonusInPlayDTO[] GolfBonusTriggered { get; set; }
		}
		
		public class ReelSpinEventDTO_Free {
			public ShaqSpinPackageDTO[] ShaqSpinsTriggered { get; set; }
		}
		
		/// <summary>
		/// The event type is a type parameter, so one spin class can carry either the paid or the
		/// free event class.
		/// </summary>
		public class ReelSpinDTO<ReelSpinEvent> {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public ReelSpinEvent[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		}

		public class ShaqSpinResultDTO {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			/// <summary>
			/// Tells whether the run of these spins ends with this result.
			/// </summary>
			public bool SpinsEnd { get; set; }
		}
		
		public class HackedClearGolfGameResponseDTO {
			public Common Common { get; set; }
			public TypicalDTO.FreeSpinPackageDTO FreeSpinsTriggeredHere { get; set; }
		}

		/// <summary>
		/// Adds the golf and shaq-spin states, a concrete Dictionary of hole to par and length, and
		/// PaylinesForm1 as unsigned longs.
		/// </summary>
		public class GameStateDTO {
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public ShaqSpinStateDTO[] ShaqSpinState { get; set; }
			public GolfBonusInPlayDTO[] GolfBonus { get; set; }
			public ClientFreeSpinState[] FreeSpinState { get; set; }
			public GolfGameOverDTO[] PossibleGolfGameOver { get; set; }
			public PlayToCourseCompletionDTO PlayToCourseCompletion { get; set; }
			public System.Collections.Generic.Dictionary<int, int[]> HoleToParAndLength { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
			public ulong[] PaylinesForm1 { get; set; }
        }
	}
}
