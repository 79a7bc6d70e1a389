/*
 * Declares plain data classes for several slot machines, grouped by nested namespace (Frontier,
 * Glee, Garvetra, Luxor, ValraVex), that carry game state, spin results and bonus-game requests
 * and responses. Every class holds only public auto-properties with no logic, so nothing checks
 * lengths, ranges or nulls. Reference-typed properties read null, and numbers and bools read zero
 * or false, until something assigns them. Each machine's game-state class gathers reels, wagers,
 * free-spin state and bonus records. Its spin-result class carries one spin's reels and an array
 * of events, and those events hold the same bonus entry types the game state keeps in progress.
 */
namespace DorveRo.Network.Models.Games {
    namespace Frontier {
        /// <summary>
        /// The A and B pick responses share Common and Flipped. Only B adds ChipsAwardedIfWin, so
        /// code holding an A response has no chip array to read.
        /// </summary>
        public class PickAResponseDTO {
            public Common Common { get; set; }
            public string[] Flipped { get; set; }
        }
        public class PickBResponseDTO {
            public Common Common { get; set; }
            public string[] Flipped { get; set; }
            public int[] ChipsAwardedIfWin { get; set; }
        }
        /// <summary>
        /// NumTiles, the series index and the progress counter are ints, while ChipFactor is a
        /// long. FirstPick is jagged, so each inner string array is allocated on its own and may
        /// differ in length or be null.
        /// </summary>
        public class PickGameInPlayDTO {
            public int NumTiles { get; set; }
            public long ChipFactor { get; set; }
            public string[][] FirstPick { get; set; }
            public int[] FirstPickIndex { get; set; }
            public int ChipPrizeSeriesIndex { get; set; }
            public int ProgressThroughChipPrizeSeries { get; set; }
        }
        /// <summary>
        /// Spelled HILO here but HiLo in the game-over class below. C# names are case-sensitive, so
        /// both spellings must be kept as written wherever the types are referenced.
        /// </summary>
        public class HILOGameInPlayDTO {
            public int CurrentShown { get; set; }
            /// <summary>
            /// Same int[][] type and name as the field in HiLoGameOverDTO, so an in-play and a
            /// game-over record expose this history with one shape.
            /// </summary>
            public int[][] PastShownActualHighPaid { get; set; }
        }
        public class HiLoGameOverDTO {
            /// <summary>
            /// Won is a plain bool, so an unassigned instance reads as a loss.
            /// </summary>
            public bool Won { get; set; }
            public int[] PossibleGameOverPrize { get; set; }
            public int[][] PastShownActualHighPaid { get; set; }
        }
        public class PickGamePickRequestDTO {
            public int Index { get; set; }
        }
        /// <summary>
        /// KnownMoneyWon is decimal, while the hi-lo prize and award fields in this namespace are
        /// ints.
        /// </summary>
        public class HiLoGameOverRequestDTO {
            public decimal KnownMoneyWon { get; set; }
        }
        public class HiLoAdvanceRequestDTO {
            /// <summary>
            /// As a bool with no third state, an unassigned request reads as High = false.
            /// </summary>
            public bool High { get; set; }
        }
        public class HiLoPlayResultDTO {
            public Common Common { get; set; }
            public int ActualValueFlipped { get; set; }
            public int[] AwardedForSuccessfulFlip { get; set; }
            /// <summary>
            /// GameOver is typed as an array of HiLoGameOverDTO rather than a single object, so
            /// null, empty and multi-entry arrays are all representable. Nothing here limits its
            /// length.
            /// </summary>
            public Frontier.HiLoGameOverDTO[] GameOver { get; set; }
        }
        /// <summary>
        /// Both free-spin fields use the TypicalDTO package type. HiLoGameTriggered and
        /// PickGameTriggered hold the same in-play classes that GameStateDTO keeps as
        /// HiLoGameInProgress and PickGameInProgress.
        /// </summary>
        public class ReelSpinEventDTO {
            public int[] AccumulatedSymbols { get; set; }
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredFromAccumulated { get; set; }
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
            public Frontier.HILOGameInPlayDTO[] HiLoGameTriggered { get; set; }
            public Frontier.PickGameInPlayDTO[] PickGameTriggered { get; set; }
        }
        /// <summary>
        /// One spin result. ReelIndex is flat, ReelsBySymbolIndex is jagged per inner array, and
        /// ReelSpinEvents is an array of this namespace's event class.
        /// </summary>
        public class ReelSpinDTO {
            public Common Common { get; set; }

