/*
 * Declares the plain data shapes exchanged with the server for one slot game: game state, paid and
 * free reel spin results, the events a spin can raise, and a free-spin choice request. The types
 * nest into each other. GameStateDTO holds free-spin states and pending FacingChoiceDTO entries,
 * each paid spin carries events that may hold a FacingChoiceDTO, and each free spin carries events
 * that may hold FreeSpinPackageDTO entries. Every type has only a public parameterless constructor
 * and settable properties, which lets a serializer create and fill it.
 */
using DorveRo.Network;
using DorveRo.Network.Models;
using System.Collections.Generic;
using TypicalDTO = DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.Network.Models.Games
{
	namespace MirageWildlife
	{
		/// <summary>
		/// Kept per batch in GameStateDTO.FreeSpinState. Its Selection and SymbolConsideredWild are
		/// plain strings, the same types as FreeSpinsChoiceRequest.Selection and
		/// FreeSpinPackageDTO.SymbolConsideredWild.
		/// </summary>
		public class ClientFreeSpinStateDTO
		{
			public ClientFreeSpinStateDTO() { }
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar { get; set; }
			public string Selection { get; set; }
			public string SymbolConsideredWild { get; set; }
		}

		public class FreeSpinPackageDTO
		{
			public FreeSpinPackageDTO() { }
			public int NumFreeSpins { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long RequiredWager { get; set; }
			public string SymbolConsideredWild { get; set; }
		}

		public class FacingChoiceSelection
		{
			public FacingChoiceSelection() { }
			public int InitialFreeSpinCount { get; set; }
			public string SymbolToSubstituteForWild { get; set; }

			}

			/// <summary>
			/// SelectionToPerChoice is a Dictionary keyed by string, so each key appears once, and
			/// reading an absent key with the indexer throws KeyNotFoundException.
			/// GameStateDTO.KnownSelections uses the same key-to-FacingChoiceSelection shape.
			/// </summary>
			public class FacingChoiceDTO
		{
			public FacingChoiceDTO() { }
			public Dictionary<string, MirageWildlife.FacingChoiceSelection> SelectionToPerChoice { get; set; }
		}

		public class ReelSpinEventDTO_Paid
		{
			public ReelSpinEventDTO_Paid() { }
			public FacingChoiceDTO[] ChoiceTriggered { get; set; }
		} //end ReelSpinEventDTO

		public class FreeSpinsChoiceRequest
		{
			public FreeSpinsChoiceRequest() { }
			public string Selection { get; set; }
		}

		/// <summary>
		/// Paid and free spins use separate classes. Only the paid one carries Progressive and only
		/// the free one carries SymbolConsideredWild, so a spin response must be read into the
		/// class matching its spin kind.
		/// </summary>
		public class ReelSpinDTO_Paid
		{
			public ReelSpinDTO_Paid() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			/// <summary>
			/// The three jagged arrays are int[][], so their rows may differ in length and any row
			/// may be null.
			/// </summary>
			public int[][] SpinResultPaddingBefore { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int[][] SpinResultPaddingAfter { get; set; }
			public long[] PLW { get; set; }
			public MirageWildlife.ReelSpinEventDTO_Paid[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		} //end ReelSpinDTO

		public class ReelSpinEventDTO_Free
		{
			public ReelSpinEventDTO_Free() { }
			public MirageWildlife.FreeSpinPackageDTO[] FreeSpinsTriggerInstant { get; set; }
		} //end ReelSpinEventDTO

		/// <summary>
		/// The free spin has no Progressive array, and its events hold free-spin packages rather
		/// than the facing choices of the paid events.
		/// </summary>
		public class ReelSpinDTO_Free
		{
			public ReelSpinDTO_Free() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] SpinResultPaddingBefore { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int[][] SpinResultPaddingAfter { get; set; }
			public string SymbolConsideredWild { get; set; }
			public long[] PLW { get; set; }
			public MirageWildlife.ReelSpinEventDTO_Free[] ReelSpinEvents { get; set; }
		} //end ReelSpinDTO

		public class GameStateDTO
		{
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			/// <summary>
			/// Maps each string key to a string array; keys are unique, while the arrays may be of
			/// any length.
			/// </summary>
			public IDictionary<string, string[]> BaseTallSymbolToComponents { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] SpinResultPaddingBefore { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public int[][] SpinResultPaddingAfter { get; set; }
			public MirageWildlife.ClientFreeSpinStateDTO[] FreeSpinState { get; set; }
			public MirageWildlife.FacingChoiceDTO[] FacingChoiceState { get; set; }
			public Dictionary<string, MirageWildlife.FacingChoiceSelection> KnownSelections { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
			public ulong[] PaylinesForm1 { get; set; }
		} //end GameStateDTO
	} //end static
} //end namespace
