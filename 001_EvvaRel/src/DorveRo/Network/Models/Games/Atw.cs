/*
 * Data-transfer classes for one game family, shaped to match the JSON exchanged with the server.
 * They cover the game state, normal and free reel spins with their events, hidden object game
 * progress and requests, game-over outcomes and available rewinds. Each class has a public
 * no-argument constructor and settable properties, so a serializer can create and fill it. The
 * types nest: GameStateDTO gathers the whole state, spin DTOs hold arrays of event DTOs, and
 * free-spin events hold GameOverDTO or NonGameOverDTO entries. They also reuse Common plus types
 * from TypicalDTO and Tiberius.
 */
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network;
using DorveRo.Network.Models;

namespace DorveRo.Network.Models.Games
{
	namespace Atw
	{
		/// <summary>
		/// Has the same fields as TypicalDTO.ClientFreeSpinState, plus TriggeringLocationName.
		/// </summary>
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
			public string TriggeringLocationName {get;set;}
		}



		/// <summary>
		/// Returns free spins in the FreeSpinPackageDTO shape shared with the other game families.
		/// </summary>
		public class HiddenObjectGameCompleteResponseDTO
		{
			public HiddenObjectGameCompleteResponseDTO()
			{
			}
			public DorveRo.Network.Models.Games.TypicalDTO.FreeSpinPackageDTO FreeSpins {get;set;}
		}
		public class HiddenObjectGameCompleteRequest
		{
			public HiddenObjectGameCompleteRequest()
			{
			}
			public int ObjectsFound {get;set;}
			/// <summary>
			/// Days are a decimal here and in the hidden object DTOs, but an int in
			/// AvailableRewind.
			/// </summary>
			public decimal DaysRemaining {get;set;}
		}
		public class SetHiddenObjectGameDetailRequest
		{
			public SetHiddenObjectGameDetailRequest()
			{
			}
			public decimal DaysRemaining {get;set;}
			public int[] FoundItems {get;set;}
		}

		/// <summary>
		/// A single spin event can carry both accumulated bonus symbols and triggered hidden object
		/// games.
		/// </summary>
		public class ReelSpinEventDTO
		{
			public ReelSpinEventDTO()
			{
			}
			public int[] BonusAccumulatedSymbols {get;set;}
			public Atw.HiddenObjectGameInPlayDTO[] HiddenObjectGameTriggered {get;set;}
		}
		/// <summary>
		/// Unlike FreeReelSpinDTO, this also carries progressive jackpot data, and its events use
		/// ReelSpinEventDTO.
		/// </summary>
		public class ReelSpinDTO
		{
			public ReelSpinDTO()
			{
			}
			public Common Common {get;set;}
			public int[] ReelIndex {get;set;}
			public int[][] ReelsBySymbolIndex {get;set;}
			public long[] PLW {get;set;}
			public Atw.ReelSpinEventDTO[] ReelSpinEvents {get;set;}
			public DorveRo.Network.Models.Games.TypicalDTO.ProgressiveDTO[] Progressive {get;set;}
			public int TransformTargetSymbolIndex {get;set;}

		}
		public class AvailableRewind
		{
			public AvailableRewind()
			{
			}
			public string LocationName {get;set;}
			public int DaysRemaining {get;set;}
		}
		public class AckGameOverResponseDTO
		{
			public AckGameOverResponseDTO()
			{
			}
			public Common Common {get;set;}
			public string NewTargetLocationName {get;set;}
			public int NewBonusSymbolCount {get;set;}
		}
		public class GameOverDTO
		{
			public GameOverDTO()
			{
			}
			public long GameOverMoney {get;set;}
			public int[] DaysRemainingIfWon {get;set;}
			public int[] DaysRemainingPriorOnLoss {get;set;}
			public string[] LocationNameOnLoss {get;set;}
		}
		public class NonGameOverDTO
		{
			public NonGameOverDTO()
			{
			}
			public Atw.AvailableRewind AvailableRewind {get;set;}
			public string NewTargetLocationName {get;set;}
			public int NewBonusSymbolCount {get;set;}
		}
		/// <summary>
		/// Holds GameOver and NonGameOver arrays side by side; this class does not decide which one
		/// is filled.
		/// </summary>
		public class FreeReelSpinEventDTO
		{
			public FreeReelSpinEventDTO()
			{
			}
			public Atw.GameOverDTO[] GameOver {get;set;}
			public Atw.NonGameOverDTO[] NonGameOver {get;set;}
		}
		/// <summary>
		/// Shares its reel fields with ReelSpinDTO, but has no Progressive field and uses free-spin
		/// events.
		/// </summary>
		public class FreeReelSpinDTO
		{
			public FreeReelSpinDTO()
			{
			}
			public Common Common {get;set;}
			public int[] ReelIndex {get;set;}
			public int[][] ReelsBySymbolIndex {get;set;}
			public long[] PLW {get;set;}
			public Atw.FreeReelSpinEventDTO[] ReelSpinEvents {get;set;}
			public int TransformTargetSymbolIndex {get;set;}

		}
		public class HiddenObjectGameInPlayDTO
		{
			public HiddenObjectGameInPlayDTO()
			{
			}
			public string LocationName {get;set;}
			public int ItemCount {get;set;}
			public decimal DaysRemaining {get;set;}
			public int[] FoundItems {get;set;}
		}
		/// <summary>
		/// SymbolsAtIndexPosition, ValidPaylineWagers, ReelsBySymbolIndex and
		/// WinCelebrationThresholds have the same types as the StateBuilder constructor parameters.
		/// </summary>
		public class GameStateDTO
		{
			public GameStateDTO()
			{
			}
			public Common Common {get;set;}
			public string[] SymbolsAtIndexPosition {get;set;}
			public long[] ValidPaylineWagers {get;set;}
			public int[][] ReelsBySymbolIndex {get;set;}
			public Atw.ClientFreeSpinState[] FreeSpinState {get;set;}
			public int[] BonusSymbolCount {get;set;}
			public Atw.HiddenObjectGameInPlayDTO[] HiddenObjectGameInPlay {get;set;}
			public string[] CurrentTargetLocationName {get;set;}
			public int[] DaysRemainingIfRelevant {get;set;}
			public Atw.AvailableRewind[] RewindAvailable {get;set;}
			public Atw.GameOverDTO[] GameOver {get;set;}
			public int NumTimesAroundTheWorld {get;set;}
			public decimal HOGSecondsPerDay {get;set;}
            public Tiberius.WinCelebrationThresholdData WinCelebrationThresholds { get; set; }
		}
	}
}