            public int[] ReelIndex { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public long[] PLW { get; set; }
            public Frontier.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
            public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
        }
        /// <summary>
        /// Holds in-progress and game-over records for both the hi-lo and pick games, next to the
        /// reels, wagers and TypicalDTO free-spin state.
        /// </summary>
        public class GameStateDTO {
            public Common Common { get; set; }
            public string[] SymbolsAtIndexPosition { get; set; }
            public long[] ValidPaylineWagers { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            /// <summary>
            /// A single int count, whereas the spin event's AccumulatedSymbols is an int array.
            /// </summary>
            public int FreeSpinAccumulatorSymbols { get; set; }
            public int[][] NaturalChipWinProgressionSeries { get; set; }
            public TypicalDTO.ClientFreeSpinState[] FreeSpinState { get; set; }
            public Frontier.HILOGameInPlayDTO[] HiLoGameInProgress { get; set; }
            public Frontier.HiLoGameOverDTO[] HiLoGameOver { get; set; }
            public Frontier.PickGameInPlayDTO[] PickGameInProgress { get; set; }
            /// <summary>
            /// Every game-state class in this file carries WinCelebrationThresholds as one
            /// Tiberius.WinCelebrationThresholdData object, not an array.
            /// </summary>
            public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
        }
    }
    namespace Glee {
        /// <summary>
        /// Fields match the ValraVex ClientFreeSpinState and most of the LionFestival one, with
        /// ActNumberToPositiveStarCount added. They remain unrelated types, so an instance of one
        /// cannot be assigned to a property typed as another.
        /// </summary>
        public class ClientFreeSpinState {
            public int[] OriginalTotalFreeSpins { get; set; }
            public int NumRemainingFreeSpins { get; set; }
            public long RequiredWager { get; set; }
            public long[] SampleCompliantFreeSpinWagers { get; set; }
            public long AmountWonInBatchSoFar { get; set; }
            /// <summary>
            /// Typed as the IDictionary interface, so any implementation may be assigned. A null
            /// value is also possible because no initializer is given.
            /// </summary>
            public System.Collections.Generic.IDictionary<int, int> ActNumberToPositiveStarCount { get; set; }
        }
        /// <summary>
        /// Claim and Clear are arrays of the nested classes below, referenced by their full Glee
        /// path. WavesToAdvance is an int that reads 0 when unset.
        /// </summary>
        public class MusketeerGameRequestDTO {
            public Glee.MusketeerGameRequestDTO.ClaimDTO[] Claim { get; set; }
            public Glee.MusketeerGameRequestDTO.ClearDTO[] Clear { get; set; }
            public int WavesToAdvance { get; set; }

