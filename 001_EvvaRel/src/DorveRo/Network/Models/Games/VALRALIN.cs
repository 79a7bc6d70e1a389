/*
 * Declares the serializable data shapes for a slot game built around a song mini-game: the state
 * snapshot, paid and free reel spin results, and the song game's trigger, completion request and
 * completion response. A paid ReelSpinDTO carries events that may hold SongGameInPlayDTO entries.
 * A FreeReelSpinDTO carries its own events plus game-over data, next song ids and new stars.
 * GameStateDTO keeps running free spins, bonus symbol counts, any song game in play, the current
 * song and game-over records.
 */
using DorveRo.Network;
using DorveRo.Network.Models;
using TypicalDTO = DorveRo.Network.Models.Games.TypicalDTO;

namespace DorveRo.Network.Models.Games
{
	namespace VALRALIN
	{
		/// <summary>
		/// Unlike the Panda, ReelChef and MirageWildlife free-spin state classes, this one has no
		/// Selection property.
		/// </summary>
		[System.Serializable]
		public class ClientFreeSpinState
		{
			public ClientFreeSpinState() { }
			public int[] OriginalTotalFreeSpins { get; set; }
			public int NumRemainingFreeSpins { get; set; }
			public long RequiredWager { get; set; }
			public long[] SampleCompliantFreeSpinWagers { get; set; }
			public long AmountWonInBatchSoFar {  get; set; }
		}

		[System.Serializable]
		public class GameStateDTO
		{
			public GameStateDTO() { }
			public Common Common { get; set; }
			public string[] SymbolsAtIndexPosition { get; set; }
			public long[] ValidPaylineWagers { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public VALRALIN.ClientFreeSpinState[] FreeSpinState { get; set; }
			public int[] BonusSymbolCount { get; set; }
			public VALRALIN.SongGameInPlayDTO[] SongGameInPlay { get; set; }
			/// <summary>
			/// CurrentSong is a single int, while SongGameInPlay is an array whose entries each
			/// carry their own SongID.
			/// </summary>
			public int CurrentSong { get; set; }
			public VALRALIN.GameOverDTO[] GameOver { get; set; }
			public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
			public int[] StarsEarned { get; set; }
		} //end GameStateDTO

		[System.Serializable]
		public class ReelSpinDTO
		{
			public ReelSpinDTO() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public VALRALIN.ReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public TypicalDTO.ProgressiveDTO[] Progressive { get; set; }
		} //end ReelSpinDTO

		/// <summary>
		/// BonusAccumulatedSymbols and SongGameTriggered are independent arrays, so one event can
		/// hold either, both or neither.
		/// </summary>
		[System.Serializable]
		public class ReelSpinEventDTO
		{
			public ReelSpinEventDTO() { }
			public int[] BonusAccumulatedSymbols { get; set; }
			public VALRALIN.SongGameInPlayDTO[] SongGameTriggered { get; set; }
		} //end ReelSpinEventDTO

		[System.Serializable]
		public class SongGameInPlayDTO
		{
			public SongGameInPlayDTO() { }
			public int SongID { get; set; }
		} //end SongGameInPlayDTO

		[System.Serializable]
		public class SongGameCompleteResponseDTO
		{
			public SongGameCompleteResponseDTO() { }
			/// <summary>
			/// FreeSpins is a single package here, not an array as in the spin event classes.
			/// StarEarned is a single int rather than the int arrays used elsewhere.
			/// </summary>
			public TypicalDTO.FreeSpinPackageDTO FreeSpins { get; set; }
			public int StarEarned { get; set;}
		} //end SongGameCompleteResponseDTO

		[System.Serializable]
		public class FreeReelSpinDTO
		{
			public FreeReelSpinDTO() { }
			public Common Common { get; set; }
			public int[] ReelIndex { get; set; }
			public int[][] ReelsBySymbolIndex { get; set; }
			public long[] PLW { get; set; }
			public VALRALIN.FreeReelSpinEventDTO[] ReelSpinEvents { get; set; }
			public VALRALIN.GameOverDTO[] GameOverEvent { get; set; }
			/// <summary>
			/// NextSongId, NewStars and GameOverEvent are arrays, so a free spin response can hold
			/// any number of each, including none.
			/// </summary>
			public int[] NextSongId { get; set; }
			public int[] NewStars { get; set; }
		} //end FreeReelSpinDTO

		[System.Serializable]
		public class FreeReelSpinEventDTO
		{
			public FreeReelSpinEventDTO() { }
			public TypicalDTO.FreeSpinPackageDTO[] FreeSpinsTriggeredInstant { get; set; }
		} //end FreeReelSpinEventDTO

		/// <summary>
		/// GameOverDTO and NonGameOverDTO both carry NewSongID and StarsEarned. Only the game-over
		/// one carries money, and only the other carries a bonus symbol count.
		/// </summary>
		[System.Serializable]
		public class GameOverDTO
		{
			public GameOverDTO() { }
			public long GameOverMoney { get; set; }
			public int NewSongID { get; set; }
			public int[] StarsEarned { get; set; }
		} //end GameOverDTO

		[System.Serializable]
		public class NonGameOverDTO
		{
			public NonGameOverDTO() { }
			public int NewSongID { get; set; }
			public int NewBonusSymbolCount { get; set; }
			public int[] StarsEarned { get; set; }
		}

		[System.Serializable]
		public class SongGameCompleteRequest
		{
			public SongGameCompleteRequest() { }
			/// <summary>
			/// Score is decimal, so fractional scores pass through exactly.
			/// </summary>
			public decimal Score { get; set; }
		}
	} //end VALRALIN
} //end namespace models.games
