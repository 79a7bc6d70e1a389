/*
 * Builds the Mirage game model from the server's game-state DTO. It wraps the common data, the
 * slot state and the first in-progress wheel and pick bonus entries. It then registers itself with
 * the GameManager and lets the slot state re-activate any bonus in progress through
 * BonusModelUpdater. It also supplies the fixed 3x5 payline table and holds a one-slot remainder
 * bonus, which SetRemainderBonusGame fills and RedeemRemainingBonus empties.
 */
using System.Collections.Generic;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_002;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_002;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;

namespace EvvaRel.Games.Mirage
{
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        public const int ROWS = 3;
        public const int COLUMNS = 5;
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 30;

        public MetaData(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport> gameStateDto)
        {
            // GameToLaunch is set before the null check, so even an empty model names the slots
            // game to launch.
            GameToLaunch = ConfigManager.Config.GetGameName("Mirage", CommonConfig.CommonGameTypes.Slots);

            // With a null DTO, the state properties stay null and this instance is never
            // registered with the GameManager.
            if(gameStateDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(GameStateDTO<WheelMiniGameEntryDTO, PickMiniGameEntryDTO, CosmeticSupport>), this.GetType()));
                return;
            }

            Common = gameStateDto.Common;
            SlotsState = new State(gameStateDto);
            // Only the first in-progress entry is used; a null or empty array builds a bonus state
            // from null, which keeps just its Type.
            WheelBonusState = new WheelBonusState(gameStateDto.WheelBonusInProgress == null || gameStateDto.WheelBonusInProgress.Length == 0? null : gameStateDto.WheelBonusInProgress[0]);
            PickBonusState = new PickBonusState(gameStateDto.PickBonusInProgress == null || gameStateDto.PickBonusInProgress.Length == 0? null : gameStateDto.PickBonusInProgress[0]);

            // Registration must come before CheckBonusGame because ActivateAndInitBonus reads the
            // metadata back from the GameManager; in the other order it would update a different
            // or missing instance.
            GameManager.GetInstance().SetMetaData(this);
            SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }

        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
        /// <summary>
        /// Each inner list gives, column by column from left to right, the row index (0 to 2) the
        /// payline crosses. For example, {0,1,2,1,0} runs from row 0 down to row 2 and back. The 30
        /// entries match NUM_PAYLINES.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>
        {
            new List<int> {1,1,1,1,1},
            new List<int> {0,0,0,0,0},
            new List<int> {2,2,2,2,2},
            new List<int> {0,1,2,1,0},
            new List<int> {2,1,0,1,2},
            new List<int> {0,0,1,2,2},
            new List<int> {2,2,1,0,0},
            new List<int> {1,0,1,2,1},
            new List<int> {1,2,1,0,1},
            new List<int> {0,1,1,1,2},
            new List<int> {2,1,1,1,0},
            new List<int> {1,0,0,1,2},
            new List<int> {1,2,2,1,0},
            new List<int> {1,1,0,1,2},
            new List<int> {1,1,2,1,0},
            new List<int> {0,0,1,2,1},
            new List<int> {2,2,1,0,1},
            new List<int> {0,1,0,1,2},
            new List<int> {2,1,2,1,0},
            new List<int> {0,0,2,0,0},
            new List<int> {2,2,0,2,2},
            new List<int> {0,2,0,2,0},
            new List<int> {2,0,2,0,2},
            new List<int> {0,2,2,2,0},
            new List<int> {2,0,0,0,2},
            new List<int> {1,0,2,0,1},
            new List<int> {1,2,0,2,1},
            new List<int> {0,2,1,2,0},
            new List<int> {2,0,1,0,2},
            new List<int> {1,0,0,0,1}
        };

        public State SlotsState { get; private set; }
        public WheelBonusState WheelBonusState { get; private set; }
        public PickBonusState PickBonusState { get; private set; }

        public override void SetState(IGameModelsState newState)
        {
            // Any other state type is ignored and the current SlotsState is kept.
            if(newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
                SlotsState = (State)newState;
        }

        public override IGameModelsState GetState(string stateName)
        {
            // Only the name "SlotsState" resolves; every other name, including the bonus states,
            // returns null.
            switch (stateName)
            {
                case "SlotsState":
                    return SlotsState;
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

        public int[] possibleRemainderBonus { get; private set; }

        /// <summary>
        /// Replaces any remainder not yet redeemed with a single-element array.
        /// </summary>
        public void SetRemainderBonusGame(int chipsLeft)
        {
            this.possibleRemainderBonus = new int[] { chipsLeft };
        }

        public bool HasRemainingBonus()
        {
            return possibleRemainderBonus != null && possibleRemainderBonus.Length > 0;
        }

        /// <summary>
        /// Pays out the stored amount once and clears it. For example, after
        /// SetRemainderBonusGame(250) the first call returns 250 and the next returns 0.
        /// </summary>
        public int RedeemRemainingBonus()
        {
            int chips = HasRemainingBonus() ? possibleRemainderBonus[0] : 0;
            possibleRemainderBonus = null;
            return chips;
        }
    }
}