            public class FullWinClaimDTO {
                public int SurvivorCount { get; set; }
                /// <summary>
                /// Money is decimal, while SurvivorCount and Stars are ints.
                /// </summary>
                public decimal Money { get; set; }
                public int Stars { get; set; }
            }
            public class ClaimDTO {
                /// <summary>
                /// Jagged decimal array: each inner array is separate and may have its own length.
                /// </summary>
                public decimal[][] CreditsWaveAndDropClaimed { get; set; }
                public decimal[] ClaimConsolation { get; set; }
                public Glee.MusketeerGameRequestDTO.FullWinClaimDTO[] FullWinClaim { get; set; }
            }
            /// <summary>
            /// Only this nested class is sealed, so it alone cannot be used as a base class.
            /// </summary>
            public sealed class ClearDTO {
                public int NumSurvivors { get; set; }
                public int[] NumStarsOnWin { get; set; }
            }
        }
        public class CriticsPrizeAcknowledgeResultDTO {
            public Common Common { get; set; }
        }
        public class CriticsPrizeStateDTO {
            /// <summary>
            /// Generic over the element type of FreeSpins. PlayerPick uses
            /// TypicalDTO.FreeSpinPackageDTO, while both alternates use int, so their FreeSpins is
            /// an int array. ChipsAndPossibleMultiplier is a decimal array in all three.
            /// </summary>
            public class Entry<FS> {
                public FS[] FreeSpins { get; set; }
                public decimal[] ChipsAndPossibleMultiplier { get; set; }
            }
            public Glee.CriticsPrizeStateDTO.Entry<TypicalDTO.FreeSpinPackageDTO> PlayerPick { get; set; }
            public Glee.CriticsPrizeStateDTO.Entry<int> Alternate0 { get; set; }
            public Glee.CriticsPrizeStateDTO.Entry<int> Alternate1 { get; set; }
            /// <summary>
            /// Same IDictionary&lt;int, int&gt; type and name as on Glee's ClientFreeSpinState.
            /// </summary>
            public System.Collections.Generic.IDictionary<int, int> ActNumberToPositiveStarCount { get; set; }
        }
        public class MusketeerAdvanceResultDTO {
            public Common Common { get; set; }
            public Glee.CriticsPrizeStateDTO[] CriticsPrizeTriggered { get; set; }
        }
        /// <summary>
        /// Futures and Priors are both arrays of PerWave, and each PerWave holds an array of
        /// PerDrop. A drop's Chips and consolation are decimals, and its Type is a free string.
        /// </summary>
        public class MusketeerBonusDTO {
            public class PerDrop {
                public string Type { get; set; }
                public decimal Chips { get; set; }
                public decimal ConsolationAfterPresentation { get; set; }
            }
            public class PerWave {
                public Glee.MusketeerBonusDTO.PerDrop[] Drops { get; set; }
            }
            public int ActNumber { get; set; }
            public Glee.MusketeerBonusDTO.PerWave[] Futures { get; set; }
            public Glee.MusketeerBonusDTO.PerWave[] Priors { get; set; }
            /// <summary>
            /// Jagged int array; the shown code fixes no inner length.
            /// </summary>
            public int[][] RemainingUnclaimedWaveDropCoords { get; set; }
            public decimal[] ConsolationRemainingMax { get; set; }
            /// <summary>
            /// Uses the concrete Dictionary class, unlike the IDictionary properties elsewhere in
            /// Glee. Each int key maps to an int array.
            /// </summary>
            public System.Collections.Generic.Dictionary<int, int[]> MusketeersRemainingToStars { get; set; }
            /// <summary>
            /// An array of dictionaries, each mapping an int key to a decimal amount.
            /// </summary>
            public System.Collections.Generic.Dictionary<int, decimal>[] UnclaimedFullWinMusketeersRemainingToWinAmount { get; set; }
            public int[] PossiblePriorClientSpecifiedSurvivorCount { get; set; }
        }
        /// <summary>
        /// The paid and free event classes share FreeSpinsTriggeredInstant. Only the paid one adds
        /// MusketeerBonusTriggered.
        /// </summary>
        public class ReelSpinEventDTO_Paid {
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
            public Glee.MusketeerBonusDTO[] MusketeerBonusTriggered { get; set; }
        }
        public class ReelSpinEventDTO_Free {
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
        }
        /// <summary>
        /// MU and SCRF are ints and Suit is a string array.
        /// </summary>
        public class FlushWinDTO {
            public int MU { get; set; }
            public string[] Suit { get; set; }
            public int SCRF { get; set; }
        }
        /// <summary>
        /// PL and RCF are ints, W is a long, and S is an array of FlushWinDTO.
        /// </summary>
        public class PerPaylineWinDTO {
            public int PL { get; set; }
            public long W { get; set; }
            public int RCF { get; set; }
            public Glee.FlushWinDTO[] S { get; set; }
        }
        /// <summary>
        /// The type parameter named ReelSpinEvent sets the element type of ReelSpinEvents, so one
        /// class serves whichever event class is supplied. Among spin-result classes in this file,
        /// only this one has PaylineWins.
        /// </summary>
        public class ReelSpinDTO<ReelSpinEvent> {
            public Common Common { get; set; }

