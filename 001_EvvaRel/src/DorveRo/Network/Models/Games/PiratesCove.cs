/*
 * Declares the serializable data shapes for a slot game with a ring bonus and a pick bonus: the
 * spin result, its per-spin events, the state snapshot and the bonus request types. Ring bonus
 * entries use WheelMiniGameEntryDTO and pick bonus entries use PickMiniGameEntryDTO. Both appear
 * in the spin events and in GameStateDTO's in-progress arrays. PickGameRequestDTO has no
 * properties, so it carries no data.
 */
using DorveRo.Network;
using DorveRo.Network.Models;
using TypicalDTO = DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.Network.Models.Games
{
	namespace PiratesCove
	{
		[System.Serializable]
		public class WheelGameResultDTO
		{
			public WheelGameResultDTO() { }
			public Common Common { get; set; }
		}

		[System.Serializable]
		public class WheelMiniGameEntryDTO
		{
			public WheelMiniGameEntryDTO() { }
			/// <summary>
			/// ChipValues is long while ChipWheelFactor and MoneyLeft are decimal. Long converts to
			/// decimal implicitly and without loss, so chip values can be mixed with those fields
			/// directly.
			/// </summary>
			public long[] ChipValues { get; set; }
			public decimal ChipWheelFactor { get; set; }
			public int Index { get; set; }
			public bool HasBeenShown { get; set; }
			public decimal MoneyLeft { get; set; }
			}

			[System.Serializable]
			public class WheelGameRequestDTO
			{
				public WheelGameRequestDTO() { }
				public bool JustShowedChip { get; set; }
				public bool JustShowedMultiplier { get; set; }
				public bool Clear { get; set; }
				public decimal Claim { get; set; }
			}

			[System.Serializable]
			public class PickGameRequestDTO
			{
				public PickGameRequestDTO() { }
			}

			[System.Serializable]
			public class PickMiniGameEntryDTO
			{
				public PickMiniGameEntryDTO() { }
				public decimal MoneyLeft { get; set; }
				public bool PlayerWon { get; set; }
			}

			/// <summary>
			/// Free spins can come from two separate package arrays, and the ring and pick bonus
			/// arrays sit beside them. Any of these may be empty or null.
			/// </summary>
			[System.Serializable]
			public class ReelSpinEventDTO
		{
			public ReelSpinEventDTO() { }
			public int[] AccumulatedSymbols { get; set; }
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredFromAccumulated { get; set; }
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
			public PiratesCove.WheelMiniGameEntryDTO[] RingBonusTriggered { get; set; }
			public PiratesCove.PickMiniGameEntryDTO[] PickBonusTriggered { get; set; }
		} //end ReelSpinEventDTO

		[System.Serializable]
		public class ReelSpinDTO
		{
			public ReelSpinDTO() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public PiratesCove.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		} //end ReelSpinDTO

		[System.Serializable]
		public class GameStateDTO
		{
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			/// <summary>
			/// Declared long here, while the MonsterManiacs, Panda and ReelChef state classes
			/// declare it int.
			/// </summary>
			public long FreeSpinAccumulatorSymbols { get; set; }
			public TypicalDTO.ClientFreeSpinState[] FreeSpinState { get; set; }
			public PiratesCove.WheelMiniGameEntryDTO[] RingBonusInProgress { get; set; }
			public PiratesCove.PickMiniGameEntryDTO[] PickBonusInProgress { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		} //end GameStateDTO
    } //end PiratesCove
} //end namespace models.games
