/*
 * Builds the client model for three games that share one reel layout and payline table. Each
 * public constructor first chains to the private one, which sets gameID and the name to launch.
 * Then, for a non-null state, it copies Common, builds the slots State and builds bonus states
 * from the first in-progress entry of each bonus list. Finally it works out BonusMoneyToClaim by
 * that game's own rule and calls Register. Luxor and MonsterManiacs get a wheel bonus and
 * PiratesCove a ring bonus; the bonus state a game lacks stays null.
 */
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Framework;

namespace EvvaRel.Games.Generic
{
    /// <summary>
    /// Game model shared by the generic five-reel, three-row, thirty-line games (Luxor,
    /// MonsterManiacs, PiratesCove): the slots state and the bonus states of the one game state
    /// DTO each of them sends. gameID names the game the model was built for.
    /// </summary>
    public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
    {
        public const int ROWS = 3;
        public const int COLUMNS = 5;
        public const int PAYLINE_PER_PAGE = 30;
        public const int NUM_PAYLINES = 30;

        /// <summary>
        /// The chained constructor runs first, so gameID is already set for State and BonusName
        /// below.
        /// </summary>
        public MetaData(DorveRo.Network.Models.Games.Luxor.GameStateDTO gameStateDto) : this("Luxor")
        {
            if (gameStateDto == null)
            {
                // A null state leaves every state null and the model unregistered.
                return;
            }

            Common = gameStateDto.Common;
            SlotsState = new State(gameStateDto, gameID);
            // First gives null for a missing or empty list, so the bonus states may be built with
            // null; BonusName looks the bonus's name up under this gameID.
            PickBonusState = new PickBonusState(First(gameStateDto.PickBonusInProgress), BonusName(CommonConfig.CommonGameTypes.PickBonus));
            WheelBonusState = new WheelBonusState(First(gameStateDto.WheelBonusInProgress), BonusName(CommonConfig.CommonGameTypes.WheelBonus));
            DorveRo.Network.Models.Games.Luxor.PyramidBonusGameEntryDTO pick = First(gameStateDto.PickBonusInProgress);
            // Here the pick bonus counts as over when PerceivedPicksRemaining is 0: 0 remaining
            // with MoneyLeft 2500 gives 2500, while picks still left, or no pick entry, give 0.
            BonusMoneyToClaim = pick != null && pick.PerceivedPicksRemaining == 0 ? (int)pick.MoneyLeft : 0;
            Register();
        }

        public MetaData(DorveRo.Network.Models.Games.MonsterManiacs.GameStateDTO gameStateDto) : this("MonsterManiacs")
        {
            if (gameStateDto == null)
            {
                return;
            }

            Common = gameStateDto.Common;
            SlotsState = new State(gameStateDto, gameID);
            PickBonusState = new PickBonusState(First(gameStateDto.PickBonusInProgress), BonusName(CommonConfig.CommonGameTypes.PickBonus));
            WheelBonusState = new WheelBonusState(First(gameStateDto.WheelBonusInProgress), BonusName(CommonConfig.CommonGameTypes.WheelBonus));
            DorveRo.Network.Models.Games.MonsterManiacs.PickGameInPlayDTO pick = First(gameStateDto.PickBonusInProgress);
            // For this game a pick with a PostReveal counts as over.
            BonusMoneyToClaim = pick != null && pick.PostReveal != null ? (int)pick.MoneyLeft : 0;
            Register();
        }

        public MetaData(DorveRo.Network.Models.Games.PiratesCove.GameStateDTO gameStateDto) : this("Piratescove")
        {
            if (gameStateDto == null)
            {
                return;
            }

            Common = gameStateDto.Common;
            SlotsState = new State(gameStateDto, gameID);
            PickBonusState = new PickBonusState(First(gameStateDto.PickBonusInProgress), BonusName(CommonConfig.CommonGameTypes.PickBonus));
            RingBonusState = new RingBonusState(First(gameStateDto.RingBonusInProgress), BonusName(CommonConfig.CommonGameTypes.RingBonus));
            DorveRo.Network.Models.Games.PiratesCove.PickMiniGameEntryDTO pick = First(gameStateDto.PickBonusInProgress);
            // For this game the money is offered only when PlayerWon is set.
            BonusMoneyToClaim = pick != null && pick.PlayerWon ? (int)pick.MoneyLeft : 0;
            Register();
        }

        /// <summary>
        /// Shared first step of every public constructor.
        /// </summary>
        private MetaData(string gameId)
        {
            gameID = gameId;
            GameToLaunch = ConfigManager.Config.GetGameName(gameId, CommonConfig.CommonGameTypes.Slots);
        }

        /// <summary>
        /// Built once from the constants above and shared by every instance.
        /// </summary>
        private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);