            public int[] ReelIndex { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public Glee.PerPaylineWinDTO[] PaylineWins { get; set; }
            public long[] PLW { get; set; }
            public ReelSpinEvent[] ReelSpinEvents { get; set; }
            public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
        }
        public class AboutACompletedMusketeerBonusDTO {
            /// <summary>
            /// ActIDOfBonusGame is an int and PlayerWon a bool, so an unset instance reads as act
            /// 0, not won.
            /// </summary>
            public int ActIDOfBonusGame { get; set; }
            public bool PlayerWon { get; set; }
        }
        /// <summary>
        /// Unlike Frontier and Luxor, this state uses Glee's own ClientFreeSpinState and has no
        /// FreeSpinAccumulatorSymbols. Musketeer bonus, act number, completed bonus and critics
        /// prize all appear as arrays.
        /// </summary>
        public class GameStateDTO {
            public Common Common { get; set; }
            public string[] SymbolsAtIndexPosition { get; set; }
            public long[] ValidPaylineWagers { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public Glee.ClientFreeSpinState[] FreeSpinState { get; set; }
            public Glee.MusketeerBonusDTO[] MusketeerBonusInProgress { get; set; }
            /// <summary>
            /// The act number is an int array, not a single int.
            /// </summary>
            public int[] PossibleCurrentActNumber { get; set; }
            public Glee.AboutACompletedMusketeerBonusDTO[] PossibleRecentlyCompletedMusketeerBonus { get; set; }
            public Glee.CriticsPrizeStateDTO[] CriticsPrizeAvailable { get; set; }
            public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
        }
    }
    namespace Garvetra {
        /// <summary>
        /// Garvetra-namespace machine; its spin request uses short field names that must match the
        /// server's keys exactly.
        /// </summary>
        namespace LionFestival {

            /// <summary>
            /// Holds only a CheatType string.
            /// </summary>
            public class LionFestivalCheat {
                public string CheatType { get; set; }
            }

            public class ReelSpinEventDTO {
                /// <summary>
                /// The qualified name resolves to the FreeSpinPackageDTO declared in this
                /// namespace, not the TypicalDTO one the other machines use.
                /// </summary>
                public LionFestival.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
            }

            public class ReelSpinDTO {
                public Common Common { get; set; }

