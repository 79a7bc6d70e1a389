/*
 * Declares the serializable data shapes for a slot game whose paid spin events may hold a
 * free-spin choice or a missile bonus, and whose free spin events may hold instant free-spin
 * packages. ReelSpinDTO is generic over its event type, so one class serves both spin kinds:
 * ReelSpinDTO<ReelSpinEventDTO_Paid> for paid spins and ReelSpinDTO<ReelSpinEventDTO_Free> for
 * free ones. GameStateDTO gathers pending choices, running free-spin batches and missile bonuses
 * in progress. MissileGameRequestDTO and FreeSpinsChoiceRequest are the request shapes for those
 * two features.
 */
using DorveRo.Network;
using DorveRo.Network.Models;
using TypicalDTO = DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.Network.Models.Games
{
	namespace Panda
	{
		[System.Serializable]
		public class ClientFreeSpinState
		{
			public ClientFreeSpinState() { }
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
			public string Selection { get; set; }
		} //end ClientFreeSpinState

		/// <summary>
		/// Each choice pairs a Selection string with an int Multiplier and SpinCount.
		/// FreeSpinsChoiceRequest.Selection has the same string type.
		/// </summary>
		[System.Serializable]
		public class FreeSpinChoiceEntry
		{
			public FreeSpinChoiceEntry() { }
			public string Selection { get; set; }
			public int Multiplier { get; set; }
			public int SpinCount { get; set; }
		} //end FreeSpinChoiceEntry

		[System.Serializable]
		public class FreeSpinChoiceTriggeredDTO
		{
			public FreeSpinChoiceTriggeredDTO() { }
			public Panda.FreeSpinChoiceEntry[] Choices { get; set; }
		} //end FreeSpinChoiceTriggeredDTO

		[System.Serializable]
		public class FreeSpinsChoiceRequest
		{
			public FreeSpinsChoiceRequest() { }
			public string Selection { get; set; }
		} //end FreeSpinsChoiceRequest

		[System.Serializable]
		public class ReelSpinEventDTO_Paid
		{
			public ReelSpinEventDTO_Paid() { }
			public int[] AccumulatedSymbols { get; set; }
			public Panda.FreeSpinChoiceTriggeredDTO[] FreeSpinChoiceTriggered { get; set; }
			public Panda.MissileBonusDTO[] MissileBonusTriggered { get; set; }
		} //end ReelSpinEventDTO

		[System.Serializable]
		public class ReelSpinEventDTO_Free
		{
			public ReelSpinEventDTO_Free() { }
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
		} //end ReelSpinEventDTO

		/// <summary>
		/// ReelSpinEvents is typed by the type argument, so a deserializer needs the closed type,
		/// such as ReelSpinDTO&lt;ReelSpinEventDTO_Paid&gt;, to build the right event objects.
		/// Payline data here is a PLWA array of FixedReel entries, not the long PLW array used by
		/// the other games' spin classes.
		/// </summary>
		[System.Serializable]
		public class ReelSpinDTO<ReelSpinEvent>
		{
			public ReelSpinDTO() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public FixedReel.PLWAFormPaylineWinnings.PLWAEntry[] PLWA { get; set; }
			public ReelSpinEvent[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		} //end ReelSpinDTO

		/// <summary>
		/// ElementMarks is jagged, ClearWithMissileCount is an int array and MoneyToClaim is a
		/// decimal. None of them is range-checked in this class.
		/// </summary>
		[System.Serializable]
		public class MissileGameRequestDTO
		{
			public MissileGameRequestDTO() { }
			public int[][] ElementMarks { get; set; }
			public int WavesToAdvance { get; set; }
			public int[] ClearWithMissileCount { get; set; }
			public decimal MoneyToClaim { get; set; }
		} //end MissileGameRequestDTO

		[System.Serializable]
		public class MissileBonusDTO
		{
			public MissileBonusDTO() { }

			/// <summary>
			/// FutureWaves and PriorWaves share the nested PerWave type. Money fields beside them
			/// are decimal.
			/// </summary>
			public Panda.MissileBonusDTO.PerWave[] FutureWaves { get; set; }
			public Panda.MissileBonusDTO.PerWave[] PriorWaves { get; set; }
			public decimal ConsolationOriginal { get; set; }
			public decimal ConsolationRemaining { get; set; }
			public decimal MoneyRemaining { get; set; }
			[System.Serializable]
			public class PerWave
			{
				public PerWave() { }
				/// <summary>
				/// Three nested array levels, each free to differ in length or be null, so code
				/// walking Drops must check every level.
				/// </summary>
				public decimal[][][] Drops { get; set; }
				public int[] Marked { get; set; }
			} //end PerWave
		} //end MissileBonusDTO

		[System.Serializable]
		public class GameStateDTO
		{
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int FreeSpinAccumulatorSymbols { get; set; }
			public Panda.FreeSpinChoiceTriggeredDTO[] FreeSpinChoiceAvailable { get; set; }
			public Panda.ClientFreeSpinState[] FreeSpinState { get; set; }
			public Panda.MissileBonusDTO[] MissileBonusInProgress { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	} //end Panda
} //end namespace models.games
