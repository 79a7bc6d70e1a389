/*
 * Holds the game's launch name, common data and slot state from the server's state DTO, plus the
 * fixed 3x5 board and its 20 paylines. The constructor registers the new object with GameManager.
 * If the DTO is null, only GameToLaunch is set and nothing is registered. SetState and GetState
 * swap and look up the slot state. The payline config and the payline table are static and shared
 * by every instance.
 */
using Network = DorveRo.Network;
using EngineState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;
using NetworkModDTO = DorveRo.Network.Models.Games.Garvetra.MaskedBallNights;
using GameModelsMetaData = DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections.Generic;

namespace EvvaRel.Games.Garvetra.MaskedBallNights
{
    public class MetaData : GameModelsMetaData
    {
		public const int ROWS = 3;
		public const int COLUMNS = 5;
		public const int PAYLINE_PER_PAGE = 20;
		public const int NUM_PAYLINES = 20;
		private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig(ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
        /// <summary>
        /// Each entry gives one row index per reel, left to right, within the 0 to 2 range set by
        /// ROWS. For example, {0, 1, 2, 1, 0} runs from row 0 down to row 2 on the middle reel and
        /// back.
        /// </summary>
        private static List<List<int>> PAYLINES = new List<List<int>>(){
            new List<int>(){1, 1, 1, 1, 1},
            new List<int>(){0, 0, 0, 0, 0},
            new List<int>(){2, 2, 2, 2, 2},
            new List<int> {0, 1, 2, 1, 0},
            new List<int>{2, 1, 0, 1, 2},
            new List<int>{1, 2, 2, 2, 1},
            new List<int>{1, 0, 0, 0, 1},
            new List<int>{2, 2, 1, 2, 2},
            new List<int>{0, 0, 1, 0, 0},
            new List<int>{1, 1, 2, 1, 1},
            new List<int>{1, 1, 0, 1, 1},
            new List<int>{0, 2, 0, 2, 0},
            new List<int>{2, 0, 2, 0, 2},
            new List<int>{0, 1, 0, 1, 0},
            new List<int>{2, 1, 2, 1, 2},
            new List<int>{1, 0, 1, 0, 1},
            new List<int>{1, 2, 1, 2, 1},
            new List<int>{0, 1, 1, 1, 0},
            new List<int>{2, 1, 1, 1, 2},
            new List<int>{0, 2, 2, 2, 0}
        };

        public MetaData(NetworkModDTO.MBNGameStateDTO mbnGameStateDto)
        {
            GameToLaunch = ConfigManager.Config.GetGameName("Maskedballnights",CommonConfig.CommonGameTypes.Slots);
            if (mbnGameStateDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}",typeof(NetworkModDTO.MBNGameStateDTO),GetType()) );
                return;
            }
            Common = mbnGameStateDto.Common;
            SlotsState = new State(mbnGameStateDto);

            GameManager.GetInstance().SetMetaData(this);
        }

        public State SlotsState
        {
            get;
            private set;
        }

        public override void SetState( IGameModelsState newState )
        {
                // Other state types are ignored. An engine State is cast to this game's State, so
                // it must be one, or the cast throws.
                if( newState is EngineState )
                {
                        SlotsState = (State)newState;
                }
        }
		
        public override IGameModelsState GetState( string stateName )
        {
            switch( stateName )
            {
                // Only this key is known; any other name yields null.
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
			// Returns the shared static list itself, so a change made by one caller is seen by
			// every instance.
			return PAYLINES;
		}
    }
}
