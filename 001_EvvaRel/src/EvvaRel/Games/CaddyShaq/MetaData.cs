/*
 * Game metadata for this slot: a 5-column, 3-row layout with 30 fixed paylines, plus the slots
 * state and golf bonus state built from the server's game state. The constructor registers the
 * instance with GameManager first, and only then asks the slots state to check for a pending
 * bonus. That check is handed BonusModelUpdater.ActivateAndInitBonus, which reads the registered
 * metadata back and may switch GameToLaunch from the slots game to the golf bonus.
 */
using DorveRo.Network;
using DorveRo.Network.Models.Games.CaddyShaq;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Diagnostics;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	public class MetaData : DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels.MetaData
	{

		public const int ROWS = 3;
		public const int COLUMNS = 5;
		public const int PAYLINE_PER_PAGE = 30;
		public const int NUM_PAYLINES = 30;

		private static PaylineDisplayConfig paylinesConfig = new PaylineDisplayConfig( ROWS, COLUMNS, PAYLINE_PER_PAGE, NUM_PAYLINES);
		/// <summary>
		/// Each row is one payline, listing for each of the five columns the row index, 0 to 2,
		/// that the line passes through; for example, {0, 1, 2, 1, 0} dips from row 0 to row 2 and
		/// back.
		/// </summary>
		private static List<List<int>> PAYLINES = new List<List<int>>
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
			new List<int> {1, 0, 0, 0, 1}
		};
		
		public State SlotsState { get; private set; }
		public GolfBonusState GolfBonusState { get; private set; }
		public bool transitionOutOfBonus;

		/// <summary>
		/// Construct a new <see cref="MetaData"/>.
		/// </summary>
		/// <param name="gameStateDto"></param>
		public MetaData(GameStateDTO gameStateDto)
		{
			// Defaults to the slots game. It stays that way if gameStateDto is null, and in that
			// case both states are left null as well.
			GameToLaunch = ConfigManager.Config.GetGameName("CaddyShaq", CommonConfig.CommonGameTypes.Slots);

			if (gameStateDto == null)
			{
				Trace.TraceWarning($"DataContract {typeof (GameStateDTO)} should not be null when constructing {GetType()}");
				return;
			}

			Common = gameStateDto.Common;

			SlotsState = new State(gameStateDto);

			// Only the first golf bonus entry is used; with none, an empty in-play DTO still
			// yields a state whose Type is set.
			GolfBonusState = new GolfBonusState(gameStateDto.GolfBonus != null && gameStateDto.GolfBonus.Length > 0 ? gameStateDto.GolfBonus[0] : new GolfBonusInPlayDTO());

			GameManager.GetInstance().SetMetaData( this );

			SlotsState.CheckBonusGame(BonusModelUpdater.ActivateAndInitBonus);
		}

		public override void SetState(IGameModelsState newState)
		{
			// Anything other than a State is ignored; GolfBonusState cannot be replaced through
			// this method.
			if (newState is State)
			{
				SlotsState = newState as State;
			}
		}

		public override IGameModelsState GetState(string stateName)
		{
			switch (stateName)
			{
				case "SlotsState":
					return SlotsState;
				case "GolfBonusState":
					return GolfBonusState;
				default:
					// Unknown state names return null.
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
