/*
 * Talks to the game server for one 40-line slot and turns its replies into client-side models.
 * VALRALINController builds typed Transactions for state, spin, free spin, song bonus completion
 * and game-over acknowledgement, and each Extract method casts the finished Transaction back to
 * read its Response. MetaData wraps the state reply, copies star data into the VALRALINGameData
 * singleton, builds the slot State, registers itself with GameManagerBase and then asks the State
 * to check for a pending bonus. BonusModelUpdater is the callback that both MetaData and the song
 * bonus component use to update the song bonus and set which game to launch.
 */
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.VALRALIN;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Slots;

namespace EvvaRel.Games.VALRALIN
{
	public class VALRALINController : GameController
	{
		public VALRALINController(string path) : base(path)
		{
		}

		/// <summary>
		/// Must stay equal to MetaData.NUM_PAYLINES and to the number of PAYLINES entries, which
		/// are also 40.
		/// </summary>
		public override int NumPayLines { get { return 40; } }

		public override Transaction GetMetaData()
		{
			RequestBuilder rb = RequestBuilder.Get(GetPath("state"));

			return new Transaction<GameStateDTO>(rb, Bootstrap.Instance.StartUp, true);
		}

		public override IGameModelsMetaData ExtractMetaData(Transaction transaction)
		{
			// The cast only succeeds for the Transaction<GameStateDTO> built by GetMetaData; any
			// other Transaction throws InvalidCastException.
			return new MetaData(((Transaction<GameStateDTO>)transaction).Response);
		}

		public override Transaction SpinReel(int payLines, long wagerPerLine)
		{

            // CLP carries total wager, line count and per-line wager, so 40 lines at 25 per line
            // sends {1000, 40, 25}; SO and FSRT go out empty on a paid spin.
            SpinReelRequestCLPFSRT request = new SpinReelRequestCLPFSRT
            {
                SO = new int[] {  },
                CLP = new[] { payLines * wagerPerLine, payLines, wagerPerLine },
                FSRT = new int[] {  }
            };

			RequestBuilder rb = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("spin"), request);

			// Unlike GetMetaData, spin requests pass the server's slot-action recovery handler.
			return new Transaction<ReelSpinDTO>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public override DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult ExtractSpinResult(Transaction transaction)
		{
			// Pairs only with the Transaction<ReelSpinDTO> returned by SpinReel.
			return new SpinResult(((Transaction<ReelSpinDTO>)transaction).Response);
		}

		public override Transaction FreeSpin(int payLines, long wager, int freeSpinsRemaining, int[] freeSpinTotals)
		{
            // FSRT lists the remaining free spins first, then the totals in their given order: 5
            // remaining with totals {10, 15} sends {5, 10, 15}. A null freeSpinTotals makes
            // AddRange throw ArgumentNullException.
            List<int> FSRT = new List<int> { freeSpinsRemaining };
            FSRT.AddRange(freeSpinTotals);

            // Here CLP holds only the single wager value, not the three-value layout used by
            // SpinReel.
            SpinReelRequestCLPFSRT request = new SpinReelRequestCLPFSRT
            {
                SO = new int[] { 2 },
                CLP = new[] { wager },
                FSRT = FSRT.ToArray()
            };

			RequestBuilder rb = RequestBuilder.Post<SpinReelRequestCLPFSRT>(GetPath("free"), request);

			return new Transaction<FreeReelSpinDTO>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}

		public override ISpinResult ExtractFreeSpinResult(Transaction transaction)
		{
			// Reads a FreeReelSpinDTO, so it pairs only with FreeSpin's Transaction, yet builds
			// the same SpinResult type as a paid spin.
			return new SpinResult(((Transaction<FreeReelSpinDTO>)transaction).Response);
		}

		public Transaction<SongGameCompleteResponseDTO> DDGameComplete(float score)
		{
			// The explicit float-to-decimal conversion throws OverflowException for NaN, infinity
			// or values beyond decimal's range.
			SongGameCompleteRequest request = new SongGameCompleteRequest
			{
				Score = (decimal)score
			};

			RequestBuilder rb = RequestBuilder.Post<SongGameCompleteRequest>(GetPath("SongGameComplete"), request);

			return new Transaction<SongGameCompleteResponseDTO>(rb, Bootstrap.Instance.StartUp, true);
		}

		public Transaction<BonusGameResultDTO> AcknowledgeGameOver()
		{
			// Posts with no request body.
			RequestBuilder rb = RequestBuilder.Post(GetPath("AckGameOver"));

			return new Transaction<BonusGameResultDTO>(rb, DotNetMobileServer.GetInstance().RecoverForSlotGameAction, true);
		}
	}