                public int[] ReelIndex { get; set; }
                public int[][] ReelsBySymbolIndex { get; set; }
                public long[] PLW { get; set; }
                /// <summary>
                /// The spin result carries thresholds as a string array, while
                /// LionFestivalGameStateDTO carries the Tiberius threshold object.
                /// </summary>
                public string[] WinThresholds { get; set; }
                public LionFestival.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
                /// <summary>
                /// BalanceOfFortuneAvailableDTO arrays appear on the spin result, the free-spin
                /// package and the free-spin state.
                /// </summary>
                public LionFestival.BalanceOfFortuneAvailableDTO[] BalanceOfFortuneAvailable { get; set; }
            }
            /// <summary>
            /// SO and FSRT are int arrays, CLP is a long array and SW is a single long.
            /// MBNSpinRequest repeats these four names and types exactly.
            /// </summary>
            public class LionFestivalSpinRequest {
                public int[] SO { get; set; }
                public long[] CLP { get; set; }
                public int[] FSRT { get; set; }
                public long SW { get; set; }
            }
            public class BalanceOfFortuneAvailableDTO {
                /// <summary>
                /// BScreen is a bool. MinChips and MaxChips are longs, and nothing here relates one
                /// to the other.
                /// </summary>
                public bool BScreen { get; set; }
                public long MinChips { get; set; }
                public long MaxChips { get; set; }
            }
            public class FreeSpinPackageDTO {
                /// <summary>
                /// Jagged int array, in place of the single count some packages carry.
                /// MaskedBallNights' package uses one int NumFreeSpins instead.
                /// </summary>
                public int[][] PaylineIndexToNumFreeSpins { get; set; }
                public long[] SampleCompliantFreeSpinWagers { get; set; }
                public long RequiredWager { get; set; }
                public LionFestival.BalanceOfFortuneAvailableDTO[] BalanceOfFortuneAvailable { get; set; }
            }
            public class BalanceOfFortuneState {
                public int BasisFreeSpinCount { get; set; }
                /// <summary>
                /// MoneyLeft is decimal while BasisFreeSpinCount is an int.
                /// </summary>
                public decimal MoneyLeft { get; set; }
            }
            public class ClientFreeSpinState {
                public int[] OriginalTotalFreeSpins { get; set; }
                public int NumRemainingFreeSpins { get; set; }
                public long RequiredWager { get; set; }
                public long[] SampleCompliantFreeSpinWagers { get; set; }
                public long AmountWonInBatchSoFar { get; set; }
                public LionFestival.BalanceOfFortuneAvailableDTO[] BalanceOfFortuneAvailable { get; set; }
            }
            public class BalanceOfFortuneClaimResult {
                public Common Common { get; set; }
                /// <summary>
                /// Amount is decimal, while the balance chip limits above are longs.
                /// </summary>
                public decimal Amount { get; set; }
            }
            /// <summary>
            /// Adds BalanceOfFortuneState and the int BalanceOfFortuneFreeSpinMinimum to the usual
            /// reels, wagers and free-spin state.
            /// </summary>
            public class LionFestivalGameStateDTO {
                public Common Common { get; set; }
                public string[] SymbolsAtIndexPosition { get; set; }
                public long[] ValidPaylineWagers { get; set; }
                public int[][] ReelsBySymbolIndex { get; set; }
                public LionFestival.ClientFreeSpinState[] FreeSpinState { get; set; }
                public LionFestival.BalanceOfFortuneState[] BalanceOfFortuneState { get; set; }
                public int BalanceOfFortuneFreeSpinMinimum { get; set; }
                public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
            }
        }
    }
    namespace Luxor {
        /// <summary>
        /// Picks is an int array, Clear a bool and Claim a decimal. An unset request therefore has
        /// null Picks, Clear false and Claim 0.
        /// </summary>
        public class PyramidGameRequestDTO {
            public int[] Picks { get; set; }
            public bool Clear { get; set; }
            public decimal Claim { get; set; }
        }
        public class PyramidBonusGameEntryDTO {
            public int PerceivedPicksRemaining { get; set; }
            public int[][] ChipPicksFuture { get; set; }
            public int[][] ChipPicksWinHistory { get; set; }
            /// <summary>
            /// Three levels of jagged arrays. Each level may hold inner arrays of different lengths
            /// or null entries.
            /// </summary>
            public int[][][] BottomUpUnpicked { get; set; }
            /// <summary>
            /// MoneyLeft is decimal while the chip pick arrays are ints.
            /// </summary>
            public decimal MoneyLeft { get; set; }
        }
        public class WheelGameInPlayDTO {
            /// <summary>
            /// The wheel is stored as int[][], while SpunChips and ChipTotal are longs.
            /// </summary>
            public int[][] Wheel { get; set; }
            public int SpunIndex { get; set; }
            public long SpunChips { get; set; }
            public long ChipTotal { get; set; }
            public bool WheelShown { get; set; }
        }
        public class WheelGameOverStateDTO {
            public int[][] Wheel { get; set; }
            /// <summary>
            /// Spins are kept as int[][] here, while the live wheel class holds spun chips as a
            /// long.
            /// </summary>
            public int[][] PriorSpunIndicesChips { get; set; }
            public int[] SpunCollectIndexIfForceCollect { get; set; }
            public bool WheelShown { get; set; }
        }
        /// <summary>
        /// The eager and lazy retry responses have identical fields except that only the eager one
        /// carries Common.
        /// </summary>
        public class WheelRetryEagerResponseDTO {
            public Common Common { get; set; }
            public int SpunIndex { get; set; }
            public long[] PossibleSpunChips { get; set; }
            public bool RepresentsForceCollect { get; set; }
            public long[] ChipPayoutIfForceGameOver { get; set; }
        }
        public class WheelRetryLazyResponseDTO {
            public int SpunIndex { get; set; }
            public long[] PossibleSpunChips { get; set; }
            public bool RepresentsForceCollect { get; set; }
            public long[] ChipPayoutIfForceGameOver { get; set; }
        }
        /// <summary>
        /// Same accumulator and free-spin fields as Frontier's event class. The bonus fields
        /// instead hold Luxor's wheel and pyramid entry types.
        /// </summary>
        public class ReelSpinEventDTO {
            public int[] AccumulatedSymbols { get; set; }
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredFromAccumulated { get; set; }
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
            public Luxor.WheelGameInPlayDTO[] WheelBonusTriggered { get; set; }
            public Luxor.PyramidBonusGameEntryDTO[] PickBonusTriggered { get; set; }
        }
        public class ReelSpinDTO {
            public Common Common { get; set; }

