/*
 * Builds the client model of an Atw game from the server's GameStateDTO: a fixed 3-row, 5-column
 * grid with 30 paylines, bonus counters, game-over data, the slot State and the hog bonus state.
 * The constructor unwraps the DTO's single-element arrays, treating null or empty arrays as 0 or
 * null, and picks the current target location. It then registers this instance with
 * GameManagerBase and only after that asks SlotsState to check for bonus games, because
 * BonusModelUpdater reads the registered metadata. The payline configuration and table are static,
 * so every instance returns the same objects.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Atw;

namespace EvvaRel.Games.Atw
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        /// <summary>
        /// ROWS and COLUMNS bound the PAYLINES table: each row has COLUMNS entries, and each entry
        /// is a row index from 0 to ROWS - 1.
        /// </summary>
        public const int ROWS = 3;
        public const int COLUMNS = 5;
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 30;

        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
        /// <summary>
        /// Each inner list gives the row hit on each reel, left to right, so {0, 1, 2, 1, 0} runs
        /// top, middle, bottom, middle, top. Its 30 rows must stay in step with NUM_PAYLINES and
        /// AtwController.NumPayLines.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>()
        {
            new List<int>() {1, 1, 1, 1, 1},
            new List<int>() {0, 0, 0, 0, 0}, // top
            new List<int>() {2, 2, 2, 2, 2}, // bottom
            new List<int>() {0, 1, 2, 1, 0},
            new List<int>() {2, 1, 0, 1, 2},
            new List<int>() {0, 0, 1, 2, 2},
            new List<int>() {2, 2, 1, 0, 0},
            new List<int>() {1, 0, 1, 2, 1},
            new List<int>() {1, 2, 1, 0, 1},
            new List<int>() {0, 1, 1, 1, 2},
            new List<int>() {2, 1, 1, 1, 0},
            new List<int>() {1, 0, 0, 1, 2},
            new List<int>() {1, 2, 2, 1, 0},
            new List<int>() {1, 1, 0, 1, 2},
            new List<int>() {1, 1, 2, 1, 0},
            new List<int>() {0, 0, 1, 2, 1},
            new List<int>() {2, 2, 1, 0, 1},
            new List<int>() {0, 1, 0, 1, 2},
            new List<int>() {2, 1, 2, 1, 0},
            new List<int>() {0, 0, 2, 0, 0},
            new List<int>() {2, 2, 0, 2, 2},
            new List<int>() {0, 2, 0, 2, 0},
            new List<int>() {2, 0, 2, 0, 2},
            new List<int>() {0, 2, 2, 2, 0},
            new List<int>() {2, 0, 0, 0, 2},
            new List<int>() {1, 0, 2, 0, 1},
            new List<int>() {1, 2, 0, 2, 1},
            new List<int>() {0, 2, 1, 2, 0},
            new List<int>() {2, 0, 1, 0, 2},
            new List<int>() {1, 0, 0, 0, 1},
        };
        public int BonusSymbolCount { get; private set; }

        public string CurrentTargetLocationName { get; set; }

        public int DaysRemainingIfRelevant { get; set; }

        public List<GameOverDTO> GameOver { get; private set; }

        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
        {
            return paylinesConfig;
        }

        public override List<List<int>> GetSlotPaylines()
        {
            return PAYLINES;
        }

        /// <summary>
        /// Only the exact name "SlotsState" is known; any other name yields null.
        /// </summary>
        public override IGameModelsState GetState(string stateName)
        {
            switch (stateName)
            {
                case "SlotsState":
                    return SlotsState;
            }

            return null;
        }

        public decimal HOGSecondsPerDay { get; private set; }

        public HogBonusState HogBonusState { get; private set; }

        public List<NonGameOverDTO> NonGameOver { get; private set; }

        public int NumTimesAroundTheWorld { get; private set; }

        public AvailableRewind RewindAvailable { get; set; }

        public override void SetState(IGameModelsState newState)
        {
            // Other state types are ignored, leaving SlotsState unchanged.
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
            {
                SlotsState = (State)newState;
            }
        }
        public State SlotsState { get; private set; }

        public MetaData(GameStateDTO gameState)
        {
            // Set before the null check, so even a null gameState leaves the slots game as the one
            // to launch. In that case every other property keeps its default, and nothing is
            // registered with GameManagerBase.
            GameToLaunch = ConfigManager.Config.GetGameName("Atw", CommonConfig.CommonGameTypes.Slots);
            if (gameState == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
                return;
            }

            // Only the first element counts: {4, 7} gives 4, while null or {} gives 0.
            BonusSymbolCount = gameState.BonusSymbolCount == null || gameState.BonusSymbolCount.Length == 0 ? 0 : gameState.BonusSymbolCount[0];
            Common = gameState.Common;
            DaysRemainingIfRelevant = gameState.DaysRemainingIfRelevant == null || gameState.DaysRemainingIfRelevant.Length == 0 ? 0 : gameState.DaysRemainingIfRelevant[0];
            HOGSecondsPerDay = gameState.HOGSecondsPerDay;
            NumTimesAroundTheWorld = gameState.NumTimesAroundTheWorld;
            // The last rewind entry wins, and an empty array gives the type's default. The array
            // itself must not be null, since LastOrDefault throws on null.
            RewindAvailable = gameState.RewindAvailable.LastOrDefault();
            GameOver = gameState.GameOver == null ? null : gameState.GameOver.ToList();
            // SlotsState receives the same GameOver list instance that is held here.
            SlotsState = new State(gameState, GameOver);

            var currentTargetLocationName = gameState.CurrentTargetLocationName != null && gameState.CurrentTargetLocationName.Length > 0
                ? gameState.CurrentTargetLocationName[0]
                : null;
            var daysRemaining = gameState.DaysRemainingIfRelevant != null && gameState.DaysRemainingIfRelevant.Length > 0
                ? gameState.DaysRemainingIfRelevant[0]
                : 0;
            // With no hidden-object game in play, a placeholder DTO is built from the current
            // target location, zero items and no found items. This means HogBonusState is never
            // null once gameState is non-null.
            if (gameState.HiddenObjectGameInPlay == null || gameState.HiddenObjectGameInPlay.Length == 0)
            {
                HogBonusState = new HogBonusState(new HiddenObjectGameInPlayDTO()
                {
                    LocationName = currentTargetLocationName,
                    ItemCount = 0,
                    DaysRemaining = daysRemaining,
                    FoundItems = new int[] {}
                });
            }
            else
            {
                // The server's first entry is wrapped as is, so later HogBonusState updates write
                // into gameState.
                HogBonusState = new HogBonusState(gameState.HiddenObjectGameInPlay[0]);
            }

            var freeSpinTriggeringLocationName = gameState.FreeSpinState != null && gameState.FreeSpinState.Length > 0
                                                     ? gameState.FreeSpinState[0].TriggeringLocationName
                                                     : null;
            // The location is taken from the hog bonus location first, then the first free spin
            // state's triggering location, then the first CurrentTargetLocationName. With no game
            // in play the placeholder already holds that last choice, so the free spin name wins
            // only when the server sent no target location.
            if (HogBonusState.LocationName != null)
            {
                CurrentTargetLocationName = HogBonusState.LocationName;
            }
            else if (freeSpinTriggeringLocationName != null)
            {
                CurrentTargetLocationName = freeSpinTriggeringLocationName;
            }
            else
            {
                CurrentTargetLocationName = gameState.CurrentTargetLocationName != null && gameState.CurrentTargetLocationName.Length > 0
                                                ? gameState.CurrentTargetLocationName[0]
                                                : null;
            }

            GameManagerBase.GetInstance().SetMetaData(this);
            SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }
    }
}