    static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            // Casts whatever metadata GameManager holds to this file's MetaData, so a MetaData
            // must be registered first; MetaData's constructor registers itself before
            // CheckBonusGame can call back here.
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            // The type is matched without regard to case, so "VALRALIN_SongBonus" also matches.
            switch (bonusGameType.ToLowerInvariant())
            {
                case "valralin_songbonus":
                    metaData.SongBonusState.Update(bonusGameData);
                    // Read after Update so the launched game reflects the bonus data just applied.
                    metaData.GameToLaunch = metaData.SongBonusState.Type;
                    break;
                default:
                    // Unknown types only log; no metadata is changed.
                    System.Diagnostics.Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
                    break;
            }
        }
    }

    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
        public const int ROWS = 3;
        public const int COLUMNS = 5;
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 40;

        /// <summary>
        /// Shared by every MetaData instance: 3 rows, 5 columns, 30 paylines per page, 40 in all.
        /// </summary>
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

        /// <summary>
        /// Each of the 40 entries gives one row index from 0 to 2 for each of the 5 columns; {0, 1,
        /// 2, 1, 0} uses row 0, then 1, 2, 1 and 0 across the reels.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>
        {
            new List<int> { 1, 1, 1, 1, 1 },
            new List<int> { 0, 0, 0, 0, 0 },
            new List<int> { 2, 2, 2, 2, 2 },
            new List<int> { 0, 1, 2, 1, 0 },
            new List<int> { 2, 1, 0, 1, 2 },
            new List<int> { 0, 0, 1, 2, 2 },
            new List<int> { 2, 2, 1, 0, 0 },
            new List<int> { 1, 0, 1, 2, 1 },
            new List<int> { 1, 2, 1, 0, 1 },
            new List<int> { 0, 1, 1, 1, 2 },
            new List<int> { 2, 1, 1, 1, 0 },
            new List<int> { 1, 0, 0, 1, 2 },
            new List<int> { 1, 2, 2, 1, 0 },
            new List<int> { 1, 1, 0, 1, 2 },
            new List<int> { 1, 1, 2, 1, 0 },
            new List<int> { 0, 0, 1, 2, 1 },
            new List<int> { 2, 2, 1, 0, 1 },
            new List<int> { 0, 1, 0, 1, 2 },
            new List<int> { 2, 1, 2, 1, 0 },
            new List<int> { 0, 0, 2, 0, 0 },
            new List<int> { 2, 2, 0, 2, 2 },
            new List<int> { 0, 2, 0, 2, 0 },
            new List<int> { 2, 0, 2, 0, 2 },
            new List<int> { 0, 2, 2, 2, 0 },
            new List<int> { 2, 0, 0, 0, 2 },
            new List<int> { 1, 0, 2, 0, 1 },
            new List<int> { 1, 2, 0, 2, 1 },
            new List<int> { 0, 2, 1, 2, 0 },
            new List<int> { 2, 0, 1, 0, 2 },
            new List<int> { 1, 0, 0, 0, 1 },
            new List<int> { 1, 2, 2, 2, 1 },
            new List<int> { 0, 1, 0, 1, 0 },
            new List<int> { 2, 1, 2, 1, 2 },
            new List<int> { 2, 1, 0, 0, 1 },
            new List<int> { 0, 1, 2, 2, 1 },
            new List<int> { 1, 0, 1, 0, 1 },
            new List<int> { 1, 2, 1, 2, 1 },
            new List<int> { 0, 2, 0, 1, 2 },
            new List<int> { 2, 0, 2, 1, 0 },
            new List<int> { 0, 2, 1, 0, 1 }
        };

        public MetaData(GameStateDTO gameStateDto)
        {
            // Set before the null check, so even an otherwise empty MetaData names the game to
            // launch.
            GameToLaunch = ConfigManager.Config.GetGameName("Valralin", CommonConfig.CommonGameTypes.Slots);

            // On a null DTO the constructor stops here: SlotsState and SongBonusState stay null
            // and the instance is not registered.
            if (gameStateDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
                return;
            }

            Common = gameStateDto.Common;
            // Only the first element counts; a null or empty array gives 0.
            BonusSymbolCount = gameStateDto.BonusSymbolCount == null || gameStateDto.BonusSymbolCount.Length == 0 ? 0 : gameStateDto.BonusSymbolCount[0];
            CurrentSong = gameStateDto.CurrentSong;
            StarsEarned = gameStateDto.StarsEarned == null ? null : gameStateDto.StarsEarned.ToList();
            VALRALINGameData valralinGameData = VALRALINGameData.Instance;
            // A missing or empty star list leaves the singleton's stars untouched.
            if (StarsEarned != null && StarsEarned.Count != 0)
                valralinGameData.VALRALINStars = StarsEarned;

            GameOver = new List<GameOverDTO>();
            if (gameStateDto.GameOver != null)
            {
                foreach (GameOverDTO currGo in gameStateDto.GameOver)
                {
                    GameOver.Add(currGo);

                    // Each game-over entry overwrites the singleton's stars, so the last entry
                    // wins, and a null StarsEarned there clears stars that were just set from the
                    // top-level list.
                    valralinGameData.VALRALINStars = currGo.StarsEarned == null ? null : currGo.StarsEarned.ToList();
                }
            }

            SlotsState = new State(gameStateDto);
            // Only the first song game in play is used; none gives a SongBonusState built from
            // null.
            SongBonusState = new SongBonusState(gameStateDto.SongGameInPlay == null || gameStateDto.SongGameInPlay.Length == 0 ? null : gameStateDto.SongGameInPlay[0]);
            GameManagerBase.GetInstance().SetMetaData(this);

            // Runs last, after both states exist and registration is done, because the callback
            // reads SongBonusState through the registered metadata.
            SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }

        public int BonusSymbolCount { get; private set; }
        public int CurrentSong { get; private set; }
        public List<int> StarsEarned { get; private set; }
        public List<GameOverDTO> GameOver { get; private set; }


        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
        {
            return paylinesConfig;
        }

        public override List<List<int>> GetSlotPaylines()
        {
            return MetaData.PAYLINES;
        }

        /// <summary>
        /// Only the exact, case-sensitive name "SlotsState" is recognised; anything else returns
        /// null.
        /// </summary>
        public override IGameModelsState GetState(string stateName)
        {
            switch (stateName)
            {
                case "SlotsState":
                    return SlotsState;
                default:
                    return null;
            }
        }

        public override void SetState(IGameModelsState newState)
        {
            // Other state kinds are ignored, and SongBonusState is never replaced here.
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
                SlotsState = (State)newState;
        }

        public State SlotsState { get; private set; }
        public SongBonusState SongBonusState { get; private set; }
    }

    public class State : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State
	{
        /// <summary>
        /// The builder and component list come from static helpers that run before this constructor
        /// body.
        /// </summary>
        public State(GameStateDTO gameStateDto) : base(GetStateBuilder(gameStateDto), GetModelComponents())
        {
            if (gameStateDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
                return;
            }

            // ToList gives this State its own list, separate from the one MetaData keeps.
            GameOver = gameStateDto.GameOver == null ? null : gameStateDto.GameOver.ToList();
        }

        public List<GameOverDTO> GameOver { get; set; }

        public override void ApplySpinResult(ISpinResult result)
        {
            // The cast throws for result types other than SpinResult; a null GameOver keeps the
            // previous list, and the update happens before the base applies the rest of the
            // result.
            if (((SpinResult)result).GameOver != null)
                GameOver = ((SpinResult)result).GameOver;

            base.ApplySpinResult(result);
        }

        public void ApplySongBonusCompletion(SongGameCompleteResponseDTO completionData)
        {
            // Only the awarded free spins from the completion reply are applied to state.
            ApplyFreeSpinPackageToState(new FreeSpinPackage(completionData.FreeSpins));
        }

        private static List<ISlotsModelComponent> GetModelComponents()
        {
            // The song bonus component gets the same ActivateAndInitBonus callback as MetaData, so
            // both routes update the same song state.
            return new List<ISlotsModelComponent>
            {
                new EvvaRel.Framework.BonusTriggeredFreeSpinStateModel(),
                new SongBonusInProgressComponent("Valralin", BonusModelUpdater.ActivateAndInitBonus)
            };
        }

        private static StateBuilder GetStateBuilder(GameStateDTO gameStateDto)
        {
            StateBuilder sb = new StateBuilder(gameStateDto.Common, gameStateDto.SymbolsAtIndexPosition, gameStateDto.ValidPaylineWagers, gameStateDto.ReelsBySymbolIndex, gameStateDto.WinCelebrationThresholds, gameStateDto);
            // A null array stays null and null entries stay null, so positions line up with the
            // DTO array; the last FreeSpinState argument is always null.
            FreeSpinState[] freeSpinStates = gameStateDto.FreeSpinState == null
                ? null
                : gameStateDto.FreeSpinState.Select(
                    entry =>
                        entry == null
                            ? null
                            : new FreeSpinState(entry.AmountWonInBatchSoFar, entry.NumRemainingFreeSpins,
                                entry.OriginalTotalFreeSpins, entry.RequiredWager,
                                entry.SampleCompliantFreeSpinWagers, null)).ToArray();
            sb.SetFreeSpinState(freeSpinStates);
            return sb;
        }
    }
}