            public int[] ReelIndex { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public long[] PLW { get; set; }
            public Luxor.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
            public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
        }
        /// <summary>
        /// Keeps the pick bonus in progress plus both the live and game-over forms of the wheel
        /// bonus, each as an array.
        /// </summary>
        public class GameStateDTO {
            public Common Common { get; set; }
            public string[] SymbolsAtIndexPosition { get; set; }
            public long[] ValidPaylineWagers { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public int FreeSpinAccumulatorSymbols { get; set; }
            public TypicalDTO.ClientFreeSpinState[] FreeSpinState { get; set; }
            public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
            public Luxor.PyramidBonusGameEntryDTO[] PickBonusInProgress { get; set; }
            public Luxor.WheelGameInPlayDTO[] WheelBonusInProgress { get; set; }
            public Luxor.WheelGameOverStateDTO[] WheelBonusGameOver { get; set; }
        }
    }
    /// <summary>
    /// Nested DTOs for the ValraVex machine, which pads spin results and runs a surf-themed
    /// wheel bonus.
    /// </summary>
    namespace ValraVex {
        /// <summary>
        /// The same first five fields as Glee's ClientFreeSpinState, without the star-count
        /// dictionary.
        /// </summary>
        public class ClientFreeSpinState {
            public int[] OriginalTotalFreeSpins { get; set; }
            public int NumRemainingFreeSpins { get; set; }
            public long RequiredWager { get; set; }
            public long[] SampleCompliantFreeSpinWagers { get; set; }
            public long AmountWonInBatchSoFar { get; set; }
        }

        /// <summary>
        /// BonusSymbolCount is an int, and JustCameOutOfWheelBonus is a bool that reads false when
        /// unset.
        /// </summary>
        public class SpinningToSurfBonusDTO {
            public int BonusSymbolCount { get; set; }
            public ValraVex.ClientFreeSpinState[] FreeSpinState { get; set; }
            public bool JustCameOutOfWheelBonus { get; set; }
        }
        /// <summary>
        /// SI is an int, CH a long array and MUL an int array.
        /// </summary>
        public class PreEndingSpinDTO {
            public int SI { get; set; }
            public long[] CH { get; set; }
            public int[] MUL { get; set; }
        }
        /// <summary>
        /// Shares the int SI with PreEndingSpinDTO and adds a long array BigWin and the
        /// Acknowledged bool.
        /// </summary>
        public class GameHaltingSpinDTO {
            public int SI { get; set; }
            public long[] BigWin { get; set; }
            public bool Acknowledged { get; set; }
        }
        public class WheelGameScaledWheels {
            /// <summary>
            /// Jagged long array of wheels; inner lengths are not fixed by this class.
            /// </summary>
            public long[][] ComponentTriNumWheels { get; set; }
        }

        /// <summary>
        /// Future and past spins are separate arrays of PreEndingSpinDTO, and the halting spin is a
        /// possibly empty array. FullMonetaryValue is a long and MoneyHasBeenClaimed a bool.
        /// </summary>
        public class WheelGameInPlayDTO {
            public ValraVex.PreEndingSpinDTO[] FuturePreEndingSpins { get; set; }
            public ValraVex.PreEndingSpinDTO[] PastPreEndingSpins { get; set; }
            public ValraVex.GameHaltingSpinDTO[] PossibleGameHalting { get; set; }
            public long FullMonetaryValue { get; set; }
            public bool MoneyHasBeenClaimed { get; set; }
            public ValraVex.WheelGameScaledWheels ScaledWheels { get; set; }
        }

