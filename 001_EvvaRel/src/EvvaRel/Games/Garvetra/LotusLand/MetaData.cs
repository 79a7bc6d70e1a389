/*
 * Builds the client model of this game. It resolves the name to launch, builds a State straight
 * from the server's game state and registers itself with the GameManager. Callers reach the slots
 * state through GetState("SlotsState") and replace it through SetState. The payline layout and the
 * thirty lines are static data shared by every instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Garvetra.LotusLand;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	/// <summary>
	/// Game model of this 3-row, 5-column, thirty-line machine: its slots state, built from the
	/// server's game state.
	/// </summary>
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{
		public const int ROWS = 3;
		public const int COLUMNS = 5;
		public const int PAYLINE_PER_PAGE = 30;
		public const int NUM_PAYLINES = 30;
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

		public State SlotsState { get; private set; }

		public MetaData(LotusLandGameStateDTO gameStateDto)
		{
			// Set before the null check, so a model built from a null state still names its game.
			GameToLaunch = ConfigManager.Config.GetGameName("Lotusland", CommonConfig.CommonGameTypes.Slots);

			if (gameStateDto == null)
			{
				Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(LotusLandGameStateDTO), GetType()));
				// On a null state Common and SlotsState stay null and the model is never
				// registered.
				return;
			}

			Common = gameStateDto.Common;
			SlotsState = new State(gameStateDto);
			// Registration comes last, after SlotsState is built.
			GameManager.GetInstance().SetMetaData(this);
		}

		public override void SetState(IGameModelsState newState)
		{
			// Only slots states replace the current one; other states are ignored.
			if (newState is DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)
			{
				SlotsState = (State)newState;
			}
		}

		public override IGameModelsState GetState(string stateName)
		{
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
	}
}
