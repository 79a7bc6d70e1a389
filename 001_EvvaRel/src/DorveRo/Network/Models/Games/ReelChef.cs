/*
 * Declares the serializable data shapes for a slot game whose paid spin events may hold a
 * free-spin choice, a wheel bonus or a pick bonus, and whose free spin events may hold instant
 * free-spin packages. Paid and free spins use separate classes, ReelSpinDTO_Paid and
 * ReelSpinDTO_Free, each pointing at its own event class; only the paid one carries Progressive.
 * GameStateDTO gathers pending choices, running free-spin batches and bonuses in progress, using
 * the same entry classes the spin events use. The three request classes are the shapes for the
 * choice, pick and wheel features.
 */
using DorveRo.Network;
using DorveRo.Network.Models;
using System.Collections.Generic;
using TypicalDTO = DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.Network.Models.Games
{
	namespace ReelChef
	{
		/// <summary>
		/// Same property set as Panda.ClientFreeSpinState, but a separate class in its own
		/// namespace, so the two cannot be assigned to one another.
		/// </summary>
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
		/// Pairs a Selection string with an int Multiplier and SpinCount.
		/// FreeSpinChoiceTriggeredDTO holds an array of these.
		/// </summary>
		[System.Serializable]
		public class FreeSpinChoiceEntry
		{
			public FreeSpinChoiceEntry() { }
			public string Selection { get; set; }
			public int Multiplier {  get; set; }
			public int SpinCount { get; set; }
		} //end FreeSpinChoiceEntry

		[System.Serializable]
		public class FreeSpinChoiceTriggeredDTO
		{
			public FreeSpinChoiceTriggeredDTO() { }
			public ReelChef.FreeSpinChoiceEntry[] Choices { get; set; }
		} //end FreeSpinChoiceTriggeredDTO

		[System.Serializable]
		public class FreeSpinsChoiceRequest
		{
			public FreeSpinsChoiceRequest() { }
			public string Selection { get; set; }
		} //end FreeSpinsChoiceRequest

		/// <summary>
		/// A paid event may hold any mix of accumulated symbols, free-spin choices, wheel entries
		/// and pick entries, each in its own array.
		/// </summary>
		[System.Serializable]
		public class ReelSpinEventDTO_Paid
		{
			public ReelSpinEventDTO_Paid() { }
			public int[] AccumulatedSymbols { get; set; }
			public ReelChef.FreeSpinChoiceTriggeredDTO[] FreeSpinChoiceTriggered { get; set; }
			public ReelChef.WheelMiniGameEntryDTO[] WheelBonusTriggered { get; set; }
			public ReelChef.PickGameEntryDTO[] PickBonusTriggered { get; set; }
		} //end ReelSpinEventDTO

		[System.Serializable]
		public class ReelSpinEventDTO_Free
		{
			public ReelSpinEventDTO_Free() { }
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
		} //end ReelSpinEventDTO

		/// <summary>
		/// Paid and free spin results differ only in their event type and in the paid one's
		/// Progressive array, so a response must be read into the class matching its spin kind.
		/// </summary>
		[System.Serializable]
		public class ReelSpinDTO_Paid
		{
			public ReelSpinDTO_Paid() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public ReelChef.ReelSpinEventDTO_Paid[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		} //end ReelSpinDTO


		[System.Serializable]
		public class ReelSpinDTO_Free
		{
			public ReelSpinDTO_Free() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public ReelChef.ReelSpinEventDTO_Free[] ReelSpinEvents { get; set; }
		} //end ReelSpinDTO

		[System.Serializable]
		public class PickGameRequestDTO
		{
			public PickGameRequestDTO() { }
			public int[] Picks { get; set; }
			public bool Clear { get; set; }
			/// <summary>
			/// Claim is a bool here, while WheelGameRequestDTO.Claim is a long, so the two requests
			/// serialize Claim as different value kinds.
			/// </summary>
			public bool Claim { get; set; }

		} //end PickGameRequestDTO

		[System.Serializable]
		public class WheelGameRequestDTO
		{
			public WheelGameRequestDTO() { }
			/// <summary>
			/// NumAdvance is an int and Claim a long; neither is range-checked in this class.
			/// </summary>
			public int NumAdvance { get; set; }
			public bool Clear { get; set; }
			public long Claim { get; set; }

		} //end WheelGameRequestDTO

		/// <summary>
		/// MoneyLeft is long and WheelSlicesChipsPizza is long[][], unlike the decimal money fields
		/// of the other games' wheel entries, so amounts here are whole numbers only. FutureSpins
		/// and PastSpins share the nested Entry type.
		/// </summary>
		[System.Serializable]
		public class WheelMiniGameEntryDTO
		{
			public WheelMiniGameEntryDTO() { }
			public ReelChef.WheelMiniGameEntryDTO.Entry[] FutureSpins { get; set; }
			public ReelChef.WheelMiniGameEntryDTO.Entry[] PastSpins { get; set; }
			public long MoneyLeft { get; set; }
			public bool RepresentsWin { get; set; }
			/// <summary>
			/// Jagged, so each row of slice values may differ in length or be null.
			/// </summary>
			public long[][] WheelSlicesChipsPizza { get; set; }



			[System.Serializable]
			public class Entry
			{
				public Entry() { }

				#region Protobuf 
				public int PSI { get; set; }
				public long PC { get; set; }
				public bool PS { get; set; }
				public long CC { get; set; }
				public bool CS { get; set; }
				#endregion
			}
		} //end WheelMiniGameEntryDTO

		[System.Serializable]
		public class PickGameEntryDTO
		{
			public PickGameEntryDTO() { }
			/// <summary>
			/// FuturePicks and PostReveals are string arrays, while PriorPicks uses the nested
			/// PriorPick type with its short names as declared.
			/// </summary>
			public string[] FuturePicks { get; set; }
			public ReelChef.PickGameEntryDTO.PriorPick[] PriorPicks { get; set; }
			public long MoneyLeft { get; set; }
			public string[] PostReveals { get; set; }
			
			/// <summary>
			/// A Dictionary keyed by string, so each key appears once. Reading an absent key with
			/// the indexer throws KeyNotFoundException; TryGetValue avoids that.
			/// </summary>
			public Dictionary<string,long> ItemToChipValue { get; set; }
			
			[System.Serializable]
			public class PriorPick
			{
				#region Protobuf 
				public PriorPick() { }
				public int P { get; set; }
				public string I { get; set; }
				#endregion
			}

		} //end PickGameEntryDTO

		[System.Serializable]
		public class GameStateDTO
		{
			/// <summary>
			/// A public field rather than a property, unlike every other member of this class, so a
			/// serializer that reads only properties would skip it.
			/// </summary>
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds;
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int FreeSpinAccumulatorSymbols { get; set; }
			public ReelChef.FreeSpinChoiceTriggeredDTO[] FreeSpinChoiceAvailable { get; set; }
			public ReelChef.ClientFreeSpinState[] FreeSpinState { get; set; }
			public ReelChef.WheelMiniGameEntryDTO[] WheelBonusInProgress { get; set; }
			public ReelChef.PickGameEntryDTO[] PickBonusInProgress { get; set; }
			
		} //end GameStateDTO
	} //end ReelChef
} //end namespace models.games
