/*
 * Holds the client-side model of one ReelChef session: the 3x5 reel layout, the 30 fixed paylines,
 * and the slots, wheel-bonus and pick-bonus states built from a GameStateDTO. The constructor
 * registers the instance with GameManager before it checks for a pending bonus, because
 * BonusModelUpdater reads the metadata back from GameManager and writes the bonus data into it.
 * Only SlotsState can be swapped or looked up by name. The bonus states keep the objects created
 * here and are changed in place through their Update methods.
 */
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Games;
using DorveRo.Network.Models.Games.ReelChef;
using DorveRo.Network.Models.Games.Tiberius;
using EvvaRel.Framework;

namespace EvvaRel.Games.ReelChef
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        /** Number of rows for each slots view */
        public const int ROWS = 3;

        /** Number of columns for each slots view */
        public const int COLUMNS = 5;

        /// <summary>
        /// Both values are 30, so all paylines fit on a single display page.
        /// </summary>
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 30;

        /**
    * Configuration for paylines in this game.
    */
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

        /**
         * The description for all paylines in the game.
         * Essentially, this is an array of of arrays.
         * Each element of the parent array denotes a column in the payline.
         * Each element of the child array denotes the row of the symboltochange for a given column.
         * e.g. For payline [0,0,0,0,0], the payline is [#,#,#,#,#; -, -, -, -, -; -, -, -, -, -].
         * e.g. For payline [0,1,0,1,0], the payline is [#, -, #, -, #; -, #, -, #, -; -, -, -, -, -].
         */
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
        };

        public MetaData(GameStateDTO gameStateDto)
        {
            // GameToLaunch is set before the null check, so metadata built from a null DTO still
            // points at the base slots game.
            GameToLaunch = ConfigManager.Config.GetGameName("Reelchef", CommonConfig.CommonGameTypes.Slots);
            if (gameStateDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO), GetType()));
                // On a null DTO the state properties stay null and the instance is not registered
                // with GameManager.
                return;
            }
            Common = gameStateDto.Common;
            SlotsState = new State(gameStateDto);
            // Only the first in-progress wheel and pick entries are used. A null or empty array
            // gives a bonus state holding only its game Type.
            WheelBonusState = new WheelBonusState((gameStateDto.WheelBonusInProgress == null || gameStateDto.WheelBonusInProgress.Length == 0) ? null : gameStateDto.WheelBonusInProgress[0]);
            PickBonusState = new PickBonusState((gameStateDto.PickBonusInProgress == null || gameStateDto.PickBonusInProgress.Length == 0) ? null : gameStateDto.PickBonusInProgress[0]);

            // This registration has to come before CheckBonusGame. ActivateAndInitBonus casts
            // whatever GameManager holds to this type, so calling it earlier would update the
            // previous metadata or fail on a null or foreign instance.
            GameManager.GetInstance().SetMetaData(this);

            SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }

        public State SlotsState { get; private set; }
        public WheelBonusState WheelBonusState { get; private set; }
        public PickBonusState PickBonusState { get; private set; }

        public string CurrentState { get; set; }

        /// <summary>
        /// Only slots states are taken. Any other IGameModelsState is silently ignored, so the
        /// bonus states can't be replaced through this method.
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
            // The lookup is case-sensitive and knows only "SlotsState". Any other name, including
            // the bonus states, returns null.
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

        /// <summary>
        /// Every caller gets the same static list instance, so changes made through it are seen by
        /// all instances.
        /// </summary>
        public override List<List<int>> GetSlotPaylines()
        {
            return PAYLINES;
        }
    }
}
