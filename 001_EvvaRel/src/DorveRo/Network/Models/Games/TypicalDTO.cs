/*
 * Shared data-transfer classes that the game-specific DTOs reuse for free-spin packages, free-spin
 * state and progressive jackpots. ProgressiveDTO nests Active entries. Each entry lists per-reel
 * row numbers and win data, either directly in OnWin or one level deeper in OnWin2 through
 * ConventionalDTO.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models.Games
{
	namespace TypicalDTO
	{
		public class FreeSpinPackageDTO
		{
			public FreeSpinPackageDTO()
			{
			}
			public int NumFreeSpins {get;set;}
			public long[] SampleCompliantFreeSpinWagers {get;set;}
			public long RequiredWager {get;set;}

		}
		public class ClientFreeSpinState
		{
			public ClientFreeSpinState()
			{
			}
			public int[] OriginalTotalFreeSpins {get;set;}
			public int NumRemainingFreeSpins {get;set;}
			public long RequiredWager {get;set;}
			public long[] SampleCompliantFreeSpinWagers {get;set;}
			public long AmountWonInBatchSoFar {get;set;}
		}
		public class ProgressiveWinDTO
		{
			public ProgressiveWinDTO()
			{
			}
			/// <summary>
			/// A decimal amount, unlike the long wager fields used elsewhere.
			/// </summary>
			public decimal JackpotWinAmount {get;set;}
		}
		public class ProgressiveActiveDTO
		{
			public ProgressiveActiveDTO()
			{
			}
			public int[][] PerReelRowNumbersContainingSymbols {get;set;}
			public TypicalDTO.ProgressiveWinDTO[] OnWin {get;set;}
			public TypicalDTO.ConventionalDTO[] OnWin2 {get;set;}
		}
		public class ConventionalDTO
		{
			public ConventionalDTO()
			{
			}
			public TypicalDTO.ProgressiveWinDTO[] Conventional {get;set;}
		}
		public class ProgressiveDTO
		{
			public ProgressiveDTO()
			{
			}
			public TypicalDTO.ProgressiveActiveDTO[] Active {get;set;}

		}
	}
}