        /// <summary>
        /// Carries the surfer number as an int with a concrete Dictionary of past star counts. The
        /// spinning stage and the wheel game each appear as arrays.
        /// </summary>
        public class MidGameStateDTO {
            public int CurrentOrTargetSurferNumber { get; set; }
            public System.Collections.Generic.Dictionary<int, int> PastSurferNumberToStarCount { get; set; }
            public ValraVex.SpinningToSurfBonusDTO[] SpinningToSurfBonus { get; set; }
            public ValraVex.WheelGameInPlayDTO[] WheelGameInPlay { get; set; }
        }
        /// <summary>
        /// The star map uses the same int-to-int Dictionary type as MidGameStateDTO's past counts.
        /// </summary>
        public class ShowingSummaryDTO {
            public System.Collections.Generic.Dictionary<int, int> SurferNumberToStarCount { get; set; }
            public int FreeSpinsToGrant { get; set; }
        }
        public class EndGameStateDTO {
            public ValraVex.ShowingSummaryDTO[] ShowingSummary { get; set; }
            public ValraVex.ClientFreeSpinState[] FreeSpinState { get; set; }
        }
        /// <summary>
        /// Holds MidGame and EndGame as separate arrays, and both padding grids sit next to
        /// ReelsBySymbolIndex with the same int[][] type.
        /// </summary>
        public class GameStateDTO {
            public Common Common { get; set; }
            public string[] SymbolsAtIndexPosition { get; set; }
            /// <summary>
            /// Maps each string key to a string array. As an IDictionary it accepts any
            /// implementation.
            /// </summary>
            public System.Collections.Generic.IDictionary<string, string[]> BaseTallSymbolToComponents { get; set; }
            public long[] ValidPaylineWagers { get; set; }
            public int[][] SpinResultPaddingBefore { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public int[][] SpinResultPaddingAfter { get; set; }
            public ValraVex.MidGameStateDTO[] MidGame { get; set; }
            public ValraVex.EndGameStateDTO[] EndGame { get; set; }
            public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
        }
        public class ReelSpinEventDTO_Paid {
            public int NewBonusSymbols { get; set; }
            /// <summary>
            /// Spelled FreeSpinsTriggerInstant, unlike FreeSpinsTriggeredInstant in the other
            /// namespaces. Any mapping done by property name treats these as different keys.
            /// </summary>
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggerInstant { get; set; }
            public ValraVex.WheelGameInPlayDTO[] WheelGameTriggered { get; set; }
        }
        public class ReelSpinEventDTO_Free {
            public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggerInstant { get; set; }
        }
        /// <summary>
        /// The paid and free spin results share their padding, reels, PLW and progressive fields.
        /// They differ in event type, and only the free one has WildedOutReelIndex0Based.
        /// </summary>
        public class ReelSpinDTO_Paid {
            public Common Common { get; set; }

            public int[] ReelIndex { get; set; }
            public int[][] SpinResultPaddingBefore { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public int[][] SpinResultPaddingAfter { get; set; }
            public long[] PLW { get; set; }
            public ValraVex.ReelSpinEventDTO_Paid[] ReelSpinEvents { get; set; }
            public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
        }
        public class ReelSpinDTO_Free {
            public Common Common { get; set; }

