/*
 * Builds the game's client model from the server's GameStateDTO. It copies the common, mid-game
 * and end-game data, derives the wheel bonus state and the slots state, and registers itself with
 * GameManagerBase. Construction then runs free-spin or bonus-game checks on the slots state,
 * chosen from the end-game and mid-game contents, passing BonusModelUpdater methods as callbacks.
 * The fixed grid size and the 40-payline table are served through the overrides.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo;
using DorveRo.MyVegas.Mobile;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.Network.Models.Games.ValraVex;

namespace EvvaRel.Games.ValraVex
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        /// <summary>
        /// ROWS and COLUMNS must agree with the payline table below, where every line has COLUMNS
        /// entries and each value is below ROWS.
        /// </summary>
        public const int ROWS = 4;
        public const int COLUMNS = 5;
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 40;
        public int BonusSymbolCount { get; private set; }
        /// <summary>
        /// Static and built once from the constants, so every instance returns this same config
        /// object from GetPaylineDisplayConfig.
        /// </summary>
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
        public MidGameStateDTO[] MidGame { get; private set; }
        public EndGameStateDTO[] ValraVexEndGame { get; private set; }
        /// <summary>
        /// All 40 entries hold five values from 0 to 3. GetSlotPaylines returns this static list
        /// itself, so any change a caller makes to it shows up for every instance.
        /// </summary>
        static List<List<int>> PAYLINES = new List<List<int>>()
        {
            new List<int>() {1, 1, 1, 1, 1},
            new List<int>() {0, 0, 0, 0, 0},
            new List<int>() {2, 2, 2, 2, 2},
            new List<int>() {3, 3, 3, 3, 3},
            new List<int>() {0, 0, 1, 2, 3},
            new List<int>() {3, 3, 2, 1, 0},
            new List<int>() {2, 1, 0, 1, 2},
            new List<int>() {1, 2, 3, 2, 1},
            new List<int>() {0, 1, 2, 3, 2},
            new List<int>() {3, 2, 1, 0, 1},
            new List<int>() {1, 0, 1, 0, 1},
            new List<int>() {3, 2, 3, 2, 3},
            new List<int>() {0, 1, 0, 1, 0},
            new List<int>() {2, 3, 2, 3, 2},
            new List<int>() {1, 2, 1, 2, 1},
            new List<int>() {2, 1, 2, 1, 2},
            new List<int>() {0, 3, 0, 3, 0},
            new List<int>() {3, 0, 3, 0, 3},
            new List<int>() {1, 3, 1, 3, 1},
            new List<int>() {2, 0, 2, 0, 2},
            new List<int>() {0, 2, 0, 2, 0},
            new List<int>() {3, 1, 3, 1, 3},
            new List<int>() {0, 1, 2, 1, 0},
            new List<int>() {3, 2, 1, 2, 3},
            new List<int>() {0, 2, 1, 2, 0},
            new List<int>() {3, 1, 2, 1, 3},
            new List<int>() {0, 3, 2, 3, 0},
            new List<int>() {3, 0, 1, 0, 3},
            new List<int>() {1, 3, 2, 3, 1},
            new List<int>() {2, 0, 1, 0, 2},
            new List<int>() {1, 0, 0, 0, 1},
            new List<int>() {2, 3, 3, 3, 2},
            new List<int>() {1, 2, 0, 2, 1},
            new List<int>() {2, 1, 3, 1, 2},
            new List<int>() {2, 0, 0, 0, 2},
            new List<int>() {1, 3, 3, 3, 1},
            new List<int>() {0, 2, 3, 2, 0},
            new List<int>() {3, 1, 0, 1, 3},
            new List<int>() {1, 0, 3, 0, 1},
            new List<int>() {2, 3, 0, 3, 2},
        };

        /// <summary>
        /// On null input it logs a warning and returns with only GameToLaunch set. WheelBonusState,
        /// SlotsState and the arrays stay null, and the instance is not registered with
        /// GameManagerBase.
        /// </summary>
        public MetaData(GameStateDTO gameStateDto)
        {
            // Set first so that ActivateAndInitBonus, run through CheckBonusGame at the end, can
            // replace it with the wheel bonus.
            this.GameToLaunch = ConfigManager.Config.GetGameName("Valravex", CommonConfig.CommonGameTypes.Slots);
            if (gameStateDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",
                    typeof (GameStateDTO), GetType()));
                return;
            }

            Common = gameStateDto.Common;
            MidGame = gameStateDto.MidGame;
            ValraVexEndGame = gameStateDto.EndGame;
            // Only the first wheel-in-play entry of the first mid-game state is used. A null or
            // empty array at either level yields a BonusState whose SpinData is null.
            WheelBonusState =
                new BonusState(gameStateDto.MidGame == null || gameStateDto.MidGame.Length == 0 || gameStateDto.MidGame[0].WheelGameInPlay == null || gameStateDto.MidGame[0].WheelGameInPlay.Length == 0
                        ?
                    null
                        : gameStateDto.MidGame[0].WheelGameInPlay[0]);

            SlotsState = new State(gameStateDto);
            // Registered before the bonus checks below, because ActivateAndInitBonus fetches the
            // metadata from GameManagerBase and casts it to this MetaData.
            GameManagerBase.GetInstance().SetMetaData(this);

            //End game           
            if (ValraVexEndGame != null && ValraVexEndGame.Length > 0)
            {
                // With end-game data the bonus symbol count is reset to 0, whatever any surf bonus
                // holds.
                BonusSymbolCount = 0;

                // A free-spin state on the first end-game entry is applied to the slots state
                // before the free-spin check. The mid-game block below still makes its own check
                // afterwards, so this path calls CheckBonusGame twice.
                if (ValraVexEndGame.First().FreeSpinState.Length > 0)
                {
					UnityEngine.Debug.Log(ValraVexEndGame.First().FreeSpinState.First().NumRemainingFreeSpins);
					SlotsState.ApplyFreeSpinPackageToState(new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage2(ValraVexEndGame.First().FreeSpinState.First()));
					SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitFreeSpins);
				}
            }
            else
            {
                // A null MidGame or surf bonus list is treated as empty, so defaults are used.
                var midGameState = (MidGame ?? Enumerable.Empty<MidGameStateDTO>()).DefaultIfEmpty(new MidGameStateDTO()).First();
                var spinToSurf = (midGameState.SpinningToSurfBonus ?? Enumerable.Empty<SpinningToSurfBonusDTO>()).DefaultIfEmpty(new SpinningToSurfBonusDTO()).First();
                BonusSymbolCount = spinToSurf.BonusSymbolCount;
            }

            //Mid game
            if (MidGame != null && MidGame.Length > 0)
            {
                var midGameState = MidGame.DefaultIfEmpty(new MidGameStateDTO()).First();
                
                if (midGameState.SpinningToSurfBonus.Any())
                {
                    var spinToSurf = midGameState.SpinningToSurfBonus.DefaultIfEmpty(new SpinningToSurfBonusDTO()).First();
                    // The first free-spin state becomes a FreeSpinPackage2 and is applied to the
                    // slots state before the free-spin callback runs.
                    if (spinToSurf.FreeSpinState.Any())
                    {
                        SlotsState.ApplyFreeSpinPackageToState(new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage2(spinToSurf.FreeSpinState.First()));
                        SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitFreeSpins);
                    }
                    else
                    {
                        SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);       
                    }
                }
                else
                {
                    SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);                    
                }
            }
            else
            {
                // Even with no mid-game data the bonus callback runs, so the wheel-bonus dispatch
                // in BonusModelUpdater still gets its chance.
                SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
            }
        }

        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
        {
            return paylinesConfig;
        }

        public override List<List<int>> GetSlotPaylines()
        {
            return PAYLINES;
        }

        /// <summary>
        /// Only the name "SlotsState" is recognised. Any other name, including null, returns null
        /// rather than throwing.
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

        public BonusState WheelBonusState { get; private set; }

        /// <summary>
        /// Any state that is not a slots State is ignored, and the current SlotsState is kept.
        /// </summary>
        public override void SetState(IGameModelsState newState)
        {
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
                SlotsState = (DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)newState;
        }
        public DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State SlotsState { get; private set; }
    }
}
