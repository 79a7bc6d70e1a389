/*
 * Supplies this game's fixed layout and holds its current slots state. The constructor builds
 * State from the server's GameStateDTO and registers itself with GameManager. GetState and
 * SetState then let spin code read and replace that state under the key "SlotsState". The board is
 * 3 rows by 5 columns with 50 paylines, exposed through a static display config and a static
 * payline table that every instance shares.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.Otho;
using ISlotsModelComponent = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.ISlotsModelComponent;

namespace EvvaRel.Games.LuckyBirds2
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        public const int ROWS = 3;
        public const int COLUMNS = 5;
        /// <summary>
        /// At 30 per page, the 50 lines span two pages, holding 30 and 20.
        /// </summary>
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 50;

        /// <summary>
        /// Static, so every instance returns the same config object.
        /// </summary>
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

        /// <summary>
        /// Each entry gives the row index, 0 to 2, hit on each of the 5 columns: {1,1,1,1,1} stays
        /// on index 1, and {0,1,2,1,0} goes from 0 to 2 and back. Its 50 entries match
        /// NUM_PAYLINES. GetSlotPaylines returns this list itself, so changes made through it
        /// affect all callers.
        /// </summary>
        static List<List<int>> PAYLINES = new List<List<int>>()
        {
            new List<int>() {1,1,1,1,1},
            new List<int>() {0,0,0,0,0},
            new List<int>() {2,2,2,2,2},
            new List<int>() {0,1,2,1,0},
            new List<int>() {2,1,0,1,2},
            new List<int>() {0,0,1,2,2},
            new List<int>() {2,2,1,0,0},
            new List<int>() {1,0,1,2,1},
            new List<int>() {1,2,1,0,1},
            new List<int>() {0,1,1,1,2},
            new List<int>() {2,1,1,1,0},
            new List<int>() {1,0,0,1,2},
            new List<int>() {1,2,2,1,0},
            new List<int>() {1,1,0,1,2},
            new List<int>() {1,1,2,1,0},
            new List<int>() {0,0,1,2,1},
            new List<int>() {2,2,1,0,1},
            new List<int>() {0,1,0,1,2},
            new List<int>() {2,1,2,1,0},
            new List<int>() {0,0,2,0,0},
            new List<int>() {2,2,0,2,2},
            new List<int>() {0,2,0,2,0},
            new List<int>() {2,0,2,0,2},
            new List<int>() {0,2,2,2,0},
            new List<int>() {2,0,0,0,2},
            new List<int>() {1,0,2,0,1},
            new List<int>() {1,2,0,2,1},
            new List<int>() {0,2,1,2,0},
            new List<int>() {2,0,1,0,2},
            new List<int>() {1,0,0,0,1},
            new List<int>() {1,2,2,2,1},
            new List<int>() {0,1,0,1,0},
            new List<int>() {2,1,2,1,2},
            new List<int>() {2,1,0,0,1},
            new List<int>() {0,1,2,2,1},
            new List<int>() {1,0,1,0,1},
            new List<int>() {1,2,1,2,1},
            new List<int>() {0,2,0,1,2},
            new List<int>() {2,0,2,1,0},
            new List<int>() {0,2,1,0,1},
            new List<int>() {0,1,1,2,2},
            new List<int>() {2,1,1,0,0},
            new List<int>() {1,1,0,1,1},
            new List<int>() {1,1,2,1,1},
            new List<int>() {0,0,1,0,0},
            new List<int>() {2,2,1,2,2},
            new List<int>() {2,0,0,1,2},
            new List<int>() {0,2,2,1,0},
            new List<int>() {1,0,2,1,0},
            new List<int>() {1,2,0,1,2}
        };

        public State SlotsState { get; private set; }
        public string CurrentState { get; set; }

        public MetaData(GameStateDTO gameStateDto)
        {
            // Set before the null check, so the game name is known even when construction stops
            // early.
            GameToLaunch = ConfigManager.Config.GetGameName("LuckyBirds2", CommonConfig.CommonGameTypes.Slots);

            // A null DTO logs a warning and returns, leaving SlotsState and Common unset and the
            // instance not registered with GameManager.
            if (null == gameStateDto)
            {
                System.Diagnostics.Trace.TraceWarning(
                    string.Format(
                        "DataContract {0} should not be null when constructing {1}",
                        typeof(GameStateDTO),
                        GetType()));
                return;
            }

            this.Common = gameStateDto.Common;
            this.SlotsState = new State(gameStateDto);
            // Registration happens last, once the state is built.
            GameManager.GetInstance().SetMetaData(this);
        }

        /// <summary>
        /// Only slots State objects replace the stored state; anything else is ignored.
        /// </summary>
        public override void SetState(IGameModelsState newState)
        {
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
            {
                SlotsState = (State)newState;
            }
        }

        public override IGameModelsState GetState(string stateName)
        {
            // "SlotsState" is the only known key; any other name returns null.
            switch (stateName)
            {
                case "SlotsState":
                    return SlotsState;
                default:
                    return null;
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
    }
}
