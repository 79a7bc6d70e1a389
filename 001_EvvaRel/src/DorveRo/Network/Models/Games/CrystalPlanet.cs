/*
 * Holds the data shapes for a planet and dig bonus game and its sector bonus. Each class is public
 * auto-properties only, with no checks, so counts, ranges and nulls are left to other code. A paid
 * spin event can carry DigBonusPlanetChoiceTriggered; PlanetChoiceRequestDTO sends a PlanetID and
 * PlanetChoiceResultDTO wraps a DigGameBonusDTO.
 */
namespace DorveRo.Network.Models.Games {
	// ReSharper disable once InconsistentNaming
	namespace CrystalPlanet {
		public class ClientFreeSpinState {
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
		}
		
		public class DigGameRequestDTO {
			public int[] Picks { get; set; }
			
			public bool Clear { get; set; }
			/// <summary>
			/// Claim is decimal here, while chip amounts elsewhere in this file are long.
			/// </summary>
			public decimal Claim { get; set; }
		}

		public class DigBonusAdvanceResponseDTO {
			public Common Common { get; set; }
			public TypicalDTO.FreeSpinPackageDTO[] PossibleFreeSpinsTriggered { get; set; }
		}
		
		public class PlanetChoiceRequestDTO {
			public int PlanetID { get; set; }
		}

		public class PlanetChoiceResultDTO {
			public DigGameBonusDTO DigGame { get; set; }
		}

		public class DigGameBonusDTO {
			/// <summary>
			/// A crystal name with an FS count.
			/// </summary>
			public class CrystalEntry {
				public string Name { get; set; }
				public int FS { get; set; }
			}
			
			/// <summary>
			/// FEntry and PEntry share chips and crystals; only PEntry adds the PickID that was
			/// chosen.
			/// </summary>
			public class FEntry {
				public long[] Chips { get; set; }
				public string[] Crystal { get; set; }
				public CrystalEntry[] Cry { get; set; }
			}
			
			public class PEntry {
				public int PickID { get; set; }
				public long[] Chips { get; set; }
				public string[] Crystal { get; set; }
				public CrystalEntry[] Cry { get; set; }
			}

			public FEntry[] Futures { get; set; }
			public PEntry[] Priors { get; set; }
			public decimal MoneyLeft { get; set; }
		}
		
		public class ReelSpinEventDTO_Paid {
			public int[] AccumulatedSymbols { get; set; }
			public int[][] DigBonusPlanetChoiceTriggered { get; set; }
		}
		
		public class ReelSpinEventDTO_Free {
			public SectorBonusDTO[] SectorBonusTriggered { get; set; }
		}
				
		public class ReelSpinDTO<ReelSpinEvent> {
			public Common Common { get; set; }
			public int[] ReelIndex { get; set;}
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public ReelSpinEvent[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		}
		
		public class SectorBonusDTO {
			public class PerCrystalType {
				public long Pay { get; set; }
				public int Count { get; set; }
			}
			
			/// <summary>
			/// SectorMultiplier is decimal, while the pays and SectorBonusRoundedUpTotal are long.
			/// </summary>
			public decimal SectorMultiplier { get; set; }
			public System.Collections.Generic.Dictionary<string, PerCrystalType> CrystalToPerCrystal { get; set; }
			public long SectorBonusRoundedUpTotal { get; set; }
		}

		public class PlanetChosenStateDTO {
			public int PlanetID { get; set; }
			public ClientFreeSpinState[] FreeSpinState { get; set; }
			public DigGameBonusDTO[] DigBonusInProgress { get; set; }
		}

		public class MidGameBonusStateDTO {
			public int[][] PossiblePlanetChoices { get; set; }
			public PlanetChosenStateDTO[] OnPlanetChosen { get; set; }
		}
		
		public class MidGameStateDTO {
			public int[] SymbolCount { get; set; }
			public MidGameBonusStateDTO[] InBonus { get; set; }
			/// <summary>
			/// Maps a planet id to a dictionary of crystal name to count.
			/// </summary>
			public System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, int>> PlanetIDToCrystalToCount { get; set; }
		}
		
		public class GameStateDTO {
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public MidGameStateDTO[] MidGame { get; set; }
			public SectorBonusDTO[] SectorBonus { get; set; }
			public int NumSectorsCompleted { get; set; }
			public ClientFreeSpinState[] FreeSpinState { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	}
}
