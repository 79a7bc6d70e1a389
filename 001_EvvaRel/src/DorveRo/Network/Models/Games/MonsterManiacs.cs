/*
 * Declares the serializable data shapes for another slot game: its game state, the paid reel spin
 * result with per-spin events, and the request and in-play shapes of a wheel bonus and a pick
 * bonus. A ReelSpinDTO carries ReelSpinEventDTO entries that may hold free-spin packages from the
 * shared TypicalDTO types, wheel entries or pick entries. GameStateDTO holds the same wheel and
 * pick shapes under its in-progress arrays. Each class is marked Serializable and has a public
 * parameterless constructor with settable properties.
 */
using DorveRo.Network;
using DorveRo.Network.Models;
using TypicalDTO = DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.Network.Models.Games
{
	namespace MonsterManiacs
	{

		/// <summary>
		/// Claim is a decimal, so fractional amounts are carried exactly instead of being rounded
		/// as a double would be.
		/// </summary>
		[System.Serializable]
		public class WheelGameRequestDTO
		{
			public WheelGameRequestDTO() { }
			public bool JustShowedChip { get; set; }
			public bool JustShowedMultiplier { get; set; }
			public bool Clear { get; set; }
			public decimal Claim { get; set; }
		} //end WheelGameRequestDTO

		[System.Serializable]
		public class WheelMiniGameEntryDTO
		{
			public WheelMiniGameEntryDTO() { }
			public decimal ChipWheelFactor { get; set; }
			/// <summary>
			/// Both wheels are described by the nested Entry type, whose short property names stand
			/// as declared. Each wheel has its own decimal slice array.
			/// </summary>
			public MonsterManiacs.WheelMiniGameEntryDTO.Entry ChipWheel { get; set; }
			public MonsterManiacs.WheelMiniGameEntryDTO.Entry MultWheel { get; set; }
			public decimal MoneyLeft { get; set; }
			public decimal[] ChipWheelSlices { get; set; }
			public decimal[] MultiplierWheelSlices { get; set; }

			[System.Serializable]
			public class Entry
			{
				public Entry() { }
				public int SI { get; set; }
				public int N { get; set; }
				public bool SH { get; set; }
			} //end Entry
		} //end WheelMiniGameEntryDTO

		[System.Serializable]
		public class ReelSpinEventDTO
		{
			public ReelSpinEventDTO() { }
			public int[] AccumulatedSymbols { get; set; }
			/// <summary>
			/// One event can hold free spins from two separate arrays of the shared package type,
			/// plus wheel and pick arrays. Any of them may be empty or null.
			/// </summary>
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredFromAccumulated { get; set; }
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
			public MonsterManiacs.WheelMiniGameEntryDTO[] WheelBonusTriggered { get; set; }
			public MonsterManiacs.PickGameInPlayDTO[] PickBonusTriggered { get; set; }
		} //end ReelSpinEventDTO

		[System.Serializable]
		public class ReelSpinDTO
		{
			public ReelSpinDTO() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public MonsterManiacs.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		} //end ReelSpinDTO

		[System.Serializable]
		public class PickGameRequestDTO
		{
			public PickGameRequestDTO() { }
			public int[] Picks { get; set; }
			public bool Clear { get; set; }
			public decimal Claim { get; set; }
		} //end PickGameRequestDTO

		[System.Serializable]
		public class PickGameInPlayDTO
		{
			public PickGameInPlayDTO() { }
			/// <summary>
			/// The three int[][] fields may have rows of differing lengths, so code walking them
			/// must check each row.
			/// </summary>
			public int[][] ChipPicksFuture { get; set; }
			public int[][] ChipWinsHistory { get; set; }
			public bool EndsOnVampireCollect { get; set; }
			public int[][] PostReveal { get; set; }
			public decimal MoneyLeft { get; set; }
		} //end PickGameInPlayDTO

		[System.Serializable]
		public class GameStateDTO
		{
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			/// <summary>
			/// Declared as a single int here, while PiratesCove declares the same property as long,
			/// so the two state classes do not share a field type.
			/// </summary>
			public int FreeSpinAccumulatorSymbols { get; set; }
			public TypicalDTO.ClientFreeSpinState[] FreeSpinState { get; set; }
			public MonsterManiacs.WheelMiniGameEntryDTO[] WheelBonusInProgress { get; set; }
			public MonsterManiacs.PickGameInPlayDTO[] PickBonusInProgress { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		} //end GameStateDTO
	} //end MonsterManiacs
} //end namespace models.games