        /// <summary>
        /// The thirty lines the other thirty-line games use: for reels 0 to 4, the row (0 top).
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>{
            new List<int>(){1, 1, 1, 1, 1},
            new List<int>(){0, 0, 0, 0, 0},
            new List<int>(){2, 2, 2, 2, 2},
            new List<int>(){0, 1, 2, 1, 0},
            new List<int>(){2, 1, 0, 1, 2},
            new List<int>(){0, 0, 1, 2, 2},
            new List<int>(){2, 2, 1, 0, 0},
            new List<int>(){1, 0, 1, 2, 1},
            new List<int>(){1, 2, 1, 0, 1},
            new List<int>(){0, 1, 1, 1, 2},
            new List<int>(){2, 1, 1, 1, 0},
            new List<int>(){1, 0, 0, 1, 2},
            new List<int>(){1, 2, 2, 1, 0},
            new List<int>(){1, 1, 0, 1, 2},
            new List<int>(){1, 1, 2, 1, 0},
            new List<int>(){0, 0, 1, 2, 1},
            new List<int>(){2, 2, 1, 0, 1},
            new List<int>(){0, 1, 0, 1, 2},
            new List<int>(){2, 1, 2, 1, 0},
            new List<int>(){0, 0, 2, 0, 0},
            new List<int>(){2, 2, 0, 2, 2},
            new List<int>(){0, 2, 0, 2, 0},
            new List<int>(){2, 0, 2, 0, 2},
            new List<int>(){0, 2, 2, 2, 0},
            new List<int>(){2, 0, 0, 0, 2},
            new List<int>(){1, 0, 2, 0, 1},
            new List<int>(){1, 2, 0, 2, 1},
            new List<int>(){0, 2, 1, 2, 0},
            new List<int>(){2, 0, 1, 0, 2},
            new List<int>(){1, 0, 0, 0, 1},
        };

        /// <summary>
        /// Names the game this model was built for; the slots State and the bonus name lookups use
        /// it.
        /// </summary>
        public string gameID { get; private set; }
        public State SlotsState { get; private set; }
        public PickBonusState PickBonusState { get; private set; }
        public WheelBonusState WheelBonusState { get; private set; }
        /// <summary>
        /// Only PiratesCove fills RingBonusState, and only Luxor and MonsterManiacs fill
        /// WheelBonusState.
        /// </summary>
        public RingBonusState RingBonusState { get; private set; }

        /// <summary>
        /// The winnings of a pick bonus that is over (nothing left to pick) but was never
        /// claimed; the slots view offers to collect them.
        /// </summary>
        public int BonusMoneyToClaim { get; private set; }

        public override void SetState(IGameModelsState newState)
        {
            if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
            {
                // Only slots states replace the current one; other states are ignored.
                SlotsState = (State)newState;
            }
        }

        public override IGameModelsState GetState(string stateName)
        {
            // Any name other than "SlotsState" gives null, even for the bonus states held here.
            return stateName == "SlotsState" ? SlotsState : null;
        }

        public override IPaylineDisplayConfig GetPaylineDisplayConfig()
        {
            return paylinesConfig;
        }

        public override List<List<int>> GetSlotPaylines()
        {
            // The shared static list itself is returned, so a change by any caller shows in every
            // instance.
            return PAYLINES;
        }

        private string BonusName(CommonConfig.CommonGameTypes type)
        {
            // Looks the name up for gameID and the given bonus type, so the three games share this
            // lookup.
            return ConfigManager.Config.GetGameName(gameID, type);
        }

        private static T First<T>(T[] entries) where T : class
        {
            // Only the first entry is ever used; later ones are ignored.
            return entries == null || entries.Length == 0 ? null : entries[0];
        }

        /// <summary>
        /// Registers this model before the bonus check, so a bonus resumed from the saved state
        /// finds it.
        /// </summary>
        private void Register()
        {
            GameManager.GetInstance().SetMetaData(this);
            SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
        }
    }
}
