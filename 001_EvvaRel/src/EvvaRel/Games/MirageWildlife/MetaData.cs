/*
 * Builds the metadata for a four-row, five-column, 60-payline slot game from the server's state
 * DTO. The constructor sets the launch name, takes the common section and wraps the DTO in this
 * game's State. It then registers itself with GameManager before letting the state check for a
 * pending bonus. The payline table and display config are static and shared by every instance.
 * SetState and GetState replace or look up the slot state by name.
 */
namespace EvvaRel.Games.MirageWildlife
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using DorveRo.Network.Models.Games.MirageWildlife;

    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        /// <summary>
        /// ROWS and COLUMNS set the grid that every payline must fit: row indices 0 to 3 and five
        /// entries per line.
        /// </summary>
        public const int ROWS = 4;
        public const int COLUMNS = 5;
        /// <summary>
        /// At 30 lines per page, the 60 lines of NUM_PAYLINES fill 2 pages of the display config.
        /// </summary>
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 60;
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
        /// <summary>
        /// Holds one entry per payline, 60 in all to match NUM_PAYLINES. Each inner list gives, for
        /// columns 0 to 4, the row index the line passes through. For example, {0, 0, 1, 2, 3}
        /// stays in row 0 for the first two columns and then moves one row per column down to row
        /// 3.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>
        {
            new List<int> { 1, 1, 1, 1, 1 },
            new List<int> { 0, 0, 0, 0, 0 },
            new List<int> { 2, 2, 2, 2, 2 },
            new List<int> { 3, 3, 3, 3, 3 },

            new List<int> { 0, 0, 1, 2, 3 },
            new List<int> { 3, 3, 2, 1, 0 },
            new List<int> { 2, 1, 0, 1, 2 },
            new List<int> { 1, 2, 3, 2, 1 },
            new List<int> { 0, 1, 2, 3, 2 },
            new List<int> { 3, 2, 1, 0, 1 },

            new List<int> { 1, 0, 1, 0, 1 },
            new List<int> { 3, 2, 3, 2, 3 },
            new List<int> { 0, 1, 0, 1, 0 },
            new List<int> { 2, 3, 2, 3, 2 },
            new List<int> { 1, 2, 1, 2, 1 },
            new List<int> { 2, 1, 2, 1, 2 },
            new List<int> { 0, 3, 0, 3, 0 },
            new List<int> { 3, 0, 3, 0, 3 },
            new List<int> { 1, 3, 1, 3, 1 },
            new List<int> { 2, 0, 2, 0, 2 },
            new List<int> { 0, 2, 0, 2, 0 },
            new List<int> { 3, 1, 3, 1, 3 },

            new List<int> { 0, 1, 2, 1, 0 },
            new List<int> { 3, 2, 1, 2, 3 },
            new List<int> { 0, 2, 1, 2, 0 },
            new List<int> { 3, 1, 2, 1, 3 },
            new List<int> { 0, 3, 2, 3, 0 },
            new List<int> { 3, 0, 1, 0, 3 },
            new List<int> { 1, 3, 2, 3, 1 },
            new List<int> { 2, 0, 1, 0, 2 },
            new List<int> { 1, 0, 0, 0, 1 },
            new List<int> { 2, 3, 3, 3, 2 },
            new List<int> { 1, 2, 0, 2, 1 },
            new List<int> { 2, 1, 3, 1, 2 },

            new List<int> { 2, 0, 0, 0, 2 },
            new List<int> { 1, 3, 3, 3, 1 },
            new List<int> { 0, 2, 3, 2, 0 },
            new List<int> { 3, 1, 0, 1, 3 },
            new List<int> { 1, 0, 3, 0, 1 },
            new List<int> { 2, 3, 0, 3, 2 },
            new List<int> { 1, 0, 2, 0, 1 },
            new List<int> { 2, 3, 1, 3, 2 },
            new List<int> { 0, 0, 3, 0, 0 },
            new List<int> { 3, 3, 0, 3, 3 },
            new List<int> { 0, 2, 2, 2, 0 },
            new List<int> { 3, 1, 1, 1, 3 },
            new List<int> { 2, 1, 1, 1, 2 },
            new List<int> { 1, 2, 2, 2, 1 },
            new List<int> { 1, 1, 0, 1, 1 },
            new List<int> { 2, 2, 3, 2, 2 },
            new List<int> { 0, 0, 2, 0, 0 },
            new List<int> { 3, 3, 1, 3, 3 },
            new List<int> { 1, 1, 3, 1, 1 },
            new List<int> { 2, 2, 0, 2, 2 },
            new List<int> { 0, 1, 1, 1, 0 },
            new List<int> { 3, 2, 2, 2, 3 },
            new List<int> { 1, 3, 0, 3, 1 },
            new List<int> { 2, 0, 3, 0, 2 },
            new List<int> { 0, 3, 3, 3, 0 },
            new List<int> { 3, 0, 0, 0, 3 }
        };

        public MetaData(DorveRo.Network.Models.Games.MirageWildlife.GameStateDTO gameStateDto)
        {
            // This is set before the null check, so a metadata built from a null DTO still knows
            // which game to launch.
            this.GameToLaunch = ConfigManager.Config.GetGameName("MirageWildlife", CommonConfig.CommonGameTypes.Slots);
            if (gameStateDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(DorveRo.Network.Models.Games.MirageWildlife.GameStateDTO), this.GetType()));
                // On a null DTO the object is left without Common or SlotsState and is never
                // registered with GameManager.
                return;
            }
            this.Common = gameStateDto.Common;
            this.SlotsState = new State(gameStateDto);
            // Registration comes before CheckBonusGame, so anything the bonus callback looks up
            // through GameManager already finds this metadata.
            GameManager.GetInstance().SetMetaData(this);
            this.SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }

        public State SlotsState { get; private set; }

        public override void SetState(IGameModelsState newState)
        {
            // Any other state type is ignored, and the current SlotsState stays in place.
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
            {
                this.SlotsState = (State)newState;
            }
        }

        public override IGameModelsState GetState(string stateName)
        {
            switch (stateName)
            {
                // Only this exact key is recognised; every other name, null included, gives null.
                case "SlotsState":
                    return this.SlotsState;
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
            // Returns the static list itself, so a change made by any caller shows up for every
            // instance.
            return PAYLINES;
        }
    }
}
