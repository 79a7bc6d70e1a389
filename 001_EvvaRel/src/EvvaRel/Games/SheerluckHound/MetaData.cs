/*
 * Supplies the metadata model for the Sheerluck Hound slot: a 3-row, 5-column grid, 40 paylines,
 * and the slots State built from the server's game-state DTO. The constructor first sets the game
 * name, then builds the State, registers this object with the GameManager and checks for a pending
 * bonus game. Payline shapes and the display config are static and shared by every instance.
 * GetState and GetSlotPaylines are the lookups other code uses to read that state and those
 * shapes.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Nero;

namespace EvvaRel.Games.SheerluckHound
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
		// Constants
		public const int ROWS = 3;
		public const int COLUMNS = 5;
		/// <summary>
		/// Both PAYLINE_PER_PAGE and NUM_PAYLINES are passed to the shared PaylineDisplayConfig
		/// along with the grid size.
		/// </summary>
		public const int PAYLINE_PER_PAGE = 30;
		/// <summary>
		/// Matches the 40 rows in PAYLINES and the NumPayLines of 40 reported by the game
		/// controller.
		/// </summary>
		public const int NUM_PAYLINES = 40;

        // Payline configs.
        private static readonly PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

        // Adding paylines because these pre-X001 models don't get the local "Paylines" asset populated.
        private static readonly List<List<int>> PAYLINES =
            new List<List<int>>
            {
                new List<int> {1, 1, 1, 1, 1}, new List<int> {0, 0, 0, 0, 0},
                new List<int> {2, 2, 2, 2, 2}, new List<int> {0, 1, 2, 1, 0},
                new List<int> {2, 1, 0, 1, 2}, new List<int> {0, 0, 1, 2, 2},
                new List<int> {2, 2, 1, 0, 0}, new List<int> {1, 0, 1, 2, 1},
                new List<int> {1, 2, 1, 0, 1}, new List<int> {0, 1, 1, 1, 2},
                new List<int> {2, 1, 1, 1, 0}, new List<int> {1, 0, 0, 1, 2},
                new List<int> {1, 2, 2, 1, 0}, new List<int> {1, 1, 0, 1, 2},
                new List<int> {1, 1, 2, 1, 0}, new List<int> {0, 0, 1, 2, 1},
                new List<int> {2, 2, 1, 0, 1}, new List<int> {0, 1, 0, 1, 2},
                new List<int> {2, 1, 2, 1, 0}, new List<int> {0, 0, 2, 0, 0},
                new List<int> {2, 2, 0, 2, 2}, new List<int> {0, 2, 0, 2, 0},
                new List<int> {2, 0, 2, 0, 2}, new List<int> {0, 2, 2, 2, 0},
                new List<int> {2, 0, 0, 0, 2}, new List<int> {1, 0, 2, 0, 1},
                new List<int> {1, 2, 0, 2, 1}, new List<int> {0, 2, 1, 2, 0},
                new List<int> {2, 0, 1, 0, 2}, new List<int> {1, 0, 0, 0, 1},
                new List<int> {1, 2, 2, 2, 1}, new List<int> {0, 1, 0, 1, 0},
                new List<int> {2, 1, 2, 1, 2}, new List<int> {2, 1, 0, 0, 1},
                new List<int> {0, 1, 2, 2, 1}, new List<int> {1, 0, 1, 0, 1},
                new List<int> {1, 2, 1, 2, 1}, new List<int> {0, 2, 0, 1, 2},
                new List<int> {2, 0, 2, 1, 0}, new List<int> {0, 2, 1, 0, 1}
            };

        /// <summary>
        /// Constructor on DTO, when not nullable.
        /// </summary>
        public MetaData(GameStateDTO gameStateDto)
        {
            // Set before the null check, so GameToLaunch is filled even when the DTO is null.
            GameToLaunch = ConfigManager.Config.GetGameName("SheerluckHound", CommonConfig.CommonGameTypes.Slots);
            if (gameStateDto != null)
            {
                // Common and SlotsState are assigned before SetMetaData registers this instance,
                // and the bonus check runs only after both steps. The callback it is given,
                // BonusModelUpdater.ActivateAndInitBonus, has an empty body.
                Common = gameStateDto.Common;
                SlotsState = new State(gameStateDto);
                GameManager.GetInstance().SetMetaData(this);
                this.SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
            }
            else
            {
                // On a null DTO only a warning is traced, and Common and SlotsState keep their
                // default values.
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
            }
        }

        public State SlotsState { get; private set; }

        /// <summary>
        /// Only a slots-model State replaces SlotsState; any other kind of state leaves it
        /// unchanged.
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
            // The lookup matches the exact, case-sensitive name "SlotsState"; any other name
            // yields null.
            switch (stateName)
            {
                case "SlotsState":
                    return SlotsState;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the paylines config.
        /// </summary>
        /// <returns></returns>
        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
        {
            // Every caller gets the same static config instance.
            return paylinesConfig;
        }

        /// <summary>
        /// Gets the payline options
        /// </summary>
        /// <returns></returns>
        public override List<List<int>> GetSlotPaylines()
        {
            // Each row gives a reel row index (0 to 2) for each of the five columns, for example
            // {0, 1, 2, 1, 0} for a V shape. The same static list is handed out on every call.
            return PAYLINES;
        }
    }
}