            public int[] ReelIndex { get; set; }
            public int[][] SpinResultPaddingBefore { get; set; }
            public int[][] ReelsBySymbolIndex { get; set; }
            public int[][] SpinResultPaddingAfter { get; set; }
            public long[] PLW { get; set; }
            public ValraVex.ReelSpinEventDTO_Free[] ReelSpinEvents { get; set; }
            public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
            /// <summary>
            /// As a plain int it reads 0 when unassigned.
            /// </summary>
            public int WildedOutReelIndex0Based { get; set; }
        }
        /// <summary>
        /// Three bools and an int. An unset request reads as AdvanceWheel 0 with every flag false.
        /// </summary>
        public class WheelGameAdvanceRequestDTO {
            public bool AcknowledgeGameEndingSpin { get; set; }
            public int AdvanceWheel { get; set; }
            public bool ClaimMoney { get; set; }
            public bool Clear { get; set; }
        }
        public class WheelGameEndingDataDTO {
            /// <summary>
            /// StarsGranted is a single int, while the summary is an array of ShowingSummaryDTO.
            /// </summary>
            public int StarsGranted { get; set; }
            public ValraVex.ShowingSummaryDTO[] ShowingSummary { get; set; }
        }
        public class WheelGameAdvanceResponseDTO {
            public Common Common { get; set; }
            public ValraVex.WheelGameEndingDataDTO[] WheelGameEnding { get; set; }
        }
        public class AckEndGameResponseDTO {
            /// <summary>
            /// A single package object, not an array as in the spin events.
            /// </summary>
            public TypicalDTO.FreeSpinPackageDTO FreeSpinsTriggered { get; set; }
        }
    }
    namespace Garvetra {
        /// <summary>
        /// Garvetra-namespace machine using the same short-keyed spin request as LionFestival.
        /// </summary>
        namespace MaskedBallNights {

            /// <summary>
            /// Same single CheatType string as LionFestivalCheat.
            /// </summary>
            public class MaskedBallNightsCheat {
                public string CheatType { get; set; }
            }

            /// <summary>
            /// One int NumFreeSpins in place of LionFestival's jagged per-payline counts, plus a
            /// long EffectiveSideWager.
            /// </summary>
            public class FreeSpinPackageDTO {
                public int NumFreeSpins { get; set; }
                public long[] SampleCompliantFreeSpinWagers { get; set; }
                public long RequiredWager { get; set; }
                public long EffectiveSideWager { get; set; }
            }
            public class ReelSpinEventDTO {
                public MaskedBallNights.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
            }
            public class ScatterPayWinDTO {
                /// <summary>
                /// Chips is a long, and ReelRowsContributing is a jagged int array.
                /// </summary>
                public long Chips { get; set; }
                public int[][] ReelRowsContributing { get; set; }
            }
            public class ReelSpinDTO {
                public Common Common { get; set; }

                public int[] ReelIndex { get; set; }
                public int[][] ReelsBySymbolIndex { get; set; }
                public long[] PLW { get; set; }
                /// <summary>
                /// The scatter win is held in an array, next to the string WinThresholds and an
                /// int[][] SymbolRemaps.
                /// </summary>
                public MaskedBallNights.ScatterPayWinDTO[] PossibleScatterPayWin { get; set; }
                public string[] WinThresholds { get; set; }
                public MaskedBallNights.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
                public int[][] SymbolRemaps { get; set; }
            }
            public class MBNSpinRequest {
                public int[] SO { get; set; }
                public long[] CLP { get; set; }
                public int[] FSRT { get; set; }
                public long SW { get; set; }
            }
            /// <summary>
            /// Matches LionFestival's free-spin state except that it has EffectiveSideWager and has
            /// no balance-of-fortune array.
            /// </summary>
            public class ClientFreeSpinState {
                public int[] OriginalTotalFreeSpins { get; set; }
                public int NumRemainingFreeSpins { get; set; }
                public long RequiredWager { get; set; }
                public long[] SampleCompliantFreeSpinWagers { get; set; }
                public long EffectiveSideWager { get; set; }
                public long AmountWonInBatchSoFar { get; set; }
            }
            public class MBNGameStateDTO {
                public Common Common { get; set; }
                public string[] SymbolsAtIndexPosition { get; set; }
                public long[] ValidPaylineWagers { get; set; }
                public int[][] ReelsBySymbolIndex { get; set; }
                /// <summary>
                /// Same int[][] type as SymbolRemaps on this machine's spin result.
                /// </summary>
                public int[][] InitialRestSymbolRemaps { get; set; }
                public MaskedBallNights.ClientFreeSpinState[] FreeSpinState { get; set; }
                public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
            }
        }
    }
}
