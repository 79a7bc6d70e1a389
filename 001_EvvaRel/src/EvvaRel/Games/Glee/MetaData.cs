/*
 * Holds the Glee slot metadata: a fixed 3x5 grid and 30-payline layout, plus the slot state and
 * swipe bonus state built from the server's game-state DTO. The constructor registers the new
 * object with GameManager before the slot state checks for a bonus game. That order matters
 * because the check can call BonusModelUpdater, which reads this metadata back from GameManager
 * and casts it. Other code reaches the two states by name through GetState.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Glee;

namespace EvvaRel.Games.Glee
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        public const int ROWS = 3;
        public const int COLUMNS = 5;
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 30;

        /// <summary>
        /// Static, so every instance shares one config built from the constants above.
        /// </summary>
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

        public MetaData(GameStateDTO gameStateDto)
        {
            // Set before the null check, so even an empty instance names the slot game to launch.
            // A bonus activation can later replace it.
            GameToLaunch = ConfigManager.Config.GetGameName("Glee", CommonConfig.CommonGameTypes.Slots);

            // A null DTO leaves Common, SlotsState and SwipeBonusState unassigned and skips
            // registration with GameManager.
            if (gameStateDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
                return;
            }

            Common = gameStateDto.Common;
            SlotsState = new State(gameStateDto);
            // Only the first in-progress bonus is used. A missing or empty array gives a default
            // DTO, so SwipeBonusState always gets a value here.
            MusketeerBonusDTO currentBonusDto = (gameStateDto.MusketeerBonusInProgress == null || gameStateDto.MusketeerBonusInProgress.Length == 0)
                                                   ? new MusketeerBonusDTO()
                                                   : gameStateDto.MusketeerBonusInProgress[0];
            SwipeBonusState = new SwipeBonusState(currentBonusDto);

            // Must come before CheckBonusGame, because ActivateAndInitBonus fetches the metadata
            // from GameManager and casts it to this type.
            GameManager.GetInstance().SetMetaData(this);
            SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }

        public bool transitionOutOfBonus;

        public State SlotsState { get; private set; }
        public SwipeBonusState SwipeBonusState { get; private set; }

        /// <summary>
        /// Each row is one payline that gives a row index from 0 to 2 for each column, left to
        /// right. For example, {0, 1, 2, 1, 0} runs from row 0 down to row 2 and back. There are 30
        /// rows, matching NUM_PAYLINES.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>()
        {
            new List<int> {1, 1, 1, 1, 1},
            new List<int> {0, 0, 0, 0, 0},
            new List<int> {2, 2, 2, 2, 2},
            new List<int> {0, 1, 2, 1, 0},
            new List<int> {2, 1, 0, 1, 2},
            new List<int> {0, 0, 1, 2, 2},
            new List<int> {2, 2, 1, 0, 0},
            new List<int> {1, 0, 1, 2, 1},
            new List<int> {1, 2, 1, 0, 1},
            new List<int> {0, 1, 1, 1, 2},
            new List<int> {2, 1, 1, 1, 0},
            new List<int> {1, 0, 0, 1, 2},
            new List<int> {1, 2, 2, 1, 0},
            new List<int> {1, 1, 0, 1, 2},
            new List<int> {1, 1, 2, 1, 0},
            new List<int> {0, 0, 1, 2, 1},
            new List<int> {2, 2, 1, 0, 1},
            new List<int> {0, 1, 0, 1, 2},
            new List<int> {2, 1, 2, 1, 0},
            new List<int> {0, 0, 2, 0, 0},
            new List<int> {2, 2, 0, 2, 2},
            new List<int> {0, 2, 0, 2, 0},
            new List<int> {2, 0, 2, 0, 2},
            new List<int> {0, 2, 2, 2, 0},
            new List<int> {2, 0, 0, 0, 2},
            new List<int> {1, 0, 2, 0, 1},
            new List<int> {1, 2, 0, 2, 1},
            new List<int> {0, 2, 1, 2, 0},
            new List<int> {2, 0, 1, 0, 2},
            new List<int> {1, 0, 0, 0, 1},
        };

        public override void SetState(IGameModelsState newState)
        {
            // Any other state type is ignored, and SlotsState stays as it was.
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
            {
                SlotsState = (State)newState;
            }
        }

        public override IGameModelsState GetState(string stateName)
        {
            // Names are matched case-sensitively. Unknown names return null.
            switch (stateName)
            {
                case "SlotsState":
                    return SlotsState;
                case "SwipeBonusState":
                    return SwipeBonusState;
            }
            return null;
        }

        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
        {
            return paylinesConfig;
        }

        public override List<List<int>> GetSlotPaylines()
        {
            return PAYLINES;
        }
    }
}
